/*
 * Runs the pre-game spell panel. Init attaches fade handlers to the exUIPanel, and every start of
 * a fade-in rebuilds one entry for each non-None spell of the current hero and resets the confirm
 * guard. Entries are stacked downward from initY under this transform and registered with the
 * panel, the UI manager and the stage UI layer. BuySpell trades gold for spell uses or routes to
 * the warning panel. Confirming spends one energy, then a coroutine fades a heart in, flies it to
 * heartDest and scales it before the arcade or casual stage loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EquipSpellPanelCtrl : MonoBehaviour {
	public GameObject spellEntryPrefab;
	public exSprite heartLose;
	public exTimebasedCurve heartXCurve;
	public exTimebasedCurve heartYCurve;
	
	public exTimebasedCurve alphaCurve;
	public exTimebasedCurve scaleCurve;
	public Transform heartDest;

	[System.NonSerialized]
	public MainMenuStageUI.PanelType backToPanel = MainMenuStageUI.PanelType.Prepare;
	
	/// <summary>
	/// Counts entries placed since the last clear; it picks the vertical slot of each new entry.
	/// </summary>
	private int spellCount = 0;
	private exSpriteColorController colorCtrl;
	private bool clicked = false;
	
	/// <summary>
	/// Local Y from which spell entries are stacked downward.
	/// </summary>
	private float initY = 220;
	
	private List<GameObject> spellList = new List<GameObject>();
	
	public void Init(){
		colorCtrl = GetComponent<exSpriteColorController>();
		if(colorCtrl){
			colorCtrl.RegisterAllChildren();
		}
		
		exUIPanel panel = GetComponent<exUIPanel>();
		if(panel){
			panel.AddEventListener("onFadeIn",
				(_event)=>{
					exUIRatioEvent ratioEvt = _event as exUIRatioEvent;
					// Slides in from x = -1000 to the origin as the fade ratio goes from 0 to 1.
					transform.position = Vector3.Lerp(new Vector3(-1000f,0,0),new Vector3(0f,0f,0f),ratioEvt.ratio);
			});
			panel.AddEventListener("onFadeOut",
				(_event)=>{
					exUIRatioEvent ratioEvt = _event as exUIRatioEvent;
					transform.position = Vector3.Lerp(new Vector3(0,0,0f),new Vector3(1000f,0f,0f),ratioEvt.ratio);
			});

			panel.AddEventListener("onStartFadeIn",
				(_event)=>{
					transform.position = Vector3.zero;
					InitSpellEntries();
					Metrics.PageBegin("EquipSpellPanel");
					// Re-arms OnConfirm, so each showing of the panel accepts one confirm.
					clicked = false;
			});
			panel.AddEventListener("onFinishFadeOut",
				(_event)=>{
					// Parks the panel off-screen at x = 2000 once it is hidden.
					transform.position = new Vector3(2000,0f,0f);
					Metrics.PageEnd("EquipSpellPanel");
			});
		}
		
		heartLose.enabled = false;
		colorCtrl.RegisterColor(gameObject);
	}
	
	private void InitSpellEntries(){
		// Destroys the previous showing's entries so the list follows the current hero.
		ClearSpells();
		HeroEntry heroEntry = Game.GetHeroEntry(Game.currentHeroID);
		for(int i=0;i<heroEntry.spells.Length;i++){		//using hero's spell instead of all spells
			SpellType spell = heroEntry.spells[i];
			if(spell == SpellType.None){
				continue;
			}
			AddSpell(spell);
		}
		// Registers the sprites of the newly created entries with the color controller.
		colorCtrl.RegisterColor(gameObject);
	}
	
	private void AddSpell(SpellType _spell){
		GameObject entry = Instantiate(spellEntryPrefab) as GameObject;
		SpellSelEntry spellSelEntry = entry.GetComponent<SpellSelEntry>();
		exUIControl uiControl = entry.GetComponent<exUIControl>();
		// Each slot is the control height plus a 10-unit gap. With height 60 and initY 220, entry
		// 0 centers at 220-0-35=185 and entry 1 at 220-70-35=115.
		float entryHeight = uiControl.height+10;
		float posY = initY - spellCount*entryHeight - entryHeight/2;

		spellSelEntry.transform.parent = transform;
		spellSelEntry.transform.localPosition = new Vector3(0,posY,spellSelEntry.transform.position.z);
		
		GetComponent<exUIPanel>().AddChild(uiControl);
		exUIMng.FindAndAddChild(uiControl);
		
		MainMenuStage.inst.uiLayer.Add(entry);
		
		spellList.Add(entry);
		spellCount++;
	}
	
	private void HideSpells(){
		for(int i=0;i<spellCount;i++){
			spellList[i].SetActive(false);
		}
	}
	
	private void ShowSpells(){
		for(int i=0;i<spellCount;i++){
			spellList[i].SetActive(true);
		}
	}
	
	private void ClearSpells(){
		for(int i=0;i<spellList.Count;i++){
			Destroy(spellList[i]);
		}
		spellList.Clear();
		spellCount = 0;
		// Drops color-controller references to sprites that no longer exist.
		colorCtrl.RemoveNullSprites();
	}
	
	public bool BuySpell(SpellInfo _info){
		int type = (int) _info.type;
		int price = Game.GetSpellPrice(type);
		int usagePerBuy = _info.usagePerBuy;
		bool success = false;
		// Gold is spent and usagePerBuy uses are added only when SpendGold succeeds; otherwise the
		// warning panel is set to not-enough-gold and shown, and false is returned.
		if(Game.SpendGold(price)){
			MainMenuStageAudioMng.inst.PlayPay();
			Game.AddSpellUsage(type,usagePerBuy);
			success = true;
		}else{
			success = false;
			MainMenuStage.inst.ui.warningCtrl.Refresh(WarningPanelCtrl.WarningType.NotEnoughGold,CurrencyType.Gold);
			MainMenuStage.inst.ui.GoTo(MainMenuStageUI.PanelType.Warning);
		}
		return success;
	}
	
	private void OnConfirm(exUIEvent _event){
		// Once clicked is set, further confirms are ignored until the next fade-in, whether or not
		// energy was spent. Without energy the buy-confirm panel opens instead of the game.
		if(!clicked){
			if(Game.SpendEnergy(1)){
				MainMenuStageAudioMng.inst.PlayConfirm();
				StartCoroutine(EnterGameWithEnergyLose());
			}else{
				MainMenuStage.inst.ui.GoTo(MainMenuStageUI.PanelType.BuyConfirm);
			}
			
			clicked=true;
		}
	}
	
	private void OnBack(exUIEvent _event){
		MainMenuStage.inst.ui.GoTo(backToPanel);
	}
	
	private IEnumerator EnterGameWithEnergyLose(){
		// Three phases run one after another, each yielding once per frame: fade heartLose's alpha
		// along alphaCurve, move it to heartDest, then scale it.
		alphaCurve.Start();
		heartLose.enabled = true;
		while(!alphaCurve.IsTimeUp()){
			float ratio = alphaCurve.Step();
			Color tempColor = heartLose.color;
			tempColor.a = ratio;
			heartLose.color = tempColor;
			yield return 0;
		}
		
		heartXCurve.Start();
		heartYCurve.Start();
		
		// Start position and distances are taken once, so each frame's position is the start plus
		// distance times the curve ratio, with X and Y easing separately.
		Vector2 heartOrigPos = heartLose.transform.position;
		
		float xDist = heartDest.position.x - heartLose.transform.position.x;
		float yDist = heartDest.position.y - heartLose.transform.position.y;
		// Only heartYCurve's timing ends the flight; the position is then snapped to heartDest so
		// it lands exactly there.
		while(!heartYCurve.IsTimeUp()){
			float ratioX = heartXCurve.Step();
			float ratioY = heartYCurve.Step();
			
			heartLose.transform.position = new Vector3(heartOrigPos.x+xDist*ratioX,heartOrigPos.y+yDist*ratioY,heartLose.transform.position.z);
			yield return 0;
		}
		heartLose.transform.position = heartDest.position;
		
		
		scaleCurve.Start();
		float origScale = heartLose.transform.localScale.x;
		while(!scaleCurve.IsTimeUp()){
			// Scale is the curve value times the starting x scale, applied to both x and y.
			float scale = origScale*scaleCurve.Step();
			heartLose.transform.localScale = new Vector3(scale,scale,1f);
			yield return 0;
		}
		
		if(Game.gameMode==GameMode.Arcade){
			Game.LoadStage("ArcadeGame");
		}else{
			Game.LoadStage("CasualGame");
		}
	}
}
