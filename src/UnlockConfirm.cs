/*
 * Shows the price and currency icon for unlocking a hero, and passes Confirm or Cancel to
 * StartGamePanelCtrl. The dialog's own buttons are enabled only after the fade-in completes and
 * disabled before the fade-out starts, so they cannot be pressed during either fade.
 */
using UnityEngine;
using System.Collections;

public class UnlockConfirm : MonoBehaviour {
	public exSpriteFont price;
	public exSprite currencyIcon;
	
	[System.NonSerialized] public int heroID;
	
	private StartGamePanelCtrl panelCtrl;
	private exSpriteColorController colorCtrl;
	
	private exUIButton[] btns;

	void Awake() {
		colorCtrl = GetComponent<exSpriteColorController>();
		btns = GetComponentsInChildren<exUIButton>();
	}
	
	public void Init(StartGamePanelCtrl _panelCtrl, int _heroID) {
		panelCtrl = _panelCtrl;
		heroID = _heroID;
		
		HeroEntry he = Game.GetHeroEntry(heroID);
		price.text = he.unlockPrice.ToString();   
		currencyIcon.textureInfo = MainMenuStage.inst.assetMng.GetCurrencyIcon(he.currencyType);
	}
	
	public IEnumerator FadeIn() {
		gameObject.SetActive(true);
		
		yield return MainMenuStage.inst.StartCoroutine(MainMenuStage.inst.FadeIn_CO(colorCtrl));
		
		MainMenuStage.inst.EnableButtons(true, btns);
	}
	
	public IEnumerator FadeOut() {
		MainMenuStage.inst.EnableButtons(false, btns);
		
		yield return MainMenuStage.inst.StartCoroutine(MainMenuStage.inst.FadeOut_CO(colorCtrl));
		
		gameObject.SetActive(false);
	}
	
	void OnConfirm(exUIEvent _event) {
		// The unlock is attempted before the dialog hides. If the currency is short, UnlockHero
		// has already navigated to the warning panel.
		panelCtrl.UnlockHero(heroID);
		panelCtrl.ShowConfirm(false);
	}
	
	void OnCancel(exUIEvent _event) {
		panelCtrl.ShowConfirm(false);
	}
}
