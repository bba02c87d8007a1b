/*
 * Drives a two-tab screen in which hero selection and upgrades share one scroll view. Init builds
 * every hero row and every unlocked upgrade row, hooks the tab buttons and subscribes to currency
 * updates. RefreshButtons shows the current tab's rows, hides the other tab's rows, resizes the
 * scroll content and recounts the tab badges. Unlocking a hero sets needAddNewUpgrade, so the
 * upgrade rows are rebuilt the next time the upgrade tab opens. RefreshHeroStatus records
 * curHeroY, which the hero tab uses to scroll the current hero into view.
 */
using UnityEngine;
using System.Collections.Generic;
public class PrepareBattlePanelCtrl : MonoBehaviour
{	
	
	/// <summary>
	/// Tab index matches currentTab, where 0 is upgrades and 1 is heroes. titleStr is indexed the
	/// same way.
	/// </summary>
	public BtnPrepareTab[] btnTabs;
	
	public exSpriteFont txtTitle; 
	public string[] titleStr;
	public string[] btnTitleStr;
	public exTextureInfo[] btnIcon;
	public exTextureInfo btnBGCurrent;
	public exTextureInfo btnBGNormal;
	
	public GameObject heroEntryPrefab;
	public GameObject upgradeEntryPrefab;
	public GameObject spellEntryPrefab;
	
	/// <summary>
	/// heroHeight and upgradeHeight hold the per-row stride from the last row added and are used
	/// only to size the scroll content.
	/// </summary>
	int heroCount;
	int upgradeCount;
	float heroHeight;
	float upgradeHeight;
	bool needAddNewUpgrade;
	
	[System.NonSerialized]
	public int currentTab = 1;	//0: upgrade, 1: hero
	[System.NonSerialized]
	public MainMenuStageUI.PanelType backToPanel = MainMenuStageUI.PanelType.Home;

	List<GameObject> heroList = new List<GameObject>();
	List<GameObject> upgradeList = new List<GameObject>();
	int heroNotificationCount;
	int upgradeNotificationCount;
	
	/// <summary>
	/// Local y of the current hero's row. It keeps its last value if no unlocked current hero is
	/// found.
	/// </summary>
	float curHeroY;
	
	exUIScrollView scrollView;
	exClipping clipping;
	exSpriteColorController colorCtrl;
	
	void Awake()
	{
		scrollView = GetComponentInChildren<exUIScrollView>();
		clipping = GetComponentInChildren<exClipping>();
		colorCtrl = GetComponent<exSpriteColorController>();
	}
	
	/// <summary>
	/// Rows are built before the tabs are hooked, because RefreshButtons resizes content from the
	/// row counts and strides.
	/// </summary>
	public void Init()
	{
		transform.position = MainMenuStagePoolMng.outOfWorld;
		if(colorCtrl)
		{
			colorCtrl.RegisterAllChildren();
		}
		
		exUIPanel panel = GetComponent<exUIPanel>();
		if(panel)
		{
			panel.AddEventListener("onFadeIn", (_event) => {
				exUIRatioEvent e = _event as exUIRatioEvent;
				transform.position = Vector3.Lerp(new Vector3(-1000, 0), new Vector3(0, 0),
					e.ratio);
			});
			panel.AddEventListener("onFadeOut", (_event) => {
				exUIRatioEvent e = _event as exUIRatioEvent;
				transform.position = Vector3.Lerp(new Vector3(0, 0), new Vector3(1000, 0),
					e.ratio);
			});
			
			panel.AddEventListener("onFinishFadeIn", (_event) => {
				transform.position = Vector3.zero;
				Metrics.PageBegin("PrepareBattlePanel");
			});
			
			panel.AddEventListener("onFinishFadeOut", (_event) => {
				transform.position = new Vector3(2000, 0, 0);
				Metrics.PageEnd("PrepareBattlePanel");
			});
		}
		
		// OnUpdateNotificationCount checks `this`, so a call after this component is destroyed
		// does nothing.
		Game.onUpdateCurrency += OnUpdateNotificationCount;
		
		InitHeroEntries();
		InitUpgradeEntries();
		
		
		for(int i=0; i<btnTabs.Length; i++)
		{
			btnTabs[i].Init(this, i);
			// A for loop shares one variable across iterations, so the copy gives each click
			// handler its own tab index.
			int indexInClosure = i;
			btnTabs[i].GetComponent<exUIButton>().AddEventListener("onClick", (_event) => {
				OnTabSelect(indexInClosure);
			});
		}
		
		RefreshButtons();
		
	}
	
