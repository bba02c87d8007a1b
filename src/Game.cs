/*
 * Game is a persistent singleton that builds the app's shared state and scene flow. On Awake it
 * sets up the camera, creates a mask render layer holding the loading and connecting overlays,
 * loads every static data asset from Resources into static fields, and loads and reconciles the
 * saved PlayerProfile. Start then begins loading the entry stage. The order in Awake matters:
 * CheckProfileStatus resizes profile arrays to the loaded resource counts, and InitNewAccount
 * relies on those sizes. Most currency, energy, unlock and progress methods change playerProfile
 * and save it at once; many also raise onUpdateCurrency so listeners can refresh.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

public class Game : MonoBehaviour 
{
    /// <summary>
    /// Set by the first instance to run Awake. It stays null when no Game exists, and isUnitTest
    /// reports that case.
    /// </summary>
    public static Game inst = null;
    public static Difficulty difficulty;
    /// <summary>
    /// Cap enforced by AddEnergy. CheckEnergy and SpendEnergy compare the current energy against it
    /// to decide how to handle the recovery timer.
    /// </summary>
    public static int MaxEnergy = 10;

    public static ArcadeInfo[] arcadeInfos;
    public static GameModeInfo modeInfo;
	public static QuestMenuInfo questMenuInfo;
    public static TutorialInfo[] tutorialInfos;
    public static SpellInfo[] spellInfos;

    public static LevelInfo[] levelInfos;
    public static UnlockProgress unlockProgress;
    public static PurchaseInfo[] purchaseInfos;
    public static UpgradeInfo[] upgradeInfos;
    public static TipsInfo tipsInfo;
    public static List<GiftPack> giftPackList;

    public static IAPCtrl iapCtrl;
    public static PlayerInfo playerInfo;
    public static PlayerProfile playerProfile;
    public static KTPlayCtrl ktPlayCtrl;
    public static Loading loading;
    public static Connecting connecting;
    public static bool ktplayEnabled = false;
	public static bool isStartFromHome = true;

    public static int arcadeStartLevel = 0;
    public static int coinMaxLevel
    {
        get { return 5; }
    }

    /// <summary>
    /// Filled by LoadHeros. Hero IDs index it directly in GetHeroLevel, AddHeroLevel and
    /// GetCurrentHeroMaxLevel, and its count sets the length of the profile's heroLevel array.
    /// </summary>
    public static List<HeroEntry> heroList = new List<HeroEntry>();
    public static LevelInfo currentLevel = null;
    public static ArcadeInfo currentArcade = null;

    public static MainMenuStageUI.PanelType initPanel = MainMenuStageUI.PanelType.Home;
	public static Vector2 questScrollOffset = Vector2.zero;

	//start setting
	public static GameMode gameMode = GameMode.Quest;
    /// <summary>
    /// Mirrors playerProfile.currentHero. Awake copies it from the profile, and SetCurrentHero
    /// updates both values together.
    /// </summary>
    public static int currentHeroID = 0;
    public static BoardPattern arcadePattern = null;
    /// <summary>
    /// Scene loaded by Start. LoadStage_CO loads this one name without the fade overlay.
    /// </summary>
    public string entryStage = "default-stage";

    /// <summary>
    /// Key passed with slot 0 to exGameUtility Load and Save for the whole profile.
    /// </summary>
    private const string PlayerPrefsKey_PlayerProfile = "player_profile";

    /// <summary>
    /// True whenever no Game has run Awake. Several methods return fixed values in that case so
    /// stage code can run without a Game.
    /// </summary>
    public static bool isUnitTest
    {
        get { return Game.inst == null; }
    }

    /// <summary>
    /// Coroutines need a MonoBehaviour, so the static call runs LoadStage_CO on the singleton.
    /// Without one, it logs a warning and loads nothing.
    /// </summary>
    public static void LoadStage(string _sceneName)
    {
        if (Game.isUnitTest)
        {
            Debug.LogWarning("Can't change stage in unit test environemnt");
            return;
        }
        
        Game.inst.StartCoroutine(Game.inst.LoadStage_CO(_sceneName));
    }

    /// <summary>
    /// Twenty minutes per energy point. CheckEnergy divides elapsed ticks by this span; for
    /// example, 50 minutes gives 2 points with 10 minutes carried over.
    /// </summary>
    public static TimeSpan recoverTimePerEnergy
    {
        get { return new TimeSpan(0,20,0); }
    }

    /// <summary>
    /// Stored in PlayerPrefs as 1 or 0 and reads as on when the key is absent. The setter tells
    /// whichever audio manager exists to reapply its settings.
    /// </summary>
    public static bool isPlayMusic
    {
        get 
        {
            return PlayerPrefs.GetInt("MoneyWitches.isPlayMusic", 1) == 1;
        }
        set
        {
            PlayerPrefs.SetInt("MoneyWitches.isPlayMusic", value ? 1 : 0);
            if(GameStageAudioMng.inst != null)
            {
                GameStageAudioMng.inst.UpdateSettings();
            }
            if(MainMenuStageAudioMng.inst != null)
            {
                MainMenuStageAudioMng.inst.UpdateSettings();
            }
        }
    }

    /// <summary>
    /// Same storage and notification pattern as isPlayMusic, under its own key.
    /// </summary>
    public static bool isPlaySoundFX
    {
        get
        {
            return PlayerPrefs.GetInt("MoneyWitches.isPlaySoundFX", 1) == 1;
        }
        set
        {
            PlayerPrefs.SetInt("MoneyWitches.isPlaySoundFX", value ? 1 : 0);
            if (GameStageAudioMng.inst != null)
            {
                GameStageAudioMng.inst.UpdateSettings();
            }
            if (MainMenuStageAudioMng.inst != null)
            {
                MainMenuStageAudioMng.inst.UpdateSettings();
            }
        }
    }

    /// <summary>
    /// Plain PlayerPrefs integer that reads as 0 when never set.
    /// </summary>
    public static int startDifficulty
    {
        get
        {
            return PlayerPrefs.GetInt("MoneyWitches.startDifficulty", 0);
        }
        set
        {
            PlayerPrefs.SetInt("MoneyWitches.startDifficulty", value);
        }
    }

    /// <summary>
    /// Created lazily by whichever runs first, Awake or LoadLoadingScreen, so both share one layer.
    /// </summary>
    private static exLayer maskLayer = null;
    /// <summary>
    /// Instantiates the loading and connecting prefabs into the mask layer and hides both.
    /// Game.loading must exist before LoadStage_CO fades toward any non-entry scene.
    /// </summary>
    public static void LoadLoadingScreen()
    {
        if(Game.maskLayer == null)
        {
            Game.maskLayer = ex2DRenderer.instance.CreateLayer("mask");
        }
        var loadingPrefab = Resources.Load("Prefabs/loading", typeof(GameObject)) as GameObject;
        var loadingObj = Instantiate(loadingPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        Game.loading = loadingObj.GetComponent<Loading>();

        Game.maskLayer.Add(loadingObj);
        Game.loading.gameObject.SetActive(false);

        var connectingPrefab = Resources.Load("Prefabs/connecting", typeof(GameObject)) as GameObject;
        var connectingObj = Instantiate(connectingPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        Game.connecting = connectingObj.GetComponent<Connecting>();
        Game.maskLayer.Add(connectingObj);
        Game.connecting.gameObject.SetActive(false);
    }

    /// <summary>
    /// Fills every static data field. It must run before CheckProfileStatus, which sizes profile
    /// arrays from spellInfos, levelInfos and heroList.
    /// </summary>
    public static void LoadResources()
    {
        LoadHeros();
        LoadSpellInfos();
        LoadUpgradeInfos();
        LoadLevels();
        LoadArcadeInfos();
        LoadUnlockProgress();
        LoadMiscInfos();
        LoadPurchaseInfos();
    }

    public static void LoadArcadeInfos()
    {
        Game.arcadeInfos = Resources.LoadAll<ArcadeInfo>("ArcadeInfo");
    }

    public static void LoadMiscInfos()
    {
        Game.modeInfo = Resources.Load<GameModeInfo>("Data/ModeInfo");
		Game.questMenuInfo = Resources.Load<QuestMenuInfo>("Data/QuestMenuInfo");
        Game.tutorialInfos = Resources.LoadAll<TutorialInfo>("TutorialInfo");
        Game.tipsInfo = Resources.Load<TipsInfo>("Data/tipsInfo");
        // Only the gift list is kept from the GiftPackInfo asset; GetGiftPack and
        // GetPurchaseIDByAlias search it.
        Game.giftPackList = Resources.Load<GiftPackInfo>("Data/GiftPackInfo").giftList;
    }

    public static void LoadHeros()
    {
        HeroList hl = Resources.Load<HeroList>("Character/HeroList");
        // Clearing first keeps repeated calls from duplicating entries, because the list is copied
        // element by element from the HeroList asset.
        Game.heroList.Clear();
        for(int i=0; i<hl.heroList.Count; i++)
        {
            Game.heroList.Add(hl.heroList[i]);
        }
    }

    public static void LoadLevels()
    {
        Game.levelInfos = Resources.LoadAll<LevelInfo>("LevelInfo");
    }

    public static void LoadSpellInfos()
    {
        Game.spellInfos = Resources.LoadAll<SpellInfo>("SpellInfo");
    }

    public static void LoadUpgradeInfos()
    {
        Game.upgradeInfos = Resources.LoadAll<UpgradeInfo>("UpgradeInfo");
    }

    public static void LoadUnlockProgress()
    {
        Game.unlockProgress = Resources.Load<UnlockProgress>("Data/UnlockProgress");
    }

    /// <summary>
    /// Not part of LoadResources, so playerInfo stays null until this is called separately.
    /// </summary>
    public static void LoadPlayerInfo()
    {
        Game.playerInfo =  Resources.Load<PlayerInfo>("Data/playerInfo");
    }

    public static void LoadPurchaseInfos()
    {
        Game.purchaseInfos = Resources.LoadAll<PurchaseInfo>("Data/PurchaseInfo");
    }

    /// <summary>
    /// Random.Range with int bounds excludes the upper bound, so the index is between 0 and count
    /// minus 1. The tips list needs at least one entry.
    /// </summary>
    public static string GetRandomTip()
    {
        int tipsCount = tipsInfo.tips.Count;

        int index = UnityEngine.Random.Range(0, tipsCount);

        return tipsInfo.tips[index];
    }

    public static string GetCasualTip(int _index)
    {
        return tipsInfo.casualTips[_index];
    }

    /// <summary>
    /// Linear scan that matches the hero's type, cast to int, against the ID. Returns null when
    /// nothing matches, and callers such as CanAffordHeroUnlock use the result directly.
    /// </summary>
    public static HeroEntry GetHeroEntry(int _heroID)
    {
        for (int i = 0; i < Game.heroList.Count; i++)
        {
            HeroEntry he = Game.heroList[i];
            if ((int)he.type == _heroID)
            {
                return he;
            }
        }

        return null;
    }


    public static exTextureInfo GetHeroPortrait(int _heroID)
    {
        HeroEntry he = GetHeroEntry(_heroID);

        if (he != null)
            return he.portrait;

        return null;
    }

    /// <summary>
    /// Each spell level is a separate SpellInfo asset, so the match requires both type and
    /// spellLevel. Returns null when either does not match.
    /// </summary>
    public static SpellInfo GetSpellInfo(int _spellID, int _level)
    {
        for(int i=0; i<Game.spellInfos.Length; i++)
        {
            SpellInfo si = Game.spellInfos[i];
            if((int)si.type == _spellID && si.spellLevel == _level)
            {
                return si;
            }
        }

        return null;
    }

    /// <summary>
    /// Looks up the player's current level for the spell in profile.spellLevels, then returns the
    /// info for that level.
    /// </summary>
    public static SpellInfo GetSpellInfoByID(int _spellID)
    {
        int level = playerProfile.spellLevels[_spellID];
        return GetSpellInfo(_spellID, level);
    }

    /// <summary>
    /// Null entries in the loaded array are skipped. The first entry whose type matches wins.
    /// </summary>
    public static PurchaseInfo GetPurchaseInfo(int _purchaseID)
    {
        for (int i = 0; i < Game.purchaseInfos.Length; i++)
        {
            PurchaseInfo pi = Game.purchaseInfos[i];
            if (pi != null && (int)pi.type == _purchaseID)
            {
                return pi;
            }
        }

        return null;
    }

    public static string GetProductIdentifier(int _purchaseID)
    {
        PurchaseInfo pi = GetPurchaseInfo(_purchaseID);
        return pi.productIdentifier;
    }

    public static GiftPack GetGiftPack(Purchase _purchaseType)
    {
        for(int i=0; i<giftPackList.Count; i++)
        {
            if(giftPackList[i].purchaseType == _purchaseType)
            {
                return giftPackList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Purchase infos are searched before gift packs, and the first matching alias wins. An unknown
    /// alias logs an error and returns -1.
    /// </summary>
    public static int GetPurchaseIDByAlias(string _alias)
    {
        for(int i=0; i<purchaseInfos.Length; i++)
        {
            if(_alias == purchaseInfos[i].uniPayAlias)
            {
                return (int)purchaseInfos[i].type;
            }
        }

        for(int i=0; i<giftPackList.Count; i++)
        {
            if(_alias == giftPackList[i].uniPayAlias)
            {
                return (int)giftPackList[i].purchaseType;
            }
        }

        Debug.LogError("invalid unipay alias");

        return -1;
    }

    /// <summary>
    /// With continueInfo cleared, LoadRecoverStage finds nothing to resume.
    /// </summary>
    public static void ResetCurrentPattern()
    {
        playerProfile.continueInfo = null;
        SavePlayerProfile();
    }

    /// <summary>
    /// Snapshots the live board plus mode-specific progress into continueInfo and saves it. Arcade
    /// stores difficulty, level, progress and score. Every other mode is treated as a CasualStage
    /// and stores level ID, goals left, step, timer, progress and score.
    /// </summary>
    public static void SaveCurrentPattern()
    {
        PlayerProfile.ContinueInfo ci = new PlayerProfile.ContinueInfo();
        ci.mode = Game.gameMode;
        ci.currentPattern = GameStage.inst.board.GetBoardPatternFromGrids();

        if (Game.gameMode == GameMode.Arcade)
        {
            ArcadeStage astage =  GameStage.inst as ArcadeStage;

            ci.difficulty = difficulty;
            ci.curLevel = astage.GetCurrentLevel();
            ci.curProgress = astage.ui.arcadeProgressCtrl.GetCurrentProgress();
            ci.totalScore = astage.totalScore;
        }
        else
        {
            CasualStage cstage = GameStage.inst as CasualStage;
            ci.levelID = Game.currentLevel.levelID;
            ci.goalCount = cstage.GetCurrentGoalCount();
            ci.levelStep = cstage.GetLevelStep();
            ci.levelTimer = cstage.GetLevelTimer();
            ci.curProgress = cstage.ui.casualProgressCtrl.GetCurrentProgress();
            ci.totalScore = cstage.totalScore;
        }

        playerProfile.continueInfo = ci;
        SavePlayerProfile();
    }

    /// <summary>
    /// Unit tests report all tutorials as done, so tutorial flow never starts there.
    /// </summary>
    public static TutorialState GetTutorialState()
    {
        if (Game.isUnitTest)
            return TutorialState.AllDone;

        return playerProfile.tutorialState;
    }

    /// <summary>
    /// IDs at or past the end of tutorialInfos return null.
    /// </summary>
    public static TutorialInfo GetTutorialInfo(int _tutorialID)
    {
        if(_tutorialID < Game.tutorialInfos.Length)
        {
            return Game.tutorialInfos[_tutorialID];
        }

        return null;
    }

    public static void SetTutorialState(TutorialState _state)
    {
        playerProfile.tutorialState = _state;
        SavePlayerProfile();
    }

    public static void SetCurrentHero(int _heroID)
    {
        currentHeroID = _heroID;
        playerProfile.currentHero = _heroID;
        SavePlayerProfile();
    }

    /// <summary>
    /// Out-of-range IDs log a message and return -1 rather than a level.
    /// </summary>
    public static int GetHeroLevel(int _heroID)
    {
        if(_heroID >= 0 && _heroID < heroList.Count)
        {
            return playerProfile.heroLevel[_heroID];
        }

        Debug.Log("invalid hero level.");

        return -1;
    }

    /// <summary>
    /// Without a Game, the level comes from the stage's test field instead of the profile.
    /// </summary>
    public static int GetCurrentHeroLevel()
    {
        if (Game.isUnitTest)
            return GameStage.inst.testHeroLevel;

        return playerProfile.heroLevel[currentHeroID]; 
    }

    public static int GetCurrentHeroMaxLevel()
    {
        return heroList[currentHeroID].maxLevel;
    }

    public static int GetSpellLevel(int _spellID)
    {
        return playerProfile.spellLevels[_spellID];
    }

    public static int GetQuestRating(int _questID)
    {
        return playerProfile.questRating[_questID];
    }

    public static int GetSpellUsage(int _spellID)
    {
        return playerProfile.spellUsage[_spellID];
    }

    public static int GetSpellPrice(int _spellID)
    {
        SpellInfo si = GetSpellInfoByID(_spellID);
        return si.price;
    }

    public static bool isSpellUnlocked(int _spellID)
    {
        return playerProfile.unlockedSpells.Contains(_spellID);
    }

    public static bool isHeroUnlocked(int _heroID)
    {
        return playerProfile.unlockedHeroes.Contains(_heroID);
    }

    /// <summary>
    /// An already unlocked hero reports false, so true means the hero is still locked and
    /// affordable.
    /// </summary>
    public static bool CanAffordHeroUnlock(int _heroID)
    {
        bool unlock = false;
        if (isHeroUnlocked(_heroID))
        {
            unlock = false;
        }
        else
        {
            HeroEntry h = GetHeroEntry(_heroID);
            unlock = Game.CanAfford(h.currencyType, h.unlockPrice);
        }

        return unlock;
    }

    /// <summary>
    /// Any currency other than Gold is checked against diamonds.
    /// </summary>
    public static bool CanAfford(CurrencyType _currencyType, int _price)
    {
        if (_currencyType == CurrencyType.Gold)
        {
            if (playerProfile.gold >= _price)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            if (playerProfile.diamond >= _price)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Builds a duplicate-free set from the first three spell slots of every unlocked hero,
    /// skipping empty slots, then tests membership. Each listed hero needs at least three spell
    /// entries.
    /// </summary>
    public static bool isSpellUpgradeUnlocked(SpellType _spellType)
    {
        List<SpellType> allSpells = new List<SpellType>();
        for (int i = 0; i < playerProfile.unlockedHeroes.Count; i++)
        {
            SpellType[] spells = Game.GetHeroEntry(playerProfile.unlockedHeroes[i]).spells;
            for (int j = 0; j < 3; j++)
            {
                if (spells[j] != SpellType.empty && !allSpells.Contains(spells[j]))
                {
                    allSpells.Add(spells[j]);
                }
            }
        }

        if (allSpells.Contains(_spellType))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// rewardToGiveIndex points at the next unclaimed entry in unlockProgress.rewardList. A value
    /// of -1 or one past the end logs a message and returns -1.
    /// </summary>
    public static int GetCurrentQuestByRewardIndex()
    {
        int idx = playerProfile.rewardToGiveIndex;
        if (idx != -1 && idx < Game.unlockProgress.rewardList.Count)
        {
            return Game.unlockProgress.rewardList[idx].questID;
        }

        Debug.Log("invalid reward index.");
        return -1;
    }

    /// <summary>
    /// Same index rule as GetCurrentQuestByRewardIndex, but an invalid index returns 0 diamonds.
    /// </summary>
    public static int GetCurrentRewardDiamond()
    {
        int idx = playerProfile.rewardToGiveIndex;
        if (idx != -1 && idx < Game.unlockProgress.rewardList.Count)
        {
            return Game.unlockProgress.rewardList[idx].diamond;
        }

        Debug.Log("invalide reward index.");
        return 0;
    }

    /// <summary>
    /// Same index rule, and an invalid index returns 0 energy.
    /// </summary>
    public static int GetCurrentRewardEnergy()
    {
        int idx = playerProfile.rewardToGiveIndex;
        if (idx != -1 && idx < Game.unlockProgress.rewardList.Count)
        {
            return Game.unlockProgress.rewardList[idx].energy;
        }

        Debug.Log("invalide reward index.");
        return 0;
    }

    /// <summary>
    /// True when the quest's reward index is at or beyond the next index to give, meaning it is not
    /// yet claimed. For example, with rewardToGiveIndex at 2, a quest at index 3 gives true and one
    /// at index 1 gives false.
    /// </summary>
    public static bool HasNewRewardToGive(int _questID)
    {
	    int idx = Game.unlockProgress.GetRewardIndexByQuestID(_questID);

        if(idx >= playerProfile.rewardToGiveIndex)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Gift levels are quest IDs 5, 11, 17 and so on, and they count only right after clearing. For
    /// example, quest 11 is true only while unlockedQuest equals 12.
    /// </summary>
    public static bool HasReachedGiftLevel(int _questID)
    {
        if(_questID%6 == 5 && playerProfile.unlockedQuest == (_questID + 1))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Shown once unlockedQuest passes 4, until the profile records that the pack was received.
    /// </summary>
    public static bool shouldShowStarterPack()
    {
        if(playerProfile.gotStarterPack)
            return false;

        if(playerProfile.unlockedQuest > 4)
            return true;

        return false;
    }

    /// <summary>
    /// GainDiamond saves already. The second save stores the advanced index, so the next reward
    /// query reads the following entry.
    /// </summary>
    public static void GainRewardDiamond(int _diamond)
    {
        Game.GainDiamond(_diamond);

        // update index when claim reward
        playerProfile.rewardToGiveIndex++;

        SavePlayerProfile();
    }

    /// <summary>
    /// Same claim flow as GainRewardDiamond, but with energy, which AddEnergy caps at MaxEnergy.
    /// </summary>
    public static void GainRewardEnergy(int _energy)
    {
        Game.AddEnergy(_energy);

        // update index when claim reward
        playerProfile.rewardToGiveIndex++;

        SavePlayerProfile();
    }

    /// <summary>
    /// The formula is floor(5 + (score/10000)^0.33 × 20). For example, a score of 80000 gives
    /// 8^0.33 ≈ 1.986, then ×20 ≈ 39.7, plus 5 gives 44. A score of 0 gives 5.
    /// </summary>
    public static int GetGoldReward(int _score)
    {
        return Mathf.FloorToInt(5.0f + Mathf.Pow(_score/10000.0f, 0.33f)*20.0f);
    }

    /// <summary>
    /// Pays 5 plus 10 per star above the stored rating, and never less than 5. For example, stored
    /// 1 and new 3 gives 25; a locked quest stored as -1 rated 2 gives 35.
    /// </summary>
    public static int GetGoldRewardFromRating(int _id, int _rating)
    {
        int origin = playerProfile.questRating[_id];

        return 5 + 10*Mathf.Max(_rating - origin, 0);
    }

    /// <summary>
    /// Raised after changes to gold, diamonds, energy and quest ratings so listeners can refresh
    /// displays.
    /// </summary>
    public static event Action onUpdateCurrency = null;
    //---------------------------

    //data saving method
    //---------
    public static void LoadPlayerProfile()
    {
        // Reads the profile from slot 0 under the profile key, then calls UpdateStar on it.
        playerProfile = exGameUtility.Load<PlayerProfile>(PlayerPrefsKey_PlayerProfile, 0);
        playerProfile.UpdateStar();
    }

    public static void SavePlayerProfile()
    {
        exGameUtility.Save<PlayerProfile>(PlayerPrefsKey_PlayerProfile, 0, playerProfile);
    }

    public static void ResetPlayerProfile()
    {
        Debug.Log("player profile reset.");
        playerProfile = new PlayerProfile();
        SavePlayerProfile();
    }
    //------------

    public static void CheckProfileStatus()
    {
        // Any null collection triggers a full reset. Otherwise each array is resized to match the
        // loaded data.
        if( playerProfile.spellLevels == null ||
            playerProfile.unlockedHeroes == null ||
            playerProfile.unlockedSpells == null ||
            playerProfile.spellUsage == null ||
            playerProfile.heroLevel == null)
        {
            // in case that the structure of PlayerProfile has change, reset it 
            ResetPlayerProfile();
        }
        else
        {           
            // contents of spellLevels should be the same length with spellinfos
            if (playerProfile.spellLevels.Length != spellInfos.Length)
            {
                // Array.Resize keeps existing entries, drops extras and fills new slots with 0.
                // For example, 5 saved levels against 7 spell infos adds two zeros.
                Array.Resize(ref playerProfile.spellLevels, spellInfos.Length);
            }

            // contents of spellUsage should be the same length with spellinfos
            if (playerProfile.spellUsage.Length != spellInfos.Length)
            {
                Array.Resize(ref playerProfile.spellUsage, spellInfos.Length);
            }

            // contents of questRating should be the same length with levelinfos
            if (playerProfile.questRating.Length != levelInfos.Length)
            {
                Array.Resize(ref playerProfile.questRating, levelInfos.Length);
            }

            // contents of heroLevel should be the same length with herolist
            if (playerProfile.heroLevel.Length != heroList.Count)
            {
                Array.Resize(ref playerProfile.heroLevel, heroList.Count);
            }

            // reset after-quest rating to -1
            for (int i = 0; i < playerProfile.questRating.Length; i++)
            {
                // Every quest above unlockedQuest is set to -1. For example, with unlockedQuest at
                // 3, ratings from index 4 onward become -1.
                if (i > playerProfile.unlockedQuest)
                {
                    playerProfile.questRating[i] = -1;
                }
            }
        }

        // Saves in both branches, so the reset or resized profile is written back.
        SavePlayerProfile();
    }

    /// <summary>
    /// A second Game (for example in a scene opened directly to play a level) is destroyed before
    /// anything runs, so the first instance stays the owner of all static state.
    /// </summary>
    void Awake () 
    {
        if(Game.inst != null)
        {
            // game state existed already
            // due to the existence of command-line argument "play a level"
            Destroy(gameObject);
            return;
        }
        else
        {
            inst = this;
        }
        // Kept across scene loads, so static state and the coroutines run on this instance survive
        // LoadStage.
        GameObject.DontDestroyOnLoad(this.gameObject);
        // Caps rendering at 60 frames per second.
        Application.targetFrameRate = 60;

        //init mask layer for loading scene etc.
        if(Game.maskLayer == null)
        {
            Game.maskLayer = ex2DRenderer.instance.CreateLayer("mask");
        }         
        // The mask layer also survives scene loads, so the loading overlay persists between
        // stages.
        DontDestroyOnLoad(Game.maskLayer.gameObject);

        // make sure our logical size will fit the device
        ResetCamera();

        // load loading screen
        Game.LoadLoadingScreen();

        //load resource
        Game.LoadResources();

        // load player profile
        Game.LoadPlayerProfile();

        // check player profile status
        Game.CheckProfileStatus();

        // load last played hero
        Game.currentHeroID = Game.playerProfile.currentHero;

        //init friend account
        if (Game.playerProfile.isNewAccount)
        {
            // Runs after CheckProfileStatus, so spellUsage already has one slot per spell info
            // when it is filled.
            InitNewAccount();
        }

        /**********initialize plugins**********/
        gameObject.AddComponent<KTPlay>();
        // KTPlayCtrl must already be a component on this GameObject; GetComponent does not create
        // it. ktplayEnabled stays false after Init.
        Game.ktPlayCtrl = gameObject.GetComponent<KTPlayCtrl>();
        Game.ktPlayCtrl.Init();
        Game.ktplayEnabled = false;


        // IAPCtrl must also already be on this GameObject before Init is called.
        Game.iapCtrl = gameObject.GetComponent<IAPCtrl>();
        Game.iapCtrl.Init();


        InitAD();
    }
    
    /// <summary>
    /// Start runs after Awake, so the entry stage loads only once data and profile are ready.
    /// </summary>
    void Start () 
    {
        Game.LoadStage(entryStage);
    }

    /// <summary>
    /// Resumes the saved game when continueInfo exists. Arcade restores difficulty. Quest uses
    /// levelInfos when the ID is in range and otherwise loads "EventLevel/" plus the ID. Other
    /// modes load nothing.
    /// </summary>
    public static void LoadRecoverStage()
    {
        if(Game.playerProfile.continueInfo != null)
        {
            GameMode mode = Game.playerProfile.continueInfo.mode;
            if (mode == GameMode.Arcade)
            {
                // start levels from arcadeInfos
                difficulty = Game.playerProfile.continueInfo.difficulty;
                LoadStage("ArcadeGame");
            }
            else if (mode == GameMode.Quest)
            {
                // start levels from levelinfos
                int levelID = Game.playerProfile.continueInfo.levelID;
                if(levelID < Game.levelInfos.Length)
                {   
                    currentLevel = Game.levelInfos[Game.playerProfile.continueInfo.levelID];
                }
                else
                {
                    currentLevel = Resources.Load<LevelInfo>("EventLevel/"+levelID);
                }

				LoadStage("CasualGame");
            }
        }
    }

    void InitAD()
    {
    }

    public static void PreloadAD()
    {
    }

    public static void ShowAD()
    {
    }

    /// <summary>
    /// Waits ten seconds, then dismisses any shown ad.
    /// </summary>
    IEnumerator DelayDismissAD()
    {
        yield return new WaitForSeconds(10.0f);
        DismissAD();
    }

    /// <summary>
    /// Acts only outside the editor and only when the profile's hasAD flag is set.
    /// </summary>
    public static void DismissAD()
    {
        if (!Application.isEditor && playerProfile.hasAD)
        {
            MIXAdapter.DismissMIX();
        }
    }

    public static void ShowWall()
    {
    }

    /// <summary>
    /// Aspect ratios of 0.7 or more use a fixed size of 480. Narrower screens get floor(640 /
    /// aspect / 2); for example, 720×1280 has aspect 0.5625, so 1137.8 / 2 floored gives 568. The
    /// mask layer is re-inserted at index 0 if the renderer no longer has it.
    /// </summary>
    public void ResetCamera()
    {
        float screenAspect = Screen.width/(float)Screen.height;
      
        // keep the horizontal size unchanged
        // keep vertical axis no less than orthogoraphicSize 480, which is 16:9
        if (screenAspect >= 0.7)
        {
            Camera.main.orthographicSize = 480;
        } 
        else
        {
            //zoom out when screen height is bigger
            float adjustedOrthographicSize = 640/screenAspect;
            Camera.main.orthographicSize = Mathf.FloorToInt(adjustedOrthographicSize/2);
        }

        if(!ex2DRenderer.instance.HasLayer(Game.maskLayer))
        {
            ex2DRenderer.instance.InsertLayer(0, maskLayer);
        }
    }
    
    /// <summary>
    /// When the app is paused mid-game, the live board is saved as continueInfo so LoadRecoverStage
    /// can resume it.
    /// </summary>
    void OnApplicationPause(bool _pause)
    {
        if(GameStage.inst != null && !GameStage.inst.IsGameOver())
        {
            Debug.Log ("saving current game state...");
            Game.SaveCurrentPattern();
        }
    }

    public static void NotificationMessage(string message, int hour, bool isRepeatDay)
    {
    }

    public static void NotificationMessage(string message, DateTime newDate, bool isRepeatDay)
    {
    }

    private void CleanNotification()
    {
    }

    /// <summary>
    /// The entry stage loads without any overlay. Other scenes fade in, load, collect garbage and
    /// unload unused assets, wait for Stage.initialized, pause 0.5 seconds, and fade out. Only
    /// after that is Stage.inst.Run called, so play begins once the overlay is gone.
    /// </summary>
    IEnumerator LoadStage_CO(string _sceneName)
    {
        if(_sceneName == entryStage)
        {
            yield return Application.LoadLevelAsync(_sceneName);
        }
        else
        {
            //start loading
            yield return StartCoroutine(Game.loading.Fade(true));

            // load stage
            yield return Application.LoadLevelAsync(_sceneName);
            
            //GC
            System.GC.Collect();
            yield return Resources.UnloadUnusedAssets();
            
            //wait for scene to be initialized 
            while(!Stage.initialized)
            {
                yield return null;
            }

            //pause a while
            yield return new WaitForSeconds(0.5f);
            
            //end loading
            yield return StartCoroutine(Game.loading.Fade(false));

            Stage.inst.Run();
        }
    }

    // new player will start with some coins
    void InitNewAccount()
    {
        // A new account starts with 100 gold, hero 0 and 2 uses of each spell. Clearing
        // isNewAccount makes this run once per profile.
        Game.GainGold(100);
        playerProfile.unlockedHeroes.Add(0);
        for (int i = 0; i < Game.spellInfos.Length; i++)
        {
            playerProfile.spellUsage[i] = 2;
        }
        playerProfile.isNewAccount = false;
        SavePlayerProfile();
    }

    public static void GainGold(int _gold)
    {
        playerProfile.gold += _gold;
        SavePlayerProfile();

        if(onUpdateCurrency != null)
        {
            onUpdateCurrency();
        }
    }

    /// <summary>
    /// Deducts only when enough gold exists, but saves and raises onUpdateCurrency either way. The
    /// return value reports whether gold was taken.
    /// </summary>
    public static bool SpendGold(int _gold)
    {
        bool success = false;
        
        if(playerProfile.gold >= _gold)
        {
            playerProfile.gold -= _gold;
            success = true;
        }
        else
        {
            Debug.Log("not enough gold!");
            success = false;
        }
        
        SavePlayerProfile();

        if(onUpdateCurrency != null)
        {
            onUpdateCurrency();
        }
        
        return success;
    }

    public static void GainDiamond(int _diamond)
    {
        playerProfile.diamond += _diamond;
        SavePlayerProfile();

        if(onUpdateCurrency != null)
        {
            onUpdateCurrency();
        }
    }

    /// <summary>
    /// Non-numeric counts are ignored and nothing is granted.
    /// </summary>
    public static void GainDiamondFromWall(string _count)
    {
        Debug.Log("Getting diamond from wall: "+_count);

        int diamond = 0;

        if(int.TryParse(_count, out diamond))
        {
            GainDiamond(diamond);
        }
    }

    /// <summary>
    /// Unlike SpendGold, this saves and notifies only when diamonds were actually deducted.
    /// </summary>
    public static bool SpendDiamond(int _diamond)
    {
        bool success = false;
        
        if(playerProfile.diamond >= _diamond)
        {
            playerProfile.diamond -= _diamond;
            success = true;
            SavePlayerProfile();

            if(onUpdateCurrency != null)
            {
                onUpdateCurrency();
            }
        }
        else
        {
            Debug.Log("not enough diamond!");
            success = false;
        }
        
        return success;
    }
    
    /// <summary>
    /// Returns early when the hero is already in the list, so it never stores duplicates.
    /// </summary>
    public static void UnlockHero(int _heroID)
    {
        if(playerProfile.unlockedHeroes.Contains(_heroID))
        {
            return;
        }

        playerProfile.unlockedHeroes.Add(_heroID);
        SavePlayerProfile();
    }

    /// <summary>
    /// Raises the level by one, capped at the hero's maxLevel. For example, a hero already at max 5
    /// stays at 5.
    /// </summary>
    public static void AddHeroLevel(int _heroID)
    {
        if(_heroID >= 0 && _heroID < Game.heroList.Count)
        {
            int oldLevel = playerProfile.heroLevel[_heroID];
            playerProfile.heroLevel[_heroID] = Mathf.Min(oldLevel+1, Game.heroList[_heroID].maxLevel);
            SavePlayerProfile();
        }
        else
        {
            Debug.Log("invalide heroID!");
        }
    }

    /// <summary>
    /// Spell levels are capped at 2 regardless of how many levels exist as assets.
    /// </summary>
    public static void AddSpellLevel(int _spellID)
    {
        if (_spellID >= 0 && _spellID < Game.spellInfos.Length)
        {
            int oldLevel = playerProfile.spellLevels[_spellID];
            playerProfile.spellLevels[_spellID] = Mathf.Min(oldLevel + 1, 2);
            SavePlayerProfile();
        }
        else
        {
            Debug.Log("invalide heroID!");
        }
    }

    public static void AddSpellUsageAll(int _usageAdd)
    {
        for (int i = 0; i < playerProfile.spellUsage.Length; i++)
        {
            playerProfile.spellUsage[i] += _usageAdd;
        }
        SavePlayerProfile();
    }

    public static void AddSpellUsage(int _spellID, int _usageAdd)
    {
        playerProfile.spellUsage[_spellID] += _usageAdd;
        SavePlayerProfile();
    }

    /// <summary>
    /// Decrements only when uses remain. It records the per-use cost as price divided by
    /// usagePerBuy; for example, price 30 with 3 uses per buy gives 10. The profile is saved either
    /// way.
    /// </summary>
    public static bool SpendSpellUsage(int _spellID)
    {
        bool success = false;
        if (playerProfile.spellUsage[_spellID] > 0)
        {
            playerProfile.spellUsage[_spellID] --;
            success = true;

            SpellInfo info = GetSpellInfoByID(_spellID);
            Metrics.CountSpellCost(((SpellType)_spellID).ToString(), 1, (double)info.price/info.usagePerBuy);
        }
        SavePlayerProfile();
        return success;
    }

    /// <summary>
    /// Keeps the best rating ever earned. IDs past the rating array are ignored without saving.
    /// </summary>
    public static void GainQuestRate(int _id, int _rate)
    {
        if(playerProfile.questRating.Length > _id)
        {
            playerProfile.questRating[_id] = Math.Max(_rate, playerProfile.questRating[_id]);
            playerProfile.UpdateStar();
            SavePlayerProfile();

            if (onUpdateCurrency != null)
            {
                onUpdateCurrency();
            }
        }
    }

    /// <summary>
    /// unlockedQuest only moves forward. IDs at or past the rating array length are rejected.
    /// </summary>
    public static void UnlockNewQuest(int _nextID)
    {
        if(_nextID >= playerProfile.questRating.Length)
        {
            Debug.Log("invalide quest id to unlock: "+_nextID);
            return;
        }
        playerProfile.unlockedQuest = Mathf.Max(playerProfile.unlockedQuest, _nextID);
        SavePlayerProfile();
    }

    /// <summary>
    /// Uses integer division of level plus one by 10; for example, 8 gives 0, 9 and 18 give 1, and
    /// 19 gives 2. The stored index only ever rises.
    /// </summary>
    public static void UnlockArcadeHeadStartIdx(int _levelReached)
    {
        int headStartIdx = 0;

        //1-10 -> 0 1-11->1
        headStartIdx = (_levelReached + 1)/10;

        if(headStartIdx > playerProfile.arcadeHeadstartIdx)
        {
            playerProfile.arcadeHeadstartIdx = headStartIdx;
            SavePlayerProfile();
        }
    }

    public static void PurchaseItem(PurchaseInfo _purchaseInfo)
    {
        iapCtrl.UniMessagePay(_purchaseInfo.uniPayAlias, _purchaseInfo.uniPayDesc);
    }

    /// <summary>
    /// In the editor, gift packs go through AutoPurchase instead of the payment message.
    /// </summary>
    public static void PurchaseItem(GiftPack _giftPack)
    {
        if (!Application.isEditor)
		    iapCtrl.UniMessagePay(_giftPack.uniPayAlias, _giftPack.uniPayDesc);
        else
            Game.iapCtrl.AutoPurchase((int)_giftPack.purchaseType);
    }

    public static void RestorePurchase()
    {
        iapCtrl.RestoreIAP();
    }

    /// <summary>
    /// Counts whole recovery periods since energyCheckTime and adds them. AddEnergy resets the
    /// check time to now, so if energy is still below max, it is moved back by the leftover. For
    /// example, 50 minutes elapsed adds 2 points and sets the check time to 10 minutes ago.
    /// </summary>
    public static void CheckEnergy()
    {
        TimeSpan span = DateTime.Now - new DateTime(playerProfile.energyCheckTime);
        int count = (int)(span.Ticks/recoverTimePerEnergy.Ticks);

        AddEnergy(count);

        if(playerProfile.energy < MaxEnergy)
        {
            long remainingTicks = span.Ticks - recoverTimePerEnergy.Ticks*count;
            DateTime newCheckTime = DateTime.Now - new TimeSpan(remainingTicks);
            
            playerProfile.energyCheckTime = newCheckTime.Ticks;
            SavePlayerProfile();
        }
    }

    /// <summary>
    /// Counts of zero or less are ignored. Energy is clamped to MaxEnergy, and the recovery timer
    /// restarts from now.
    /// </summary>
    public static void AddEnergy(int _count)
    {
        if(_count <= 0)
        {
            return;
        }

        int total = playerProfile.energy + _count;

        playerProfile.energy = Math.Min(MaxEnergy, total);

        playerProfile.energyCheckTime = DateTime.Now.Ticks;

        SavePlayerProfile();

        if(onUpdateCurrency != null)
        {
            onUpdateCurrency();
        }
    }

    /// <summary>
    /// Spending from full starts the recovery timer now, since no time accrues while energy is
    /// full. A spend larger than current energy changes nothing and returns false.
    /// </summary>
    public static bool SpendEnergy(int _count)
    {
        bool success = false;
        if(_count <= 0)
        {
            return false;
        }
        if (playerProfile.energy == MaxEnergy)
        {
            playerProfile.energyCheckTime = DateTime.Now.Ticks;
        }
        int left = playerProfile.energy - _count;
        
        if(left < 0)
        {
            success = false;
            Debug.Log("warning: spend more energy than what player has!");
        }
        else
        {
            playerProfile.energy = left;
            SavePlayerProfile();

            success = true;

            if (onUpdateCurrency != null)
            {
                onUpdateCurrency();
            }
        }
        return success;
    }

    /// <summary>
    /// Computes missing points × 1200 seconds minus time elapsed since the check. For example,
    /// energy 7 with 600 seconds elapsed gives 3 × 1200 − 600 = 3000.
    /// </summary>
    private int GetSecondsTillFullEnergy()
    {
        TimeSpan span = DateTime.Now - new DateTime(playerProfile.energyCheckTime);

        float secondsLeft = (Game.MaxEnergy - playerProfile.energy)*(float)recoverTimePerEnergy.TotalSeconds 
                            - (float)span.TotalSeconds;

        return Mathf.FloorToInt(secondsLeft);
    }

    /// <summary>
    /// Both versions must parse as integers, or the result is false. True only when the remote
    /// version is higher and the remote string is not the one the player chose to ignore.
    /// </summary>
    public static bool HasNewVersion()
    {
        string remoteConfigVersion = Metrics.GetOnlineConfigParamForKey("version");

        int remoteVersionNumber = 0;
        int localVersionNumber = 0;
        if (int.TryParse(remoteConfigVersion, out remoteVersionNumber) && 
            int.TryParse(Game.modeInfo.versionNumber, out localVersionNumber))
        {
            Debug.Log("localversion: " + localVersionNumber);
            Debug.Log("onlineVersion: " + remoteVersionNumber);

            if (localVersionNumber < remoteVersionNumber && remoteConfigVersion != playerProfile.ignoreUpdateVersion)
            {
                return true;
            }

            return false;
        }

        return false;
    }
}
