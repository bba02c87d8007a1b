/*
 * Holds the textures and animation clips for coins, armor, drop items, blockers, special grids,
 * arrows and board tiles as arrays filled in the inspector, and hands them out by index. Coin
 * lookups use the coin level as the index. Enum lookups cast the enum value to int. Armor lookups
 * choose the lock or the shield array by type. No bounds are checked, so each array needs an entry
 * for every level or enum value that is requested.
 */
using UnityEngine;

public class GameStageAssetMng : MonoBehaviour {
    
    // DropItem
    public exTextureInfo[]          coinBGTextures;
    public exTextureInfo[]          coinIconTextures;
    public exSpriteAnimationClip[]  coinExchangeAnims;
    
    public exTextureInfo[]          lockTextures;
    public exSpriteAnimationClip[]  unlockAnims;
    
    public exTextureInfo[]          shieldTextures;
    public exSpriteAnimationClip[]  unshieldAnims;

    public exTextureInfo[]          dropItemTextures;
    public exTextureInfo[]          blockerTextures;

    public exTextureInfo[]          specialGridTexture;

    // OutofGame
    public exTextureInfo[]          arrowTextures;
    public exTextureInfo[]          currencyIcon;
    public string                   currencyTxt;

    // AutoShopMask
    public exTextureInfo            blackBoxTexture;

    // SettingsMask
    public exTextureInfo            attackTypeTime;
    public exTextureInfo            attackTypeStep;
    
    // TiledBoardBackground
    public exTextureInfo[]          tiledBoardTexture;


    // Impl
    public void Init() {
        
    }

    public exTextureInfo GetCoinBGTexture(int _level) {
        return coinBGTextures[_level];
    }
    
    public exTextureInfo GetCoinIconTexture(int _level) {
        return coinIconTextures[_level];
    }
    
    public exSpriteAnimationClip GetCoinExchangeAnim(int _level) {
        return coinExchangeAnims[_level];
    }
    
    /// <summary>
    /// Returns null for any armor type other than Lock or Shield.
    /// </summary>
    public exTextureInfo GetArmorTexture(ArmorType _type, int _level) {
        switch (_type) {
        case ArmorType.Lock:
            return lockTextures[_level];
        case ArmorType.Shield:
            return shieldTextures[_level];
        default:
            return null;
        }
    }
    
    /// <summary>
    /// Follows the same null rule as GetArmorTexture, but for the break animation.
    /// </summary>
    public exSpriteAnimationClip GetArmorBreakAnim(ArmorType _type, int _level) {
        switch (_type) {
        case ArmorType.Lock:
            return unlockAnims[_level];
        case ArmorType.Shield:
            return unshieldAnims[_level];
        default:
            return null;
        }
    }
    
    public exTextureInfo GetDropItemTexture(DropItemType _type) {
        return dropItemTextures[(int)_type];
    }

    public exTextureInfo GetBlockerTexture(BlockerType _type) {
        return blockerTextures[(int)_type];
    }

    public exTextureInfo GetSpecialGridTexture(GridAttr _attr) {
        return specialGridTexture[(int)_attr];
    }

    public exTextureInfo GetArrowTexture(ArrowInfo.ArrowType _type) {
        return arrowTextures[(int)_type];
    }

    public exTextureInfo GetTiledBoardTexture(int _index) {
        return tiledBoardTexture[_index];
    }

    /// <summary>
    /// With int bounds, Random.Range excludes the upper bound, so any index from 0 to Length - 1
    /// can be returned. An empty array leaves no valid index.
    /// </summary>
    public exTextureInfo GetRandomTiledBoardTexture() {
        int index = UnityEngine.Random.Range(0, tiledBoardTexture.Length);
        return tiledBoardTexture[index];
    }
}
