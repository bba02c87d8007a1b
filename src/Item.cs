/*
 * Drives one board piece through a two-layer state machine: logic states run from the public Tick,
 * and visual states with enter, exit and per-frame hooks run from LateUpdate. Commands such as
 * Idle, Falldown or Eliminate only set nextState. LateUpdate then fires the old visual state's
 * exit and the new one's enter, resets timer and commits state, so a request made during Tick
 * takes effect at the next LateUpdate. Each Tick also advances ice melting, runs the current logic
 * handler and, unless the item is dead or unmanaged, reinserts it into the board, after which the
 * cached grid is cleared. Dragging, clicking, armor and ice all read and write this shared state.
 */
using System;
using UnityEngine;

public class Item : MonoBehaviour
{
    /// <summary>
    /// Logic and visual state ids. MAX_COUNT is not a state; it only sizes the two per-state
    /// handler tables.
    /// </summary>
    public enum State
    {
        Unknown,
        
        Drag,
        Idle,
        Spawn,
        Falldown,
        Moveup,
        Exchange,
        Upgrade,
        Armorbreak,
		ArmorbreakAndExchange,
        Eliminate,
        Boost,
        Disappear,
		Snapto,
        
        Dead,
        
        MAX_COUNT
    }

    /// <summary>
    /// Ice melts in stages: Normal until 70% of iceDuration, then NearlyBreak until the full
    /// duration while the item is stable, then Breaking for a 0.3 s effect before the ice is
    /// removed.
    /// </summary>
    public enum IceState
    {
        None,

        Normal,     // 完全に凍って入る状態(多段階解なし)
        NearlyBreak,// 溶け始め
        Breaking,   // 破壊中演出中
    }

    /// <summary>
    /// These explicit values become eliminateLevel through Eliminate(EliminateType), so Normal
    /// gives level 1 and Force gives level 2, while the int overload defaults to 0.
    /// </summary>
    public enum EliminateType
    {
        Normal = 1,
        Force = 2,
    }

    /// <summary>
    /// Logic handler for each State, run by Tick. A null entry (Unknown, Drag, Dead) means that
    /// state does nothing in Tick.
    /// </summary>
    protected Action[] logicStateList = new Action[(int)State.MAX_COUNT];
    /// <summary>
    /// Visual fsm.State for each State, driven by LateUpdate. Null entries get no enter, exit or
    /// action callbacks.
    /// </summary>
    protected fsm.State[] visualStateList = new fsm.State[(int)State.MAX_COUNT];

    public ItemType type;
    public Transform anchor;
    public Transform anchorDust;
    public GameObject armor;
    public exSprite ice;
    public exTimebasedCurve smashCurve;

    public bool movable = true;
    public bool draggable = true;
    public bool clickable = false;
    /// <summary>
    /// When false, Tick stops reinserting the item into the board. Unmanage clears this flag and
    /// OnDisable restores it.
    /// </summary>
    [NonSerialized]
    public bool manageByGrid = true;
    [NonSerialized]
    public Transform trans;
    /// <summary>
    /// state is the committed state and nextState the requested one; LateUpdate copies nextState
    /// into state.
    /// </summary>
    [NonSerialized]
    public State state;
    [NonSerialized]
    public State nextState;
    /// <summary>
    /// Frame stamps of the last drop, spawn and idle request; -1 means none since the last reset.
    /// </summary>
    [NonSerialized]
    public int lastDropFrame = -1;
    [NonSerialized]
    public int lastSpawnFrame = -1;
    [NonSerialized]
    public int lastIdleFrame = -1;

    [NonSerialized]
    public IceState iceState = IceState.None;
    [NonSerialized]
    public ArmorType armorType = ArmorType.None;
    [NonSerialized]
    public int iceLevel = 0;
    [NonSerialized]
    public int armorLevel = 0;

    /// <summary>
    /// Grid the item occupies for the current Tick. Tick sets it to null at its end, so handlers
    /// that read it rely on it being assigned again before the next Tick.
    /// </summary>
    [NonSerialized]
    public Grid grid;
    /// <summary>
    /// Grid at drag start. CheckStep consumes it to tell whether the drag changed anything.
    /// </summary>
    protected Grid dragStartGrid;

    /// <summary>
    /// Set when a click starts on a clickable item, and cleared once the finger moves too far.
    /// </summary>
    protected bool validForClick = false;
    protected float fingerStartTimestamp = 0.0f;

    public event Action<Item> onClick;

    public bool isDead
    {
        get { return nextState == State.Dead; }
    }
    public bool isStable
    {
        // Stable only when idle with no pending transition and the ice not in its breaking effect.
        // Ice waits on this before it starts to break.
        get { return (state == State.Idle) && (state == nextState) && (iceState != IceState.Breaking); }
    }
    public bool isExplodable
    {
        get { return state == State.Idle || state == State.Falldown || state == State.Spawn || state == State.Drag; }
    }
    public bool isCoin
    {
        get { return type == ItemType.Coin; }
    }
    public bool isBlocker
    {
        get { return type == ItemType.Blocker; }
    }
    public bool isValidForClick
    {
        get { return clickable && validForClick; }
    }

