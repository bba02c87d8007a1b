/*
 * Keeps a list of hero entries. Each entry has display text, an unlock price with its currency, a
 * maximum level and three spell slots.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class HeroEntry
{
    /// <summary>
    /// An entry that has not been filled in keeps Hero.MAX_COUNT, "Unknown" text and a price of -1.
    /// </summary>
    public Hero type = Hero.MAX_COUNT;
    public exTextureInfo portrait;
    public exTextureInfo icon;

    public string heroName = "Unknown";
    public string skillName = "Unknown";
    public string skillDesc = "Unknown";
    public int unlockPrice = -1;
    public CurrencyType currencyType;
    public SpellType[] spells = new SpellType[3];
    public int maxLevel;

    public HeroEntry()
    {
        // Fills all three spell slots with SpellType.None.
        for(int i = 0; i < spells.Length; ++i)
        {
            spells[i] = SpellType.None;
        }
    }
}

public class HeroList : ScriptableObject
{
    public List<HeroEntry> heroList = new List<HeroEntry>();
}
