/*
 * Builds goal and limit text by filling placeholders in template strings, each chosen by its enum
 * value as the index: [n] takes the amount and [m] takes a coin color name.
 */
using UnityEngine;

public class QuestMenuInfo : ScriptableObject
{
    public string[] goalTypeDescStr;
    public string[] coinColorStr;

    public string[] tickTypeDesc;
    public exTextureInfo[] tickTypeIcon;

    /// <summary>
    /// Calls the two-argument version first, so [n] is filled before [m]. _specificCoinLevel
    /// indexes coinColorStr directly.
    /// </summary>
    public string MakeGoalDesc(GoalType _goal, int _amount, int _specificCoinLevel)
    {
        string desc = MakeGoalDesc(_goal, _amount);
        desc = desc.Replace("[m]", coinColorStr[_specificCoinLevel]);

        return desc;
    }

    public string MakeGoalDesc(GoalType _goal, int _amount)
    {
        return goalTypeDescStr[(int)_goal].Replace("[n]", _amount.ToString());
    }

    public string MakeLimitDesc(TickType _tickType, int _amount)
    {
        return tickTypeDesc[(int)_tickType].Replace("[n]", _amount.ToString());
    }
}
