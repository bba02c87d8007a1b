using UnityEngine;

/// <summary>
/// One store product with its price, display text and icon.
/// </summary>
public class PurchaseInfo : ScriptableObject
{
    //Used for saving/loading
    public Purchase type;

    public int amount;
    public int giftAmount;
    public int price;

    //For unipay, should remain consistant
    public string productIdentifier;
    public string uniPayAlias;
    public string uniPayDesc;

    //For display
    public string itemName;
    public string desc;
    public exTextureInfo itemIcon;
}