    /// <summary>
    /// Position at the start of the current Tick. The fall and move-up handlers add this frame's
    /// step to it to predict the landing.
    /// </summary>
    protected Vector2 lastPosition = Vector2.zero;
    /// <summary>
    /// Item position minus finger position at drag start, which keeps the grab point fixed under
    /// the finger.
    /// </summary>
    protected Vector2 fingerOffset = Vector2.zero;
    protected Vector2 fingerStartAt = Vector2.zero;
    protected Vector3 initScale = Vector3.one;
    protected Vector2 snapTo = Vector2.zero;

    protected exSprite spArmor;
    protected exSpriteAnimation spArmorAnim;

    protected MarkTargetFX markTargetFX;
    /// <summary>
    /// Seconds spent in the current state, summed from smoothDeltaTime in Tick and reset on each
    /// state change.
    /// </summary>
    protected float timer = 0.0f;

    protected float fallingSpeed = 0.0f;
    protected float moveupSpeed = 0.0f;
    
    protected Grid expectGrid;
    
    /// <summary>
    /// Set by Drop so that Update_Drag snaps the item to a column and starts its fall.
    /// </summary>
    protected bool drop = false;

    protected float falldownStartAt = 0.0f;

    protected int eliminateLevel = 0;

    /// <summary>
    /// Ice progress: seconds in real-time mode, or one unit per onTickStep event in step mode.
    /// iceDuration comes from the board for each ice level.
    /// </summary>
    protected float iceTimer = 0.0f;
    protected float iceDuration = 0.0f;

    protected bool isSmashing = false;

    #region MONOBEHAVIOUR
    /// <summary>
    /// Caches the transform, initial scale and armor components, then fills both per-state tables.
    /// Moveup has a logic handler but no visual state, so changes into or out of it fire no enter
    /// or exit hooks.
    /// </summary>
    protected void Awake()
    {
        trans = base.transform;
        initScale = trans.localScale;

        if (armor != null)
        {
            spArmor = armor.GetComponent<exSprite>();
            spArmorAnim = armor.GetComponent<exSpriteAnimation>();
        }

        logicStateList[(int)State.Drag        ] = null;
        logicStateList[(int)State.Idle        ] = Update_Idle;
        logicStateList[(int)State.Spawn       ] = Update_Spawn;
        logicStateList[(int)State.Falldown    ] = Update_Falldown;
        logicStateList[(int)State.Moveup      ] = Update_Moveup;
        logicStateList[(int)State.Exchange    ] = Update_Exchange;
        logicStateList[(int)State.Upgrade     ] = Update_Upgrade;
        logicStateList[(int)State.Armorbreak  ] = Update_Armorbreak;
        logicStateList[(int)State.ArmorbreakAndExchange] = Update_ArmorbreakAndExchange;
        logicStateList[(int)State.Eliminate   ] = Update_Eliminate;
        logicStateList[(int)State.Boost       ] = Update_Boost;
        logicStateList[(int)State.Disappear   ] = Update_Disappear;
        logicStateList[(int)State.Snapto      ] = Update_Snapto;
        logicStateList[(int)State.Dead        ] = null;

        fsm.State idleState = new fsm.State("idle", null);
        idleState.onEnter += EnterIdleState;
        idleState.onExit += ExitIdleState;

        fsm.State spawnState = new fsm.State("spawn", null);
        spawnState.onEnter += EnterSpawnState;
        spawnState.onExit += ExitSpawnState;
        spawnState.onAction += UpdateSpawnState;

        fsm.State falldownState = new fsm.State("falldown", null);
        falldownState.onEnter += EnterFalldownState;
        falldownState.onExit += ExitFalldownState;

        fsm.State exchangeState = new fsm.State("exchange", null);
        exchangeState.onEnter += EnterExchangeState;
        exchangeState.onExit += ExitExchangeState;

        fsm.State upgradeState = new fsm.State("upgrade", null);
        upgradeState.onEnter += EnterUpgradeState;
        upgradeState.onExit += ExitUpgradeState;

        fsm.State armorbreakState = new fsm.State("armorbreak", null);
        armorbreakState.onEnter += EnterArmorbreakState;
        armorbreakState.onExit += ExitArmorbreakState;

        fsm.State armorbreakAndExchange = new fsm.State("armorbreakAndExchange", null);
        armorbreakAndExchange.onEnter += EnterArmorbreakAndExchangeState;
        armorbreakAndExchange.onExit += ExitArmorbreakAndExchangeState;

        fsm.State eliminateState = new fsm.State("eliminate", null);
        eliminateState.onEnter += EnterEliminateState;
        eliminateState.onExit += ExitEliminateState;

        fsm.State boostState = new fsm.State("boost", null);
        boostState.onEnter += EnterBoostState;
        boostState.onExit += ExitBoostState;

        fsm.State disappearState = new fsm.State("disappear", null);
        disappearState.onEnter += EnterDisappearState;
        disappearState.onExit += ExitDisappearState;
        disappearState.onAction += UpdateDisappearState;

        fsm.State snaptoState = new fsm.State("snapto", null);
        snaptoState.onEnter += EnterSnaptoState;
        snaptoState.onExit += ExitSnaptoState;
        snaptoState.onAction += UpdateSnaptoState;

        fsm.State startDragState = new fsm.State("drag", null);
        startDragState.onEnter += EnterDragState;
        startDragState.onExit += ExitDragState;
        startDragState.onAction += UpdateDragState;

        visualStateList[(int)State.Unknown    ] = null;
        visualStateList[(int)State.Drag       ] = startDragState;
        visualStateList[(int)State.Idle       ] = idleState;
        visualStateList[(int)State.Spawn      ] = spawnState;
        visualStateList[(int)State.Falldown   ] = falldownState;
        visualStateList[(int)State.Moveup     ] = null;
        visualStateList[(int)State.Exchange   ] = exchangeState;
        visualStateList[(int)State.Upgrade    ] = upgradeState;
        visualStateList[(int)State.Armorbreak ] = armorbreakState;
        visualStateList[(int)State.ArmorbreakAndExchange] = armorbreakAndExchange;
        visualStateList[(int)State.Eliminate  ] = eliminateState;
        visualStateList[(int)State.Boost      ] = boostState;
        visualStateList[(int)State.Disappear  ] = disappearState;
        visualStateList[(int)State.Snapto     ] = snaptoState;
        visualStateList[(int)State.Dead       ] = null;
    }