	/// <summary>
	/// Content height is heroCount times the stride. For example, 4 heroes of height 120 give a
	/// stride of 125 and a height of 500.
	/// </summary>
	void InitHeroEntries()
	{
		heroCount = 0;
		// One entry per hero id.
		for(int i=0; i<(int)Hero.MAX_COUNT; i++)
		{
			AddHero((Hero)i);
		}
		
		scrollView.contentSize = new Vector2(640, heroCount*heroHeight);
		RefreshHeroStatus();
		colorCtrl.RegisterColor(gameObject);
	}
	
	
	/// <summary>
	/// Row n is centred at -(n*h + h/2), so rows sit h apart, while heroHeight adds 5 for content
	/// sizing. With h 120, row 2 is centred at -300.
	/// </summary>
	void AddHero(Hero _hero)
	{
		GameObject go = Instantiate(heroEntryPrefab) as GameObject;
		HeroSelEntry entry = go.GetComponent<HeroSelEntry>();
		entry.heroID = (int)_hero;
		exUIControl entryControl = go.GetComponent<exUIControl>();
		
		float itemHeight = entryControl.height;
		float entryY = 0-heroCount*itemHeight
			-itemHeight/2;
		
		heroHeight = itemHeight+5;
		
       	/* Reposition the center */
       	entry.transform.parent = scrollView.contentAnchor.transform;
		entry.transform.localPosition = new Vector3(0, entryY, entry.transform.position.z);

        /* Hook up all of the entry widgets to the UI management */
		clipping.Add(go);
		
		scrollView.AddChild(entryControl);
		exUIMng.FindAndAddChild(entryControl);
		MainMenuStage.inst.uiLayer.Add(go);
		heroList.Add(go);
		
		heroCount++;
	}
	
	void HideHeroes()
	{
		for(int i=0; i<heroCount; i++)
		{
			heroList[i].SetActive(false);
		}
	}
	
	void ShowHeroes()
	{
		for(int i=0; i<heroCount; i++)
		{
			heroList[i].SetActive(true);
		}
	}
	
	/// <summary>
	/// Counts locked heroes the player can afford, for the hero tab badge, and records the y of the
	/// current hero if it is unlocked.
	/// </summary>
	void RefreshHeroStatus()
	{
		heroNotificationCount = 0;
		if(heroCount > 0)
		{
			for(int i=0; i<heroCount; i++)
			{
				HeroSelEntry entry = heroList[i].GetComponent<HeroSelEntry>();
				
				int heroID = entry.heroID;
				
				if(Game.isHeroUnlocked(heroID))
				{
					if(Game.currentHeroID == heroID)
					{
						curHeroY = entry.transform.localPosition.y;
					}
				}
				else if(Game.CanAffordHeroUnlock(heroID))
				{
					heroNotificationCount++;
				}
			}
		}
	}
	
	/// <summary>
	/// Hero upgrades for locked heroes and spell upgrades for locked spells get no row. Content is
	/// sized one row taller than the row count.
	/// </summary>
	void InitUpgradeEntries()
	{
		upgradeCount = 0;
		upgradeNotificationCount = 0;
		
		for(int i=0; i<Game.upgradeInfos.Length; i++)
		{
			UpgradeInfo info = Game.upgradeInfos[i];
			
			if(info.type == UpgradeType.HeroUpgrade)
			{
				if(!Game.isHeroUnlocked(info.id))
				{
					continue;
				}
			}
			if(info.type == UpgradeType.SpellUpgrade)
			{
				if(!Game.isSpellUpgradeUnlocked((SpellType)info.id))
				{
					continue;
				}
			}
			
			AddUpgrade(Game.upgradeInfos[i]);
		}
		
		scrollView.contentSize = new Vector2(640, (upgradeCount+1)*upgradeHeight);
		colorCtrl.RegisterColor(gameObject);
	}
	
