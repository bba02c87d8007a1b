/*
 * Shows a gift pack's name, description, item counts, price and currency icons, then buys it or
 * goes back on cancel. It serves both the main menu and the game stage, taking assets and
 * navigation from whichever stage instance exists, with the main menu checked first. When
 * isBuyPanel is set, Refresh picks a tall background for starter packs and a short one for other
 * packs, then places the title and bottom anchor from the new height.
 */
using UnityEngine;

public class GiftBuyPanelCtrl : MonoBehaviour {
	public exSpriteFont price;
	public exSpriteFont title;
	public exSpriteFont desc;
	public exSpriteFont itemCount1;
	public exSpriteFont itemCount2;
	public exSprite currencyIcon1;
	public exSprite currencyIcon2;
	public exSpriteFont spellTitle;
	public exSpriteFont charTitle;
	public exSprite charPortrait;
	public exSprite spbg;
	public bool isBuyPanel = true;
	
	public Transform botAnchor;
	public float bgBigHeight;
	public float bgSmallHeight;
	public float descSmallLocalY;
	
	private GiftPack giftPack;
	
	[System.NonSerialized]
	public MainMenuStageUI.PanelType backToPanel = MainMenuStageUI.PanelType.Home;
	
	public void Init(){
		exSpriteColorController colorCtrl = GetComponent<exSpriteColorController>();
		if(colorCtrl){
			colorCtrl.RegisterAllChildren();
		}
		
		exUIPanel panel = GetComponent<exUIPanel>();
		if(panel){
			panel.AddEventListener("onStartFadeIn",(_event)=>{
				transform.position = Vector3.zero;
				Metrics.PageBegin("GiftBuyPanel");
			});
			panel.AddEventListener("onFinishFadeOut",(_event)=>{
				transform.position = new Vector3(2000,0f,0f);
				Metrics.PageEnd("GiftBuyPanel");
			});
		}
	}
	
	public void Refresh(GiftPack _pack){
		giftPack = _pack;
		title.text = _pack.giftName;
		desc.text = _pack.desc;
		
		itemCount1.text = "x"+_pack.buyItemCount;
		itemCount2.text = "x"+_pack.freeItemCount;
		
		// If neither stage instance exists, price and icons keep their previous values.
		if(MainMenuStage.inst){
			price.text = MainMenuStage.inst.assetMng.currencyTxt + _pack.price;
			// Currency icon arrays are indexed by the integer value of the currency enum.
			currencyIcon1.textureInfo = MainMenuStage.inst.assetMng.currencyIcon[(int)_pack.buyCurrency];
			currencyIcon2.textureInfo = MainMenuStage.inst.assetMng.currencyIcon[(int)_pack.freeCurrency];
		}else if(GameStage.inst){
			price.text = GameStage.inst.assetMng.currencyTxt + _pack.price;
			currencyIcon1.textureInfo = GameStage.inst.assetMng.currencyIcon[(int)_pack.buyCurrency];
			currencyIcon2.textureInfo = GameStage.inst.assetMng.currencyIcon[(int)_pack.freeCurrency];
		}
		
		if(_pack.freeSpellCount>0){
			spellTitle.gameObject.SetActive(true);
		}else{
			spellTitle.gameObject.SetActive(false);
		}
		
		if(_pack.giveHero){
			charTitle.gameObject.SetActive(true);
		}else{
			charTitle.gameObject.SetActive(false);
		}
		
		// Only starter packs use the big layout.
		bool isBig = false;
		if(_pack.purchaseType==Purchase.StarterPack){
			isBig = true;
		}
		
		if(isBuyPanel){
			AdjustLayout(isBig);
		}
	}
	
	private void AdjustLayout(bool _isBig){
		charPortrait.enabled = _isBig;
		// The big layout shows the portrait, centers the description and tilts it 15 degrees; the
		// small layout moves it to descSmallLocalY with no rotation.
		if(_isBig){
			spbg.height = bgBigHeight;
			desc.transform.localPosition = Vector3.zero;
			desc.transform.eulerAngles = new Vector3(0f,0f,15f);
		}else{
			spbg.height = bgSmallHeight;
			desc.transform.localPosition = new Vector3(0f,descSmallLocalY,0f);
			desc.transform.eulerAngles = Vector3.zero;
		}
		
		// Both positions come from the background's center and height: with center y 0 and height
		// 400, the bottom anchor sits at -200 and the title at 200-60=140.
		float botAnchorY = spbg.transform.localPosition.y - spbg.height/2;
		float titleY = spbg.transform.localPosition.y + spbg.height/2 - 60;

		botAnchor.localPosition = new Vector3(0f,botAnchorY,0f);
		title.transform.localPosition = new Vector3(0f,titleY,0f);
	}
	
	private void OnBuy(exUIEvent _event){
		Game.PurchaseItem(giftPack);
	}
	
	/// <summary>
	/// In the game stage, cancel also ends the promotion and returns to the in-game UI; in the main
	/// menu it goes to backToPanel.
	/// </summary>
	private void OnCancel(exUIEvent _event){
		if(MainMenuStage.inst){
			MainMenuStage.inst.ui.GoTo(backToPanel);
		}else if(GameStage.inst){
			GameStage.inst.FinishPromote();
			GameStage.inst.ui.GoTo(GameStageUI.PanelType.InGame);
		}
	}
}
