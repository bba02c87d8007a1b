/*
 * Lets the player choose a start difficulty before an arcade run. Init hooks the fade slides and
 * metrics, and while the panel is shown it routes the device back action to the prepare panel.
 * InitEntries builds four entries from a prefab, stacked down a column, and selects the one stored
 * in Game.startDifficulty. Continue spends one energy and enters the game, or sends the player to
 * the energy shop set to return here. Three test handlers open fixed event levels in quest mode.
 */
using UnityEngine;
using System.Collections.Generic;

public class DifficultyPanelCtrl : MonoBehaviour {
	public GameObject difficultyEntryPrefab;
	public Transform heartDest;
	public Transform responsiveAnchor;

	private int elementCount;
	/// <summary>
	/// Entries are kept in creation order, so an entry's index equals its difficulty.
	/// </summary>
	private List<DifficultyEntry> elementList = new List<DifficultyEntry>(); // need to clear this during restart
	private bool clicked = false;
	private float initY = 180.0f;

	public void Init() {
		var spColorCtrl = GetComponent<exSpriteColorController>();
		if (spColorCtrl) {
			spColorCtrl.RegisterAllChildren();
		}
		
		var panel = GetComponent<exUIPanel>();
		if (panel) {
			panel.AddEventListener("onFadeIn",
				(evt) => {
					var ratioEvt = evt as exUIRatioEvent;
					transform.position = Vector3.Lerp(new Vector3(-1000,0,0), new Vector3(0,0,0), ratioEvt.ratio);
				}
				, false
				);
			
			panel.AddEventListener("onFadeOut",
				(evt) => {
					var ratioEvt = evt as exUIRatioEvent;
					transform.position = Vector3.Lerp(new Vector3(0,0,0), new Vector3(1000,0,0), ratioEvt.ratio);
				}
				, false
				);
			
			panel.AddEventListener("onStartFadeIn", 
				(evt) => { 
					transform.position = Vector3.zero; 
					Metrics.PageBegin("DifficultyPanel");
					// Subscribed on fade-in start and removed on fade-out finish, so back acts on
					// this panel while it is shown.
					MainMenuStage.inst.onNativeBack += OnNativeBack;
				}
				, false
				);
			
			panel.AddEventListener("onFinishFadeOut",
				(evt) => { 
					transform.position = new Vector3(2000,0,0); 
					Metrics.PageEnd("DifficultyPanel");
					MainMenuStage.inst.onNativeBack -= OnNativeBack;
				}
				, false
				);
		}
		InitEntries();
		spColorCtrl.RegisterColor(gameObject);
	}
	private void InitEntries() {
		elementCount = 0;
		elementList.Clear();
		
		for(int i = 0; i < 4; i ++) {
			AddEntry(i);
		}

		int difficulty = Game.startDifficulty;
		// Each difficulty starts ten levels further: difficulty 2 sets arcadeStartLevel 20.
		Game.arcadeStartLevel = difficulty * 10;
		// startDifficulty must be 0 to 3 to index the four entries.
		OnDifficultySelect(elementList[difficulty]);
	}

	private void AddEntry(int _headStartIdx) {
		GameObject entryObj = Instantiate(difficultyEntryPrefab) as GameObject;
		DifficultyEntry entry = entryObj.GetComponent<DifficultyEntry>();
		exUIControl uiControl = entryObj.GetComponentInChildren<exUIControl>();
		entry.Init(this, _headStartIdx);

		elementList.Add(entry);
		float interval = 140.0f;
		// Entries sit 140 apart, going down from y 180: 180, 40, -100, -240.
		float y = initY - elementCount * interval;
		entry.transform.parent = responsiveAnchor;
		// Keeps the entry's world z after reparenting.
		entry.transform.localPosition = new Vector3(0.0f, y, entry.transform.position.z);
		// Adds the entry's control as a child of this panel, and the object to the main menu UI
		// layer.
		GetComponent<exUIPanel>().AddChild(uiControl);
		MainMenuStage.inst.uiLayer.Add(entryObj);

		elementCount++;
	}

	public void OnDifficultySelect(DifficultyEntry _entry) {
		// Selects the matching entry and deselects every other one, so one stays selected.
		for (int i = 0; i < elementList.Count; i++) {
			if (elementList[i] == _entry) {
				elementList[i].OnSelect();
			} else {
				elementList[i].OnDeselect();
			}
		}
	}

	private void OnTest1(exUIEvent _event) {
		LevelInfo levelInfo = Resources.Load<LevelInfo>("EventLevel/1001");

		Game.gameMode = GameMode.Quest;
		MainMenuStage.inst.ui.questInfoCtrl.backToPanel = MainMenuStageUI.PanelType.Difficulty;
		MainMenuStage.inst.ui.questInfoCtrl.InitQuest(levelInfo);
		MainMenuStage.inst.ui.GoTo(MainMenuStageUI.PanelType.QuestInfo);
	}

	private void OnTest2(exUIEvent _event) {
		Game.gameMode = GameMode.Quest;
		LevelInfo levelInfo = Resources.Load<LevelInfo>("EventLevel/1002");
		MainMenuStage.inst.ui.questInfoCtrl.backToPanel = MainMenuStageUI.PanelType.Difficulty;
		MainMenuStage.inst.ui.questInfoCtrl.InitQuest(levelInfo);
		MainMenuStage.inst.ui.GoTo(MainMenuStageUI.PanelType.QuestInfo);
	}

	private void OnTest3(exUIEvent _event) {
		Game.gameMode = GameMode.Quest;
		LevelInfo levelInfo = Resources.Load<LevelInfo>("EventLevel/1003");
		MainMenuStage.inst.ui.questInfoCtrl.backToPanel = MainMenuStageUI.PanelType.Difficulty;
		MainMenuStage.inst.ui.questInfoCtrl.InitQuest(levelInfo);
		MainMenuStage.inst.ui.GoTo(MainMenuStageUI.PanelType.QuestInfo);
	}

	private void OnBack(exUIEvent _event) {
		MainMenuStage.inst.ui.GoTo(MainMenuStageUI.PanelType.Prepare);
	}

	private void OnNativeBack() {
		MainMenuStage.inst.ui.GoTo(MainMenuStageUI.PanelType.Prepare);
	}

	private void OnContinue(exUIEvent _event) {
		// clicked blocks repeat taps while the game is being entered. It resets only when energy
		// runs short, so the player can try again after buying.
		if(!clicked) {
			clicked = true;
			MainMenuStageAudioMng.inst.PlayConfirm();
			if (Game.SpendEnergy(1)) {
				MainMenuStageAudioMng.inst.PlayConfirm();
				MainMenuStage.inst.StartCoroutine(MainMenuStage.inst.EnterGameWithEnergyLose(heartDest));
			} else {
				clicked = false;
				MainMenuStage.inst.ui.buyConfirmCtrl.backToPanel = MainMenuStageUI.PanelType.Difficulty;
				MainMenuStage.inst.ui.GoTo(MainMenuStageUI.PanelType.BuyConfirm);
			}
		}
	}
}
