/*
 * Describes one upgrade item as a Unity asset: its type, id, name, base price with a multiplier,
 * final price with its currency, text and icon.
 */
using UnityEngine;

public class UpgradeInfo : ScriptableObject
{
    public UpgradeType type;

    public int id;

    public string itemName;

    public int basePrice;

    public float priceMultiplier;

    public int finalPrice;
    public CurrencyType finalPriceCurrencyType;

    public string desc;

    public exTextureInfo icon;
}
