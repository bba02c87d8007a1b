/*
 * Runs the pre-game panel: it shows the hero selector with its spell slots, buys spell uses,
 * unlocks heroes with gold or diamonds, and starts Quest or Arcade mode. Init parks the panel out
 * of the world and builds the hero and spell entries. When the fade-in finishes, it rebuilds them
 * for curShowHeroID and attaches the native back handler, which the finished fade-out detaches.
 * The unlock dialog disables the panel's buttons while it is shown, and HideConfirm_CO re-enables
 * them after its fade-out.
 */
using UnityEngine;
using System.Collections;

public class StartGamePanelCtrl : MonoBehaviour {
	public HeroSelEntry heroSelEntry;
	public UnlockConfirm unlockConfirm;
	public SpellDisplay spellDisplay;
	public SpellSelEntry[] spells;
	public exSpriteFont txtNotice;
    public exUIButton btnStarterPack;
    public Animation btnQuestAnim;
    public Animation btnArcadeAnim;

	private exSpriteColorController colorCtrl;

	private int upgradeNotificationCount;
	
	private int curShowHeroID;

	private exUIButton[] btns;

	/// <summary>
	/// Reads the display object's active state, so it stays true until SpellDisplay.FadeOut has
	/// finished fading.
	/// </summary>
	public bool isShowingSpellDisplay {
		get { return spellDisplay.gameObject.activeSelf; }
	}

	public void Init() {
		colorCtrl = GetComponent<exSpriteColorController>();
		// The panel stays at outOfWorld until the fade-in finishes and moves it to the origin.
		transform.position = MainMenuStagePoolMng.outOfWorld;

		// The buttons are collected once; ShowConfirm and HideConfirm_CO switch this same set off
		// and on.
		btns = GetComponentsInChildren<exUIButton>();

		unlockConfirm.gameObject.SetActive(false);
		spellDisplay.gameObject.SetActive(false);

		if(colorCtrl) {
			colorCtrl.RegisterAllChildren();
		}

		exUIPanel uiPanel = GetComponent<exUIPanel>();
		if(uiPanel) {
			uiPanel.AddEventListener("onFadeIn", delegate(exUIEvent _event) {
				exUIRatioEvent ratioEvent = (exUIRatioEvent)_event;
				transform.position = Vector3.Lerp(new Vector3(-1000, 0, 0), new Vector3(0, 0, 0), ratioEvent.ratio);
			});
			uiPanel.AddEventListener("onFadeOut", delegate(exUIEvent _event) {
				exUIRatioEvent ratioEvent = (exUIRatioEvent)_event;
				transform.position = Vector3.Lerp(new Vector3(0, 0, 0), new Vector3(1000, 0, 0), ratioEvent.ratio);
			});

			uiPanel.AddEventListener("onStartFadeIn", delegate(exUIEvent _event) {
                // Hides the starter pack button once the profile owns the pack. No code here shows
                // it again.
                if(Game.playerProfile.gotStarterPack) {
                    btnStarterPack.gameObject.SetActive(false);
                }
			});

			uiPanel.AddEventListener("onFinishFadeIn", delegate(exUIEvent _event) {
				transform.position = Vector3.zero;

				// Rebuilds the entries for the hero last shown, which may differ from
				// Game.currentHeroID after OnCharacterChange.
				heroSelEntry.Init(this, curShowHeroID);
				InitSpells();
				
				MainMenuStage.inst.onNativeBack += OnNativeBack;

				Metrics.PageBegin("StartGamePanel");
			});
			
			uiPanel.AddEventListener("onFinishFadeOut", delegate(exUIEvent _event) {
				transform.position = new Vector3(2000, 0, 0);

                Metrics.PageEnd("StartGamePanel");
				
				MainMenuStage.inst.onNativeBack -= OnNativeBack;
			});
		}

		// Currency changes refresh the upgrade badge. The Unity null check in the handler skips
		// the update once this component has been destroyed.
		Game.onUpdateCurrency += OnUpdateNotificationCount;

		// InitHeroEntry must run first, because it sets curShowHeroID, which InitSpells reads.
		InitHeroEntry();
		InitSpells();
	}

