using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The play field. It owns the grids and every item on them, and runs the item logic, the
/// exchanges, the rising rows and the pointer drag from Tick, which the stage calls once per
/// frame.
/// </summary>
public class Board : MonoBehaviour
{
    // size
    private int maxRow_ = 9;
    private int maxCol_ = 7;
    private int gridSize_ = 64;

    public int maxRow
    {
        get { return maxRow_; }
    }
    public int maxCol
    {
        get { return maxCol_; }
    }
    public int gridSize
    {
        get { return gridSize_; }
    }

    /// <summary>
    /// World position of the lower left corner of cell (0,0); the board is centred on its
    /// transform.
    /// </summary>
    public Vector2 bottomLeft
    {
        get
        {
            Vector2 pos = transform.position;
            return pos - new Vector2(maxCol_ * gridSize_ * 0.5f, maxRow_ * gridSize_ * 0.5f);
        }
    }

    // timing
    public float spawnDuration = 0.2f;
    public float disappearDuration = 0.2f;
    public float upgradeDuration = 0.5f;
    public float eliminateDuration = 0.3f;
    public float snapDurationRatio = 0.4f;
    public float baseExchangeDuration = 0.5f;

    // signed speeds, scaled by speedScale
    public float baseGravity = -2400.0f;
    public float baseFalldownSpeed = -200.0f;
    public float baseMoveupSpeed = 320.0f;

    public float exchangeScale = 1.0f;
    public float speedScale = 1.0f;

    public float exchangeDuration
    {
        get { return baseExchangeDuration * exchangeScale; }
    }
    public float gravity
    {
        get { return baseGravity * speedScale; }
    }
    public float falldownSpeed
    {
        get { return baseFalldownSpeed * speedScale; }
    }
    public float moveupSpeed
    {
        get { return baseMoveupSpeed * speedScale; }
    }

    // rules
    // Coins needed for an exchange, indexed by coin level.
    public int[] exchangeCount = new int[] { 3, 3, 3, 3, 3 };
    public int initRowCount = 4;
    // Ice durations for ice levels 1..3, in steps or in seconds depending on the tick type.
    public float[] iceStepDurations = new float[] { 3, 5, 7 };
    public float[] iceSecondDurations = new float[] { 10, 15, 20 };

    // mask: alpha of a masked cell once faded in
    public float maskAlpha = 0.6f;

    // debug
    [NonSerialized]
    public bool debugItem;
    [NonSerialized]
    public bool debugGridState;
    [NonSerialized]
    public bool debugGridDirty;

    public event Action onStep;
    public event Action<Item> onDragItem;
    public event Action<int, List<Coin>> onExchange;
    public event Action<Coin> onClearCoin;
    public event Action<int> onClearSpecificCoin;
    public event Action<int> onSpawnCoin;
    public event Action<int> onSpawnSpecificCoin;
    public event Action onClearLock;
    public event Action onClearShield;
    public event Action onClearWood;

    /// <summary>
    /// The last item picked up by the pointer. It stays set after the drop, until the item is
    /// despawned or the board is reset.
    /// </summary>
    public Item curDragItem
    {
        get { return curDragItem_; }
    }

    private GridMng gridMng;
    private List<Item> items = new List<Item>();
    private SpecialGrid[,] specialGrids;

    private exProbability itemProbability = new exProbability();
    private exProbability armorProbability = new exProbability();
    private exProbability iceProbability = new exProbability();
    private int maxWoodBlocker = 0;

    private Item dragItem;
    private Item curDragItem_;
    private bool inputAllowed = false;
    private bool locked = false;
    private bool freezed = false;
    private bool coinsDraggable = true;

    private int pendingRows = 0;
    private bool rising = false;

    // under the tutorial arrows (depth 4)
    private float maskDepth = 3.0f;
    private GameObject maskRoot;
    private exSprite[,] masks;
    private bool[,] maskFlags;
    private float maskRatio = 1.0f;
    private bool maskFading = false;
    private float maskFadeFrom = 0.0f;
    private float maskFadeTo = 0.0f;
    private float maskFadeDuration = 0.0f;
    private float maskFadeTimer = 0.0f;

    #region MONOBEHAVIOUR
    protected void LateUpdate()
    {
        if (!maskFading)
        {
            return;
        }

        maskFadeTimer += Time.deltaTime;

        float t = 1.0f;
        if (maskFadeDuration > 0.0f)
        {
            t = Mathf.Min(maskFadeTimer / maskFadeDuration, 1.0f);
        }
        maskRatio = Mathf.Lerp(maskFadeFrom, maskFadeTo, t);

        if (t >= 1.0f)
        {
            maskFading = false;

            if (maskFadeTo <= 0.0f)
            {
                MaskAll(false);
                maskRatio = 1.0f;
            }
        }

        UpdateMasks();
    }
    #endregion

    #region LIFECYCLE
    public void Init()
    {
        gridMng = new GridMng();
        gridMng.Init(maxRow_, maxCol_, gridSize_);

        specialGrids = new SpecialGrid[maxRow_, maxCol_];
        maskFlags = new bool[maxRow_, maxCol_];

        if (masks == null)
        {
            CreateMasks();
        }

        // plain coins until a level info is given
        itemProbability.Init(new float[] { 1, 1, 1, 1, 1, 0, 0 });
        armorProbability.Init(new float[] { 1 });
        iceProbability.Init(new float[] { 1 });
        maxWoodBlocker = 0;

        Reset();
    }