	/// <summary>
	/// The stride is height plus 10, starting 30 below the top. With height 80, row 0 is centred at
	/// -75 and row 1 at -165.
	/// </summary>
	void AddUpgrade(UpgradeInfo _info)
	{
		GameObject go = Instantiate(upgradeEntryPrefab) as GameObject;
		UpgradeEntry entry = go.GetComponent<UpgradeEntry>();
		exUIControl entryControl = go.GetComponent<exUIControl>();
		
		entry.Init(_info);
		
		float itemHeight = entryControl.height+10;
		float entryY = -30-upgradeCount*itemHeight
			-itemHeight/2;
		
		upgradeHeight = itemHeight;
		
       	/* Reposition the center */
       	entry.transform.parent = scrollView.contentAnchor.transform;
		entry.transform.localPosition = new Vector3(0, entryY, entry.transform.position.z);

		/* Hook the widget to the clipping system */
		clipping.Add(go);
		
		/* Hook up the entry to the scrollview and the UI management */
		scrollView.AddChild(entryControl);
		exUIMng.FindAndAddChild(entryControl);
		MainMenuStage.inst.uiLayer.Add(go);
		upgradeList.Add(go);
		
		upgradeCount++;
	}
	
	void HideUpgrades()
	{
		for(int i=0; i<upgradeCount; i++)
		{
		
			upgradeList[i].SetActive(false);
		}
	}
	
	void ShowUpgrades()
	{
		for(int i=0; i<upgradeCount; i++)
		{
			upgradeList[i].SetActive(true);
		}
	}
	
	void ClearUpgrades()
	{
		for(int i=0; i<upgradeCount; i++)
		{
			Destroy(upgradeList[i]);
		}
		upgradeList.Clear();
		upgradeCount = 0;
	}
	
	/// <summary>
	/// A rebuild happens only after a hero unlock, so newly unlocked hero upgrades appear.
	/// </summary>
	void RefreshUpgrades()
	{
		if(needAddNewUpgrade)
		{
			ClearUpgrades();
			InitUpgradeEntries();
			needAddNewUpgrade = false;
		}
	}
	
	/// <summary>
	/// Gold heroes spend gold, and any other currency spends diamonds. On success it plays the pay
	/// sound, unlocks the hero and flags the upgrade rebuild. On failure the warning panel is set
	/// to return here. Hero status is recounted in both cases.
	/// </summary>
	public void UnlockHero(Hero _hero)
	{
		HeroEntry entry = Game.GetHeroEntry((int)_hero);
		int price = entry.unlockPrice;
		CurrencyType cType = entry.currencyType;
		if(cType == CurrencyType.Gold)
		{
			if(Game.SpendGold(price))
			{
				MainMenuStageAudioMng.inst.PlayPay();
			
				Game.UnlockHero((int)_hero);
				needAddNewUpgrade = true;
			}
			else
			{
				MainMenuStage.inst.ui.warningCtrl.backToPanel = MainMenuStageUI.PanelType.Prepare;
				MainMenuStage.inst.ui.warningCtrl.Refresh(WarningPanelCtrl.WarningType.NotEnoughGold, cType);
				MainMenuStage.inst.ui.GoTo(MainMenuStageUI.PanelType.Warning);
			}
		}
		else
		{
			if(Game.SpendDiamond(price))
			{
				MainMenuStageAudioMng.inst.PlayPay();
			
				Game.UnlockHero((int)_hero);
				needAddNewUpgrade = true;
			}
			else
			{
				MainMenuStage.inst.ui.warningCtrl.backToPanel = MainMenuStageUI.PanelType.Prepare;
				MainMenuStage.inst.ui.warningCtrl.Refresh(WarningPanelCtrl.WarningType.NotEnoughGold, cType);
				MainMenuStage.inst.ui.GoTo(MainMenuStageUI.PanelType.Warning);
			}
		}
		
		RefreshHeroStatus();
	}
	
