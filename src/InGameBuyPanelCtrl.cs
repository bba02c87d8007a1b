/*
 * Offers a diamond pack that is big enough to pay for a revive the player cannot afford. On
 * fade-in it picks the first pack, in enum order from SmallDiamond to MegaDiamond, whose amount
 * plus gift plus the current balance reaches the revive price. OnBuy sends that pack to
 * Game.PurchaseItem. OnPurchaseSuccessful returns to backToPanel, then spends the price and either
 * revives or cancels.
 */
using UnityEngine;

public class InGameBuyPanelCtrl : MonoBehaviour
{
	public exSpriteFont price;
	public exSpriteFont diamondAmount;
	
	[System.NonSerialized]
	public GameStageUI.PanelType backToPanel;

	int buyAmount;
	
	PurchaseInfo purchaseInfo;
	
	public void Init() {
		exUIPanel panel = GetComponent<exUIPanel>();
		if(panel) {
			panel.AddEventListener("onStartFadeIn", delegate(exUIEvent _event) {
				transform.position = Vector3.zero;
				ShowBuy();
			}, false);
			panel.AddEventListener("onFinishFadeIn", delegate(exUIEvent _event) {
			}, false);
			panel.AddEventListener("onFinishFadeOut", delegate(exUIEvent _event) {
				transform.position = new Vector3(2000f, 0f, 0f);
			}, false);
		}
	}
			
	void ShowBuy() {
		int revivePrice = GameStage.inst.reviveCtrl.GetRevivePrice();
		// If no pack is enough, the loop ends on MegaDiamond, so purchaseInfo is still set.
		for(int i = (int)Purchase.SmallDiamond; i <= (int)Purchase.MegaDiamond; i++) {
			purchaseInfo = Game.GetPurchaseInfo(i);
			if(purchaseInfo.amount + purchaseInfo.giftAmount + Game.playerProfile.diamond >= revivePrice) {
				break;
			}
		}
		
		price.text = GameStage.inst.assetMng.currencyTxt + purchaseInfo.price.ToString();
		buyAmount = purchaseInfo.amount;
		diamondAmount.text = buyAmount.ToString();
	}
	
	void LateUpdate() {
	}
	
	public void OnPurchaseSuccessful() {
		GameStage.inst.ui.GoTo(backToPanel);
		
		// The reset comes before the price is read, so the spend uses the price after the reset.
		GameStage.inst.reviveCtrl.Reset();
		
		int revivePrice = GameStage.inst.reviveCtrl.GetRevivePrice();
		if(Game.SpendDiamond(revivePrice)) {
			GameStage.inst.ReviveSuccess();
		} else {
			GameStage.inst.ReviveCancel();
		}
	}
	
	void OnBuy(exUIEvent _event) {
		Game.PurchaseItem(purchaseInfo);
	}
	
	void OnBack(exUIEvent _event) {
		GameStage.inst.ui.GoTo(backToPanel);
		GameStage.inst.ReviveCancel();
		GameStage.inst.reviveCtrl.Reset();
	}
}
