/*
 * Holds the tuning values for one arcade level as a Unity asset: the score needed for the next
 * level, how the board rises and drops, blocker limits, and relative weights for item, armor and
 * ice kinds. The three getters pack those weights into new arrays in a fixed order, so a caller
 * can pick a kind by its index.
 */
using UnityEngine;

public class ArcadeInfo : ScriptableObject
{
    public int levelName;

    public int levelID = -1;
    public int scoreToNextLevel = -1;
    public int moveUpAmount;
    public int maxWoodBlocker;

    public int spawnLessThan = 14;
    public int dangerWhenEmptyLessThan = 14;

    public float moveUpInterval = -1;
    public float dropDownInterval = -1;

    public float comboModifier = 1.0f;
    public float itemTypeBlockerWood;
    public float itemTypeBlockerMud;

    public float itemTypeCoinLV1 = 1;
    public float itemTypeCoinLV2 = 1;
    public float itemTypeCoinLV3 = 1;
    public float itemTypeCoinLV4 = 1;
    public float itemTypeCoinLV5 = 1;

    public float armorTypeNone = 1;
    public float armorTypeLockLV1 = 1;
    public float armorTypeLockLV2 = 1;
    public float armorTypeShieldLV1 = 1;
    public float armorTypeShieldLV2 = 1;

    public float iceTypeNone = 1;
    public float iceTypeLV1;
    public float iceTypeLV2;
    public float iceTypeLV3;

    /// <summary>
    /// Seven entries: coin levels 1 to 5 at indices 0 to 4, then wood blocker at 5 and mud at 6. A
    /// new array is built on each call, so changing it leaves the fields untouched.
    /// </summary>
    public float[] GetItemTypeWeights()
    {
        return new float[]
        {
            itemTypeCoinLV1, 
            itemTypeCoinLV2, 
            itemTypeCoinLV3, 
            itemTypeCoinLV4, 
            itemTypeCoinLV5, 
            itemTypeBlockerWood,
            itemTypeBlockerMud
        };
    }

    public float[] GetArmorTypeWeights()
    {
        return new float[]
        {
            armorTypeNone, 
            armorTypeLockLV1, 
            armorTypeLockLV2, 
            armorTypeShieldLV1, 
            armorTypeShieldLV2
        };
    }

    /// <summary>
    /// Index 0 is no ice; the three level weights start at zero, so with the field defaults only
    /// index 0 has any weight.
    /// </summary>
    public float[] GetIceTypeWeights()
    {
        return new float[]
        {
            iceTypeNone, 
            iceTypeLV1, 
            iceTypeLV2, 
            iceTypeLV3 
        };
    }
}
