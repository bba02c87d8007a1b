/*
 * Runs the main menu's panel navigation as a state machine. Init finds each panel by scene path,
 * registers it with the UI manager, builds one state per panel with its allowed transitions,
 * initializes each panel's controller and picks the first panel. GoTo only sets currentPanel and
 * plays a switch sound. The visible change happens when LateUpdate ticks the machine and a
 * transition whose condition matches currentPanel fires, using fadeDuration. A target with no
 * registered transition from the current state has no condition that can fire.
 */
using UnityEngine;

public class MainMenuStageUI : FSMBase
{
	[System.NonSerialized] public HomePanelCtrl homeCtrl;
	[System.NonSerialized] public StartGamePanelCtrl prepareCtrl;
	[System.NonSerialized] public GoldShopPanelCtrl goldShopCtrl;
	[System.NonSerialized] public BuyConfirmPanelCtrl buyConfirmCtrl;
	[System.NonSerialized] public StarRewardPanelCtrl starRewardCtrl;
	[System.NonSerialized] public OptionPanelCtrl optionCtrl;
	[System.NonSerialized] public UpgradePanelCtrl upgradeCtrl;
	[System.NonSerialized] public StatusPanelCtrl statusCtrl;
	[System.NonSerialized] public UnlockNoticePanelCtrl unlockNoticeCtrl;
	[System.NonSerialized] public WarningPanelCtrl warningCtrl;
	[System.NonSerialized] public QuestSelPanelCtrl questSelCtrl;
	[System.NonSerialized] public QuestInfoPanelCtrl questInfoCtrl;
	[System.NonSerialized] public DifficultyPanelCtrl difficultyCtrl;
	[System.NonSerialized] public LeaderboardPanelCtrl leaderboardCtrl;
	[System.NonSerialized] public GiftBuyPanelCtrl giftBuyCtrl;
	/// <summary>
	/// Both gift panels use the same controller type.
	/// </summary>
	[System.NonSerialized] public GiftBuyPanelCtrl giftGotCtrl;

	
	/// <summary>
	/// GoTo maps every value except None to one panel; GoTo with None leaves currentPanel as it
	/// was.
	/// </summary>
	public enum PanelType { None, Home, Prepare, Upgrade, Difficulty, Leaderboard, GoldShop, BuyConfirm, StarReward, Option, UnlockNotice, Warning, QuestSel, QuestInfo, GiftBuy, GiftGot };
	
	/// <summary>
	/// The panel the state machine should show; transition conditions compare it by reference with
	/// the panel fields below.
	/// </summary>
	private exUIPanel currentPanel;
	private exUIPanel homePanel;
	private exUIPanel preparePanel;
	private exUIPanel goldShopPanel;
	private exUIPanel buyConfirmPanel;
	private exUIPanel starRewardPanel;
	private exUIPanel optionPanel;
	private exUIPanel upgradePanel;
	/// <summary>
	/// The status panel is registered and has a controller, but it gets no state and no PanelType,
	/// so GoTo never targets it.
	/// </summary>
	private exUIPanel statusPanel;
	private exUIPanel unlockNoticePanel;
	private exUIPanel warningPanel;
	private exUIPanel questSelPanel;
	private exUIPanel questInfoPanel;
	private exUIPanel difficultyPanel;
	private exUIPanel leaderboardPanel;
	private exUIPanel giftBuyPanel;
	private exUIPanel giftGotPanel;
	
	/// <summary>
	/// Passed as the fade time of every transition built in InitStateMachine.
	/// </summary>
	public float fadeDuration = 0.5f;
	
