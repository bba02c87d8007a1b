/*
 * Holds two lists as a Unity asset: star counts paired with quest ids, and per-quest rewards of
 * energy and diamonds. GetRewardIndexByQuestID finds where a quest's reward sits in the reward
 * list.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnlockProgress : ScriptableObject
{
    [System.Serializable]
    public class UnlockPair
    {
        public int star;

        public int questID;

        public UnlockPair(int _star, int _questID)
        {
            star = _star;
            questID = _questID;
        }
    }

    [System.Serializable]
    public class RewardPair
    {
        public int questID;
        public int energy;
        public int diamond;

        public RewardPair(int _questID, int _energy, int _diamond)
        {
            questID = _questID;
            energy = _energy;
            diamond = _diamond;
        }
    }

    public List<UnlockPair> unlockList = new List<UnlockPair>();

    //Reward list
    public List<RewardPair> rewardList = new List<RewardPair>();
    //Get the reward index by quest id
    public int GetRewardIndexByQuestID(int _questID)
    {
        // Returns -1 both for a quest id of -1 and when no entry matches. If two entries share a
        // quest id, the first match wins.
        int result = -1;
        if(_questID == -1)
        {
            return result;
        }
        for(int i = 0; i < rewardList.Count; ++i)
        {
            var reward = rewardList[i];
            if(_questID == reward.questID)
            {
                result = i;
                break;
            }
        }
        return result;
    }
}
