/*
 * Describes one spell as a Unity asset: its name, icon, level, price, uses per purchase, score
 * multiplier and an amount.
 */
using UnityEngine;

public class SpellInfo : ScriptableObject
{
    public string spellName;
    public string desc;
    public exTextureInfo spellIcon;
    public SpellType type;
    public int spellLevel;
    public int price;
    public int usagePerBuy;

    public float scoreMultiplier = 1.0f;

    public int amount = -1;
}