	public override void Init()
	{
		// Runs before InitStateMachine, which builds its states on the inherited stateMachine.
		base.Init();
		
		// Panels are looked up by absolute scene path under /ui, /status and /modalUI, so renaming
		// a scene object means changing these strings.
		homePanel = exGameUtility.SafeFind<exUIPanel>("/ui/HomePanel");
		preparePanel = exGameUtility.SafeFind<exUIPanel>("/ui/StartGamePanel");
		goldShopPanel = exGameUtility.SafeFind<exUIPanel>("/ui/GoldShopPanel");
		statusPanel = exGameUtility.SafeFind<exUIPanel>("/status/StatusPanel");
		questSelPanel = exGameUtility.SafeFind<exUIPanel>("/ui/QuestSelPanel");
		difficultyPanel = exGameUtility.SafeFind<exUIPanel>("/ui/DifficultyPanel");
		leaderboardPanel = exGameUtility.SafeFind<exUIPanel>("/ui/LeaderboardPanel");
		upgradePanel = exGameUtility.SafeFind<exUIPanel>("/ui/UpgradePanel");
		optionPanel = exGameUtility.SafeFind<exUIPanel>("/ui/OptionPanel");
		buyConfirmPanel = exGameUtility.SafeFind<exUIPanel>("/modalUI/BuyConfirmPanel");
		questInfoPanel = exGameUtility.SafeFind<exUIPanel>("/modalUI/QuestInfoPanel");
		starRewardPanel = exGameUtility.SafeFind<exUIPanel>("/modalUI/StarRewardPanel");
		unlockNoticePanel = exGameUtility.SafeFind<exUIPanel>("/modalUI/UnlockNoticePanel");
		warningPanel = exGameUtility.SafeFind<exUIPanel>("/modalUI/WarningPanel");
		giftBuyPanel = exGameUtility.SafeFind<exUIPanel>("/modalUI/GiftBuyPanel");
		giftGotPanel = exGameUtility.SafeFind<exUIPanel>("/modalUI/GiftGotPanel");
		
		// Every panel, including the status panel, is registered with the UI manager before the
		// state machine is built.
		exUIMng.inst.AddControl(homePanel);
		exUIMng.inst.AddControl(preparePanel);
		exUIMng.inst.AddControl(goldShopPanel);
		exUIMng.inst.AddControl(buyConfirmPanel);
		exUIMng.inst.AddControl(starRewardPanel);
		exUIMng.inst.AddControl(optionPanel);
		exUIMng.inst.AddControl(upgradePanel);
		exUIMng.inst.AddControl(statusPanel);
		exUIMng.inst.AddControl(unlockNoticePanel);
		exUIMng.inst.AddControl(warningPanel);
		exUIMng.inst.AddControl(questSelPanel);
		exUIMng.inst.AddControl(questInfoPanel);
		exUIMng.inst.AddControl(difficultyPanel);
		exUIMng.inst.AddControl(leaderboardPanel);
		exUIMng.inst.AddControl(giftBuyPanel);
		exUIMng.inst.AddControl(giftGotPanel);

		// Built only after all panel fields are set, because each state is created with its panel.
		InitStateMachine();
		
		// Each controller is optional: a panel without one leaves its field null and skips Init.
		homeCtrl = homePanel.GetComponent<HomePanelCtrl>();
		if (homeCtrl != null)
			homeCtrl.Init();
		
		prepareCtrl = preparePanel.GetComponent<StartGamePanelCtrl>();
		if (prepareCtrl != null)
			prepareCtrl.Init();
		
		goldShopCtrl = goldShopPanel.GetComponent<GoldShopPanelCtrl>();
		if (goldShopCtrl != null)
			goldShopCtrl.Init();
		
		buyConfirmCtrl = buyConfirmPanel.GetComponent<BuyConfirmPanelCtrl>();
		if (buyConfirmCtrl != null)
			buyConfirmCtrl.Init();
		
		starRewardCtrl = starRewardPanel.GetComponent<StarRewardPanelCtrl>();
		if (starRewardCtrl != null)
			starRewardCtrl.Init();
		
		optionCtrl = optionPanel.GetComponent<OptionPanelCtrl>();
		if (optionCtrl != null)
			optionCtrl.Init();
		
		statusCtrl = statusPanel.GetComponent<StatusPanelCtrl>();
		if (statusCtrl != null)
			statusCtrl.Init();
		
		upgradeCtrl = upgradePanel.GetComponent<UpgradePanelCtrl>();
		if (upgradeCtrl != null)
			upgradeCtrl.Init();
		
		unlockNoticeCtrl = unlockNoticePanel.GetComponent<UnlockNoticePanelCtrl>();
		if (unlockNoticeCtrl != null)
			unlockNoticeCtrl.Init();
		
		warningCtrl = warningPanel.GetComponent<WarningPanelCtrl>();
		if (warningCtrl != null)
			warningCtrl.Init();
		
		questSelCtrl = questSelPanel.GetComponent<QuestSelPanelCtrl>();
		if (questSelCtrl != null)
			questSelCtrl.Init();
		
		questInfoCtrl = questInfoPanel.GetComponent<QuestInfoPanelCtrl>();
		if (questInfoCtrl != null)
			questInfoCtrl.Init();
		
		difficultyCtrl = difficultyPanel.GetComponent<DifficultyPanelCtrl>();
		if (difficultyCtrl != null)
			difficultyCtrl.Init();
		
		leaderboardCtrl = leaderboardPanel.GetComponent<LeaderboardPanelCtrl>();
		if (leaderboardCtrl != null)
			leaderboardCtrl.Init();
		
		giftBuyCtrl = giftBuyPanel.GetComponent<GiftBuyPanelCtrl>();
		if (giftBuyCtrl != null)
			giftBuyCtrl.Init();
		
		giftGotCtrl = giftGotPanel.GetComponent<GiftBuyPanelCtrl>();
		if (giftGotCtrl != null)
			giftGotCtrl.Init();
		
		// Choose the starting panel. A start from home is used once, because the flag is cleared,
		// so later loads of this stage fall through to initPanel.
		if (Game.isStartFromHome)
		{
			currentPanel = homePanel;
			Game.isStartFromHome = false;
		}
		else if (Game.initPanel == PanelType.GiftBuy)
		{
			// When the gift buy panel is requested, it shows the progress pack and is told to
			// return to Prepare.
			GiftPack pack = Game.GetGiftPack(Purchase.ProgressPack);
			giftBuyCtrl.Refresh(pack);
			giftBuyCtrl.backToPanel = PanelType.Prepare;
			GoTo(PanelType.GiftBuy);
		}
		else
		{
			// Any other start lands on Prepare, and initPanel is rewritten to Prepare so the
			// checks below take the Prepare branch.
			currentPanel = preparePanel;
			Game.initPanel = PanelType.Prepare;
		}
		
		// A newer online version overrides the other starts: the warning panel gets the version
		// and download link from online config and returns to Home.
		if(Game.HasNewVersion())
		{
			warningCtrl.Refresh(WarningPanelCtrl.WarningType.NewGameVersion);
			warningCtrl.InitNewVersionDownload(Metrics.GetOnlineConfigParamForKey("version"), Metrics.GetOnlineConfigParamForKey("downloadUrl"));
			warningCtrl.backToPanel = PanelType.Home;
			GoTo(PanelType.Warning);
		}
		else if (Game.isUnitTest || Game.initPanel == PanelType.Home)
			GoTo(PanelType.Home);
		else if (Game.initPanel == PanelType.Prepare)
		{
			// A Prepare start may be replaced by the starter pack offer, which returns to Prepare.
			// When initPanel is GiftBuy, no new version exists and this is not a unit test, none
			// of these branches applies, so the earlier GoTo stands.
			if (Game.shouldShowStarterPack())
				MainMenuStage.inst.ShowStarterPackBuy(PanelType.Prepare);
			else
				GoTo(PanelType.Prepare);
		}
	}
	
