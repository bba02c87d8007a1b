/*
 * Runs the stage's UI panels as a state machine built on FSMBase. Init finds the panels and their
 * controllers by scene path and registers each panel with exUIMng. It then links UIStates with
 * transitions, each guarded by a condition that compares currentPanel with one panel. Callers
 * choose a panel only through GoTo, which sets currentPanel, and LateUpdate calls Tick each frame.
 * The win panel exists only in a CasualStage, so every use of it checks for null. Controllers tied
 * to one hero or game mode are found only for that hero or mode and stay null otherwise.
 */
using UnityEngine;
using System;

public class GameStageUI : FSMBase
{
	/// <summary>
	/// GoTo maps each value to a panel except Tutorial, which has no case there and leaves
	/// currentPanel unchanged.
	/// </summary>
	public enum PanelType
	{
		InGame = 0,
		Pause = 1,
		Win = 2,
		Lose = 3,
		Tutorial = 4,
		Tips = 5,
		Buy = 6,
		GiftBuy = 7,
		GiftGot = 8,
	}

	[NonSerialized]
	public LevelUpCtrl levelUpCtrl;

	[NonSerialized]
	public DangerCtrl dangerCtrl;

	[NonSerialized]
	public FreezeCtrl freezeCtrl;

	[NonSerialized]
	public ArcadeProgressCtrl arcadeProgressCtrl;

	[NonSerialized]
	public CasualProgressCtrl casualProgressCtrl;

	[NonSerialized]
	public InGamePanelCtrl inGameCtrl;

	[NonSerialized]
	public PausePanelCtrl pauseCtrl;

	[NonSerialized]
	public WinPanelCtrl winCtrl;

	[NonSerialized]
	public LosePanelCtrl loseCtrl;

	[NonSerialized]
	public InGameBuyPanelCtrl buyCtrl;

	[NonSerialized]
	public GiftBuyPanelCtrl giftBuyCtrl;

	[NonSerialized]
	public GiftBuyPanelCtrl giftGotCtrl;

	[NonSerialized]
	public TipsPanelCtrl tipsCtrl;

	/// <summary>
	/// The panel most recently asked for by GoTo; every cond_ method compares against it, and Init
	/// sets it to the in-game panel.
	/// </summary>
	exUIPanel currentPanel;

	exUIPanel inGamePanel;
	exUIPanel pausePanel;
	exUIPanel winPanel;
	exUIPanel losePanel;
	exUIPanel buyPanel;
	exUIPanel giftGotPanel;
	exUIPanel giftBuyPanel;
	exUIPanel tipsPanel;

	/// <summary>
	/// Seconds given to every transition declared in InitStateMachine.
	/// </summary>
	public float fadeDuration = 0.5f;

	public override void Init()
	{
		base.Init();

		inGamePanel = exGameUtility.SafeFind<exUIPanel>("/inGameUI/InGamePanel");

		pausePanel = exGameUtility.SafeFind<exUIPanel>("/ui/PausePanel");

		// Outside a CasualStage, winPanel stays null, and winCtrl and the win state are never
		// created.
		if(GameStage.inst is CasualStage)
			winPanel = exGameUtility.SafeFind<exUIPanel>("/ui/WinPanel");
		
		losePanel = exGameUtility.SafeFind<exUIPanel>("/ui/LosePanel");
		buyPanel = exGameUtility.SafeFind<exUIPanel>("/ui/BuyPanel");
		giftBuyPanel = exGameUtility.SafeFind<exUIPanel>("/ui/GiftBuyPanel");
		giftGotPanel = exGameUtility.SafeFind<exUIPanel>("/ui/GiftGotPanel");
		tipsPanel = exGameUtility.SafeFind<exUIPanel>("/ui/TipsPanel");

		levelUpCtrl = exGameUtility.SafeFind<LevelUpCtrl>("/inGameUI/LevelUpCtrl");
		dangerCtrl = exGameUtility.SafeFind<DangerCtrl>("/inGameUI/DangerCtrl");

		// Only Eira gets a freeze controller; for any other hero freezeCtrl stays null.
		switch((Hero)Game.currentHeroID)
		{
		case Hero.Boopon:
			break;
		case Hero.Eira:
			freezeCtrl = exGameUtility.SafeFind<FreezeCtrl>("/inGameUI/FreezeCtrl");
			break;
		case Hero.Molika:
			break;
		case Hero.Cleola:
			break;
		case Hero.TheFool:
			break;
		}

		// Both modes look up the same path but read different component types; any other mode gets
		// neither controller.
		switch(Game.gameMode)
		{
		case GameMode.Arcade:
			arcadeProgressCtrl = exGameUtility.SafeFind<ArcadeProgressCtrl>("/inGameUI/ProgressCtrl");
			break;
		case GameMode.Quest:
			casualProgressCtrl = exGameUtility.SafeFind<CasualProgressCtrl>("/inGameUI/ProgressCtrl");
			break;
		}

		exUIMng.inst.AddControl(inGamePanel);
		exUIMng.inst.AddControl(pausePanel);
		
		if(winPanel)
			exUIMng.inst.AddControl(winPanel);
		
		exUIMng.inst.AddControl(losePanel);
		exUIMng.inst.AddControl(buyPanel);
		exUIMng.inst.AddControl(giftBuyPanel);
		exUIMng.inst.AddControl(giftGotPanel);
		exUIMng.inst.AddControl(tipsPanel);

		// Runs after every panel is found, because each UIState is built around its panel.
		InitStateMachine();

		// Starting on the in-game panel makes cond_IsInGame hold, which matches the first UIState
		// created.
		currentPanel = inGamePanel;
		
		inGameCtrl = inGamePanel.GetComponent<InGamePanelCtrl>();
		if(inGameCtrl != null) inGameCtrl.Init();

		pauseCtrl = pausePanel.GetComponent<PausePanelCtrl>();
		if(pauseCtrl != null) pauseCtrl.Init();
		
		if(winPanel)
		{
			winCtrl = winPanel.GetComponent<WinPanelCtrl>();
			if(winCtrl != null) winCtrl.Init(); 
		}

		loseCtrl = losePanel.GetComponent<LosePanelCtrl>();
		if(loseCtrl != null) loseCtrl.Init();

		buyCtrl = buyPanel.GetComponent<InGameBuyPanelCtrl>();
		if(buyCtrl != null) buyCtrl.Init();

		giftBuyCtrl = giftBuyPanel.GetComponent<GiftBuyPanelCtrl>();
		if(giftBuyCtrl != null) giftBuyCtrl.Init();

		giftGotCtrl = giftGotPanel.GetComponent<GiftBuyPanelCtrl>();
		if(giftGotCtrl != null) giftGotCtrl.Init();

		tipsCtrl = tipsPanel.GetComponent<TipsPanelCtrl>();
		if(tipsCtrl != null) tipsCtrl.Init();
	}

