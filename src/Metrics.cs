/*
 * Gives the game static hooks for reporting page views, online config lookups, payments, spell
 * costs and quest or arcade outcomes. As shown, most bodies are empty and
 * GetOnlineConfigParamForKey returns null. The two result methods only build a string dictionary
 * from their arguments. The MonoBehaviour keeps a static instance set by the first Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class Metrics : MonoBehaviour
{

    public static Metrics inst = null;

    public void Awake()
    {
        // The first instance to wake stays in inst. A later one returns early, leaves inst
        // unchanged and is not destroyed.
        if (inst != null)
        {
            return;
        }
        inst = this;
    }

    public static void Init()
    {
    }


    #region GameAnalytics


    void OnApplicationPause(bool _pause)
    {
    }
#endregion



    public static void PageBegin(string _pageName)
    {
    }

    public static void PageEnd(string _pageName)
    {
    }

    public static void UpdateOnlineConfig()
    {
    }

    public static string GetOnlineConfigParamForKey(string _key)
    {
        // Every key yields null, so callers must handle a missing value.
        return null;
    }




    public static void CountPaymentGold(double _cash, double _gold)
    {
    }
	
	
	public static void CountSpellCost(string _spellName, int _amount, double _price)
	{
	}

	
    public static void CountQuestStart(string _levelName)
    {
    }

    public static void CountQuestFinish(string _levelName)
    {
    }
    public static void CountQuestFailed(string _levelName)
    {
    }

    public static void CountArcadeResult(float _time, int _score, Hero _hero, int _heroLevel)
    {
        // Each argument is stored under a fixed key as its ToString text, with the hero through
        // Hero's own ToString.
        Dictionary<string, string> dict = new Dictionary<string, string>();
        dict["time"] = _time.ToString();
        dict["score"] = _score.ToString();
        dict["hero"] = _hero.ToString();
        dict["heroLv"] = _heroLevel.ToString();
    }

    public static void CountQuestResult(int _remain, int _score, Hero _hero, int _heroLevel, bool _win, int _rating)
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();
        dict["remainStep"] = _remain.ToString();
        dict["score"] = _score.ToString();
        dict["hero"] = _hero.ToString();
        dict["heroLv"] = _heroLevel.ToString();
        dict["rating"] = _rating.ToString();
        // The bool becomes the text "win" or "lose" under "result".
        if (_win) dict["result"] = "win";
        else dict["result"] = "lose";
    }
}