	void Start()
	{
		// Music starts in Start, after the scene's Awake calls, so the audio manager's static
		// instance is already set.
		MainMenuStageAudioMng.inst.PlayMusic();
	}
	
	void LateUpdate()
	{
		// The machine is ticked in LateUpdate, after every Update of the frame, so a GoTo made
		// during Update is seen by the conditions in the same frame.
		Tick();
	}
	
	/// <summary>
	/// Transition conditions: each is true when currentPanel is its panel, so the machine follows
	/// whatever GoTo last set.
	/// </summary>
	private bool cond_IsHome()
	{
		return (currentPanel == homePanel);
	}
	
	private bool cond_IsPrepare()
	{
		return (currentPanel == preparePanel);
	}
	
	private bool cond_IsGoldShop()
	{
		return (currentPanel == goldShopPanel);
	}
	
	private bool cond_IsBuyConfirm()
	{
		return (currentPanel == buyConfirmPanel);
	}
	
	private bool cond_IsStarReward()
	{
		return (currentPanel == starRewardPanel);
	}
	
	private bool cond_IsOption()
	{
		return (currentPanel == optionPanel);
	}
	
	private bool cond_IsUpgrade()
	{
		return (currentPanel == upgradePanel);
	}
	
	private bool cond_IsUnlockNotice()
	{
		return (currentPanel == unlockNoticePanel);
	}
	