	public void SelectHero(Hero _hero)
	{
		Game.SetCurrentHero((int)_hero);
		RefreshHeroStatus();
	}
	
	/// <summary>
	/// For the hero tab, the vector passed is the target -(curHeroY+170) minus the current
	/// scrollOffset.y. The upgrade tab passes minus the current offset.
	/// </summary>
	void OnTabSelect(int _tabid)
	{
		MainMenuStageAudioMng.inst.PlayTabSwitch();
		
		currentTab = _tabid;
		RefreshButtons();
		
		if(_tabid == 1)
		{
			scrollView.Scroll(new Vector2(0, -(curHeroY+170)-scrollView.scrollOffset.y));
		}
		else 
		{
			scrollView.Scroll(new Vector2(0, -scrollView.scrollOffset.y));
		}
	}
	
	/// <summary>
	/// Each tab's rows are built only if its count is zero, otherwise the existing rows are shown.
	/// Scroll content is then resized to the chosen tab's stride and count.
	/// </summary>
	void RefreshButtons()
	{
		
		for(int i=0; i<btnTabs.Length; i++)
		{	
			if(currentTab == i)
			{
				btnTabs[i].Refresh(true);
			}
			else
			{
				btnTabs[i].Refresh(false);
			}	
		}
		
		txtTitle.text = titleStr[currentTab];
		switch(currentTab)
		{
		case 0:
			if(upgradeCount == 0)
			{
				InitUpgradeEntries();
			}
			else
			{
				RefreshUpgrades();
				ShowUpgrades();
			}
			
			HideHeroes();
			
			OnUpdateNotificationCount();
			
			scrollView.contentSize = new Vector2(640, (upgradeCount+1)*upgradeHeight);
			break;
		case 1:
			
			if(heroCount == 0)
			{
				InitHeroEntries();
			}
			else 
			{
				ShowHeroes();
			}
			
			HideUpgrades();
			
			OnUpdateNotificationCount();
			
			scrollView.contentSize = new Vector2(640, heroCount*heroHeight);			
			scrollView.Scroll(new Vector2(0, 0-scrollView.scrollOffset.y-(curHeroY+170)));
			break;
		}
	}
	
	/// <summary>
	/// Recounts the badges from the live rows: heroes with status 0 that are affordable, and
	/// upgrades that are affordable. At least two tab buttons are needed.
	/// </summary>
	public void OnUpdateNotificationCount()
	{
		if(this)
		{
			heroNotificationCount = 0;
			upgradeNotificationCount = 0;
			
			for(int i=0; i<heroList.Count; i++)
			{
				HeroSelEntry entry = heroList[i].GetComponent<HeroSelEntry>();
				
				if(entry.currentStatus == 0)
				{
					if(Game.CanAffordHeroUnlock(entry.heroID))
					{
						heroNotificationCount++;
					}
				}
				
			}
			
			for(int i=0; i<upgradeList.Count; i++)
			{
				UpgradeEntry entry = upgradeList[i].GetComponent<UpgradeEntry>();
				
				if(entry.CanAffordUpgrade())
				{
					upgradeNotificationCount++;
				}
			}
			
			btnTabs[0].UpdateTxtNoticeNumber(upgradeNotificationCount);
			btnTabs[1].UpdateTxtNoticeNumber(heroNotificationCount);
		}
	}
	
	void OnConfirm(exUIEvent _event)
	{
		MainMenuStageAudioMng.inst.PlayConfirm();
	}
	
	void OnBack(exUIEvent _event)
	{
		MainMenuStage.inst.ui.GoTo(backToPanel);
	}

	void OnBuyGold(exUIEvent _event)
	{
		MainMenuStage.inst.ui.goldShopCtrl.backToPanel = MainMenuStageUI.PanelType.Prepare;
		MainMenuStage.inst.ui.GoTo(MainMenuStageUI.PanelType.GoldShop);
	}
}