    /// <summary>
    /// Clears the board state without despawning anything: the stage resets the pools right
    /// after.
    /// </summary>
    public void Reset()
    {
        items.Clear();
        dragItem = null;
        curDragItem_ = null;

        inputAllowed = false;
        locked = false;
        freezed = false;
        coinsDraggable = true;
        pendingRows = 0;
        rising = false;

        maskFading = false;
        maskRatio = 1.0f;
        MaskAll(false);

        if (gridMng == null)
        {
            return;
        }

        gridMng.Reset();
        foreach (Grid grid in gridMng.GetGrids())
        {
            grid.SetAttr(GridAttr.None);
            grid.dirty = false;
        }

        for (int r = 0; r < maxRow_; ++r)
        {
            for (int c = 0; c < maxCol_; ++c)
            {
                specialGrids[r, c] = null;
            }
        }
    }

    public void InitByArcadeInfo(ArcadeInfo _info)
    {
        itemProbability.Init(_info.GetItemTypeWeights());
        armorProbability.Init(_info.GetArmorTypeWeights());
        iceProbability.Init(_info.GetIceTypeWeights());
        maxWoodBlocker = _info.maxWoodBlocker;
    }

    public void InitByLevelInfo(LevelInfo _info)
    {
        itemProbability.Init(_info.GetItemTypeWeights());
        armorProbability.Init(_info.GetArmorTypeWeights());
        iceProbability.Init(_info.GetIceTypeWeights());
        maxWoodBlocker = _info.maxWoodBlocker;
    }

    /// <summary>
    /// Replaces the items and cell attributes with the pattern. Items start idle and their cells
    /// clean, so the starting layout does not exchange by itself.
    /// </summary>
    public void SetItems(BoardPattern _pattern)
    {
        if (_pattern == null)
        {
            Debug.LogError("Board.SetItems: the pattern is null.");
            return;
        }

        if (_pattern.maxRow != maxRow_ || _pattern.maxCol != maxCol_
            || _pattern.grids == null || _pattern.grids.Length < maxRow_ * maxCol_)
        {
            Debug.LogError("Board.SetItems: the pattern's size doesn't match the board.");
            return;
        }

        ClearItems();

        for (int r = 0; r < maxRow_; ++r)
        {
            for (int c = 0; c < maxCol_; ++c)
            {
                Grid grid = gridMng.GetGridInBoard(r, c);
                BoardPattern.GridInfo info = _pattern.GetGridInfo(r, c);

                SetGridAttr(grid, info != null ? info.gridAttr : GridAttr.None);

                if (info == null || grid.isStone)
                {
                    continue;
                }

                PlaceStill(grid, info);
            }
        }
    }

    /// <summary>
    /// Fills the lowest initRowCount rows with random items. A coin that would complete a group is
    /// rolled again, at most 10 times.
    /// </summary>
    public void RandomInitItems()
    {
        ClearItems();

        for (int r = 0; r < initRowCount && r < maxRow_; ++r)
        {
            for (int c = 0; c < maxCol_; ++c)
            {
                Grid grid = gridMng.GetGridInBoard(r, c);
                if (grid.isStone)
                {
                    continue;
                }

                BoardPattern.GridInfo info = RandomGridInfo();
                for (int i = 0; i < 10 && WillCompleteGroup(grid, info); ++i)
                {
                    info = RandomGridInfo();
                }

                PlaceStill(grid, info);
            }
        }
    }

    /// <summary>
    /// Every in-board cell gets a new GridInfo; only coins and blockers that are not leaving are
    /// written into it.
    /// </summary>
    public BoardPattern GetBoardPatternFromGrids()
    {
        BoardPattern pattern = ScriptableObject.CreateInstance(typeof(BoardPattern)) as BoardPattern;
        pattern.maxRow = maxRow_;
        pattern.maxCol = maxCol_;
        pattern.Init();

        for (int r = 0; r < maxRow_; ++r)
        {
            for (int c = 0; c < maxCol_; ++c)
            {
                Grid grid = gridMng.GetGridInBoard(r, c);
                BoardPattern.GridInfo info = new BoardPattern.GridInfo();
                info.Reset();
                info.gridAttr = grid.attr;

                Item owner = grid.owner;
                if (owner != null && IsInPlay(owner))
                {
                    if (owner.isCoin)
                    {
                        Coin coin = owner as Coin;
                        info.type = ItemType.Coin;
                        info.level = coin.level;
                        info.armorType = coin.armorType;
                        info.armorLevel = coin.armorLevel;
                        info.iceState = coin.iceState;
                        info.iceLevel = coin.iceLevel;
                    }
                    else if (owner.isBlocker)
                    {
                        Blocker blocker = owner as Blocker;
                        info.type = ItemType.Blocker;
                        info.blockerType = blocker.blockerType;
                    }
                }

                pattern.grids[r * maxCol_ + c] = info;
            }
        }

        return pattern;
    }

    /// <summary>
    /// One board frame: item logic, grid ownership, exchanges, steps, pointer input, despawns,
    /// rows, debug view, in that order.
    /// </summary>
    public void Tick()
    {
        Grid[,] grids = gridMng.GetGrids();

        // 1. forget last frame's pushes; owners are kept so the logic sees them
        foreach (Grid grid in grids)
        {
            grid.PopAll();
        }

        // 2. item logic; items spawned inside the loop tick in this frame too
        for (int i = 0; i < items.Count; ++i)
        {
            items[i].Tick();
        }

        // 3. rebuild the owners
        foreach (Grid grid in grids)
        {
            Item winner = null;
            if (grid.itemCount > 0)
            {
                grid.Sort();
                winner = grid.itemList[0];
            }
            grid.SetOwner(winner);

            for (int i = 1; i < grid.itemCount; ++i)
            {
                grid.itemList[i].grid = grid;
            }

            if (grid.isNormal)
            {
                if (winner != grid.lastOwner)
                {
                    grid.SetDirty();
                }
                grid.lastOwner = winner;
            }
        }

        // 4. exchanges
        if (!locked)
        {
            UpdateExchange();
        }

        // 5. steps
        UpdateSteps();

        // 6. pointer
        if (inputAllowed)
        {
            UpdateInput();
        }

        // 7. dead items go back to their pools
        RemoveDeadItems();

        // 8. rows
        UpdateRows();

        // 9. debug
        if (debugItem || debugGridState || debugGridDirty)
        {
            UpdateDebug();
        }
    }
    #endregion