	/// <summary>
	/// Assumes Init has already run and found loseCtrl, since it moves the lose panel off screen
	/// without a null check.
	/// </summary>
	void Start()
	{		
		if(winPanel)
			winCtrl.transform.position = GameStagePoolMng.outOfWorld;
		
		loseCtrl.transform.position = GameStagePoolMng.outOfWorld;
	}

	public void Reset()
	{
		if(inGameCtrl)
			inGameCtrl.Reset();
		
		if(loseCtrl)
			loseCtrl.Reset();
	}

	void LateUpdate()
	{
		Tick();
	}

	#region Trigger 
	bool cond_IsInGame()
	{
		return currentPanel == inGamePanel;
	}

	bool cond_IsPause()
	{
		return currentPanel == pausePanel;
	}

	bool cond_IsWin()
	{
		if(winPanel)
			return currentPanel == winPanel;

		return false;
	}

	bool cond_IsLose()
	{
		return currentPanel == losePanel;
	}

	bool cond_IsBuy()
	{
		return currentPanel == buyPanel;
	}

	bool cond_IsTips()
	{
		return currentPanel == tipsPanel;
	}

	bool cond_IsGiftBuy()
	{
		return currentPanel == giftBuyPanel;
	}

	bool cond_IsGiftGot()
	{
		return currentPanel == giftGotPanel;
	}

	public bool isInGameBuy()
	{
		return currentPanel == buyPanel;
	}

	/// <summary>
	/// Transitions: in-game goes to pause, buy, gift buy, tips or win; gift buy goes to gift got or
	/// back to in-game; gift got, pause and buy return to in-game; buy also goes to tips; tips goes
	/// to lose or win. No transition leaves the lose or win state, and lose is reachable only from
	/// tips.
	/// </summary>
	void InitStateMachine()
	{
		// ui mgr
		fsm.UIState inGameState = new fsm.UIState(inGamePanel, stateMachine);
		fsm.UIState buyState = new fsm.UIState(buyPanel, stateMachine);
		fsm.UIState pauseState = new fsm.UIState(pausePanel, stateMachine);
		fsm.UIState tipState = new fsm.UIState(tipsPanel, stateMachine);
		
		if(winPanel)
		{
			fsm.UIState winState = new fsm.UIState(winPanel, stateMachine);
			inGameState.to(winState, cond_IsWin, fadeDuration);
			tipState.to(winState, cond_IsWin, fadeDuration);
		}
		
		fsm.UIState loseState = new fsm.UIState(losePanel, stateMachine);
		fsm.UIState giftGotState = new fsm.UIState(giftGotPanel, stateMachine);
		fsm.UIState giftBuyState = new fsm.UIState(giftBuyPanel, stateMachine);
		
		// transition in game
		inGameState.to(pauseState, cond_IsPause, fadeDuration);
		inGameState.to(buyState, cond_IsBuy, fadeDuration);
		inGameState.to(giftBuyState, cond_IsGiftBuy, fadeDuration);
		inGameState.to(tipState, cond_IsTips, fadeDuration);

		giftBuyState.to(giftGotState, cond_IsGiftGot, fadeDuration);
		giftBuyState.to(inGameState, cond_IsInGame, fadeDuration);

		giftGotState.to(inGameState, cond_IsInGame, fadeDuration);
		pauseState.to(inGameState, cond_IsInGame, fadeDuration);		
		buyState.to(inGameState, cond_IsInGame, fadeDuration);
		buyState.to(tipState, cond_IsTips, fadeDuration);
		tipState.to(loseState, cond_IsLose, fadeDuration);
	}
	#endregion

	public void TogglePause()
	{
	}

	/// <summary>
	/// Only records the target panel; the switch shows when the active state has a transition whose
	/// condition now holds, e.g. GoTo(Pause) while in-game satisfies cond_IsPause.
	/// </summary>
	public void GoTo(PanelType _type)
	{
		switch(_type)
		{
		case PanelType.InGame:
			currentPanel = inGamePanel;
			break;
		case PanelType.Pause:
			currentPanel = pausePanel;
			break;
		case PanelType.Win:
			// A Win request is ignored when this stage has no win panel.
			if(winPanel)
				currentPanel = winPanel;
			break;
		case PanelType.Lose:
			currentPanel = losePanel;
			break;
		case PanelType.Buy:
			currentPanel = buyPanel;
			break;
		case PanelType.GiftBuy:
			currentPanel = giftBuyPanel;
			break;
		case PanelType.GiftGot:
			currentPanel = giftGotPanel;
			break;
		case PanelType.Tips:
			currentPanel = tipsPanel;
			break;
		}
	}
}
