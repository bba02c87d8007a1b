/*
 * Runs one play session: it collects the board, combo, UI and hero objects at startup, scores
 * exchanges and special clears, and drives a two-part state machine keyed by the State enum. Other
 * code asks for a change by setting nextState through methods such as GameNormal. Each frame,
 * Update runs the logic handler of the current state. LateUpdate then runs the visual state's
 * action, calls exit on the old visual state and enter on the new one, and only after that copies
 * nextState into state. A change asked for during a frame therefore takes effect at the end of
 * that frame, and the new state's logic first runs on the next frame. A loss passes through gift
 * promotion and revive before it can reach the Lose state.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GameStage : Stage {
    /// <summary>
    /// Indexes both logicStateList and visualStateList. MAX_COUNT sets the size of those arrays, so
    /// a new state must go before it and also be registered in Awake.
    /// </summary>
    protected enum State
    {
        Unknown = 0,
        Tutorial = 1,
        Normal = 2,
        Danger = 3,
        SpawnUp = 4,
        GiftPromote = 5,
        Revive = 6,
        Win = 7,
        Lose = 8,
        MAX_COUNT = 9,
    }

    [NonSerialized] public int maxMoveUpCount = 7;
    
    // singleton
    public static GameStage inst = null;

    public ReviveCtrl reviveCtrl;
    public ScanlineCtrl scanLineCtrl;
    public SpawnIndicator moveUpIndicator;
    public SpawnIndicator dropDownIndicator;

    [NonSerialized] public GameStageAssetMng assetMng;
    [NonSerialized] public GameStageUI ui;
    [NonSerialized] public Board board;
    [NonSerialized] public ComboState comboState;
    [NonSerialized] public TutorialCtrl tutorialCtrl;

    /// <summary>
    /// Raised from the board's step handler right after levelStep is incremented. This happens only
    /// when tickType is Step and moves are not free.
    /// </summary>
    public event Action onTickStep;

    [NonSerialized] public float levelTimer;
    /// <summary>
    /// Counts the moves accepted by the board's step handler. Reset sets it back to 0.
    /// </summary>
    [NonSerialized] public int levelStep;

    /// <summary>
    /// Set by PauseLevel and cleared by ResumeLevel. EnterNormalState checks it before it turns
    /// board input back on.
    /// </summary>
    [NonSerialized] public bool levelPaused;

    // time
    [NonSerialized] public TickType       tickType;

    [NonSerialized] public bool               isNoMoveCost;
    [NonSerialized] public bool               isEiraFreeze;

    // hero
    [NonSerialized]
    public HeroInfo heroInfo;
    [NonSerialized]
    public HeroDisplay heroDisplay;

    protected SpellCaster spellCaster = new SpellCaster();

    protected SuperCoinCaster superCoinCaster;

    /// <summary>
    /// Damage totals for three skill slots, indexed 0 to 2. AddHeroSkillDmgStat adds to them and
    /// Reset sets them to zero.
    /// </summary>
    [NonSerialized]
    public int[] heroSkillDmg = new int[3];
    /// <summary>
    /// Copied from the board in Awake, before Board.Init runs, so the starting exchange and move
    /// speed scales are kept.
    /// </summary>
    [NonSerialized]
    public float origExchangeScale = 1.0f;
    [NonSerialized]
    public float origMoveSpeedScale = 1.0f;
    /// <summary>
    /// Starts at -1, and Reset sets it back to -1.
    /// </summary>
    [NonSerialized]
    public int spellShuffleCount = -1;

    // layer
    [NonSerialized]
    public exLayer              uiLayer;
    [NonSerialized]
    public exLayer              effectLayer;
    [NonSerialized]
    public exLayer              itemLayer;
    [NonSerialized]
    public exLayer              backgroundLayer;

    /// <summary>
    /// state is the state whose logic and visual action run this frame. nextState is the requested
    /// state, which LateUpdate commits.
    /// </summary>
    protected State state;
    protected State nextState;
    /// <summary>
    /// Adds up smoothDeltaTime while the logic of the current state runs, and is set to zero on
    /// each transition.
    /// </summary>
    protected float timer;
    /// <summary>
    /// Handlers indexed by (int)State. The Unknown slot stays null, so no logic runs until a state
    /// is requested.
    /// </summary>
    protected Action[] logicStateList = new Action[(int)State.MAX_COUNT];
    protected fsm.State[] visualStateList = new fsm.State[(int)State.MAX_COUNT];

    public int testHeroID;
    public int testHeroLevel;
    public int[] testSpellUsage;
    
    public bool debugItem;
    public bool debugGridState;
    public bool debugGridDirty;

    protected float moveUpTimer = 0.0f;
    protected bool moveUpPaused = false;

    protected float dropDownTimer = 0.0f;
    protected bool dropDownPaused = false;

    protected bool doDropDown = false;

    /// <summary>
    /// True only while the spell caster is idle: it holds no prepared spell, is not casting and is
    /// not fading. A prepared spell is cast by the next Normal, Danger or Tutorial logic tick.
    /// </summary>
    public bool canCastSpell {
        get {
            return !spellCaster.ready
                && !spellCaster.casting 
                && !spellCaster.fading;
        }
    }

    // result
    protected bool                      hasWin;
    protected bool                      hasLose;
    protected bool                      gameover;

    protected bool                      reviveSuccess;

    protected bool                      finishPromote;


    protected event Action<int, int>            onTotalScoreChanged;
    private int totalScore_;
    /// <summary>
    /// The setter raises onTotalScoreChanged with the new total and the delta, and only when the
    /// value changes. For example, going from 40 to 58 passes (58, 18). SetTotalScore and Reset
    /// write the backing field directly and raise nothing.
    /// </summary>
    public int                  totalScore {
        get { return totalScore_; }
        set {
            if (totalScore_ != value) {
                var delta = value - totalScore_;
                totalScore_ = value;

                if (onTotalScoreChanged != null)
                    onTotalScoreChanged(totalScore_, delta);
            }
        }
    }


    private event Action<int>           onTotalGoldChanged;
    protected int                       totalGold_;
    /// <summary>
    /// Raises onTotalGoldChanged with the new total, and only when the value changes.
    /// </summary>
    public int                          totalGold {
        get { return totalGold_; }
        set {
            if (totalGold_ != value) {
                totalGold_ = value;

                if (onTotalGoldChanged != null)
                    onTotalGoldChanged(totalGold_);
            }
        }
    } 


    /// <summary>
    /// Multiplies the score of every exchange and every special clear.
    /// </summary>
    protected float comboModifier = 1.0f;   // for coin score calculation

    protected bool canMoveUp = true;


    //==========================================================================
    public event Action onNativeBack;

    /// <summary>
    /// Sets the singleton and picks the super coin caster for the current hero; heroes without one
    /// get null. It then loads the hero's HeroInfo and initialises the asset, pool, board, combo
    /// and UI components. Finally it hooks the board and stage events and fills both state tables.
    /// In unit-test mode it first loads all game data and uses testHeroID as the current hero.
    /// </summary>
    protected void Awake() {
        base.Awake();
        inst = this;
        gameover = false;
        HeroEntry heroEntry = null;
        if(Game.isUnitTest)
        {
            Game.LoadHeros();
            Game.LoadSpellInfos();
            Game.LoadLevels();
            Game.LoadUnlockProgress();
            Game.LoadMiscInfos();
            Game.LoadPlayerProfile();
            Game.LoadPurchaseInfos();
            
            Game.currentHeroID = testHeroID;
        }
        heroEntry = Game.heroList[Game.currentHeroID];
        switch((Hero)( Game.currentHeroID ))
        {
            case Hero.Boopon:
            superCoinCaster = new SuperCoinCaster_Boopon();
            break;

            case Hero.Eira:
            superCoinCaster = new SuperCoinCaster_Eira();
            break;

            case Hero.Molika:
            superCoinCaster = new SuperCoinCaster_Molika();
            break;

            case Hero.Cleola:
            superCoinCaster = new SuperCoinCaster_Cleola();
            break;

            case Hero.TheFool:
            superCoinCaster = new SuperCoinCaster_TheFool();
            break;

            default:
            superCoinCaster = null;
            break;
        }

        // For a hero whose enum name is X, the path is Character/XInfo inside Resources. If the
        // load fails, it only logs an error and leaves heroInfo null.
        string path = "Character/" + Enum.GetName(typeof(Hero),Game.currentHeroID) + "Info";
        heroInfo = Resources.Load<HeroInfo>(path);
        if(heroInfo==null)
        {
            Debug.LogError("Can not load hero from "+path);
        }

        uiLayer = exGameUtility.SafeFind<exLayer>("/ui");
        effectLayer = exGameUtility.SafeFind<exLayer>("/effect");
        itemLayer = exGameUtility.SafeFind<exLayer>("/item");
        backgroundLayer = exGameUtility.SafeFind<exLayer>("/background");

        // asset
        assetMng = this.GetComponent<GameStageAssetMng>();
        assetMng.Init();

        // pool
        GameStagePoolMng poolMng = this.GetComponent<GameStagePoolMng>();
        poolMng.Init();

        // board
        board = GetComponentInChildren<Board>();
        origExchangeScale = board.exchangeScale;
        origMoveSpeedScale = board.speedScale;

        // The debug flags are copied before board.Init, so Init runs with them already set.
        board.debugItem = debugItem;
        board.debugGridState = debugGridState;
        board.debugGridDirty = debugGridDirty;
        board.Init();

        // Counts a move only in step-based levels, and only when moves are not free. It then
        // notifies the onTickStep listeners.
        board.onStep += () => {
            if (tickType == TickType.Step && !isNoMoveCost) {
                levelStep++;

                if (onTickStep != null)
                    onTickStep();
            }
        };

        board.onDragItem += (Item _item) => {
            comboState.StartCooldown();
        };

        // The last coin in the exchanged list gives the position for the score popup and for the
        // super coin. Index Count - 1 is always read, so the list needs at least one coin.
        board.onExchange += (int _level, List<Coin> _coins) => {
            var maxIndex = _coins.Count - 1;

            // combo
            var coin = _coins[maxIndex];
            var grid = coin.grid;
            var gridWorldPos = board.GridToWorld(grid.center);

            comboState.AddCombo();
            comboState.ShowCombo();

            // super swap
            if (_level == Game.coinMaxLevel - 1 &&
                coin.armorType == ArmorType.None) {
                var fx = poolMng.SpawnSuperCoinFX(coin.transform.position);
                fx.PlaySuperCoinFX();

                StartCoroutine(CastSuperCoin_Delay(coin.grid, board.exchangeDuration));

                GameStageAudioMng.inst.PlaySuperExchange();
            }

            // check audio to play
            int normalCount = 0;
            int unlockCount = 0;
            int unshieldCount = 0;
            for (int i = 0; i < _coins.Count; ++i) {
                var co = _coins[i];
                if (co.armorType == ArmorType.Lock) {
                    unlockCount++;
                } else if (co.armorType == ArmorType.Shield) {
                    unshieldCount++;
                } else {
                    normalCount++;
                }
            }

            if (unlockCount > 0) {
                if (unlockCount > 1)
                    GameStageAudioMng.inst.PlayMultiUnlock();
                else
                    GameStageAudioMng.inst.PlayUnlock();
            }

            if (unshieldCount > 0) {
                if (unshieldCount > 1)
                    GameStageAudioMng.inst.PlayMultiUnshield();
                else
                    GameStageAudioMng.inst.PlayUnshield();
            }

            if (normalCount > 0)
                GameStageAudioMng.inst.PlayExchange();

            // score
            float rawScore = 10.0f * (_level + 1) * _coins.Count * (comboState.GetComboCount() + 1) / 10.0f * comboModifier;
            int score = Mathf.FloorToInt(rawScore);
            var scoreDisplay = GameStagePoolMng.inst.SpawnScore(gridWorldPos);
            scoreDisplay.ShowScore(score.ToString());
            totalScore += score;
        };

        comboState = GetComponentInChildren<ComboState>();
        comboState.Init();

        tutorialCtrl = GetComponentInChildren<TutorialCtrl>();

        // ui
        ui = GetComponent<GameStageUI>();

        if(ui!=null)
        {
            ui.Init();
        }
        else
        {
            Debug.LogError("Can not find GameStageUI component");
        }

        // hero display
        heroDisplay = exGameUtility.SafeFind<HeroDisplay>("/inGameUI/InGamePanel/Responsive/HeroDisplay");
        heroDisplay.Init(heroEntry);

        // The inherited start, pause and resume events start play, pause with the Pause panel, and
        // resume with the InGame panel.
        onStart += () => {
            OnStart();
        };

        onPaused += () => {
            PauseLevel();
            ui.GoTo(GameStageUI.PanelType.Pause);
        };

        onResume += () => {
            ResumeLevel();
            ui.GoTo(GameStageUI.PanelType.InGame);
        };

        // Score changes update the in-game counter. When an arcade progress control exists, it
        // also receives the delta.
        onTotalScoreChanged += (int _score, int _delta) => {
            ui.inGameCtrl.UpdateScore(_score, _delta);

            if (ui.arcadeProgressCtrl) {
                ui.arcadeProgressCtrl.AddScore(_delta);
            }
        };

        onTotalGoldChanged += (int _gold) => {
        };

        // Unknown gets no logic handler, and the Win and Lose handlers are empty.
        logicStateList[(int)State.Normal]       = Update_Normal;
        logicStateList[(int)State.Danger]       = Update_Danger;
        logicStateList[(int)State.Tutorial]     = Update_Tutorial;
        logicStateList[(int)State.SpawnUp]      = Update_SpawnUp;
        logicStateList[(int)State.Win]          = Update_Win;
        logicStateList[(int)State.Lose]         = Update_Lose;
        logicStateList[(int)State.Revive]       = Update_Revive;
        logicStateList[(int)State.GiftPromote]  = Update_GiftPromote;

        // Only the normal and danger visual states have an onAction. LateUpdate calls it every
        // frame while that state is current.
        fsm.State tutorialState = new fsm.State("tutorial");          
        tutorialState.onEnter = EnterTutorialState;
        tutorialState.onExit = ExitTutorialState;

        fsm.State normalState = new fsm.State("normal");
        normalState.onEnter = EnterNormalState;
        normalState.onExit = ExitNormalState;
        normalState.onAction = UpdateNormalState;

        fsm.State dangerState = new fsm.State("danger");
        dangerState.onEnter = EnterDangerState;
        dangerState.onExit = ExitDangerState;
        dangerState.onAction = UpdateDangerState;

        fsm.State spawnUpState = new fsm.State("spawnUp"); 
        spawnUpState.onEnter    = EnterSpawnUpState;
        spawnUpState.onExit     = ExitSpawnUpState;

        fsm.State winState = new fsm.State("win"); 
        winState.onEnter        = EnterWinState;
        winState.onExit         = ExitWinState;

        fsm.State loseState = new fsm.State("lose"); 
        loseState.onEnter       = EnterLoseState;
        loseState.onExit        = ExitLoseState;

        fsm.State reviveState = new fsm.State("revive");
        reviveState.onEnter     = EnterReviveState;
        reviveState.onExit      = ExitReviveState;

        fsm.State giftPromoteState = new fsm.State("giftPromote");
        giftPromoteState.onEnter = EnterGiftPromoteState;
        giftPromoteState.onExit  = ExitGiftPromoteState;

        visualStateList[(int)State.Unknown]         = null;
        visualStateList[(int)State.Tutorial]        = tutorialState;
        visualStateList[(int)State.Normal]          = normalState;
        visualStateList[(int)State.Danger]          = dangerState;
        visualStateList[(int)State.SpawnUp]         = spawnUpState;
        visualStateList[(int)State.Win]             = winState;
        visualStateList[(int)State.Lose]            = loseState;
        visualStateList[(int)State.Revive]          = reviveState;
        visualStateList[(int)State.GiftPromote]     = giftPromoteState;
    }

    /// <summary>
    /// Starts the UI state machine. In unit-test mode it also calls Run here directly.
    /// </summary>
    void Start() {
        ui.StartFSM();
        if(Game.isUnitTest)
            Run();

        Game.PreloadAD();
    }

    /// <summary>
    /// Key presses are read before the running and paused checks, so they act even while the stage
    /// is paused or not running. Only after both checks does timer advance and the current state's
    /// logic run.
    /// </summary>
    void Update() {
        if (Input.GetKeyDown(KeyCode.W))
            Win();

        if (Input.GetKeyDown(KeyCode.L))
            Lose();

        if (Input.GetKeyDown(KeyCode.UpArrow)) {
            board.SpawnRow();
            GameSpawnUp();
        }

        if (Input.GetKeyDown(KeyCode.DownArrow)) {
        }

        // Escape raises onNativeBack, but only when something has subscribed to it.
        if (Input.GetKeyDown(KeyCode.Escape) 
            && onNativeBack != null) {
            onNativeBack();
        }

        if (!running)
            return;

        if (paused)
            return;

        timer += Time.smoothDeltaTime;

        var logicFunc = logicStateList[(int)state];
        if (logicFunc != null)
            logicFunc();
    }

    /// <summary>
    /// Runs every frame with no running or paused check. The current visual action runs first. On a
    /// change, timer is set to zero, the old state's onExit and then the new state's onEnter both
    /// receive (old, new), and last, state takes the value of nextState. Example: calling
    /// GameDanger during Normal logic ends that frame with ExitNormalState and then
    /// EnterDangerState, and Update_Danger runs from the next frame.
    /// </summary>
    void LateUpdate() {
        var visualFunc = visualStateList[(int)state];

        // action
        if (visualFunc != null && visualFunc.onAction != null)
            visualFunc.onAction(visualFunc);

        // state exit & enter
        var nextVisualFunc = visualStateList[(int)nextState];
        if (state != nextState) {
            timer = 0.0f;
            if (visualFunc != null && visualFunc.onExit != null)
                visualFunc.onExit(visualFunc, nextVisualFunc);

            if (nextVisualFunc != null && nextVisualFunc.onEnter != null)
                nextVisualFunc.onEnter(visualFunc, nextVisualFunc);
        }

        state = nextState;
    }


    /// <summary>
    /// Returns the stage to the Unknown state with score, gold, timers, step count and skill totals
    /// set to zero. Score and gold are cleared through their backing fields, so no change events
    /// fire. tutorialViewed is left unchanged.
    /// </summary>
    public override void Reset() {
        base.Reset();
        if (ui != null) {
            ui.Reset();
        }

        board.Reset();
        comboState.Reset();
        GameStagePoolMng.inst.Reset();

        state           = State.Unknown;
        nextState       = State.Unknown;
        timer           = 0.0f;
        spellShuffleCount = -1;

        totalScore_     = 0;
        totalGold_      = 0;

        levelTimer      = 0;
        levelStep       = 0;

        levelPaused     = false;
        
        hasWin          = false;
        hasLose         = false;

        for (int i = 0; i < heroSkillDmg.Length; ++i) {
            heroSkillDmg[i] = 0;
        }
    }

    // spell
    public void CastSpell(SpellInfo _info) {
        // Only prepares the spell. The Normal, Danger or Tutorial logic tick casts it once the
        // caster reports ready.
        spellCaster.Prepare(_info);
    }

    // board
    public void CanMoveUp(bool _enable) {
        canMoveUp = _enable;
    }

    /// <summary>
    /// Records the loss and resets the current pattern, then sends play to gift promotion or
    /// revive, not straight to the Lose state. Promotion is forced for casual levels with levelID
    /// below 5. Otherwise it comes on a 1-in-3 roll, because Random.Range(0, 3) returns 0, 1 or 2.
    /// In this class, the Lose state is reached through ReviveCancel, which calls GameLose.
    /// </summary>
    public void Lose() {
        hasLose = true;

        Game.ResetCurrentPattern();

        if (CheckIfAlwaysGiftPromote() || UnityEngine.Random.Range(0, 3) == 0) {
            GamePromoteGift();
        } else {
            GameRevive();
        }
    }

    /// <summary>
    /// Only records the win and resets the pattern. Unlike GameWin, it asks for no state change.
    /// </summary>
    public void Win() {
        hasWin = true;

        Game.ResetCurrentPattern();
    }

    /// <summary>
    /// The base version never predicts a loss. So SpawnUp always returns to Normal and
    /// Update_Danger hides the warning, unless a subclass overrides this.
    /// </summary>
    public virtual bool WillDie() {
        return false;
    }

    public int GetComboCount() {
        return comboState.GetComboCount();
    }

    public void ResetCombo() {
        comboState.BreakCombo();
    }
    
    /// <summary>
    /// Repeated calls do nothing until ResumeLevel clears levelPaused. A call turns off board
    /// input, pauses the combo cooldown and plays the time-stop sound.
    /// </summary>
    public virtual void PauseLevel() {
        if (levelPaused)
            return;

        levelPaused = true;
        board.AllowInput(false);

        comboState.PauseCooldown();
        GameStageAudioMng.inst.PlayTimeStop();
    }

    public virtual void ResumeLevel() {
        levelPaused = false;
        board.AllowInput(true);
    }

    public void PauseMoveUp() {
        moveUpPaused = true;
    }

    public void ResumeMoveUp() {
        moveUpPaused = false;
    }

    public void ResetMoveUpTimer() {
        moveUpTimer = 0.0f;
    }

    public void PauseDropDown() {
        dropDownPaused = true;
    }

    public void ResumeDropDown() {
        dropDownPaused = false;
    }

    /// <summary>
    /// Rounds levelTimer down to whole seconds; for example, 12.7 gives 12.
    /// </summary>
    public int GetRemainTime() {
        return Mathf.FloorToInt(levelTimer);
    }

    /// <summary>
    /// _idx must be 0, 1 or 2, because heroSkillDmg has three entries.
    /// </summary>
    public int GetHeroSkillDmg(int _idx) {
        return heroSkillDmg[_idx];
    }

    public void AddHeroSkillDmgStat(int _idx, int _dmg) {
        heroSkillDmg[_idx] += _dmg;
    }

    // virtual
    protected virtual void OnStart() {
        // Requests the Normal state. That state is entered at the end of this frame, so
        // EnterNormalState runs there.
        Game.ResetCurrentPattern();

        GameStageAudioMng.inst.PlayMusic();

        comboState.Normal();
        GameNormal();
    }

    /// <summary>
    /// Ticks the board and combo, advances an active super coin cast and casts a prepared spell. It
    /// advances the level unless a tutorial was requested this frame.
    /// </summary>
    private void Update_Normal() {
        board.Tick();
        comboState.Tick();

        if (superCoinCaster.casting) {
            superCoinCaster.Tick();
        }

        if (spellCaster.ready)
            spellCaster.Cast();

        if (nextState != State.Tutorial)
            TickLevel();
    }

    /// <summary>
    /// Works like Normal, but always ticks the level. It also refreshes the danger warning from
    /// WillDie every frame.
    /// </summary>
    private void Update_Danger() {
        board.Tick();
        comboState.Tick();

        if (superCoinCaster.casting) {
            superCoinCaster.Tick();
        }

        if (spellCaster.ready)
            spellCaster.Cast();

        TickLevel();

        if (WillDie()) {
            ui.dangerCtrl.Show();
        } else {
            ui.dangerCtrl.Hide();
        }
    }

    /// <summary>
    /// Combo ticks only while no tutorial text is shown. TickLevel is not called here at all.
    /// </summary>
    protected virtual void Update_Tutorial() {
        board.Tick();

        if (spellCaster.ready) {
            spellCaster.Cast();
        }

        if (!tutorialCtrl.tutorialUICtrl.showTutorialText) {
            comboState.Tick();
        }

        tutorialCtrl.Tick();
    }
        
    /// <summary>
    /// Waits for the board to settle after the spawn, then picks Danger or Normal from WillDie.
    /// </summary>
    private void Update_SpawnUp() {
        board.Tick();

        if (board.IsStable()) {
            if (WillDie())
                GameDanger();
            else
                GameNormal();
        }
    }

    private void Update_Win() {
    }

    private void Update_Lose() {
    }

    /// <summary>
    /// Does nothing until ReviveSuccess sets the flag. After that the board ticks while the cleared
    /// items settle. Once the board is stable, the loss flags are cleared and play returns to
    /// Normal.
    /// </summary>
    private void Update_Revive() {
        if (reviveSuccess) {
            board.Tick();
        }

        if (reviveSuccess && board.IsStable()) {
            hasLose = false;
            gameover = false;
            GameNormal();
        }
    }

    /// <summary>
    /// After FinishPromote has been called, moves on to the revive offer.
    /// </summary>
    private void Update_GiftPromote() {
        if (finishPromote) {
            GameRevive();
        }
    }

    public virtual void FinishPromote() {
        finishPromote = true;
    }

    /// <summary>
    /// Clears the board first, then raises the flag that Update_Revive waits for.
    /// </summary>
    public virtual void ReviveSuccess() {
        BoardClear();
        reviveSuccess = true;
    }

    public void ReviveCancel() {
        GameLose();
    }

    /// <summary>
    /// A first pass over the whole board collects every grid owned by a coin or a blocker. A second
    /// pass eliminates their owners, so the scan is complete before any item is removed. The array
    /// has room for every cell. Free grids and other kinds of item are left alone.
    /// </summary>
    private void BoardClear() {
        var itemToDestroy = new Grid[board.maxRow * board.maxCol];
        int count = 0;
        for (int r = 0; r < board.maxRow; ++r) {
            for (int c = 0; c < board.maxCol; ++c) {
                var g = board.GetGrid(r, c);
                if (g.isFree)
                    continue;

                if (!g.owner.isCoin && !g.owner.isBlocker)
                    continue;

                itemToDestroy[count] = g;
                count++;

            }
        }

        for (int i = 0; i < count; ++i) {
            var g = itemToDestroy[i];

            var item = g.owner;
            if (item != null) {
                item.Eliminate(2);
            }
        }
    }


    // visual state machine
    private void EnterTutorialState(fsm.State _from, fsm.State _to) {
        tutorialCtrl.StartTutorial();
    }

    private void ExitTutorialState(fsm.State _from, fsm.State _to) {
    }


    /// <summary>
    /// Input stays off while the level is paused, because PauseLevel turned it off and ResumeLevel
    /// is the call that turns it back on.
    /// </summary>
    protected virtual void EnterNormalState(fsm.State _from, fsm.State _to) {
        if (!levelPaused)
            board.AllowInput(true);
    }

    protected virtual void ExitNormalState(fsm.State _from, fsm.State _to) {
    }

    protected virtual void UpdateNormalState(fsm.State _cur) {
    }

    
    /// <summary>
    /// Shows the danger warning and plays the hero's shout. ExitDangerState hides the warning and
    /// returns the hero to idle.
    /// </summary>
    protected virtual void EnterDangerState(fsm.State _from, fsm.State _to) {
        board.AllowInput(true);
        ui.dangerCtrl.Show();
        heroDisplay.PlayShout();
    }

    protected virtual void ExitDangerState(fsm.State _from, fsm.State _to) {
        ui.dangerCtrl.Hide();
        heroDisplay.PlayIdle();
    }

    protected virtual void UpdateDangerState(fsm.State _cur) {
    }

   
    /// <summary>
    /// Input stays off and the board stays locked for the whole spawn. ExitSpawnUpState unlocks it.
    /// </summary>
    protected virtual void EnterSpawnUpState(fsm.State _from, fsm.State _to) {
        board.AllowInput(false);
        board.Lock();

        GameStageAudioMng.inst.PlayMoveUp();
    }

    protected virtual void ExitSpawnUpState(fsm.State _from, fsm.State _to) {
        board.Unlock();
        // Dirty grids are cleared only when the online config value for easyclear is exactly the
        // string false. Any other value keeps them.
        if (Metrics.GetOnlineConfigParamForKey("easyclear") == "false") {
            board.ClearAllDirtyGrids();
        }
    }


    protected virtual void EnterWinState(fsm.State _from, fsm.State _to) {
        board.AllowInput(false);
        ShowWinPanel();
    }

    protected virtual void ExitWinState(fsm.State _from, fsm.State _to) {
    }


    /// <summary>
    /// Sets the tips panel to return to the Lose panel. In Quest mode, this stage is read as a
    /// CasualStage, and its level tips are added when tipsID is not -1. Then the tips panel opens.
    /// </summary>
    protected virtual void EnterLoseState(fsm.State _from, fsm.State _to) {
        board.AllowInput(false);

        ui.dangerCtrl.Hide();

        inst.ui.tipsCtrl.backToPanel = GameStageUI.PanelType.Lose;
        if (Game.gameMode == GameMode.Quest) {
            CasualStage currentInst = this as CasualStage;
            if (currentInst.levelInfo.tipsID != -1) {
                ui.tipsCtrl.ShowCasualTips(currentInst.levelInfo.tipsID);
            }
        }
        ui.GoTo(GameStageUI.PanelType.Tips);
    }

    protected virtual void ExitLoseState(fsm.State _from, fsm.State _to) {
    }

    
    /// <summary>
    /// Clears reviveSuccess, so Update_Revive waits for a new ReviveSuccess call.
    /// </summary>
    protected virtual void EnterReviveState(fsm.State _from, fsm.State _to) {
        board.AllowInput(false);
        reviveSuccess = false;

        reviveCtrl.ShowRevive();
    }
    
    protected virtual void ExitReviveState(fsm.State _from, fsm.State _to) {
    }


    /// <summary>
    /// Clears finishPromote, so Update_GiftPromote waits for a new FinishPromote call. Then it
    /// shows the value pack in the gift purchase panel.
    /// </summary>
    protected virtual void EnterGiftPromoteState(fsm.State _from, fsm.State _to) {
        board.AllowInput(false);
        finishPromote = false;

        // Show Purchase Panel
        var giftPack = Game.GetGiftPack(Purchase.ValuePack);
        ui.giftBuyCtrl.Refresh(giftPack);
        
        ui.GoTo(GameStageUI.PanelType.GiftBuy);
    }

    protected virtual void ExitGiftPromoteState(fsm.State _from, fsm.State _to) {
    }

    /// <summary>
    /// Waits the given seconds of scaled time, then casts at the grid captured when the exchange
    /// happened.
    /// </summary>
    IEnumerator CastSuperCoin_Delay(Grid _grid, float _seconds) {
        yield return new WaitForSeconds(_seconds);
        CastSuperCoin(_grid);
    }

    private void CastSuperCoin(Grid _grid) {
        superCoinCaster.Cast(_grid);
    }

    /// <summary>
    /// Removes an explodable item at the cell whatever its armor, with an explosion effect placed
    /// half a grid below the centre. If the item is being dragged, the board first drops
    /// everything. Returns true when the removed item counts toward the level goal. A goal met by
    /// breaking armor is reported to the CasualStage directly. When no grid comes back for the
    /// cell, it shows nothing and returns false.
    /// </summary>
    public bool BombAt(int _row, int _col, float _scoreMultiplier) {
        var grid = board.GetGridInBoard(_row, _col);
        bool goal = false;
        if (grid != null) {
            
            Vector2 worldPos = board.GridToWorld(grid.center);
            Vector2 centerPos = worldPos;
            worldPos.y -= board.gridSize / 2;
            var fx = GameStagePoolMng.inst.SpawnSimpleFX(worldPos);
            fx.SetDepth(5);
            fx.Play("explosion");

            if (!grid.isFree) {
                if (grid.owner.isExplodable) {
                    if (grid.owner.state == Item.State.Drag || grid.owner.nextState == Item.State.Drag) {
                        board.DropAll();
                    }
                    goal = CheckIfItemIsGoal(grid.owner);
                    if (GameStage.inst.CheckIfArmorBreakIsGoal(grid.owner.armorType))
                        (GameStage.inst as CasualStage).onQuestClearCoin(grid.owner.transform.position, 1);
                    grid.owner.Disappear();
                    OnSpecialClear(grid.owner, centerPos, _scoreMultiplier);
                }
            }
        }
        return goal;
    }

    /// <summary>
    /// Works like BombAt, except that armored items only lose their armor and are neither removed
    /// nor scored. So only unarmored items can count as a goal.
    /// </summary>
    public bool BlastAt(int _row, int _col) {
        var grid = board.GetGridInBoard(_row, _col);
        bool goal = false;

        if (grid != null) {
            
            Vector2 worldPos = board.GridToWorld(grid.center);
            Vector2 centerPos = worldPos;
            worldPos.y -= board.gridSize / 2;
            var fx = GameStagePoolMng.inst.SpawnSimpleFX(worldPos);
            fx.SetDepth(5);
            fx.Play("midasClear");

            if (!grid.isFree) {
                if (grid.owner.isExplodable) {
                    if (grid.owner.state == Item.State.Drag || grid.owner.nextState == Item.State.Drag) {
                        board.DropAll();
                    }

                    if (grid.owner.armorType == ArmorType.None) {
                        if (CheckIfItemIsGoal(grid.owner)) {
                            goal = true;
                        }

                        grid.owner.Disappear();
                        OnSpecialClear(grid.owner, centerPos, 1f);
                    } else {
                        grid.owner.Armorbreak();
                    }
                }
            }
        }
        return goal;
    }

    /// <summary>
    /// Arcade mode never has goals. Otherwise the CasualStage's levelInfo decides by goalType: any
    /// coin, a coin at specificCoinLv, or a wood blocker. Other goal types and a null levelInfo
    /// give false.
    /// </summary>
    public bool CheckIfItemIsGoal(Item _item)
    {
        if (Game.gameMode == GameMode.Arcade)
            return false;
        var casualStage = this.GetComponent<CasualStage>();
        if (null != casualStage.levelInfo) {
            if (casualStage.levelInfo.goalType == GoalType.ClearAnyCoins) {
                if (_item.isCoin) {
                    return true;
                } else {
                    return false;
                }
            } else if (casualStage.levelInfo.goalType == GoalType.ClearSpecificCoin) {
                if (_item.isCoin && (_item as Coin).level == casualStage.levelInfo.specificCoinLv) {
                    return true;
                } else {
                     return false;
                }
            } else if (casualStage.levelInfo.goalType == GoalType.ClearWood) {
                if (_item.isBlocker && (_item as Blocker).blockerType == BlockerType.Wood) {
                    return true;
                } else {
                     return false;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// True for every spawn under SpawnAnyCoins, and for spawns at specificCoinLv under
    /// SpawnSpecificCoin.
    /// </summary>
    public bool CheckIfSpawnedCoinIsGoal(int _level)
    {
        if (Game.gameMode == GameMode.Arcade)
            return false;
        var casualStage = this.GetComponent<CasualStage>();
        if (null != casualStage.levelInfo) {
            if (casualStage.levelInfo.goalType == GoalType.SpawnAnyCoins) {
                return true;
            } else if (casualStage.levelInfo.goalType == GoalType.SpawnSpecificCoin && _level == casualStage.levelInfo.specificCoinLv) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The broken armor must match the goal: Lock for ClearLock, or Shield for ClearShield.
    /// </summary>
    public bool CheckIfArmorBreakIsGoal(ArmorType _armorType)
    {
        if (Game.gameMode == GameMode.Arcade)
            return false;
        var casualStage = this.GetComponent<CasualStage>();
        if (null != casualStage.levelInfo) {
            if (casualStage.levelInfo.goalType == GoalType.ClearLock && _armorType == ArmorType.Lock) {
                return true;
            } else if (casualStage.levelInfo.goalType == GoalType.ClearShield && _armorType == ArmorType.Shield) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Casual levels with a levelID below 5 always get the gift offer on a loss.
    /// </summary>
    protected bool CheckIfAlwaysGiftPromote()
    {
        if (Game.gameMode == GameMode.Arcade)
            return false;
        var casualStage = this.GetComponent<CasualStage>();
        if (null != casualStage.levelInfo && casualStage.levelInfo.levelID < 5) {
            return true;
        }

        return false;
    }
    /// <summary>
    /// Empty here. Update_Normal and Update_Danger call it on each logic frame.
    /// </summary>
    protected virtual void TickLevel() {
    }
    
    /// <summary>
    /// Empty here. EnterWinState calls it.
    /// </summary>
    protected virtual void ShowWinPanel() {
    }
    
    // visual event
    public void ShowTutorial() {
        // The tutorial can be requested only once per stage instance, because Reset does not clear
        // tutorialViewed.
        if (tutorialViewed) {
            return;
        }

        nextState = State.Tutorial;
        tutorialViewed = true;
    }

    bool tutorialViewed = false;
    
    public void GameNormal() {
        nextState = State.Normal;
    }

    public void GameDanger() {
        nextState = State.Danger;
    }

    /// <summary>
    /// Requests SpawnUp and hides the move-up indicator. Update_SpawnUp then waits for the board to
    /// settle.
    /// </summary>
    public void GameSpawnUp() {
        nextState = State.SpawnUp;
        moveUpIndicator.HideIndicator();
    }

    public void GameRevive() {
        // Jump to revive stage
        nextState = State.Revive;
    }
    
    public void GamePromoteGift() {
        nextState = State.GiftPromote;
    }

    /// <summary>
    /// Stops the music and plays the result sound before requesting the state. GameLose does the
    /// same for the Lose state.
    /// </summary>
    protected void GameWin() {
        GameStageAudioMng.inst.StopMusic();
        GameStageAudioMng.inst.PlayGameWin();

        nextState = State.Win;
    }

    protected void GameLose() {
        GameStageAudioMng.inst.StopMusic();
        GameStageAudioMng.inst.PlayGameOver();

        nextState = State.Lose;
    }



    // clear
    protected void AddGold(int _gold) {
        totalGold += _gold;
    }

    /// <summary>
    /// Skips the setter, so the score listeners and UI are not told about the change.
    /// </summary>
    protected void SetTotalScore(int _score) {
        totalScore_ = _score;
    }

    // helper
    public void OnSpecialClear(Item _item, Vector2 _worldPos, float _scoreRatio = 1.0f) {
        //score
        int level = 0;
        // A coin scores like a one-coin exchange: (level + 1) * (combo + 1) * comboModifier *
        // _scoreRatio. For example, level 2 with combo 1 gives 6. A wood blocker gets 10 * (1 +
        // (combo + 1) / 10) times the same factors, so combo 1 gives 12. Any other item scores 0
        // but still shows a popup.
        float rawScore = 0.0f;
        if (_item.isCoin) {
            level = (_item as Coin).level;
            rawScore = 10.0f * (level  + 1) * (comboState.GetComboCount() + 1) / 10.0f * comboModifier * _scoreRatio;
        } else if (_item.isBlocker && (_item as Blocker).blockerType == BlockerType.Wood) {
            rawScore = 10.0f * (1.0f + (comboState.GetComboCount() + 1) / 10.0f) * comboModifier * _scoreRatio;
        }
            
        int score = Mathf.FloorToInt(rawScore);
        
        var scoreDisplay = GameStagePoolMng.inst.SpawnScore(_worldPos);
        scoreDisplay.ShowScore(score.ToString());
        totalScore += score;
        
        // Clearing a locked or shielded item also tells the board which kind of armor was cleared.
        if (_item.armorType == ArmorType.Lock) {
            board.OnClearLock();
        } else if (_item.armorType == ArmorType.Shield) {
            board.OnClearShield();
        }
    }

    
    /// <summary>
    /// Reports gameover. This class sets it to false in Awake and again after a successful revive.
    /// </summary>
    public bool IsGameOver() {
        return gameover;
    }
}
