/*
 * Shows one hero in a carousel with left and right buttons, lock state and price. Init fills the
 * text and portrait from the hero entry; an unlocked hero also becomes the current hero, while a
 * locked one is grayed out with its price and unlock button shown. A roll disables the pressed
 * button and fades and slides the portrait out. It then reinitializes with the neighboring hero
 * id, wrapping at the ends, notifies StartGamePanelCtrl, fades the portrait back in from the
 * opposite side and re-enables the button.
 */
using UnityEngine;
using System.Collections;

public class HeroSelEntry : MonoBehaviour {
	public exSpriteFont heroName;
	public exSpriteFont desc;
	public exSprite charPortrait;
	public exSpriteFont price;
	public exSprite currencyIcon;
	public exSprite splock;
	public exUIButton btnLeft;
	public exUIButton btnRight;
	public exUIButton btnUnlock;
	public exSpriteFont starterUnlock;
	public Color grayColor;
	
	[System.NonSerialized]
	public int currentStatus;
	
	[System.NonSerialized]
	public int heroID;
	
	private StartGamePanelCtrl panelCtrl;
	private exSpriteColorController colorCtrl;
	
	private void Awake(){
		colorCtrl = GetComponent<exSpriteColorController>();
	}
	
	public void Init(StartGamePanelCtrl _panelCtrl,int _heroID){
		panelCtrl = _panelCtrl;
		heroID = _heroID;
		HeroEntry entry = Game.GetHeroEntry(heroID);
		heroName.text = entry.heroName;
		desc.text = entry.skillDesc;
		charPortrait.textureInfo = entry.portrait;
		price.text = entry.unlockPrice.ToString();
		currencyIcon.textureInfo = MainMenuStage.inst.assetMng.GetCurrencyIcon(entry.currencyType);
		
		if(Game.isHeroUnlocked(heroID)){
			splock.enabled = false;
			charPortrait.color = Color.white;
			price.gameObject.SetActive(false);
			starterUnlock.enabled = false;
			btnUnlock.activeSelf = false;
			Game.SetCurrentHero(heroID);
		}else{
			splock.enabled = true;
			charPortrait.color = grayColor;
			price.gameObject.SetActive(true);
			starterUnlock.enabled = false;
			btnUnlock.activeSelf = true;
			
			// While locked, Eira shows a starter-unlock label in place of the price.
			if(heroID==(int)Hero.Eira){
				price.gameObject.SetActive(false);
				starterUnlock.enabled = true;
			}
		}
	}
	
	private void ChangeHero(int _newHeroID){
		// IDs wrap both ways: -1 becomes MAX_COUNT-1 and MAX_COUNT becomes 0, so with 4 heroes,
		// rolling left from 0 lands on 3.
		if(_newHeroID<0){
			_newHeroID = (int)Hero.MAX_COUNT - 1;
		}else if(_newHeroID>=(int)Hero.MAX_COUNT){
			_newHeroID = 0;
		}
		
		Init(panelCtrl,_newHeroID);
		panelCtrl.OnCharacterChange(_newHeroID);
	}
	
	private void OnRollLeft(exUIEvent _event){
		MainMenuStageAudioMng.inst.PlayBtnPressed();
		// The button stays disabled until its coroutine ends, so it cannot start overlapping
		// rolls.
		btnLeft.activeSelf = false;
		StartCoroutine(RollLeft_CO());
	}
	
	private IEnumerator RollLeft_CO(){
		yield return StartCoroutine(FadeOut_CO(false));
		
		ChangeHero(heroID-1);
		
		yield return StartCoroutine(FadeIn_CO(false));
		btnLeft.activeSelf = true;
	}
	
	private void OnRollRight(exUIEvent _event){
		MainMenuStageAudioMng.inst.PlayBtnPressed();
		btnRight.activeSelf = false;
		StartCoroutine(RollRight_CO());
	}
	
	private IEnumerator RollRight_CO(){
		yield return StartCoroutine(FadeOut_CO(true));
		
		ChangeHero(heroID+1);
		
		yield return StartCoroutine(FadeIn_CO(true));
		btnRight.activeSelf = true;
	}
	
	private void OnUnlock(exUIEvent _event){
		panelCtrl.OnUnlockHero(heroID);
	}
	
	private IEnumerator FadeIn_CO(bool _isRight){
		float timer = 0;
		float duration = 0.3f;
		
		// Rolling right brings the portrait in from x = -500 and fades it out toward +500; rolling
		// left is mirrored, so motion keeps one direction.
		int modDir = 1;
		if(_isRight){
			modDir = -1;
		}
		
		Vector3 startPos = new Vector3(modDir*500,charPortrait.transform.localPosition.y,0);
		Vector3 endPos = new Vector3(0,charPortrait.transform.localPosition.y,0);
		
		// The ratio rises from 0 as time adds up, and the last frame stops short of 1, so the
		// final color and position are set after the loop.
		while(timer<duration){
			float alpha = timer/duration;
			colorCtrl.color = new Color(1f,1f,1f,alpha);
			// Only the portrait's alpha changes and its RGB is kept, so a locked hero's gray tint
			// lasts through the fade.
			charPortrait.color = new Color(charPortrait.color.r,charPortrait.color.g,charPortrait.color.b,alpha);
			charPortrait.transform.localPosition = Vector3.Lerp(startPos,endPos,alpha);
			
			timer+=Time.deltaTime;
			yield return 0;
		}
		colorCtrl.color = Color.white;
		charPortrait.transform.localPosition = endPos;
	}
	
	private IEnumerator FadeOut_CO(bool _isRight){
		float timer = 0;
		float duration = 0.3f;
		
		int modDir = 1;
		if(!_isRight){
			modDir = -1;
		}
		
		Vector3 startPos = new Vector3(0,charPortrait.transform.localPosition.y,0);
		Vector3 endPos = new Vector3(modDir*500,charPortrait.transform.localPosition.y,0);
		
		while(timer<duration){
			float ratio = timer/duration;
			float alpha = 1-ratio;
			colorCtrl.color = new Color(1f,1f,1f,alpha);
			charPortrait.color = new Color(charPortrait.color.r,charPortrait.color.g,charPortrait.color.b,alpha);
			charPortrait.transform.localPosition = Vector3.Lerp(startPos,endPos,ratio);
			
			timer+=Time.deltaTime;
			yield return 0;
		}
		
		// Ends fully transparent, so the hero swap happens out of sight.
		colorCtrl.color = new Color(1f,1f,1f,0f);
		charPortrait.transform.localPosition = endPos;
	}
}
