/*
 * Holds the setup for one quest level as a Unity asset: the goal and limit, score thresholds for
 * ratings, a board pattern, spawn and timing values, and relative weights for item, armor and ice
 * kinds. Its methods pack those weights into arrays, turn a total score into a rating, and build
 * goal text through Game.questMenuInfo.
 */
using UnityEngine;

public class LevelInfo : ScriptableObject
{
    public string levelName;
    public GoalType goalType;
    public TickType tickType;
    public exTextureInfo goalIcon;

    public int goalAmount;
    public int specificCoinLv;

    public int limitAmount;

    public int rank2Score;
    public int rank3Score;

    public int moveUpAmount;
    public int maxWoodBlocker;

    public BoardPattern pattern;

    public int spawnLessThan = 10;
    public int spawnStoppedWhenEmptyLessThan = 10;

    public int levelID = -1;
    public int tutorialID = -1;
    public int tipsID = -1;

    public float moveUpInterval = -1;
    public float dropDownInterval = -1;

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
    /// Order: coin levels 1 to 5 at indices 0 to 4, wood blocker at 5, mud at 6, the same as
    /// ArcadeInfo.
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

    /// <summary>
    /// Checks the higher threshold first. With rank2Score 1000 and rank3Score 2000, a score of 2500
    /// gives 2, 1500 gives 1 and 900 gives 0. PlayerProfile.UpdateStar adds one to each rating, so
    /// these count as three, two and one stars.
    /// </summary>
    public int GetRating(int _totalScore)
    {
        if(_totalScore >= rank3Score)
        {
            return 2;
        }
        else if(_totalScore >= rank2Score)
        {
            return 1;
        }

        return 0;
    }

    public string GetGoalDesc()
    {
        string goalDesc;
        // Only the two specific-coin goals pass specificCoinLv, which fills the [m] slot with a
        // coin color name.
        if(goalType == GoalType.SpawnSpecificCoin || goalType == GoalType.ClearSpecificCoin)
        {
            goalDesc = Game.questMenuInfo.MakeGoalDesc(goalType, goalAmount, specificCoinLv);
        }
        else
        {
            goalDesc = Game.questMenuInfo.MakeGoalDesc(goalType, goalAmount);
        }
        return goalDesc;
    }

    public string GetLevelName()
    {
        // Pads to two digits: levelID 7 gives quest07 and 12 gives quest12, while the default -1
        // gives quest-01.
        return "quest" + levelID.ToString("00");
    }
}
