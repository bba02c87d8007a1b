/*
 * Sets up one quest button on the quest select screen. Init resets animation and particle state,
 * then shows the quest as open or locked, with its number and stars; the newest unlocked quest
 * also floats and emits particles. A tap plays a sound, loads the quest into the quest info panel
 * and opens that panel, or first offers the starter pack. OnEnable replays the effects that Init
 * left switched on.
 */
using UnityEngine;

public class BtnQuestSel : MonoBehaviour {

	public exSprite bg;
	public exSpriteFont level;
	public exSprite[] stars;

	public exTextureInfo bgOnTI;
	public exTextureInfo bgOffTI;
	public exTextureInfo starOnTI;
	public exTextureInfo starOffTI;
	public Color colorLevelOff;

	public exSpriteFont rewardTxt;

	public exSprite diamondIcon;
	public exSprite energyIcon;

	public exSprite radialLight;

	public ParticleSystem newLevelPS;

	private exUIButton btn;
	private LevelInfo info;
	private System.Action<exUIEvent> onClick;

	private void Awake() {
		btn = GetComponent<exUIButton>();
	}

	/// <summary>
	/// Restarts looping effects whose on state (light enabled, particle object active) was kept
	/// while the object was disabled.
	/// </summary>
	private void OnEnable() {
		if (radialLight.enabled) {
			radialLight.animation.Play("lightRotate");
		}

		if (newLevelPS.gameObject.activeSelf) {
			bg.animation.Play("newLevelFloat");
			newLevelPS.Play();
		}
	}

	public void Init(LevelInfo _info, bool _locked) {
		info = _info;
		bg.animation.Stop();
		newLevelPS.gameObject.SetActive(false);
		radialLight.enabled = false;
		newLevelPS.Stop();

		if (!_locked) {
			bg.textureInfo = bgOnTI;
			btn.activeSelf = true;
			level.color = Color.white;
			if (_info.levelID == Game.playerProfile.unlockedQuest) {
				bg.animation.Play("newLevelFloat");
				newLevelPS.gameObject.SetActive(true);
				newLevelPS.Play();
			}
		} else {
			bg.textureInfo = bgOffTI;
			btn.activeSelf = false;
			level.color = colorLevelOff;
		}
		// Quest numbers are one-based and two-digit: levelID 4 shows "05".
		level.text = (_info.levelID + 1).ToString("00");

		for (int i = 0; i < stars.Length; ++i) {
			int rating = Game.GetQuestRating(_info.levelID);
			// Star i lights when rating >= i, so rating 1 lights stars 0 and 1.
			if (rating >= i) {
				stars[i].textureInfo = starOnTI;
			} else {
				stars[i].textureInfo = starOffTI;
			}
		}
		
		rewardTxt.gameObject.SetActive(false);

		// The listener of an earlier call is removed, so one tap acts once, for this quest.
		btn.RemoveEventListener("onClick", onClick, false);
		onClick = (_event) => {
			MainMenuStageAudioMng.inst.PlayBtnPressed();
			MainMenuStage.inst.ui.questInfoCtrl.InitQuest(_info);
			
			if (Game.shouldShowStarterPack()) {
				MainMenuStage.inst.ShowStarterPackBuy(MainMenuStageUI.PanelType.QuestInfo);
			} else {
				MainMenuStage.inst.ui.GoTo(MainMenuStageUI.PanelType.QuestInfo);
			}
		};
		btn.AddEventListener("onClick", onClick, false);
	}

	public void UpdateRewardIcon() {
		int rewardIndex = Game.unlockProgress.GetRewardIndexByQuestID(info.levelID);
		// Hides the reward text when the quest has no reward index (-1) or its index is below
		// rewardToGiveIndex.
		if (rewardIndex == -1 || rewardIndex < Game.playerProfile.rewardToGiveIndex) {
			rewardTxt.gameObject.SetActive(false);
		}
	}
}
