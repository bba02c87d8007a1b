using UnityEngine;
using fsm;
using cs;

public class DropItem : Item
{
    public exSprite sprite;
    public exSpriteAnimation spAnim;

    protected DropItemType dropItemType;
    float scoreMultiplier = 1.0f;

    public float bombDelay = 0.3f;

    protected void Awake()
    {
        base.Awake();
    }

    protected void OnEnable()
    {
        base.OnEnable();
        sprite.enabled = true;
        spAnim.enabled = true;
    }

    protected void OnDisable()
    {
        base.OnDisable();
        sprite.enabled = false;
        spAnim.enabled = false;
    }

    public void Init(exLayer _layer)
    {
        _layer.Add(gameObject);
    }

    public void SetDropItemType(DropItemType _type)
    {
        dropItemType = _type;
        GameStageAssetMng assetMng = GameStage.inst.assetMng;
        sprite.textureInfo = assetMng.GetDropItemTexture(_type);
    }

    public void SetScoreMultiplier(float _scoreRatio)
    {
        scoreMultiplier = _scoreRatio;
    }

    public override void SetAlpha(float _alpha)
    {
        base.SetAlpha(_alpha);

        Color _color = sprite.color;
        _color.a = _alpha;
        sprite.color = _color;
    }

    public override void SetDepth(float _depth)
    {
        base.SetDepth(_depth);
        sprite.depth = _depth;
    }

    void CastBomb()
    {
        int _row = grid.row;
        int _col = grid.col;

        int _level = Game.GetCurrentHeroLevel();

        // Order matters only for the count; each cell is bombed once since no offset repeats.
        int2[] _grids =
        {
            new int2(_row + 1, _col),
            new int2(_row, _col - 1),
            new int2(_row, _col),
            new int2(_row, _col + 1),
            new int2(_row - 1, _col),
        };

        // Reach grows with hero level: level 0 hits the 5-cell plus, 1 adds both lower diagonals
        // (7), 2 the upper diagonals (9), 3 two cells left and right (11), 4 two cells down (12),
        // 5 and above also flanks that cell (14). Rows grow downward here only by convention of
        // GetGrid_Down; offsets are not clipped to the board, so BombAt receives out-of-range
        // coordinates at edges.
        if (_level > 0)
        {
            System.Array.Resize<int2>(ref _grids, 7);
            _grids[5] = new int2(_row - 1, _col - 1);
            _grids[6] = new int2(_row - 1, _col + 1);

            if (_level > 1)
            {
                System.Array.Resize<int2>(ref _grids, 9);
                _grids[7] = new int2(_row + 1, _col - 1);
                _grids[8] = new int2(_row + 1, _col + 1);

                if (_level > 2)
                {
                    System.Array.Resize<int2>(ref _grids, 11);
                    _grids[9] = new int2(_row, _col - 2);
                    _grids[10] = new int2(_row, _col + 2);

                    if (_level > 3)
                    {
                        System.Array.Resize<int2>(ref _grids, 12);
                        _grids[11] = new int2(_row - 2, _col);

                        if (_level > 4)
                        {
                            System.Array.Resize<int2>(ref _grids, 14);
                            _grids[12] = new int2(_row - 2, _col - 1);
                            _grids[13] = new int2(_row - 2, _col + 1);
                        }
                    }
                }
            }
        }

        // Only cells where BombAt reports a hit count toward quest progress; none means no quest
        // call.
        int count = 0;
        for (int _i = 0; _i < _grids.Length; ++_i)
        {
            int2 _grid = _grids[_i];
            if (GameStage.inst.BombAt(_grid.x, _grid.y, scoreMultiplier)) count++;
        }
        if (count > 0)
        {
            ((CasualStage)GameStage.inst).onQuestClearCoin(GameStage.inst.board.GridCenter(_row, _col), count);
        }
        GameStageAudioMng.inst.PlayExplosion();
    }