    #region GRIDS
    public Vector2 GridToWorld(Vector2 _pos)
    {
        return bottomLeft + _pos;
    }

    public Vector2 GridCenter(int _row, int _col)
    {
        Grid grid = gridMng.GetGrid(_row, _col);
        if (grid != null)
        {
            return GridToWorld(grid.center);
        }
        return GridToWorld(new Vector2((_col + 0.5f) * gridSize_, (_row + 0.5f) * gridSize_));
    }

    public Grid GetGrid(int _row, int _col)
    {
        return gridMng.GetGrid(_row, _col);
    }

    public Grid GetGridInBoard(int _row, int _col)
    {
        return gridMng.GetGridInBoard(_row, _col);
    }

    public Grid GetGrid_Down(Grid _grid)
    {
        if (_grid == null)
        {
            return null;
        }
        return gridMng.GetGrid_Down(_grid);
    }

    public Grid GetGrid_Up(Grid _grid)
    {
        if (_grid == null)
        {
            return null;
        }
        return gridMng.GetGrid_Up(_grid);
    }

    public Grid GetGridAt(Vector2 _worldPos)
    {
        return gridMng.GetGridAt(_worldPos - bottomLeft);
    }

    /// <summary>
    /// Centre of the in-board cell under the position, clamped into the board. Only x is used by
    /// the drop.
    /// </summary>
    public Vector2 SnapToGrid(Vector2 _worldPos)
    {
        Grid grid = GetGridInBoardAt(_worldPos);
        return GridToWorld(grid.center);
    }

    /// <summary>
    /// Keeps a dragged item's centre between the centres of the outer cells.
    /// </summary>
    public Vector2 RestrictItemPosition(Vector2 _worldPos)
    {
        Vector2 min = GridCenter(0, 0);
        Vector2 max = GridCenter(maxRow_ - 1, maxCol_ - 1);

        _worldPos.x = Mathf.Min(Mathf.Max(_worldPos.x, min.x), max.x);
        _worldPos.y = Mathf.Min(Mathf.Max(_worldPos.y, min.y), max.y);

        return _worldPos;
    }

    /// <summary>
    /// The insertable cell nearest the position among the own cell and its four neighbours.
    /// </summary>
    public Grid GetNearestInsertableGridAt(Grid _own, Vector2 _worldPos)
    {
        if (_own == null)
        {
            return null;
        }

        Grid[] candidates = new Grid[]
        {
            _own,
            gridMng.GetGrid_Up(_own),
            gridMng.GetGrid_Down(_own),
            gridMng.GetGrid_Left(_own),
            gridMng.GetGrid_Right(_own),
        };

        Grid nearest = null;
        float nearestDist = 0.0f;
        for (int i = 0; i < candidates.Length; ++i)
        {
            Grid grid = candidates[i];
            if (grid == null || !CanInsert(grid, _own))
            {
                continue;
            }

            float dist = (GridToWorld(grid.center) - _worldPos).sqrMagnitude;
            if (nearest == null || dist < nearestDist)
            {
                nearest = grid;
                nearestDist = dist;
            }
        }

        return nearest;
    }

    public bool CanInsert(Grid _target, Grid _own)
    {
        if (_target == null)
        {
            return false;
        }

        if (_target == _own)
        {
            return true;
        }

        return _target.isNormal && _target.isFree && !_target.isStone && !_target.isJail;
    }

    /// <summary>
    /// Called from Item.Tick: pushes the item into the cell under it, or into the clamped cell
    /// when it is outside the grids.
    /// </summary>
    public void InsertItem(Item _item)
    {
        Vector2 pos = _item.trans.position;
        Grid grid = GetGridAt(pos);
        if (grid == null)
        {
            grid = gridMng.GetGridAtNoExceed(pos - bottomLeft);
        }
        grid.Push(_item);
    }

    public float GetIceDuration(int _level)
    {
        float[] durations = iceSecondDurations;
        if (GameStage.inst.tickType == TickType.Step)
        {
            durations = iceStepDurations;
        }

        int idx = Mathf.Min(Mathf.Max(_level - 1, 0), durations.Length - 1);
        return durations[idx];
    }
    #endregion

    #region QUERIES
    /// <summary>
    /// No rows waiting or rising, and every item settled. Dirty cells are not looked at.
    /// </summary>
    public bool IsStable()
    {
        if (pendingRows > 0 || rising)
        {
            return false;
        }
        return AllSettled(null);
    }

    /// <summary>
    /// Like IsStable but ignores the dragged item and the row queue, so the combo countdown goes
    /// on during a drag.
    /// </summary>
    public bool IsStableForComboCooldown()
    {
        return AllSettled(dragItem);
    }

    public bool IsFreezed()
    {
        return freezed;
    }

    public bool HasDragItems()
    {
        return dragItem != null;
    }