	private bool cond_IsWarning()
	{
		return (currentPanel == warningPanel);
	}
	
	private bool cond_IsQuestSel()
	{
		return (currentPanel == questSelPanel);
	}
	
	private bool cond_IsQuestInfo()
	{
		return (currentPanel == questInfoPanel);
	}
	
	private bool cond_IsDifficulty()
	{
		return (currentPanel == difficultyPanel);
	}
	
	private bool cond_IsLeaderboard()
	{
		return (currentPanel == leaderboardPanel);
	}
	
	private bool cond_IsGiftBuy()
	{
		return (currentPanel == giftBuyPanel);
	}
	
	private bool cond_IsGiftGot()
	{
		return (currentPanel == giftGotPanel);
	}
	
	/// <summary>
	/// Builds one state for each panel except the status panel; each call to to adds a transition
	/// that is taken when its condition holds. Only the listed edges exist: Leaderboard can return
	/// only to Prepare, and Option and UnlockNotice only to Home.
	/// </summary>
	private void InitStateMachine()
	{
		fsm.UIState stateHome = new fsm.UIState(homePanel, this.stateMachine);
		fsm.UIState statePrepare = new fsm.UIState(preparePanel, this.stateMachine);
		fsm.UIState stateGoldShop = new fsm.UIState(goldShopPanel, this.stateMachine);
		fsm.UIState stateBuyConfirm = new fsm.UIState(buyConfirmPanel, this.stateMachine);
		fsm.UIState stateStarReward = new fsm.UIState(starRewardPanel, this.stateMachine);
		fsm.UIState stateOption = new fsm.UIState(optionPanel, this.stateMachine);
		fsm.UIState stateUpgrade = new fsm.UIState(upgradePanel, this.stateMachine);
		fsm.UIState stateUnlockNotice = new fsm.UIState(unlockNoticePanel, this.stateMachine);
		fsm.UIState stateWarning = new fsm.UIState(warningPanel, this.stateMachine);
		fsm.UIState stateQuestSel = new fsm.UIState(questSelPanel, this.stateMachine);
		fsm.UIState stateQuestInfo = new fsm.UIState(questInfoPanel, this.stateMachine);
		fsm.UIState stateDifficulty = new fsm.UIState(difficultyPanel, this.stateMachine);
		fsm.UIState stateLeaderboard = new fsm.UIState(leaderboardPanel, this.stateMachine);
		fsm.UIState stateGiftGot = new fsm.UIState(giftGotPanel, this.stateMachine);
		fsm.UIState stateGiftBuy = new fsm.UIState(giftBuyPanel, this.stateMachine);
		
		// Home has no edge to QuestSel, Warning or Difficulty, so a GoTo to one of those from Home
		// sets currentPanel with no matching transition.
		stateHome.to(stateGoldShop, cond_IsGoldShop, fadeDuration);
		stateHome.to(statePrepare, cond_IsPrepare, fadeDuration);
		stateHome.to(stateOption, cond_IsOption, fadeDuration);
		stateHome.to(stateStarReward, cond_IsStarReward, fadeDuration);
		stateHome.to(stateGiftBuy, cond_IsGiftBuy, fadeDuration);
		stateHome.to(stateUnlockNotice, cond_IsUnlockNotice, fadeDuration);
		
		stateQuestSel.to(stateHome, cond_IsHome, fadeDuration);
		stateQuestSel.to(stateQuestInfo, cond_IsQuestInfo, fadeDuration);
		stateQuestSel.to(stateGoldShop, cond_IsGoldShop, fadeDuration);
		stateQuestSel.to(stateWarning, cond_IsWarning, fadeDuration);
		stateQuestSel.to(statePrepare, cond_IsPrepare, fadeDuration);
		stateQuestSel.to(stateGiftBuy, cond_IsGiftBuy, fadeDuration);
		
		// Prepare has the most outgoing edges and reaches every panel directly except Option,
		// UnlockNotice, QuestInfo, BuyConfirm and GiftGot.
		statePrepare.to(stateGoldShop, cond_IsGoldShop, fadeDuration);
		statePrepare.to(stateDifficulty, cond_IsDifficulty, fadeDuration);
		statePrepare.to(stateHome, cond_IsHome, fadeDuration);
		statePrepare.to(stateWarning, cond_IsWarning, fadeDuration);
		statePrepare.to(stateLeaderboard, cond_IsLeaderboard, fadeDuration);
		statePrepare.to(stateQuestSel, cond_IsQuestSel, fadeDuration);
		statePrepare.to(stateDifficulty, cond_IsDifficulty, fadeDuration);
		statePrepare.to(stateStarReward, cond_IsStarReward, fadeDuration);
		statePrepare.to(stateWarning, cond_IsWarning, fadeDuration);
		statePrepare.to(stateUpgrade, cond_IsUpgrade, fadeDuration);
		statePrepare.to(stateGiftBuy, cond_IsGiftBuy, fadeDuration);
		
		// GiftGot can be entered only from GiftBuy; both can leave to Home, Prepare, QuestSel or
		// QuestInfo.
		stateGiftBuy.to(stateGiftGot, cond_IsGiftGot, fadeDuration);
		stateGiftBuy.to(stateHome, cond_IsHome, fadeDuration);
		stateGiftBuy.to(statePrepare, cond_IsPrepare, fadeDuration);
		stateGiftBuy.to(stateQuestSel, cond_IsQuestSel, fadeDuration);
		stateGiftBuy.to(stateQuestInfo, cond_IsQuestInfo, fadeDuration);
		
		stateGiftGot.to(stateHome, cond_IsHome, fadeDuration);
		stateGiftGot.to(statePrepare, cond_IsPrepare, fadeDuration);
		stateGiftGot.to(stateQuestSel, cond_IsQuestSel, fadeDuration);
		stateGiftGot.to(stateQuestInfo, cond_IsQuestInfo, fadeDuration);
		
		stateGoldShop.to(stateHome, cond_IsHome, fadeDuration);
		stateGoldShop.to(stateBuyConfirm, cond_IsBuyConfirm, fadeDuration);
		stateGoldShop.to(statePrepare, cond_IsPrepare, fadeDuration);
		
		stateQuestInfo.to(stateHome, cond_IsHome, fadeDuration);
		stateQuestInfo.to(stateQuestSel, cond_IsQuestSel, fadeDuration);
		stateQuestInfo.to(stateGoldShop, cond_IsGoldShop, fadeDuration);
		stateQuestInfo.to(stateDifficulty, cond_IsDifficulty, fadeDuration);
		stateQuestInfo.to(stateBuyConfirm, cond_IsBuyConfirm, fadeDuration);
		stateQuestInfo.to(stateWarning, cond_IsWarning, fadeDuration);
		
		stateDifficulty.to(stateLeaderboard, cond_IsLeaderboard, fadeDuration);
		stateDifficulty.to(statePrepare, cond_IsPrepare, fadeDuration);
		stateDifficulty.to(stateHome, cond_IsHome, fadeDuration);
		stateDifficulty.to(stateBuyConfirm, cond_IsBuyConfirm, fadeDuration);
		stateDifficulty.to(stateWarning, cond_IsWarning, fadeDuration);
		stateDifficulty.to(stateQuestInfo, cond_IsQuestInfo, fadeDuration);
		
		stateLeaderboard.to(statePrepare, cond_IsPrepare, fadeDuration);
		
		// BuyConfirm has no edge to Home or GoldShop, although GoldShop leads into it.
		stateBuyConfirm.to(stateWarning, cond_IsWarning, fadeDuration);
		stateBuyConfirm.to(statePrepare, cond_IsPrepare, fadeDuration);
		stateBuyConfirm.to(stateUpgrade, cond_IsUpgrade, fadeDuration);
		stateBuyConfirm.to(stateQuestInfo, cond_IsQuestInfo, fadeDuration);
		stateBuyConfirm.to(stateDifficulty, cond_IsDifficulty, fadeDuration);
		stateStarReward.to(stateHome, cond_IsHome, fadeDuration);
		stateStarReward.to(statePrepare, cond_IsPrepare, fadeDuration);
		stateStarReward.to(stateQuestSel, cond_IsQuestSel, fadeDuration);
		
		stateOption.to(stateHome, cond_IsHome, fadeDuration);
		
		stateUpgrade.to(statePrepare, cond_IsPrepare, fadeDuration);
		stateUpgrade.to(stateWarning, cond_IsWarning, fadeDuration);
		stateUpgrade.to(stateBuyConfirm, cond_IsBuyConfirm, fadeDuration);
		
		stateUnlockNotice.to(stateHome, cond_IsHome, fadeDuration);
		
		// Warning can return to six panels, but not to Difficulty or QuestInfo, although both lead
		// into it.
		stateWarning.to(statePrepare, cond_IsPrepare, fadeDuration);
		stateWarning.to(stateHome, cond_IsHome, fadeDuration);
		stateWarning.to(stateQuestSel, cond_IsQuestSel, fadeDuration);
		stateWarning.to(stateGoldShop, cond_IsGoldShop, fadeDuration);
		stateWarning.to(stateBuyConfirm, cond_IsBuyConfirm, fadeDuration);
		stateWarning.to(stateUpgrade, cond_IsUpgrade, fadeDuration);
	}
	