    void CastEliminate()
    {
        // Stays -1 unless a coin is found underneath; a coin whose own level is -1 clears nothing.
        int _level = -1;
        int _heroLevel = Game.GetCurrentHeroLevel();

        Board board = GameStage.inst.board;
        Grid grid = board.GetGrid_Down(this.grid);
        // The item acts on whatever it landed on, so the cell below must hold a normal, occupied,
        // non-stone piece.
        if (grid != null && grid.isNormal && !grid.isFree && !grid.isStone)
        {
            if (grid.owner.isCoin)
            {
                Coin _coin = (Coin)grid.owner;
                _level = _coin.level;
                if (_level != -1)
                {
                    int coinBroken = 0;
                    for (int _j = 0; _j < board.maxRow; ++_j)
                    {
                        for (int _i = 0; _i < board.maxCol; ++_i)
                        {
                            Grid _grid = board.GetGrid(_j, _i);
                            if (_grid.isFree) continue;

                            // Pieces still moving are skipped so only settled pieces of the board
                            // are cleared.
                            if (!_grid.owner.isStable) continue;

                            if (_grid.owner.isCoin)
                            {
                                Coin _c = (Coin)_grid.owner;
                                if (_c.level == _level)
                                {
                                    Vector2 _world = board.GridToWorld(_grid.center);
                                    GameStage.inst.OnSpecialClear(_c, _world, 1f);
                                    _c.Eliminate(_heroLevel);
                                    // Eliminate is called on every match, but only pieces whose
                                    // armor the hero level reaches count as broken, e.g. hero
                                    // level 2 breaks armor 0-2 but not armor 3.
                                    if (_heroLevel >= _c.armorLevel) coinBroken++;
                                }
                            }
                        }
                    }
                    
                    // Progress is credited only when the landed-on coin's kind is a stage goal,
                    // using that coin's position for the effect.
                    if (coinBroken > 0 && GameStage.inst.CheckIfItemIsGoal(_coin))
                        ((CasualStage)GameStage.inst).onQuestClearCoin(_coin.transform.position, coinBroken);
                }
            }
            else if (grid.owner.isBlocker)
            {
                Blocker _blocker = (Blocker)grid.owner;
                // Only wooden blockers trigger a board-wide clear; any other blocker type yields
                // just the sound.
                if (_blocker.blockerType == BlockerType.Wood)
                {
                    int blockerBroken = 0;
                    for (int _j = 0; _j < board.maxRow; ++_j)
                    {
                        for (int _i = 0; _i < board.maxCol; ++_i)
                        {
                            Grid _grid = board.GetGrid(_j, _i);
                            if (_grid.isFree) continue;

                            if (!_grid.owner.isStable) continue;
                            if (_grid.owner.isBlocker)
                            {
                                Blocker _b = (Blocker)_grid.owner;
                                if (_b.blockerType == BlockerType.Wood)
                                {
                                    Vector2 _world = board.GridToWorld(_grid.center);
                                    GameStage.inst.OnSpecialClear(_b, _world, 1f);
                                    _b.Eliminate(_heroLevel);
                                    if (_heroLevel >= _b.armorLevel) blockerBroken++;
                                }
                            }
                        }
                    }
                    if (blockerBroken > 0 && GameStage.inst.CheckIfItemIsGoal(_blocker))
                        ((CasualStage)GameStage.inst).onQuestClearCoin(_blocker.transform.position, blockerBroken);
                }
            }
        }
        // The sound plays even when nothing was cleared.
        GameStageAudioMng.inst.PlayEliminate();
    }

    #region Fsm

    override protected void Update_Idle()
    {
        Board board = GameStage.inst.board;
        if (board.IsFreezed())
            return;

        if (!movable) return;

        Grid grid = board.GetGrid_Down(this.grid);
        // Keeps falling while the cell below exists, is empty, not stone and not the bottom row;
        // otherwise it has landed.
        if (grid != null && !grid.isBottom && grid.isFree && !grid.isStone)
        {
            Falldown();
        }
        else
        {
            // Landing switches to the boost state, where the power-up fires.
            Boost();
        }
    }