    public bool HasExchangableItems()
    {
        int[] counts = new int[Game.coinMaxLevel];

        for (int r = 0; r < maxRow_; ++r)
        {
            for (int c = 0; c < maxCol_; ++c)
            {
                Item owner = gridMng.GetGridInBoard(r, c).owner;
                if (owner != null && owner.isCoin)
                {
                    int level = (owner as Coin).level;
                    if (level >= 0 && level < counts.Length)
                    {
                        counts[level]++;
                    }
                }
            }
        }

        for (int level = 0; level < counts.Length; ++level)
        {
            if (counts[level] >= GetExchangeCount(level))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True when no column has more than _count free cells, so _count new rows fill the board.
    /// </summary>
    public bool WillFullNextMoveUp(int _count)
    {
        for (int c = 0; c < maxCol_; ++c)
        {
            if (GetFreeCount(c) > _count)
            {
                return false;
            }
        }
        return true;
    }

    public bool WillFullNextDropDown()
    {
        return WillFullNextMoveUp(1);
    }

    public int GetCoinGridCount()
    {
        return CountOwners(owner => owner.isCoin);
    }

    public int GetSurvivedCoinGridCount()
    {
        return CountOwners(owner => owner.isCoin && owner.nextState != Item.State.Exchange && owner.nextState != Item.State.ArmorbreakAndExchange
            && owner.nextState != Item.State.Disappear && owner.nextState != Item.State.Snapto && owner.nextState != Item.State.Dead);
    }

    public int GetEmptyGridCount()
    {
        int count = 0;
        for (int c = 0; c < maxCol_; ++c)
        {
            count += GetFreeCount(c);
        }
        return count;
    }

    public int GetBlockerGridCount()
    {
        return CountOwners(owner => owner.isBlocker);
    }

    public int GetTotalItemGridCount()
    {
        return CountOwners(owner => true);
    }

    private int CountOwners(Predicate<Item> _match)
    {
        int count = 0;
        for (int r = 0; r < maxRow_; ++r)
        {
            for (int c = 0; c < maxCol_; ++c)
            {
                Item owner = gridMng.GetGridInBoard(r, c).owner;
                if (owner != null && _match(owner))
                {
                    count++;
                }
            }
        }
        return count;
    }
    #endregion

    #region INPUT
    public void AllowInput(bool _allow)
    {
        inputAllowed = _allow;

        if (!_allow)
        {
            DropAll();
        }
    }

    /// <summary>
    /// Pauses the exchanges only; motion, rows and steps go on.
    /// </summary>
    public void Lock()
    {
        locked = true;
    }

    public void Unlock()
    {
        locked = false;
    }

    /// <summary>
    /// Drops the dragged item where it is. It can run inside the item loop (a bomb on the dragged
    /// item), where the item's grid has already been cleared.
    /// </summary>
    public void DropAll()
    {
        if (dragItem == null)
        {
            return;
        }

        Item item = dragItem;
        dragItem = null;

        if (item.nextState != Item.State.Drag)
        {
            return;
        }

        if (item.grid == null)
        {
            Grid grid = GetGridAt(item.trans.position);
            if (grid == null)
            {
                grid = GetGridInBoardAt(item.trans.position);
            }
            item.grid = grid;
        }

        item.EndClick(true);
        item.Drop();
    }

    public void ClearAllDirtyGrids()
    {
        foreach (Grid grid in gridMng.GetGrids())
        {
            grid.dirty = false;
        }
    }

    /// <summary>
    /// Only coins are changed, and new coins copy the flag.
    /// </summary>
    public void ItemDraggableAll(bool _draggable)
    {
        coinsDraggable = _draggable;

        for (int i = 0; i < items.Count; ++i)
        {
            if (items[i].isCoin)
            {
                items[i].draggable = _draggable;
            }
        }
    }

    public void SetItemDraggable(int _row, int _col, bool _draggable)
    {
        Grid grid = gridMng.GetGridInBoard(_row, _col);
        if (grid != null && grid.owner != null && grid.owner.isCoin)
        {
            grid.owner.draggable = _draggable;
        }
    }
    #endregion

    #region MASK
    /// <summary>
    /// Masks every cell, then fades the mask in over _duration seconds.
    /// </summary>
    public void FadeInMask(float _duration)
    {
        MaskAll(true);
        StartMaskFade(0.0f, 1.0f, _duration);
    }

    /// <summary>
    /// Fades the mask out over _duration seconds, then unmasks every cell.
    /// </summary>
    public void FadeOutMask(float _duration)
    {
        StartMaskFade(maskRatio, 0.0f, _duration);
    }

    public void MaskAll(bool _mask)
    {
        if (maskFlags == null)
        {
            return;
        }

        for (int r = 0; r < maxRow_; ++r)
        {
            for (int c = 0; c < maxCol_; ++c)
            {
                maskFlags[r, c] = _mask;
            }
        }
        UpdateMasks();
    }

    public void SetMask(int _row, int _col, bool _mask)
    {
        if (maskFlags == null)
        {
            return;
        }

        if (_row < 0 || _row >= maxRow_ || _col < 0 || _col >= maxCol_)
        {
            return;
        }

        maskFlags[_row, _col] = _mask;
        UpdateMasks();
    }
    #endregion

    #region SPAWN
    public Item Spawn(Grid _grid, ItemType _type, int _level, ArmorType _armorType, int _armorLevel)
    {
        Item item = null;

        if (_type == ItemType.Coin)
        {
            item = NewCoin(_level, _armorType, _armorLevel, 0);
        }
        else if (_type == ItemType.Blocker)
        {
            item = NewBlocker(BlockerType.Wood);
        }
        else
        {
            Debug.LogError("Board.Spawn: a drop item needs its DropItemType.");
        }

        if (item == null)
        {
            return null;
        }

        Place(_grid, item);
        item.Spawn();

        return item;
    }

    public Item Spawn(Grid _grid, ItemType _type, DropItemType _dropItemType, float _scoreMultiplier = 1f)
    {
        DropItem item = NewDropItem(_dropItemType, _scoreMultiplier);
        if (item == null)
        {
            return null;
        }

        Place(_grid, item);
        item.Spawn();

        return item;
    }

    /// <summary>
    /// Queues one row; the rows rise one at a time once the board is settled.
    /// </summary>
    public void SpawnRow()
    {
        pendingRows++;
    }

    /// <summary>
    /// Puts a random item in each free top cell. Each one falls, or dies in the top row when its
    /// column is full.
    /// </summary>
    public void SpawnDropDownRow()
    {
        for (int c = 0; c < maxCol_; ++c)
        {
            Grid grid = gridMng.GetGrid(maxRow_, c);
            if (!grid.isFree)
            {
                continue;
            }

            Item item = CreateItem(RandomGridInfo());
            if (item == null)
            {
                continue;
            }

            Place(grid, item);
            item.Spawn();
        }
    }
    #endregion

    #region NOTIFICATIONS
    public void OnClearCoin(Coin _coin)
    {
        if (onClearCoin != null)
        {
            onClearCoin(_coin);
        }

        if (onClearSpecificCoin != null)
        {
            onClearSpecificCoin(_coin.level);
        }
    }

    public void OnSpawnCoin(int _level)
    {
        if (onSpawnCoin != null)
        {
            onSpawnCoin(_level);
        }

        if (onSpawnSpecificCoin != null)
        {
            onSpawnSpecificCoin(_level);
        }
    }

    public void OnClearLock()
    {
        if (onClearLock != null)
        {
            onClearLock();
        }
    }

    public void OnClearShield()
    {
        if (onClearShield != null)
        {
            onClearShield();
        }
    }

    public void OnClearWood()
    {
        if (onClearWood != null)
        {
            onClearWood();
        }
    }
    #endregion

    #region TICK STEPS
    /// <summary>
    /// Visits the dirty cells from the bottom row up and exchanges each group of stable, un-iced,
    /// same-level coins that is big enough.
    /// </summary>
    private void UpdateExchange()
    {
        for (int r = 0; r < maxRow_; ++r)
        {
            for (int c = 0; c < maxCol_; ++c)
            {
                Grid grid = gridMng.GetGridInBoard(r, c);
                if (!grid.dirty)
                {
                    continue;
                }

                Item owner = grid.owner;
                if (owner == null)
                {
                    grid.dirty = false;
                    continue;
                }

                // decide once it has settled
                if (!owner.isStable)
                {
                    continue;
                }

                if (!owner.isCoin || owner.iceState != Item.IceState.None)
                {
                    grid.dirty = false;
                    continue;
                }

                int level = (owner as Coin).level;
                List<Grid> group = CollectGroup(grid, level, true);
                grid.dirty = false;

                if (group.Count >= GetExchangeCount(level))
                {
                    Exchange(level, group);
                }
            }
        }
    }

    /// <summary>
    /// The coin that moved last becomes the main coin and goes last in the list; the first cell of
    /// the group wins a tie.
    /// </summary>
    private void Exchange(int _level, List<Grid> _group)
    {
        List<Coin> coins = new List<Coin>();
        for (int i = 0; i < _group.Count; ++i)
        {
            coins.Add(_group[i].owner as Coin);
        }

        Coin main = coins[0];
        int mainFrame = GetLastMoveFrame(main);
        for (int i = 1; i < coins.Count; ++i)
        {
            int frame = GetLastMoveFrame(coins[i]);
            if (frame > mainFrame)
            {
                main = coins[i];
                mainFrame = frame;
            }
        }

        coins.Remove(main);
        coins.Add(main);

        for (int i = 0; i < coins.Count; ++i)
        {
            coins[i].grid.dirty = false;
        }

        // the handlers read the armor before Match breaks it
        if (onExchange != null)
        {
            onExchange(_level, coins);
        }

        bool mainArmored = main.armorType != ArmorType.None;

        int goalCount = 0;
        for (int i = 0; i < coins.Count; ++i)
        {
            if (coins[i].Match(main))
            {
                goalCount++;
            }
        }

        // an armored main coin breaks one layer and still turns into the next level
        if (mainArmored)
        {
            main.nextState = Item.State.ArmorbreakAndExchange;
        }

        if (goalCount > 0)
        {
            (GameStage.inst as CasualStage).onQuestClearCoin(GridToWorld(main.grid.center), goalCount);
        }
    }

    private void UpdateSteps()
    {
        for (int i = 0; i < items.Count; ++i)
        {
            Item item = items[i];

            if (item.state == Item.State.Drag || item.nextState == Item.State.Drag
                || item.state == Item.State.Falldown || item.nextState == Item.State.Falldown)
            {
                continue;
            }

            if (item.CheckStep())
            {
                if (onStep != null)
                {
                    onStep();
                }
            }
        }
    }

    /// <summary>
    /// One drag at a time, from the mouse (touch arrives as the mouse).
    /// </summary>
    private void UpdateInput()
    {
        Vector2 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        if (dragItem == null)
        {
            if (!Input.GetMouseButtonDown(0))
            {
                return;
            }

            Grid grid = GetGridAt(pos);
            if (grid == null || !grid.isNormal || grid.isJail || grid.owner == null)
            {
                return;
            }

            Item item = grid.owner;
            if (!item.draggable || !item.movable || !item.isStable
                || item.iceState != Item.IceState.None || IsFreezed())
            {
                return;
            }

            item.StartClickAt(pos);
            item.StartDragAt(pos);

            dragItem = item;
            curDragItem_ = item;

            if (onDragItem != null)
            {
                onDragItem(item);
            }
            return;
        }

        if (Input.GetMouseButton(0) && !Input.GetMouseButtonUp(0))
        {
            // something else took the item (a bomb, a clear): forget it without a drop
            if (dragItem.nextState != Item.State.Drag)
            {
                dragItem = null;
                return;
            }

            dragItem.CheckClick(pos);
            dragItem.DragTo(pos);
            dragItem.Update_Drag();
        }
        else
        {
            if (dragItem.nextState == Item.State.Drag)
            {
                dragItem.EndClick();
                dragItem.Drop();
            }
            dragItem = null;
        }
    }

    private void RemoveDeadItems()
    {
        for (int i = items.Count - 1; i >= 0; --i)
        {
            Item item = items[i];
            if (item.state != Item.State.Dead)
            {
                continue;
            }

            items.RemoveAt(i);

            if (item == dragItem)
            {
                dragItem = null;
            }
            if (item == curDragItem_)
            {
                curDragItem_ = null;
            }

            Despawn(item);
        }
    }

    /// <summary>
    /// Starts one queued row when the board is settled, and ends the rise when nothing moves up
    /// any more.
    /// </summary>
    private void UpdateRows()
    {
        UpdateSpecialGridPositions();

        if (rising)
        {
            if (!HasMoveupItems())
            {
                rising = false;
            }
        }
        else if (pendingRows > 0 && AllSettled(null))
        {
            pendingRows--;
            MoveupRow();
            rising = true;
        }
    }

    private void MoveupRow()
    {
        // cell attributes rise with their row
        for (int c = 0; c < maxCol_; ++c)
        {
            SpecialGrid topSpecialGrid = specialGrids[maxRow_ - 1, c];
            if (topSpecialGrid != null)
            {
                GameStagePoolMng.inst.Despawn(topSpecialGrid);
            }

            for (int r = maxRow_ - 1; r > 0; --r)
            {
                gridMng.GetGridInBoard(r, c).SetAttr(gridMng.GetGridInBoard(r - 1, c).attr);
                specialGrids[r, c] = specialGrids[r - 1, c];
            }

            gridMng.GetGridInBoard(0, c).SetAttr(GridAttr.None);
            specialGrids[0, c] = null;
        }

        // items on the board move up one cell; those leaving the top row die there
        for (int r = maxRow_ - 1; r >= 0; --r)
        {
            for (int c = 0; c < maxCol_; ++c)
            {
                Item owner = gridMng.GetGridInBoard(r, c).owner;
                if (owner != null)
                {
                    owner.Moveup();
                }
            }
        }

        // a new row comes in from the bottom cells
        for (int c = 0; c < maxCol_; ++c)
        {
            Item item = CreateItem(RandomGridInfo());
            if (item == null)
            {
                continue;
            }

            Place(gridMng.GetGrid(-1, c), item);
            item.MoveupTo(gridMng.GetGridInBoard(0, c));
        }
    }

    private void UpdateSpecialGridPositions()
    {
        float d = moveupSpeed * Time.smoothDeltaTime;

        for (int r = 0; r < maxRow_; ++r)
        {
            for (int c = 0; c < maxCol_; ++c)
            {
                SpecialGrid specialGrid = specialGrids[r, c];
                if (specialGrid == null)
                {
                    continue;
                }

                Vector3 pos = specialGrid.transform.position;
                Vector2 dest = GridCenter(r, c);
                if (pos.y < dest.y)
                {
                    pos.y = Mathf.Min(pos.y + d, dest.y);
                    specialGrid.transform.position = pos;
                }
            }
        }
    }

    private void UpdateDebug()
    {
        GameStagePoolMng poolMng = GameStagePoolMng.inst;
        if (poolMng.debugBlock == null)
        {
            return;
        }

        // the pool holds 100 blocks
        int count = 0;
        int maxCount = 100;

        poolMng.BeginDebugFrame();

        if (debugGridState || debugGridDirty)
        {
            for (int r = 0; r < maxRow_; ++r)
            {
                for (int c = 0; c < maxCol_; ++c)
                {
                    Grid grid = gridMng.GetGridInBoard(r, c);

                    if (count >= maxCount)
                    {
                        break;
                    }

                    if (debugGridDirty && grid.dirty)
                    {
                        ShowDebugBlock(GridToWorld(grid.center), gridSize_, new Color(1.0f, 0.0f, 0.0f, 0.5f));
                        count++;
                    }
                    else if (debugGridState && !grid.isFree)
                    {
                        ShowDebugBlock(GridToWorld(grid.center), gridSize_, new Color(0.0f, 1.0f, 0.0f, 0.3f));
                        count++;
                    }
                }
            }
        }

        if (debugItem)
        {
            for (int i = 0; i < items.Count && count < maxCount; ++i)
            {
                ShowDebugBlock(items[i].trans.position, gridSize_ / 2, new Color(0.0f, 0.0f, 1.0f, 0.5f));
                count++;
            }
        }

        poolMng.EndDebugFrame();
    }

    private void ShowDebugBlock(Vector2 _pos, int _size, Color _color)
    {
        exSprite block = GameStagePoolMng.inst.GetDebugBlock();
        block.transform.position = new Vector3(_pos.x, _pos.y, block.transform.position.z);
        block.width = _size;
        block.height = _size;
        block.color = _color;
    }
    #endregion

    #region HELPERS
    /// <summary>
    /// Settled: stable and not about to fall into a free cell below.
    /// </summary>
    private bool IsSettled(Item _item)
    {
        if (_item.isDead || !_item.isStable)
        {
            return false;
        }

        if (_item.movable && _item.grid != null)
        {
            Grid gridDown = gridMng.GetGrid_Down(_item.grid);
            if (gridDown != null && !gridDown.isBottom && !gridDown.isStone && gridDown.isFree)
            {
                return false;
            }
        }

        return true;
    }

    private bool AllSettled(Item _except)
    {
        for (int i = 0; i < items.Count; ++i)
        {
            Item item = items[i];
            if (item == _except)
            {
                continue;
            }

            if (!IsSettled(item))
            {
                return false;
            }
        }
        return true;
    }

    private bool HasMoveupItems()
    {
        for (int i = 0; i < items.Count; ++i)
        {
            if (items[i].state == Item.State.Moveup || items[i].nextState == Item.State.Moveup)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// An item still in play is not leaving: it is not disappearing, snapping or dead, and not a
    /// top-level coin whose exchange ends in a disappear.
    /// </summary>
    private bool IsInPlay(Item _item)
    {
        Item.State next = _item.nextState;
        if (next == Item.State.Disappear || next == Item.State.Snapto || next == Item.State.Dead)
        {
            return false;
        }

        if (_item.isCoin && next == Item.State.Exchange && (_item as Coin).level >= Game.coinMaxLevel - 1)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Places an item of the starting layout, already settled, so its cell starts clean.
    /// </summary>
    private void PlaceStill(Grid _grid, BoardPattern.GridInfo _info)
    {
        Item item = CreateItem(_info);
        if (item == null)
        {
            return;
        }

        Place(_grid, item);
        item.Idle();
        _grid.lastOwner = item;
        _grid.dirty = false;
    }

    /// <summary>
    /// Puts a new item in the cell: an owner still in play disappears, the item takes the cell
    /// over and is registered. The caller then starts it (Spawn, Idle or MoveupTo).
    /// </summary>
    private void Place(Grid _grid, Item _item)
    {
        Item owner = _grid.owner;
        if (owner != null && owner != _item && IsInPlay(owner))
        {
            owner.Disappear();
        }

        _item.SetPosition(GridToWorld(_grid.center));
        _item.Takeover(_grid);
        items.Add(_item);
    }

    private void Despawn(Item _item)
    {
        GameStagePoolMng poolMng = GameStagePoolMng.inst;

        if (_item is Coin)
        {
            poolMng.Despawn(_item as Coin);
        }
        else if (_item is Blocker)
        {
            poolMng.Despawn(_item as Blocker);
        }
        else if (_item is DropItem)
        {
            poolMng.Despawn(_item as DropItem);
        }
    }

    /// <summary>
    /// Despawns every item, for a new layout.
    /// </summary>
    private void ClearItems()
    {
        for (int i = 0; i < items.Count; ++i)
        {
            Despawn(items[i]);
        }
        items.Clear();

        dragItem = null;
        curDragItem_ = null;

        foreach (Grid grid in gridMng.GetGrids())
        {
            grid.Reset();
            grid.dirty = false;
        }
    }

    private Coin NewCoin(int _level, ArmorType _armorType, int _armorLevel, int _iceLevel)
    {
        GameStagePoolMng poolMng = GameStagePoolMng.inst;
        if (poolMng.coinPool.idx < 0)
        {
            Debug.LogError("Board: no free coin in the pool.");
            return null;
        }

        Coin coin = poolMng.SpawnCoin();
        coin.SetLevel(_level);
        coin.SetArmor(_armorType, _armorLevel);
        if (_iceLevel > 0)
        {
            coin.SetIce(_iceLevel);
        }
        coin.draggable = coinsDraggable;

        return coin;
    }

    private Blocker NewBlocker(BlockerType _type)
    {
        GameStagePoolMng poolMng = GameStagePoolMng.inst;
        if (poolMng.blockerPool.idx < 0)
        {
            Debug.LogError("Board: no free blocker in the pool.");
            return null;
        }

        Blocker blocker = poolMng.SpawnBlocker();
        blocker.SetBlockerType(_type);

        return blocker;
    }

    private DropItem NewDropItem(DropItemType _type, float _scoreMultiplier)
    {
        GameStagePoolMng poolMng = GameStagePoolMng.inst;
        if (poolMng.dropItemPool.idx < 0)
        {
            Debug.LogError("Board: no free drop item in the pool.");
            return null;
        }

        DropItem dropItem = poolMng.SpawnDropItem();
        dropItem.SetDropItemType(_type);
        dropItem.SetScoreMultiplier(_scoreMultiplier);

        return dropItem;
    }

    /// <summary>
    /// A coin or blocker from a GridInfo; anything else gives null.
    /// </summary>
    private Item CreateItem(BoardPattern.GridInfo _info)
    {
        if (_info.type == ItemType.Coin)
        {
            return NewCoin(_info.level, _info.armorType, _info.armorLevel, _info.iceLevel);
        }

        if (_info.type == ItemType.Blocker)
        {
            return NewBlocker(_info.blockerType);
        }

        return null;
    }

    /// <summary>
    /// Rolls an item with the level's weights. Item index 0..4 is a coin of that level, 5 wood
    /// (a level-0 coin once maxWoodBlocker woods are out), 6 mud. Coins also roll armor and ice.
    /// </summary>
    private BoardPattern.GridInfo RandomGridInfo()
    {
        BoardPattern.GridInfo info = new BoardPattern.GridInfo();
        info.Reset();

        int index = Mathf.Max(itemProbability.Index(), 0);
        if (index == 5 && GetWoodCount() >= maxWoodBlocker)
        {
            index = 0;
        }

        if (index == 5 || index == 6)
        {
            info.type = ItemType.Blocker;
            info.blockerType = (index == 5) ? BlockerType.Wood : BlockerType.Mud;
            return info;
        }

        info.type = ItemType.Coin;
        info.level = index;

        switch (Mathf.Max(armorProbability.Index(), 0))
        {
            case 1:
                info.armorType = ArmorType.Lock;
                info.armorLevel = 0;
                break;
            case 2:
                info.armorType = ArmorType.Lock;
                info.armorLevel = 1;
                break;
            case 3:
                info.armorType = ArmorType.Shield;
                info.armorLevel = 0;
                break;
            case 4:
                info.armorType = ArmorType.Shield;
                info.armorLevel = 1;
                break;
        }

        info.iceLevel = Mathf.Max(iceProbability.Index(), 0);
        if (info.iceLevel > 0)
        {
            info.iceState = Item.IceState.Normal;
        }

        return info;
    }

    private int GetWoodCount()
    {
        int count = 0;
        for (int i = 0; i < items.Count; ++i)
        {
            Blocker blocker = items[i] as Blocker;
            if (blocker != null && blocker.blockerType == BlockerType.Wood && !blocker.isDead)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// True when a coin from _info in the empty cell would join a group big enough to exchange.
    /// </summary>
    private bool WillCompleteGroup(Grid _grid, BoardPattern.GridInfo _info)
    {
        if (_info.type != ItemType.Coin || _info.iceLevel > 0)
        {
            return false;
        }

        return CollectGroup(_grid, _info.level, false).Count >= GetExchangeCount(_info.level);
    }

    /// <summary>
    /// The start cell plus the in-board cells orthogonally connected to it whose owners are un-iced
    /// coins of the level (and stable, when asked). The start cell's owner is not checked.
    /// </summary>
    private List<Grid> CollectGroup(Grid _start, int _level, bool _stableOnly)
    {
        List<Grid> group = new List<Grid>();
        group.Add(_start);

        for (int i = 0; i < group.Count; ++i)
        {
            Grid grid = group[i];
            Grid[] neighbours = new Grid[]
            {
                gridMng.GetGrid_Up(grid),
                gridMng.GetGrid_Down(grid),
                gridMng.GetGrid_Left(grid),
                gridMng.GetGrid_Right(grid),
            };

            for (int n = 0; n < neighbours.Length; ++n)
            {
                Grid next = neighbours[n];
                if (next == null || !next.isNormal || group.Contains(next))
                {
                    continue;
                }

                Item owner = next.owner;
                if (owner == null || !owner.isCoin || (owner as Coin).level != _level
                    || owner.iceState != Item.IceState.None || (_stableOnly && !owner.isStable))
                {
                    continue;
                }

                group.Add(next);
            }
        }

        return group;
    }

    private int GetExchangeCount(int _level)
    {
        int idx = Mathf.Min(Mathf.Max(_level, 0), exchangeCount.Length - 1);
        return exchangeCount[idx];
    }

    private int GetLastMoveFrame(Item _item)
    {
        return Mathf.Max(_item.lastDropFrame, Mathf.Max(_item.lastSpawnFrame, _item.lastIdleFrame));
    }

    /// <summary>
    /// Free, non-stone in-board cells of the column.
    /// </summary>
    private int GetFreeCount(int _col)
    {
        int count = 0;
        for (int r = 0; r < maxRow_; ++r)
        {
            Grid grid = gridMng.GetGridInBoard(r, _col);
            if (grid.isFree && !grid.isStone)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// The in-board cell under the position, clamped into the board.
    /// </summary>
    private Grid GetGridInBoardAt(Vector2 _worldPos)
    {
        int r, c;
        gridMng.GetRowColAt(_worldPos - bottomLeft, out r, out c);
        r = Mathf.Min(Mathf.Max(r, 0), maxRow_ - 1);
        c = Mathf.Min(Mathf.Max(c, 0), maxCol_ - 1);
        return gridMng.GetGridInBoard(r, c);
    }

    /// <summary>
    /// Sets a cell's attribute and its SpecialGrid sprite.
    /// </summary>
    private void SetGridAttr(Grid _grid, GridAttr _attr)
    {
        _grid.SetAttr(_attr);

        SpecialGrid specialGrid = specialGrids[_grid.row, _grid.col];
        if (specialGrid != null)
        {
            GameStagePoolMng.inst.Despawn(specialGrid);
            specialGrids[_grid.row, _grid.col] = null;
        }

        if (_attr == GridAttr.None)
        {
            return;
        }

        if (GameStagePoolMng.inst.specialGridPool.idx < 0)
        {
            Debug.LogError("Board: no free special grid in the pool.");
            return;
        }

        specialGrid = GameStagePoolMng.inst.SpawnSpecialGrid();
        specialGrid.SetAttr(_attr);

        Vector2 pos = GridToWorld(_grid.center);
        specialGrid.transform.position = new Vector3(pos.x, pos.y, specialGrid.transform.position.z);
        specialGrids[_grid.row, _grid.col] = specialGrid;
    }

    /// <summary>
    /// One black sprite per in-board cell, under the tutorial arrows (depth 4).
    /// </summary>
    private void CreateMasks()
    {
        masks = new exSprite[maxRow_, maxCol_];

        maskRoot = new GameObject("mask");
        maskRoot.transform.parent = transform;

        for (int r = 0; r < maxRow_; ++r)
        {
            for (int c = 0; c < maxCol_; ++c)
            {
                GameObject go = new GameObject(string.Format("mask_{0}{1}", r, c), new System.Type[] { typeof(exSprite) });
                Vector2 pos = GridCenter(r, c);
                go.transform.position = new Vector3(pos.x, pos.y, 0.0f);
                go.transform.parent = maskRoot.transform;

                exSprite sprite = go.GetComponent<exSprite>();
                sprite.textureInfo = GameStage.inst.assetMng.blackBoxTexture;
                sprite.width = gridSize_;
                sprite.height = gridSize_;
                sprite.depth = maskDepth;
                sprite.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);

                masks[r, c] = sprite;
            }
        }

        if (GameStage.inst.itemLayer != null)
        {
            GameStage.inst.itemLayer.Add(maskRoot);
        }
    }

    private void StartMaskFade(float _from, float _to, float _duration)
    {
        maskFading = true;
        maskFadeFrom = _from;
        maskFadeTo = _to;
        maskFadeDuration = _duration;
        maskFadeTimer = 0.0f;

        maskRatio = _from;
        UpdateMasks();
    }

    private void UpdateMasks()
    {
        if (masks == null)
        {
            return;
        }

        for (int r = 0; r < maxRow_; ++r)
        {
            for (int c = 0; c < maxCol_; ++c)
            {
                float alpha = maskFlags[r, c] ? maskAlpha * maskRatio : 0.0f;
                masks[r, c].color = new Color(0.0f, 0.0f, 0.0f, alpha);
            }
        }
    }
    #endregion
}