    protected void OnEnable()
    {
    }

    protected void OnDisable()
    {
        // reset position transient variables
        trans.localScale = initScale;
        // Resets the item to its defaults and parks it at the pool's out-of-world position, so a
        // reused instance does not inherit old state. state returns to Unknown, which has no logic
        // or visual handler.
        trans.position   = GameStagePoolMng.outOfWorld;
        timer                = 0.0f;

        // reset state variables
        state      = State.Unknown;
        nextState  = State.Unknown;
        armorType  = ArmorType.None;
        armorLevel = 0;
        eliminateLevel = 0;

        // disable board management
        grid          = null;
        manageByGrid  = true;
        
		drop          = false;
        
        // reset ice state
        iceLevel      = 0;
        iceState      = IceState.None;

        if (armor != null)
        {
            armor.SetActive(false);
        }

        // reset internal variables
        SetOffset(Vector2.zero);
        SetDepth(0.0f);
        SetAlpha(1.0f);
        ResetLastDropFrame();
        ResetFrame();
    }

    /// <summary>
    /// Tick is not a Unity message, so it runs only when called. Order matters: lastPosition is
    /// captured before the logic handler moves the item, and reinsertion follows the handler so the
    /// board sees this step's position.
    /// </summary>
    public void Tick()
    {
        lastPosition = trans.position;
        timer += Time.smoothDeltaTime;

        // ice step update
        UpdateIceState();

        if (logicStateList[(int)state] != null)
        {
            logicStateList[(int)state]();
        }
        
        // Dead items and items evicted by Takeover are not reinserted.
        if(manageByGrid && !isDead)
        {
            GameStage.inst.board.InsertItem(this);
        }

        // reset grid
        grid = null;
    }

    /// <summary>
    /// SetIce subscribes this to onTickStep. In step mode, each step event counts as one unit of
    /// progress while the ice is still melting.
    /// </summary>
    private void TickStep()
    {
        if (iceState == IceState.Normal || iceState == IceState.NearlyBreak)
        {
            ++iceTimer;
        }
    }

    /// <summary>
    /// Real-time melting runs only outside step mode and only while nothing on the board is being
    /// dragged, so ice pauses during a drag.
    /// </summary>
    private void TickIceTimer()
    {
        if (GameStage.inst.tickType != TickType.Step && GameStage.inst.board.HasDragItems() == false)
        {
            iceTimer += Time.smoothDeltaTime;
        }
    }

