/*
 * Lists gift packs as a Unity asset. Each pack gives what is bought, what comes free and how many
 * spells are added, along with its price, its text, and whether a hero is included.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class GiftPack
{
    public string giftName;

    public string uniPayAlias;
    public string uniPayDesc;
    public Purchase purchaseType;
    public int buyItemCount;
    public CurrencyType buyCurrency;
    public int freeItemCount;
    public CurrencyType freeCurrency;
    public int freeSpellCount;
    public int price;

    public string desc;

    public bool giveHero = false;
}

public class GiftPackInfo : ScriptableObject
{
    public List<GiftPack> giftList = new List<GiftPack>();
}
