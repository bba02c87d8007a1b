/*
 * Shows one difficulty option from Game.modeInfo for the index headStartIdx and locks it when that
 * index is above the profile's arcadeHeadstartIdx; a click on an unlocked entry sets the start
 * level and difficulty, then hands itself to the panel controller.
 */
using UnityEngine;

public class DifficultyEntry : MonoBehaviour {
	public exUIButton btn;
	public exSpriteFont title;
	public exSpriteFont desc;
	public exSprite spLock;
	public exSprite icon;
	public exSprite spSelected;
	
	[System.NonSerialized]
	public int headStartIdx;
	
	private bool isLocked;
	private DifficultyPanelCtrl panelCtrl;
	
	public void Init(DifficultyPanelCtrl _panelCtrl,int _headStartIdx){
		panelCtrl = _panelCtrl;
		headStartIdx = _headStartIdx;
		GameModeInfo info = Game.modeInfo;
		title.text = info.difficultyStr[headStartIdx];
		desc.text = info.difficultyDesc[headStartIdx];
		icon.textureInfo = info.difficultyIcon[headStartIdx];
		
		// Indexes up to and including arcadeHeadstartIdx are open: with arcadeHeadstartIdx 1,
		// entries 0 and 1 unlock and entry 2 stays locked.
		if(_headStartIdx<=Game.playerProfile.arcadeHeadstartIdx){
			isLocked = false;
		}else{
			isLocked = true;
		}
		
		spLock.enabled = isLocked;
		btn.activeSelf = !isLocked;
		
		btn.AddEventListener("onClick",
			(_event)=>{
			if(!isLocked){
				MainMenuStageAudioMng.inst.PlayBtnPressed();
				// Each head-start step skips ten levels, so index 2 starts the arcade at level 20.
				Game.arcadeStartLevel = _headStartIdx*10;
				Game.startDifficulty = _headStartIdx;
				panelCtrl.OnDifficultySelect(this);
			}
		});
	}
	
	public void OnSelect(){
		spSelected.enabled = true;
	}
	
	public void OnDeselect(){
		spSelected.enabled = false;
	}
}