	public void GoTo(PanelType _type)
	{
		// The switch sound plays on every call, even for None or for the panel that is already
		// current.
		MainMenuStageAudioMng.inst.PlayPanelSwitch();
		
		// Only currentPanel changes here; the panels switch when LateUpdate ticks the state
		// machine. Example: on Prepare, GoTo(Upgrade) makes cond_IsUpgrade true, so the Prepare to
		// Upgrade edge can fire on the next tick.
		switch (_type)
		{
			case PanelType.Home :			currentPanel = homePanel; break;
			case PanelType.Prepare :		currentPanel = preparePanel; break;
			case PanelType.GoldShop :		currentPanel = goldShopPanel; break;
			case PanelType.QuestSel :		currentPanel = questSelPanel; break;
			case PanelType.Difficulty :		currentPanel = difficultyPanel; break;
			case PanelType.Leaderboard :	currentPanel = leaderboardPanel; break;
			case PanelType.Upgrade :		currentPanel = upgradePanel; break;
			case PanelType.BuyConfirm :		currentPanel = buyConfirmPanel; break;
			case PanelType.StarReward :		currentPanel = starRewardPanel; break;
			case PanelType.Option :			currentPanel = optionPanel; break;
			case PanelType.UnlockNotice :	currentPanel = unlockNoticePanel; break;
			case PanelType.Warning :		currentPanel = warningPanel; break;
			case PanelType.QuestInfo :		currentPanel = questInfoPanel; break;
			case PanelType.GiftBuy :		currentPanel = giftBuyPanel; break;
			case PanelType.GiftGot :		currentPanel = giftGotPanel; break;
		}
	}
	
	public void GoToNewestLevel()
	{
	}
}