	void InitHeroEntry() {
		heroSelEntry.Init(this, Game.currentHeroID);
		curShowHeroID = Game.currentHeroID;
	}

	void InitSpells() {
		HeroEntry he = Game.GetHeroEntry(curShowHeroID);
		for(int i = 0; i < spells.Length; i++) {
			// Slot i takes the hero's i-th spell, so the hero's spell list needs at least
			// spells.Length entries.
			spells[i].Init(this, (int)he.spells[i]);
		}
	}

	/// <summary>
	/// Changes only the displayed hero and its spells; Game.currentHeroID is untouched.
	/// </summary>
	public void OnCharacterChange(int _newID) {
		curShowHeroID = _newID;
		InitSpells();
	}
	
	public void OnUpdateNotificationCount() {
        if(this) {
		    upgradeNotificationCount = MainMenuStage.inst.ui.upgradeCtrl.GetNotificationNum();
		    UpdateTxtNoticeNumber(upgradeNotificationCount);
        }
	}
	
	private void UpdateTxtNoticeNumber(int _num) {
		// A count of zero hides the badge entirely instead of showing "0".
		if(_num == 0) {
			txtNotice.gameObject.SetActive(false);
		} else {
			txtNotice.text = _num.ToString();
			txtNotice.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// On success, the usage count grows by usagePerBuy; for example, 3 uses per buy add 3. On
	/// failure, the gold warning opens with Prepare as its return panel and the method returns
	/// false.
	/// </summary>
	public bool BuySpell(SpellInfo _info) {
		int index = (int)_info.type;
		int price = Game.GetSpellPrice(index);
		int unit = _info.usagePerBuy;
		bool success = false;

		if(Game.SpendGold(price)) {
			MainMenuStageAudioMng.inst.PlayPay();
			
			Game.AddSpellUsage(index, unit);
			
			success = true;
		} else {
			success = false;

			MainMenuStage.inst.ui.warningCtrl.backToPanel = MainMenuStageUI.PanelType.Prepare;
			MainMenuStage.inst.ui.warningCtrl.Refresh(WarningPanelCtrl.WarningType.NotEnoughGold, CurrencyType.Gold);
			MainMenuStage.inst.ui.GoTo(MainMenuStageUI.PanelType.Warning);
		}		
		
		return success;
	}
	
	public void UnlockHero(int _hero) {
		HeroEntry he = Game.GetHeroEntry(_hero);
		int price = he.unlockPrice;
		CurrencyType type = he.currencyType;                
		// Gold is spent with SpendGold, and any other currency type with SpendDiamond. Both
		// failure paths use the NotEnoughGold warning type and pass the actual currency.
		if(type == CurrencyType.Gold) {
			if(Game.SpendGold(price)) {
				MainMenuStageAudioMng.inst.PlayPay();
				
				Game.UnlockHero(_hero);
				// Re-initialising the hero entry shows the newly unlocked state, and
				// SetNeedNewUpgrade flags the upgrade panel.
				heroSelEntry.Init(this, _hero);
				
				MainMenuStage.inst.ui.upgradeCtrl.SetNeedNewUpgrade();

			} else {
				MainMenuStage.inst.ui.warningCtrl.backToPanel = MainMenuStageUI.PanelType.Prepare;
				MainMenuStage.inst.ui.warningCtrl.Refresh(WarningPanelCtrl.WarningType.NotEnoughGold, type);
	            MainMenuStage.inst.ui.GoTo(MainMenuStageUI.PanelType.Warning);
			}
		} else {
			if(Game.SpendDiamond(price)) {
				MainMenuStageAudioMng.inst.PlayPay();
				
				Game.UnlockHero(_hero);
				heroSelEntry.Init(this, _hero);
				
				MainMenuStage.inst.ui.upgradeCtrl.SetNeedNewUpgrade();
			} else {
				MainMenuStage.inst.ui.warningCtrl.backToPanel = MainMenuStageUI.PanelType.Prepare;
				MainMenuStage.inst.ui.warningCtrl.Refresh(WarningPanelCtrl.WarningType.NotEnoughGold, type);
	            MainMenuStage.inst.ui.GoTo(MainMenuStageUI.PanelType.Warning);
			}
		}
	}
	
	public void ShowConfirm(bool _show) {
		if(_show) {
			// Panel buttons are disabled before the dialog fades in, so the background cannot be
			// tapped while it is up.
			MainMenuStage.inst.EnableButtons(false, btns);
			MainMenuStage.inst.StartCoroutine(unlockConfirm.FadeIn());
		} else {
			MainMenuStage.inst.StartCoroutine(HideConfirm_CO());
		}
	}

	public void ShowSpellDisplay(bool _show, int _spellID) {
		if(_show) {
			spellDisplay.Init(_spellID);
			spellDisplay.FadeIn();
		} else {
			MainMenuStage.inst.StartCoroutine(spellDisplay.FadeOut());
		}
	}

	IEnumerator HideConfirm_CO() {
		yield return MainMenuStage.inst.StartCoroutine(unlockConfirm.FadeOut());
		
		// Buttons are re-enabled only after the fade-out completes. The hero entry is then
		// refreshed to reflect any unlock.
		MainMenuStage.inst.EnableButtons(true, btns);
		heroSelEntry.Init(this, curShowHeroID);
	}

    public void OnUnlockHero(int _heroID) {
        // Eira is obtained through the starter pack offer instead of the confirm dialog.
        if(_heroID == (int)Hero.Eira) {
            GiftPack pack = Game.GetGiftPack(Purchase.StarterPack);
            MainMenuStage.inst.ui.giftBuyCtrl.Refresh(pack);
            MainMenuStage.inst.ui.giftBuyCtrl.backToPanel = MainMenuStageUI.PanelType.Prepare;
		    MainMenuStage.inst.ui.GoTo(MainMenuStageUI.PanelType.GiftBuy);
        } else {
		    // The dialog is filled with the price and icon before it fades in.
		    unlockConfirm.Init(this, _heroID);
		    ShowConfirm(true);
        }
    }

    void OnUpgrade(exUIEvent _event) {
		MainMenuStage.inst.ui.GoTo(MainMenuStageUI.PanelType.Upgrade);
    }

	void OnArcadeMode(exUIEvent _event) {
		// The game mode is set before navigating, so the next panel sees the chosen mode.
		Game.gameMode = GameMode.Arcade;
		MainMenuStage.inst.ui.GoTo(MainMenuStageUI.PanelType.Difficulty);
	}

	void OnQuestMode(exUIEvent _event) {
		Game.gameMode = GameMode.Quest;
		MainMenuStage.inst.ui.GoTo(MainMenuStageUI.PanelType.QuestSel);
	}
	
	void OnLeaderboard(exUIEvent _event) {
        MainMenuStage.inst.ui.GoTo(MainMenuStageUI.PanelType.Leaderboard);
    }
    
    void OnStarterPackBuy(exUIEvent _event) {
        GiftPack pack = Game.GetGiftPack(Purchase.StarterPack);
        MainMenuStage.inst.ui.giftBuyCtrl.Refresh(pack);
        MainMenuStage.inst.ui.giftBuyCtrl.backToPanel = MainMenuStageUI.PanelType.Prepare;
		MainMenuStage.inst.ui.GoTo(MainMenuStageUI.PanelType.GiftBuy);
    }

	void OnNativeBack() {
		// Native back from this panel goes to Home, while the quest selection panel's back leads
		// here.
		MainMenuStage.inst.ui.GoTo(MainMenuStageUI.PanelType.Home);
	}
}
