/*
 * Builds and keeps a scrolling list of upgrade entries. Init hooks the panel's fade events and
 * fills the list once. A later fade-in rebuilds the list only when SetNeedNewUpgrade was called
 * since the last rebuild. Entries come from a prefab and stack downward under the scroll view's
 * content anchor. Each is also registered with clipping, the UI manager and the stage's UI layer.
 * GetNotificationNum counts the entries whose upgrade can currently be afforded.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Controller for the upgrade panel. Takes care of upgrade entries scrolling and refreshing.
/// </summary>
public class UpgradePanelCtrl : MonoBehaviour {
	public exTextureInfo btnBGCurrent;
	public exTextureInfo btnBGNormal;

	public GameObject upgradeEntryPrefab;

	exUIScrollView scrollView;
	exClipping clipping;
	exSpriteColorController colorCtrl;

	[System.NonSerialized] public MainMenuStageUI.PanelType backToPanel = MainMenuStageUI.PanelType.Prepare;

	// runtime vars
	List<GameObject> upgradeList = new List<GameObject>();
	/// <summary>
	/// Number of live entries, and the slot index AddUpgrade gives the next entry.
	/// </summary>
	int upgradeCount = 0;
	/// <summary>
	/// Row pitch of the last entry added, used to size the scroll content.
	/// </summary>
	float upgradeHeight = 0;
	/// <summary>
	/// Set by SetNeedNewUpgrade and cleared by the next rebuild at fade-in start.
	/// </summary>
	bool needAddNewUpgrade = false;

	void Awake() {
		scrollView = GetComponentInChildren<exUIScrollView>();
		clipping = GetComponentInChildren<exClipping>();

		colorCtrl = GetComponent<exSpriteColorController>();
    }

    public void Init() {
		// Parked out of the world until the first fade-in.
		transform.position = MainMenuStagePoolMng.outOfWorld;

		if (colorCtrl)
			colorCtrl.RegisterAllChildren();

		exUIPanel panel = GetComponent<exUIPanel>();
		if (panel) {
			panel.AddEventListener("onStartFadeIn", delegate(exUIEvent _event) {
				RefreshUpgrades();
			});
			panel.AddEventListener("onFadeIn", delegate(exUIEvent _event) {
				exUIRatioEvent e = _event as exUIRatioEvent;
				// Slides in from x -1000 to 0 as ratio goes from 0 to 1, so at ratio 0.5 x is
				// -500.
				transform.position = Vector3.Lerp(new Vector3(-1000, 0, 0), new Vector3(0, 0, 0), e.ratio);
			});
			panel.AddEventListener("onFadeOut", delegate(exUIEvent _event) {
				exUIRatioEvent e = _event as exUIRatioEvent;
				// Slides out to the right, from 0 to x 1000.
				transform.position = Vector3.Lerp(new Vector3(0, 0, 0), new Vector3(1000, 0, 0), e.ratio);
			});
			panel.AddEventListener("onFinishFadeIn", delegate(exUIEvent _event) {
				transform.position = Vector3.zero;
                Metrics.PageBegin("UpgradePanel");
                // Native back is hooked only while the panel is fully shown and unhooked after
                // fade-out, so each show adds exactly one handler.
                MainMenuStage.inst.onNativeBack += OnNativeBack;
			});
			panel.AddEventListener("onFinishFadeOut", delegate(exUIEvent _event) {
				transform.position = new Vector3(2000, 0, 0);
                Metrics.PageEnd("UpgradePanel");
                MainMenuStage.inst.onNativeBack -= OnNativeBack;
			});
		}

		InitUpgradeEntries();
	}

	public void SetNeedNewUpgrade() {
		needAddNewUpgrade = true;
	}

	void InitUpgradeEntries() {
        upgradeCount = 0;

        for (int i = 0; i < Game.upgradeInfos.Length; i++) {
            UpgradeInfo info = Game.upgradeInfos[i];
            // Hero upgrades are listed only for unlocked heroes, and spell upgrades only when
            // unlocked; other types are always listed.
            if (info.type == UpgradeType.HeroUpgrade && !Game.isHeroUnlocked(info.id))
                continue;
            
            if (info.type == UpgradeType.SpellUpgrade && !Game.isSpellUpgradeUnlocked((SpellType)info.id))
                continue;

            AddUpgrade(Game.upgradeInfos[i]);
        }

        // Room is left for one extra row to cover the 30-unit top margin. With 5 entries at pitch
        // 110 the height is 660.
        scrollView.contentSize = new Vector2(640, (upgradeCount+1) * upgradeHeight);

        colorCtrl.RegisterColor(gameObject);

        // Tells the prepare panel to update its notification count after the entries change.
        if (MainMenuStage.inst.ui.prepareCtrl)
            MainMenuStage.inst.ui.prepareCtrl.OnUpdateNotificationCount();
	}

	void AddUpgrade(UpgradeInfo _info) {
		GameObject go = Instantiate(upgradeEntryPrefab) as GameObject;
		UpgradeEntry entry = go.GetComponent<UpgradeEntry>();
		exUIControl entryControl = go.GetComponent<exUIControl>();
		entry.Init(_info);

		// Adds 10 units of spacing between rows.
		float height = entryControl.height+10;
		// Rows start 30 below the top and are centred in their slot. With entryControl.height 100,
		// height is 110, so the first row is at -85 and the second at -195.
		float y = -30 - upgradeCount * height - height/2;
		upgradeHeight = height;

		entry.transform.parent = scrollView.contentAnchor.transform;
		// The position is local to the content anchor so rows scroll with it, while z is taken
		// from the entry's world z.
		entry.transform.localPosition = new Vector3(0, y, entry.transform.position.z);

		clipping.Add(go);
		scrollView.AddChild(entryControl);

        exUIMng.FindAndAddChild(entryControl);

        MainMenuStage.inst.uiLayer.Add(go);
        // upgradeList must stay in step with upgradeCount, because ClearUpgrades destroys entries
        // by that count.
        upgradeList.Add(go);

		upgradeCount++;
	}

	void ClearUpgrades() {
		for (int i = 0; i < upgradeCount; i++) {
			Destroy(upgradeList[i]);
		}
		upgradeList.Clear();
		upgradeCount = 0;
	}

	void RefreshUpgrades() {
		// Without the flag, reopening the panel keeps the existing entries.
		if (needAddNewUpgrade) {
			ClearUpgrades();
			InitUpgradeEntries();
			needAddNewUpgrade = false;
		}
	}

    public int GetNotificationNum() {
        int count = 0;
        for (int i = 0; i < upgradeList.Count; i++) {
            UpgradeEntry entry = upgradeList[i].GetComponent<UpgradeEntry>();
            if (entry.CanAffordUpgrade()) {
                count++;
            }
        }

        return count;
    }

	void OnBack(exUIEvent _event) {
        MainMenuStage.inst.ui.GoTo(MainMenuStageUI.PanelType.Prepare);
	}

	void OnNativeBack() {
        MainMenuStage.inst.ui.GoTo(MainMenuStageUI.PanelType.Prepare);
	}
}
