/*
 * Fills one shop row from the PurchaseInfo for the given ID and makes its button play a sound and
 * call Game.PurchaseItem.
 */
using UnityEngine;

public class ShopEntry : MonoBehaviour {
	public exSpriteFont itemName;
	public exSpriteFont giftNum;
	public exSpriteFont desc;
	public exSpriteFont price;
	public exSprite itemIcon;
	public exSprite currencyIcon;

	public exUIButton btn;

	public exTextureInfo goldTI;
	public exTextureInfo diamondTI;

	public GameObject giftGO;

	[System.NonSerialized] public PurchaseInfo purchaseInfo;

	public string currencyTxt;
	public string unitTxt;

	public void Init(int _purchaseID) {
		purchaseInfo = Game.GetPurchaseInfo(_purchaseID);

		price.text = currencyTxt + purchaseInfo.price.ToString();

		// An empty item name marks a currency pack. Such a row shows the base amount and the gift
		// amount with the unit text, plus a currency icon.
		if(string.IsNullOrEmpty(purchaseInfo.itemName)) {
			giftGO.SetActive(true);

			itemName.text = purchaseInfo.amount.ToString() + unitTxt;
			giftNum.text = purchaseInfo.giftAmount.ToString() + unitTxt;

			currencyIcon.enabled = true;
			// The icon choice depends on Purchase enum order: IDs up to MegaDiamond get the
			// diamond icon, and later IDs get the gold icon.
			if(_purchaseID <= (int)Purchase.MegaDiamond)
				currencyIcon.textureInfo = diamondTI;
			else
				currencyIcon.textureInfo = goldTI;
		} else {
			giftGO.SetActive(false);
			itemName.text = purchaseInfo.itemName;
			currencyIcon.enabled = false;
		}

		desc.text = purchaseInfo.desc;
		itemIcon.textureInfo = purchaseInfo.itemIcon;

        // Every Init call registers another click listener on the button.
        btn.AddEventListener("onClick", delegate(exUIEvent _event) {
			OnButtonPressed();
		});
	}

	void OnButtonPressed() {
        MainMenuStageAudioMng.inst.PlayBtnPressed();

		Game.PurchaseItem(purchaseInfo);
	}
}
