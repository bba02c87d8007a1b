/*
 * Builds a vertically scrolling quest map and slides it in and out with its panel's fade events.
 * Init hooks those fade handlers and collects marker sprites named "001", "002"… under locRoot,
 * then calls InitLevels. InitLevels creates one button per entry in Game.levelInfos, each placed
 * on the next marker in turn, and adds a blocker after every ninth level. A blocker's result locks
 * all later levels until the next blocker replaces that result. Scrolling moves the clouds by
 * cloudScrollRatio for a parallax effect, and ClearLevel removes every button it created.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class QuestSelPanelCtrl : MonoBehaviour {
	public GameObject btnQuestPrefab;
	public Transform locRoot;
	public QuestBlocker[] blockers;
    public Transform clouds;
    public float cloudScrollRatio;

	private exUIScrollView scrollView;
	private exSpriteColorController colorCtrl;
	private List<exSprite> levelLocs = new List<exSprite>();
	private List<GameObject> elementList = new List<GameObject>();
	private float curY = 100f;
	[NonSerialized] public MainMenuStageUI.PanelType backToPanel;
	private int elementCount;
	private bool followingLocked = false;
	
	void Awake() {
		scrollView = GetComponentInChildren<exUIScrollView>();
		scrollView.AddEventListener("onScroll", delegate(exUIEvent _event) {
            // Only the clouds' y follows the scroll, scaled by the ratio. For example, an offset
            // of 200 and a ratio of 0.5 put the clouds at y 100.
            clouds.position = new Vector3(clouds.position.x, scrollView.scrollOffset.y*cloudScrollRatio, 0f);
		});

		colorCtrl = GetComponent<exSpriteColorController>();
	}
	
	public void Init() {
		if(colorCtrl) {
			colorCtrl.RegisterAllChildren();
		}
		
		exUIPanel uiPanel = GetComponent<exUIPanel>();
		if(uiPanel) {
			uiPanel.AddEventListener("onFadeIn", delegate(exUIEvent _event) {
				exUIRatioEvent ratioEvent = (exUIRatioEvent)_event;
				// Slides the panel in from x −1000; a ratio of 0.5 places it at x −500.
				transform.position = Vector3.Lerp(new Vector3(-1000, 0, 0), new Vector3(0, 0, 0), ratioEvent.ratio);
			});
			uiPanel.AddEventListener("onFadeOut", delegate(exUIEvent _event) {
				exUIRatioEvent ratioEvent = (exUIRatioEvent)_event;
				transform.position = Vector3.Lerp(new Vector3(0, 0, 0), new Vector3(1000, 0, 0), ratioEvent.ratio);
			});
			
			uiPanel.AddEventListener("onStartFadeIn", delegate(exUIEvent _event) {
				// Snaps to the origin before the slide starts, so a panel parked at x 2000 starts
				// from a known point.
				transform.position = Vector3.zero;
				
				Metrics.PageBegin("QuestSel");
				
				// The native back handler is attached here and detached when the fade-out
				// finishes, so it only acts while the panel is on screen.
				MainMenuStage.inst.onNativeBack += OnNativeBack;
			});
			
			uiPanel.AddEventListener("onFinishFadeOut", delegate(exUIEvent _event) {
				// Parks the panel at x 2000, outside the −1000..1000 slide range.
				transform.position = new Vector3(2000, 0, 0);

                Metrics.PageEnd("QuestSel");
				
				MainMenuStage.inst.onNativeBack -= OnNativeBack;
			});
		}

		for(int i = 0; i < Game.levelInfos.Length; i++) {
			// Marker names are the 1-based index padded to three digits, so i = 0 looks for "001".
			// Levels with no marker add nothing to levelLocs.
			Transform loc = locRoot.Find((i + 1).ToString("000"));
			if(loc != null) {
				exSprite levelLoc = loc.GetComponent<exSprite>();
				levelLocs.Add(levelLoc);
				// The marker sprite is hidden; only its position is used later.
				levelLoc.enabled = false;
			}
		}

		InitLevels();
	}
	
	public void InitLevels() {
		elementCount = 0;
		followingLocked = false;

        for( int i = 0;i<Game.levelInfos.Length;i++) 
        {
            LevelInfo info = Game.levelInfos[i];
            // A level is blocked when the player's unlocked quest is below its ID, or when the
            // last blocker locked everything after it. For example, with unlockedQuest 5, level 6
            // is blocked.
            bool blocked = (Game.playerProfile.unlockedQuest < info.levelID) || followingLocked;
            if (Game.isUnitTest) {
                blocked = false;
            }
            AddLevel(info, blocked); 

            // i % 9 == 8 fires after levels 9, 18, …, and i / 9 gives the blocker index 0, 1, …. A
            // blocker is only added while unlockList has an entry for that index.
            if (i % 9 == 8 && Game.unlockProgress.unlockList.Count > i/9)
			        		followingLocked = AddBlocker(i/9);
		}

        colorCtrl.RegisterColor(gameObject);

		// Restores the scroll position stored in Game.questScrollOffset.
		scrollView.Scroll(Game.questScrollOffset);
	}
	
	/// <summary>
	/// Only zeroes the placement counter. The buttons, elementList and content size stay as they
	/// are.
	/// </summary>
	public void Reset() {
		elementCount = 0;
	}
	
	
	/// <summary>
	/// Markers are consumed in order by elementCount, so levelLocs must hold at least as many
	/// entries as the levels added.
	/// </summary>
	void AddLevel(LevelInfo _info, bool _blocked) {
		GameObject btn = Instantiate(btnQuestPrefab) as GameObject;
		BtnQuestSel btnQuest = btn.GetComponent<BtnQuestSel>();
		exUIControl control = btn.GetComponent<exUIControl>();
			
		btnQuest.Init(_info, _blocked);

		Vector2 btnSize = new Vector2(control.width, control.height);
		btnQuest.transform.parent = scrollView.contentAnchor.transform;
        // The content height follows the last level added. For example, a marker at y 1200 and a
        // 100-high button give curY 1300, which makes the content 1700 high and 640 wide.
        curY = levelLocs[elementCount].transform.localPosition.y + btnSize.y;
		btnQuest.transform.position = levelLocs[elementCount].transform.position;
		scrollView.contentSize = new Vector2(640f, curY + 400f);
        
		MainMenuStage.inst.uiLayer.Add(btn);
		scrollView.AddChild(control);
		elementList.Add(btn);
        
        ++elementCount;
	}

	bool AddBlocker(int _index) {
		return blockers[_index].Init(_index);
	}

	void UpdateLevelReward() {
		for(int i = 0; i < elementList.Count; i++) {
			BtnQuestSel btnSel = elementList[i].GetComponent<BtnQuestSel>();
			btnSel.UpdateRewardIcon();
		}
	}
	
	/// <summary>
	/// Each button is detached from the scroll view before it is destroyed, and the counters are
	/// reset so InitLevels can rebuild from the first marker.
	/// </summary>
	void ClearLevel() {
		for(int i = 0; i < elementList.Count; i++) {
			GameObject go = elementList[i];
			scrollView.RemoveChild(go.GetComponent<exUIControl>());
			Destroy(go);
		}
		elementList.Clear();
		elementCount = 0;
		curY = 0f;
		colorCtrl.UnregisterColor(gameObject);
	}
	
	public void OnBack(exUIEvent _event) {
		MainMenuStage.inst.ui.GoTo(MainMenuStageUI.PanelType.Prepare);
	}

	void OnNativeBack() {
		MainMenuStage.inst.ui.GoTo(MainMenuStageUI.PanelType.Prepare);
	}

    public Vector2 GetScrollOffset() {
        return scrollView.scrollOffset;
    }
}