    /// <summary>
    /// Example with iceDuration 10: at iceTimer 7 the ratio reaches 0.7 and the ice turns
    /// NearlyBreak. At 10 it breaks only if the item is also stable, otherwise it waits. The timer
    /// then restarts, and breaking ends 0.3 s later.
    /// </summary>
    private void UpdateIceState()
    {
        switch (iceState)
        {
            case IceState.Normal:
                {
                    TickIceTimer();

                    if ((iceTimer / iceDuration) >= 0.7f)
                    {
                        SetIceNearlyBreak();
                    }
                }
                break;

            case IceState.NearlyBreak:
                {
                    TickIceTimer();

                    if (iceTimer >= iceDuration && isStable)
                    {
                        // The timer is reused to time the breaking effect, hence the reset.
                        iceTimer = 0.0f;
                        SetIceBreaking();
                    }
                }
                break;

            case IceState.Breaking:
                {
                    // The breaking effect counts real time even in step mode or during a drag.
                    iceTimer += Time.smoothDeltaTime;
                    if (iceTimer >= 0.3f)
                    {
                        SetIceBroke();
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Reports whether a finished drag counts as a move: true if the item now sits in a different
    /// grid than where the drag began, or is not yet stable. While grid is null or dirty it returns
    /// false but keeps dragStartGrid, so the caller can ask again. Once it decides, it clears
    /// dragStartGrid, so each drag counts at most once.
    /// </summary>
    public bool CheckStep()
    {
        if (dragStartGrid == null)
        {
            return false;
        }

        if (grid == null)
        {
            return false;
        }

        if (grid.dirty)
        {
            return false;
        }

        bool ret = false;

        if ((dragStartGrid != grid) || (isStable == false))
        {
            ret = true;
        }

        dragStartGrid = null;

        return ret;
    }

    /// <summary>
    /// Runs the current visual state's per-frame action first. If a transition is pending, it then
    /// resets timer and calls exit on the old and enter on the new visual state, passing both.
    /// state is assigned last, so the hooks still see the old value in state and the new one in
    /// nextState.
    /// </summary>
    protected void LateUpdate()
    {
        var curState = visualStateList [ (int)state ];

        if (curState != null && curState.onAction != null)
        {
            curState.onAction(curState);
        }

        var nextVisualState = visualStateList [ (int)nextState ];

        if (state != nextState)
        {
            timer = 0.0f;

            // trigger callback
            if (curState != null && curState.onExit != null)
            {
                curState.onExit(curState, nextVisualState);
            }

            if (nextVisualState != null && nextVisualState.onEnter != null)
            {
                nextVisualState.onEnter(curState, nextVisualState);
            }
        }
        
        state = nextState;
    }
    #endregion

    #region INTERACTION
    public void StartClickAt(Vector2 _fingerPos)
    {
        if (clickable)
        {
            validForClick      = true;
            fingerStartAt      = _fingerPos;
            fingerStartTimestamp = Time.time;
        }
    }

    public void CheckClick(Vector2 _fingerDest)
    {
        if (isValidForClick)
        {
            // 規定の距離を超えてしまったらクリック許可をキャンセルする

            Vector2 delta = _fingerDest - fingerStartAt;
            // Example: a move of (30, 30) has a squared length of 1800, not below 1600, so the
            // click is cancelled; (20, 20) gives 800 and the click stays valid.
            if (delta.sqrMagnitude < 40 * 40)
            {
                return;
            }

            validForClick = false;
        }
    }

    public void EndClick(bool _dontClick = false)
    {
        if (isValidForClick && !_dontClick)
        {
            Click();
        }
    }

    public void Click()
    {
        if (onClick != null)
        {
            onClick(this);
        }
    }

    /// <summary>
    /// Uses lastPosition rather than the live transform, i.e. the position at the start of the last
    /// Tick.
    /// </summary>
    public void StartDragAt(Vector2 _fingerPos)
    {
        nextState = State.Drag;

        fingerOffset = lastPosition - _fingerPos;
        dragStartGrid = grid;
    }

    public void DragTo(Vector2 _fingerDest)
    {
        // if this item is clickable, do nothing until its dragging threshold was passed.
        if (clickable && validForClick)
        {
            return;
        }

        // The board clamps the target first. Wall and corner handling against neighbouring grids
        // happens later, in Update_Drag.
        trans.position = GameStage.inst.board.RestrictItemPosition(_fingerDest + fingerOffset);
    }

    /// <summary>
    /// Stamps the drop frame and runs Update_Drag at once. That call consumes the drop flag, snaps
    /// the item to its column and requests Falldown.
    /// </summary>
    public void Drop()
    {
        drop = true;
        lastDropFrame = Time.frameCount;

        Update_Drag();
    }

    /// <summary>
    /// An existing marker is kept, and _fx is then ignored. Assigning onClick here replaces every
    /// earlier handler with _callback.
    /// </summary>
    public void MarkAsClickable(MarkTargetFX _fx, Action<Item> _callback)
    {
        if (markTargetFX == null)
        {
            markTargetFX = _fx;
            markTargetFX.Mark(base.transform);
        }

        clickable = true;
        onClick = _callback;
    }

    public void UnMarkClickable()
    {
        // Uses Unity's object truth test, so a destroyed marker is skipped as well.
        if (markTargetFX)
        {
            markTargetFX.UnMark();
            markTargetFX = null;
        }

        clickable = false;
    }
    #endregion

    #region LOGICSTATE
    /// <summary>
    /// Called from Drop rather than through Tick, because the Drag logic entry is null. It keeps a
    /// dragged item from sliding into neighbouring grids that cannot take it.
    /// </summary>
    public void Update_Drag()
    {
        Board board = GameStage.inst.board;

        // 投げられたアイテムがスワップ判定をとれるタイミングがおかしいので、
        // 移動を抑制したり角がめり込まないように調整する処理を組み込む
        // 
        // アイテムには前回のフレーム終了時に属していたグリッドがキャッシュされているので
        // 現フレームに移動した後、そこから外れていないか確認する
        // (上下左右どちらの方向にも外れうるので、両方の場合についてキャッシュを使って計算を省く)

        Grid gridNow = board.GetGridAt(trans.position);
        Grid gridToInsert = null;

        Vector2 posNow = trans.position;
        // posExpect recovers the finger position, since DragTo added fingerOffset, unless the
        // board clamped the position.
        Vector2 posExpect = posNow - fingerOffset;

        // 判定先グリッドの中央座標と、タップ座標を比較して動かす方向を決める
        if (gridNow != grid)
        {
            // 自分がいるグリッドを参照する
            gridToInsert = board.GetNearestInsertableGridAt(grid, posExpect);
        }

        if (gridToInsert == null)
        {
            gridToInsert = grid;
        }

        Vector2 posCurrentGrid = board.GridToWorld(gridToInsert.center);
        // The signs of delta pick which horizontal and vertical neighbours to test. Unity's
        // Mathf.Sign returns 1 for zero, so an item exactly on the centre tests the +1 neighbours.
        Vector2 delta = posNow - posCurrentGrid;

        // ベクトルの正負からどちらにはみ出そうとしているのかと、移動すべき先のグリッドを確定する
        int moveToX = Mathf.FloorToInt(Mathf.Sign(delta.x));
        int moveToY = Mathf.FloorToInt(Mathf.Sign(delta.y));

        Grid gridToCheck = null;

        bool moveToDiagonal = true;

        // 横方向はみ出しチェック
        gridToCheck = board.GetGrid(gridToInsert.row, gridToInsert.col + moveToX);

        // これ以外はどのグリッドにも入って問題ない
        if (gridToCheck != null && gridToCheck != grid && !board.CanInsert(gridToCheck, grid))
        {
            // A blocked side pins this axis to the grid centre and disables the diagonal test.
            posNow.x = posCurrentGrid.x;
            moveToDiagonal = false;
        }

        // 縦方向はみ出しチェック
        gridToCheck = board.GetGrid(gridToInsert.row + moveToY, gridToInsert.col);

        // これ以外はどのグリッドにも入って問題ない
        if (gridToCheck != null && gridToCheck != grid && !board.CanInsert(gridToCheck, grid))
        {
            posNow.y = posCurrentGrid.y;
            moveToDiagonal = false;
        }

        // めり込む場合の対策をしていたらなぜかハマった対策

        if (moveToDiagonal == true)
        {
            gridToCheck = board.GetGrid(gridToInsert.row + moveToY, gridToInsert.col + moveToX);

            if (gridToCheck != null && gridToCheck != grid && !board.CanInsert(gridToCheck, grid))
            {
                // 離れた場所から判定するとそっちに持っていかれるので、あんまり遠く入れないようにして
                // どこからどのくらい離れていたら補正を聞かせるのか何かしら基準が必要
                Vector2 posChecking = board.GridToWorld(gridToCheck.center);
                Vector2 deltaChecking = posNow - posChecking;

                // Only a blocked diagonal within one gridSize pushes back. Example with gridSize
                // 1: diagonal centre (1, 1), item at (0.6, 0.6) gives a squared distance of 0.32 ≤
                // 1. With the finger at (0.5, 0.5) the direction is (-0.707, -0.707), so the item
                // moves to (0.293, 0.293).
                if (deltaChecking.sqrMagnitude <= board.gridSize * board.gridSize)
                {
                    Vector2 av = posExpect - posChecking;
                    av.Normalize();

                    posNow = posChecking + av * board.gridSize;
                }
            }
        }

        trans.position = posNow;

        // Only x is snapped; y is kept so the fall starts where the item was released.
        if (drop)
        {
            drop = false;

            Vector2 dest = board.SnapToGrid(trans.position);
            SetPosition(new Vector2(dest.x, trans.position.y));

            Falldown();
        }
    }

    public void SetPosition(int _r, int _c)
    {
        Vector2 pos = GameStage.inst.board.GridCenter(_r, _c);
        SetPosition(pos);
    }

    /// <summary>
    /// Only x and y change; z is kept.
    /// </summary>
    public void SetPosition(Vector2 _pos)
    {
        Vector3 pos = trans.position;
        pos.x = _pos.x;
        pos.y = _pos.y;

        trans.position = pos;
    }

    /// <summary>
    /// Moves only the visual anchor, leaving the item's logical position untouched.
    /// </summary>
    public void SetOffset(Vector2 _offset)
    {
        Vector3 pos = anchor.localPosition;
        pos.x = _offset.x;
        pos.y = _offset.y;
        anchor.localPosition = pos;
    }

	/// <summary>
	/// Type and level are stored even without an armor object, so Armorbreak can still track them.
	/// Shield level 1 is tinted yellow, and other levels stay white. The break animation is
	/// re-registered on every call for the current type and level.
	/// </summary>
	public void SetArmor(ArmorType _type, int _level)
    {
        this.armorType = _type;
        this.armorLevel = _level;

        if (armor == null)
        {
            return;
        }

        if (_type != ArmorType.None)
        {
            GameStageAssetMng assetMng = GameStage.inst.assetMng;

            armor.SetActive(true);
            spArmor.color = Color.white;
            spArmor.textureInfo = assetMng.GetArmorTexture(_type, _level);

            spArmorAnim.AddAnimation("armorbreak", assetMng.GetArmorBreakAnim(_type, _level));

            if (_type == ArmorType.Shield)
            {
                spArmorAnim.Play("shieldIdle");    

                if (_level == 0)
                {
                    spArmor.color = Color.white;
                }
                else if (_level == 1)
                {
                    spArmor.color = Color.yellow;
                }
            }
        }
        else
        {
            armor.SetActive(false);
        }
    }

    /// <summary>
    /// Level 0 removes the ice and its step subscription. Any other level restarts melting from
    /// zero with the board's duration for that level.
    /// </summary>
    public void SetIce(int _level)
    {
        this.iceLevel = _level;

        if (_level == 0)
        {
			ice.enabled = false;
            iceState = IceState.None;
            GameStage.inst.onTickStep -= TickStep;
            ice.GetComponent<exSpriteAnimation>().Stop();
        }
        else
        {
            ice.enabled = true;
            iceState = IceState.Normal;
            // Removed first, so an item iced again keeps a single subscription.
            GameStage.inst.onTickStep -= TickStep;
            GameStage.inst.onTickStep += TickStep;
            iceDuration = GameStage.inst.board.GetIceDuration(_level);
            iceTimer = 0;
            ice.GetComponent<exSpriteAnimation>().Play("iceIdle");
            ice.color = Color.white;
        }
    }

    public void SetIceNearlyBreak()
    {
        iceState = IceState.NearlyBreak;
        ice.GetComponent<exSpriteAnimation>().Play("icePreBreak1");
    }

    public void SetIceBreaking()
    {
        // 完全溶解演出の開始
        iceState = IceState.Breaking;
        
        exSimpleFX spawnIceBroke = GameStagePoolMng.inst.SpawnSimpleFX(base.transform.position);
        spawnIceBroke.GetComponent<exSprite>().anchor = Anchor.MidCenter;
        spawnIceBroke.Play("iceBreak");
        ice.enabled = false;
    }

    public void SetIceBroke()
    {
        // After the ice goes, the grid is marked dirty; CheckStep holds its answer while a grid is
        // dirty.
        SetIce(0);
        grid.SetDirty(); // グリッドのダーティをセットする
    }

    /// <summary>
    /// In this class only the armor sprite is faded.
    /// </summary>
    public virtual void SetAlpha(float _alpha)
    {
        if (spArmor != null)
        {
            Color c = spArmor.color;
            c.a = _alpha;
            spArmor.color = c;
        }
    }

    public virtual void SetDepth(float _depth)
    {
        if (spArmor != null)
        {
            // Armor depth is offset 0.5 from the given depth, e.g. 3 gives 3.5.
            spArmor.depth = _depth + 0.5f;
        }
    }

    /// <summary>
    /// Evicts the previous owner through Unmanage, which also stops that item reinserting itself in
    /// Tick, then claims the grid.
    /// </summary>
    public void Takeover(Grid _grid)
    {
        if (_grid.owner == this)
        {
            return;
        }

        if (_grid.owner != null)
        {
            _grid.owner.Unmanage();
        }

        _grid.SetOwner(this);
    }

    public void Unmanage()
    {
        manageByGrid = false;

        if (grid != null)
        {
            grid.SetOwner(null);
            grid = null;
        }
    }

    public void Idle()
    {
        nextState = State.Idle;
        lastIdleFrame = Time.frameCount;
    }

    /// <summary>
    /// Resets fall speed to the board's starting value; Update_Falldown then accelerates it.
    /// </summary>
    public void Falldown()
    {
        nextState = State.Falldown;
        fallingSpeed = GameStage.inst.board.falldownSpeed;
    }

    /// <summary>
    /// Targets the grid above the current grid, so grid must be set when this is called.
    /// </summary>
    public void Moveup()
    {
        nextState = State.Moveup;
        moveupSpeed = GameStage.inst.board.moveupSpeed;
        expectGrid = GameStage.inst.board.GetGrid_Up(grid);
    }

    public void MoveupTo(Grid _grid)
    {
        nextState = State.Moveup;
        moveupSpeed = GameStage.inst.board.moveupSpeed;
        expectGrid = _grid;
    }

    public void Spawn()
    {
        nextState = State.Spawn;
        lastSpawnFrame = Time.frameCount;
    }

    public void Disappear()
    {
        nextState = State.Disappear;
    }

	public void Snapto(Vector2 _dest)
    {
        nextState = State.Snapto;
        snapTo = _dest;
    }

	/// <summary>
	/// Lowers armorLevel by one, and below zero the type becomes None. Example: level 1 drops to 0
	/// and the armor remains, while level 0 drops to -1 and it is gone. ExitArmorbreakState
	/// reapplies the armor with these values, which hides it when the type is None.
	/// </summary>
	public void Armorbreak()
    {
        nextState = State.Armorbreak;

        armorLevel--;

        if (armorType == ArmorType.Lock)
        {
            GameStage.inst.board.OnClearLock();
        }
        else if (armorType == ArmorType.Shield)
        {
            GameStage.inst.board.OnClearShield();
        }

        // This check runs before the type may be cleared below, so it tests the type of the armor
        // just broken.
        if (GameStage.inst.CheckIfArmorBreakIsGoal(armorType))
        {
            (GameStage.inst as CasualStage).onQuestClearCoin(base.transform.position, 1);
        }

        if (armorLevel < 0)
        {
            armorType = ArmorType.None;
        }
    }
    
    public void Eliminate(int _level = 0)
    {
        eliminateLevel = _level;
        nextState = State.Eliminate;
    }

    public void Eliminate(EliminateType _type)
    {
        Eliminate((int)_type);
    }
    
    public void Boost()
    {
        nextState = State.Boost;
    }

    /// <summary>
    /// After this, isDead is true, so Tick stops reinserting the item. The step subscription and
    /// grid ownership are released here.
    /// </summary>
    public void Dead()
    {
        nextState = State.Dead;

        GameStage.inst.onTickStep -= TickStep;

        // Remove manageby grid
        if (grid != null)
        {
            grid.SetOwner(null);
            grid = null;
        }
    }
    #endregion

    #region FRAME HISTORY
    public void ResetLastDropFrame()
    {
        lastDropFrame = -1;
    }

    public void ResetFrame()
    {
        lastIdleFrame = -1;
        lastSpawnFrame = -1;
    }
    #endregion

    #region IMPLEMENTED LOGIC
    // falldown logic
    protected void Update_Falldown()
    {
        // Speed grows by board gravity each step, and d is added to y. When the grid below is
        // occupied, bottom or stone, the item lands once the next position would reach its grid
        // centre. Example: y 2.1, d -0.2, centre 2.0 gives 1.9 ≤ 2.0, so it snaps and idles. If
        // the grid below is open, it keeps moving through.
        lastSpawnFrame = -1;

        Board board = GameStage.inst.board;

        if (board.IsFreezed())
        {
            return;
        }

        float d = fallingSpeed * Time.smoothDeltaTime;
        fallingSpeed += board.gravity * Time.smoothDeltaTime;

        if (grid == null)
        {
            Debug.Log("current grid is null.");
        }
 
        // 一つ下のグリッドを取っておく
        Grid gridDown = board.GetGrid_Down(grid);
        Vector2 posCurrentGrid = board.GridToWorld(grid.center);

        if (gridDown.isFree == false || gridDown.isBottom || gridDown.isStone)
        {
            if (lastPosition.y + d <= posCurrentGrid.y)
            {
                SetPosition(posCurrentGrid);
                Idle();
                return;
            }
        }

        trans.Translate(0, d, 0);
    }

    // move-up logic
    protected virtual void Update_Moveup()
    {
        // Rises at constant speed toward expectGrid, dying instead if that grid is the top one.
        // Example: lastPosition.y 1.9, d 0.2, target 2.0 gives 2.1 ≥ 2.0, so it snaps to the
        // centre and idles.
        if(expectGrid.isTop)
        {
            Dead();
            return;
        }

        Board board = GameStage.inst.board;

        if (board.IsFreezed())
        {
            return;
        }
            
        float d = moveupSpeed * Time.smoothDeltaTime;
        Vector2 posCurrentGrid = board.GridToWorld(expectGrid.center);

        if (lastPosition.y + d >= posCurrentGrid.y)
        {
            SetPosition(posCurrentGrid);
            Idle();
            return;
        }

        trans.Translate(0, d, 0);
    }

    // idle logic
    protected virtual void Update_Idle()
    {
        // An idle item on the top grid dies. Otherwise, unless frozen or immovable, it starts
        // falling when the grid below is free and neither bottom nor stone.
        if (grid.isTop)
        {
            Dead();
            return;
        }

        // Plays the landing squash, which runs even while the board is frozen. Height follows the
        // curve and width its inverse, so 0.8 gives x 1.25 and the product of the factors stays 1.
        if (isSmashing)
        {
            float v = smashCurve.Step();
            float scaleX = 1 / v;

            trans.localScale = new Vector3(scaleX * initScale.x, v * initScale.y, initScale.z);

            if (smashCurve.IsTimeUp())
            {
                isSmashing = false;
                trans.localScale = initScale;
            }
        }

        Board board = GameStage.inst.board;

        if (board.IsFreezed())
        {
            return;
        }

        if (!movable)
        {
            return;
        }

        Grid gridDown = board.GetGrid_Down(grid);
        if (gridDown != null && !gridDown.isBottom && !gridDown.isStone && gridDown.isFree)
        {
            Falldown();
            return;
        }
    }
    
    // spawn logic
    protected void Update_Spawn()
    {
        // After spawnDuration, the item either falls if the grid below is free and ordinary, or is
        // centred in its grid and idles.
        Board board = GameStage.inst.board;

        if (timer >= board.spawnDuration)
        {
            Grid gridDown = board.GetGrid_Down(grid);
            if (gridDown != null && !gridDown.isBottom && !gridDown.isStone && gridDown.isFree)
            {
                Falldown();
                return;
            }
            else
            {
                SetPosition(board.GridToWorld(grid.center));
            }

            Idle();
        }
    }
    
    // exchange logic
    protected virtual void Update_Exchange()
    {
    }

    // upgrade logic
    protected virtual void Update_Upgrade()
    {
    }

    // armorbreak logic
    protected virtual void Update_Armorbreak()
    {
        // The state lasts while spArmorAnim reports playing, then the item idles.
        if ( !spArmorAnim.IsPlaying(string.Empty) )
        {
            Idle();
        }
    }

    // exchaneg and armorbreak logic
    protected virtual void Update_ArmorbreakAndExchange()
    {
    }

    // eliminate logic
    protected virtual void Update_Eliminate()
    {
    }

    // boost logic
    protected virtual void Update_Boost()
    {
    }

    /// <summary>
    /// Dies once disappearDuration has passed, counted from entry, because LateUpdate resets timer
    /// on each change.
    /// </summary>
    protected void Update_Disappear()
    {
        Board board = GameStage.inst.board;

        if (timer >= board.disappearDuration)
        {
            Dead();
        }
    }

	/// <summary>
	/// Slides only the anchor toward snapTo, with exponential ease-in. The offset is rate times
	/// (snapTo minus position): from (0, 0) to (2, 0) at rate 0.5 it is (1, 0). Example:
	/// exchangeDuration 0.3 and ratio 0.5 give a duration of 0.15.
	/// </summary>
	protected void Update_Snapto()
    {
        Board board = GameStage.inst.board;

        float duration = board.exchangeDuration * board.snapDurationRatio;
        float rate = timer / duration;
        rate = Mathf.Min(rate, 1);
        rate = exEase.ExpoIn(rate);

        // GR-7167 don't make z changes.
        Vector2 posNext = Vector2.Lerp(trans.position, snapTo, rate);
        SetOffset(posNext - new Vector2(trans.position.x, trans.position.y));

        // GR-6840 make item alpha animation hidden in snapto state.
        if (timer >= duration)
        {
            SetAlpha(0.0f);
        }

        // The item dies spawnDuration after the slide finishes.
        if(timer >= board.spawnDuration + duration)
        {
            Dead();
        }
    }
    #endregion
    
    #region VISUAL STATE
    protected virtual void EnterIdleState(fsm.State _from, fsm.State _to)
    {
    }

    /// <summary>
    /// Leaving idle cuts any running squash and restores the scale.
    /// </summary>
    protected virtual void ExitIdleState(fsm.State _from, fsm.State _to)
    {
        isSmashing = false;
        trans.localScale = initScale;
    }

    protected virtual void EnterSpawnState(fsm.State _from, fsm.State _to)
    {
    }

    protected virtual void ExitSpawnState(fsm.State _from, fsm.State _to)
    {
    }

    protected virtual void UpdateSpawnState(fsm.State _state)
    {
    }

    protected virtual void EnterExchangeState(fsm.State _from, fsm.State _to)
    {
    }

    protected virtual void ExitExchangeState(fsm.State _from, fsm.State _to)
    {
    }

    protected virtual void EnterUpgradeState(fsm.State _from, fsm.State _to)
    {
    }

    protected virtual void ExitUpgradeState(fsm.State _from, fsm.State _to)
    {
    }

    /// <summary>
    /// Plays a pop effect and the armor break animation, and removes the clickable marker.
    /// Update_Armorbreak idles when the animation stops.
    /// </summary>
    protected virtual void EnterArmorbreakState(fsm.State _from, fsm.State _to)
    {
        exSimpleFX spawnPop = GameStagePoolMng.inst.SpawnSimpleFX(base.transform.position);
        spawnPop.GetComponent<exSprite>().anchor = Anchor.MidCenter;
        spawnPop.Play("popFX");
        spArmorAnim.Play("armorbreak");

        UnMarkClickable();
    }

    protected virtual void ExitArmorbreakState(fsm.State _from, fsm.State _to)
    {
        SetArmor(armorType, armorLevel);
    }

    protected virtual void EnterArmorbreakAndExchangeState(fsm.State _from, fsm.State _to)
    {
    }

    protected virtual void ExitArmorbreakAndExchangeState(fsm.State _from, fsm.State _to)
    {
    }

    protected virtual void EnterEliminateState(fsm.State _from, fsm.State _to)
    {
    }

    protected virtual void ExitEliminateState(fsm.State _from, fsm.State _to)
    {
    }

    protected virtual void EnterBoostState(fsm.State _from, fsm.State _to)
    {
    }

    protected virtual void ExitBoostState(fsm.State _from, fsm.State _to)
    {
    }

    protected virtual void EnterDisappearState(fsm.State _from, fsm.State _to)
    {
    }

    protected virtual void ExitDisappearState(fsm.State _from, fsm.State _to)
    {
    }

    protected virtual void UpdateDisappearState(fsm.State _state)
    {
    }

    protected virtual void EnterSnaptoState(fsm.State _from, fsm.State _to)
    {
    }

    protected virtual void ExitSnaptoState(fsm.State _from, fsm.State _to)
    {
    }

    protected virtual void UpdateSnaptoState(fsm.State _state)
    {
    }

    protected virtual void EnterDragState(fsm.State _from, fsm.State _to)
    {
        // The item is enlarged by 10% while dragged.
        trans.localScale = initScale * 1.1f;
    }

    protected virtual void ExitDragState(fsm.State _from, fsm.State _to)
    {
        trans.localScale = initScale;
    }

    protected virtual void UpdateDragState(fsm.State _curState)
    {
    }

    protected virtual void EnterFalldownState(fsm.State _from, fsm.State _to)
    {
        // Records where the fall began so the exit hook can measure its length.
        falldownStartAt = trans.position.y;
    }

    protected virtual void ExitFalldownState(fsm.State _from, fsm.State _to)
    {
        // Example with gridSize 1: a fall of 0.5 or more shows dust at anchorDust. Every landing
        // starts the squash curve, which Update_Idle plays.
        float distance = falldownStartAt - trans.position.y;
        
        if (distance >= GameStage.inst.board.gridSize * 0.5f)
        {
            exSimpleFX fx = GameStagePoolMng.inst.SpawnSimpleFX(anchorDust.position);
            fx.SetDepth(2.0f); // とりあえず固定値とする
            fx.Play("dust");
        }

        isSmashing = true;
        smashCurve.Start(true, -1);
    }
    #endregion
}