    override protected void Update_Boost()
    {
        // Squash-and-stretch on landing keeps area constant: scale 1.25 on y gives 0.8 on x.
        if (isSmashing)
        {
            float scalex = smashCurve.Step();
            float scaley = 1.0f / scalex;

            trans.localScale = new Vector3(scaley * initScale.x, scalex * initScale.y, initScale.z);

            if (smashCurve.IsTimeUp())
            {
                isSmashing = false;
                trans.localScale = initScale;
            }
        }

        Board board = GameStage.inst.board;
        Grid grid = board.GetGrid_Down(this.grid);

        // Re-checked every frame so the item drops again if the cell beneath is cleared before it
        // fires.
        if (grid != null && !grid.isBottom && grid.isFree && !grid.isStone)
        {
            Falldown();
        }
        else
        {
            switch (dropItemType)
            {
                case DropItemType.Bomb:
                    {
                        // The bomb waits bombDelay in boost so its animation, sped up to fit that
                        // delay, finishes before the blast.
                        if (timer >= bombDelay)
                        {
                            CastBomb();
                            Disappear();
                        }
                        break;
                    }
                case DropItemType.Eliminate:
                    {
                        // Eliminate fires on the first landed frame with no delay.
                        CastEliminate();
                        Disappear();
                        break;
                    }
            }
        }
    }

    override protected void EnterIdleState(fsm.State _from, fsm.State _to)
    {

    }

    override protected void ExitIdleState(fsm.State _from, fsm.State _to)
    {

    }

    override protected void EnterSpawnState(fsm.State _from, fsm.State _to)
    {
        // Starts invisible and drawn above neighbours while it pops in.
        trans.localScale = Vector3.zero;
        SetDepth(1);
    }

    override protected void ExitSpawnState(fsm.State _from, fsm.State _to)
    {
        trans.localScale = initScale;
        SetDepth(0f);
    }

    override protected void UpdateSpawnState(fsm.State _state)
    {
        Board board = GameStage.inst.board;

        float _spawn = timer / board.spawnDuration;
        // BackOut overshoots past 1 before settling, giving a pop; at timer equal to spawnDuration
        // scale is exactly initScale.
        _spawn = exEase.BackOut(_spawn, 2.7f);
        trans.localScale = new Vector3(initScale.x * _spawn, initScale.y * _spawn, 1.0f);
    }

    override protected void EnterBoostState(fsm.State _from, fsm.State _to)
    {
        switch (dropItemType)
        {
            case DropItemType.Bomb:
                {
                    exSpriteAnimationState bombAnim = spAnim["bomb"];

                    // Speeds the clip so its full length plays in bombDelay, e.g. a 0.6 s clip
                    // with 0.3 s delay runs at speed 2.
                    float speed = bombAnim.length / bombDelay;
                    bombAnim.speed = speed;

                    spAnim.Play("bomb");
                    break;
                }
            default:
                break;
        }
    }

    protected override void ExitBoostState(fsm.State _from, fsm.State _to)
    {
        // Resets any squash left mid-curve when boost ends early.
        isSmashing = false;
        trans.localScale = initScale;
    }

    protected override void EnterDisappearState(fsm.State _from, fsm.State _to)
    {

    }

    protected override void ExitDisappearState(fsm.State _from, fsm.State _to)
    {
        base.ExitDisappearState(_from, _to);
        // Multiplier is reset so a pooled item reused later scores at 1 unless set again.
        scoreMultiplier = 1f;
    }

    protected override void UpdateDisappearState(fsm.State _state)
    {
        Board board = GameStage.inst.board;

        // Shrinks from full size to zero over disappearDuration, quickly at first.
        float _disappear = timer / board.disappearDuration;
        _disappear = exEase.ExpoOut(_disappear);
        _disappear = 1.0f - _disappear;

        trans.localScale = new Vector3(initScale.x * _disappear, initScale.y * _disappear, 1.0f);
    }

    protected override void EnterFalldownState(fsm.State _from, fsm.State _to)
    {
        base.EnterFalldownState(_from, _to);
    }

    #endregion Fsm
}
