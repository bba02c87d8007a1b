/*
 * A board item that settles on the grid and then fires one effect: a bomb blast around its own
 * cell, or a board-wide clear of the kind of piece it landed on. Its state-machine hooks drive
 * this: idle and boost updates make it fall while the cell below is open, and otherwise fire the
 * effect and call Disappear. The type set by SetDropItemType picks both the sprite texture and
 * which effect runs. The score multiplier set beforehand is passed to each bomb hit and goes back
 * to 1 when the disappear state exits.
 */
using UnityEngine;
using fsm;
using cs;

public class DropItem : Item
{
    public exSprite sprite;
    public exSpriteAnimation spAnim;

    protected DropItemType dropItemType;
    /// <summary>
    /// Forwarded to every BombAt call; keeps its value until ExitDisappearState resets it.
    /// </summary>
    float scoreMultiplier = 1.0f;

    /// <summary>
    /// Seconds the bomb waits in the boost state before it explodes.
    /// </summary>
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

    /// <summary>
    /// Needs GameStage.inst and its asset manager to exist already, because the texture is looked
    /// up at once.
    /// </summary>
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

        Color color = sprite.color;
        color.a = _alpha;
        sprite.color = color;
    }

    public override void SetDepth(float _depth)
    {
        base.SetDepth(_depth);
        sprite.depth = _depth;
    }

    void CastBomb()
    {
        int row = grid.row;
        int col = grid.col;

        int heroLevel = Game.GetCurrentHeroLevel();

        // Base pattern is a plus shape: the item's own cell and its four orthogonal neighbours.
        int2[] cells =
        {
            new int2(row + 1, col),
            new int2(row, col - 1),
            new int2(row, col),
            new int2(row, col + 1),
            new int2(row - 1, col),
        };

        // Each hero level above 0 adds cells. Level 1 adds the row-1 diagonals, level 2 the row+1
        // diagonals, level 3 the cells two columns away, level 4 the cell at row-2, and level 5 or
        // more its two side cells. Level 0 therefore hits 5 cells and level 5 or more hits 14.
        // Positions are not bounds-checked here and go straight to BombAt.
        if (heroLevel > 0)
        {
            System.Array.Resize<int2>(ref cells, 7);
            cells[5] = new int2(row - 1, col - 1);
            cells[6] = new int2(row - 1, col + 1);

            if (heroLevel > 1)
            {
                System.Array.Resize<int2>(ref cells, 9);
                cells[7] = new int2(row + 1, col - 1);
                cells[8] = new int2(row + 1, col + 1);

                if (heroLevel > 2)
                {
                    System.Array.Resize<int2>(ref cells, 11);
                    cells[9] = new int2(row, col - 2);
                    cells[10] = new int2(row, col + 2);

                    if (heroLevel > 3)
                    {
                        System.Array.Resize<int2>(ref cells, 12);
                        cells[11] = new int2(row - 2, col);

                        if (heroLevel > 4)
                        {
                            System.Array.Resize<int2>(ref cells, 14);
                            cells[12] = new int2(row - 2, col - 1);
                            cells[13] = new int2(row - 2, col + 1);
                        }
                    }
                }
            }
        }

        // Counts only the cells where BombAt returns true. The coin reward is placed at this
        // item's grid centre, and the cast requires the current stage to be a CasualStage or it
        // throws.
        int count = 0;
        for (int i = 0; i < cells.Length; ++i)
        {
            int2 cell = cells[i];
            if (GameStage.inst.BombAt(cell.x, cell.y, scoreMultiplier)) count++;
        }
        if (count > 0)
        {
            ((CasualStage)GameStage.inst).onQuestClearCoin(GameStage.inst.board.GridCenter(row, col), count);
        }
        // The explosion sound plays even when no cell was hit.
        GameStageAudioMng.inst.PlayExplosion();
    }

    /// <summary>
    /// Reads only the piece directly below this item. A coin there clears every stable coin of the
    /// same level, a wood blocker clears every stable wood blocker, and any other piece does
    /// nothing.
    /// </summary>
    void CastEliminate()
    {
        int coinLevel = -1;
        int heroLevel = Game.GetCurrentHeroLevel();

        Board board = GameStage.inst.board;
        Grid gridDown = board.GetGrid_Down(grid);
        if (gridDown != null && gridDown.isNormal && !gridDown.isFree && !gridDown.isStone)
        {
            if (gridDown.owner.isCoin)
            {
                Coin landedCoin = (Coin)gridDown.owner;
                coinLevel = landedCoin.level;
                // -1 is the starting value of coinLevel, so a landed coin whose level is -1
                // triggers no clear.
                if (coinLevel != -1)
                {
                    int coinBroken = 0;
                    for (int r = 0; r < board.maxRow; ++r)
                    {
                        for (int c = 0; c < board.maxCol; ++c)
                        {
                            Grid cell = board.GetGrid(r, c);
                            // Free cells are skipped before their owner is read. Pieces that are
                            // not stable, such as ones still moving, are left alone.
                            if (cell.isFree) continue;

                            if (!cell.owner.isStable) continue;

                            if (cell.owner.isCoin)
                            {
                                Coin coin = (Coin)cell.owner;
                                if (coin.level == coinLevel)
                                {
                                    Vector2 world = board.GridToWorld(cell.center);
                                    GameStage.inst.OnSpecialClear(coin, world, 1f);
                                    coin.Eliminate(heroLevel);
                                    // Eliminate runs on every match, but a coin only counts as
                                    // broken when the hero level reaches its armor level. For
                                    // example, hero level 2 against armor 3 hits the coin without
                                    // counting it.
                                    if (heroLevel >= coin.armorLevel) coinBroken++;
                                }
                            }
                        }
                    }
                    
                    // Rewards only when at least one piece broke and the landed coin is a stage
                    // goal. The reward is placed at the landed coin's position.
                    if (coinBroken > 0 && GameStage.inst.CheckIfItemIsGoal(landedCoin))
                        ((CasualStage)GameStage.inst).onQuestClearCoin(landedCoin.transform.position, coinBroken);
                }
            }
            else if (gridDown.owner.isBlocker)
            {
                Blocker landedBlocker = (Blocker)gridDown.owner;
                if (landedBlocker.blockerType == BlockerType.Wood)
                {
                    int blockerBroken = 0;
                    for (int r = 0; r < board.maxRow; ++r)
                    {
                        for (int c = 0; c < board.maxCol; ++c)
                        {
                            Grid cell = board.GetGrid(r, c);
                            if (cell.isFree) continue;

                            if (!cell.owner.isStable) continue;
                            if (cell.owner.isBlocker)
                            {
                                Blocker blocker = (Blocker)cell.owner;
                                if (blocker.blockerType == BlockerType.Wood)
                                {
                                    Vector2 world = board.GridToWorld(cell.center);
                                    GameStage.inst.OnSpecialClear(blocker, world, 1f);
                                    blocker.Eliminate(heroLevel);
                                    // Same armor rule as for coins: only blockers whose armor
                                    // level is at or below the hero level add to the count.
                                    if (heroLevel >= blocker.armorLevel) blockerBroken++;
                                }
                            }
                        }
                    }
                    if (blockerBroken > 0 && GameStage.inst.CheckIfItemIsGoal(landedBlocker))
                        ((CasualStage)GameStage.inst).onQuestClearCoin(landedBlocker.transform.position, blockerBroken);
                }
            }
        }
        // The eliminate sound plays even when nothing below matched.
        GameStageAudioMng.inst.PlayEliminate();
    }

    #region Fsm

    override protected void Update_Idle()
    {
        Board board = GameStage.inst.board;
        if (board.IsFreezed())
            return;

        if (!movable) return;

        // Falling needs a cell below that exists, is not the bottom, is free and is not stone. Any
        // other case moves the item into boost, where its effect fires.
        Grid gridDown = board.GetGrid_Down(grid);
        if (gridDown != null && !gridDown.isBottom && gridDown.isFree && !gridDown.isStone)
        {
            Falldown();
        }
        else
        {
            Boost();
        }
    }

    override protected void Update_Boost()
    {
        if (isSmashing)
        {
            float scaleY = smashCurve.Step();
            // Inverting the vertical scale keeps the area constant while squashing; scaleY 1.25
            // gives scaleX 0.8.
            float scaleX = 1.0f / scaleY;

            trans.localScale = new Vector3(scaleX * initScale.x, scaleY * initScale.y, initScale.z);

            if (smashCurve.IsTimeUp())
            {
                isSmashing = false;
                trans.localScale = initScale;
            }
        }

        Board board = GameStage.inst.board;
        Grid gridDown = board.GetGrid_Down(grid);

        // Rechecked every frame, so an item that gains open space below while boosting falls again
        // instead of firing.
        if (gridDown != null && !gridDown.isBottom && gridDown.isFree && !gridDown.isStone)
        {
            Falldown();
        }
        else
        {
            switch (dropItemType)
            {
                case DropItemType.Bomb:
                    {
                        // The bomb waits until timer reaches bombDelay, then explodes and
                        // disappears on that same update.
                        if (timer >= bombDelay)
                        {
                            CastBomb();
                            Disappear();
                        }
                        break;
                    }
                case DropItemType.Eliminate:
                    {
                        // Eliminate fires on the first boost update in which the item cannot fall.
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
        // Spawn starts at zero scale with depth 1; ExitSpawnState restores both.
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

        float t = timer / board.spawnDuration;
        // BackOut overshoots past 1 before it settles, so the item briefly grows larger than
        // initScale. Z is pinned at 1 rather than initScale.z.
        t = exEase.BackOut(t, 2.7f);
        trans.localScale = new Vector3(initScale.x * t, initScale.y * t, 1.0f);
    }

    override protected void EnterBoostState(fsm.State _from, fsm.State _to)
    {
        switch (dropItemType)
        {
            case DropItemType.Bomb:
                {
                    exSpriteAnimationState bombAnim = spAnim["bomb"];

                    // Speeds the clip up so it plays once over bombDelay. For example, a 0.6 s
                    // clip with a 0.3 s delay gets speed 2.
                    bombAnim.speed = bombAnim.length / bombDelay;

                    spAnim.Play("bomb");
                    break;
                }
            default:
                break;
        }
    }

    protected override void ExitBoostState(fsm.State _from, fsm.State _to)
    {
        // Restores the scale in case the boost state ends partway through a smash.
        isSmashing = false;
        trans.localScale = initScale;
    }

    protected override void EnterDisappearState(fsm.State _from, fsm.State _to)
    {

    }

    protected override void ExitDisappearState(fsm.State _from, fsm.State _to)
    {
        base.ExitDisappearState(_from, _to);
        // The next use starts at 1 unless SetScoreMultiplier is called again.
        scoreMultiplier = 1f;
    }

    protected override void UpdateDisappearState(fsm.State _state)
    {
        Board board = GameStage.inst.board;

        float t = timer / board.disappearDuration;
        // ExpoOut inverted shrinks the scale from 1 to 0, most of it early in disappearDuration.
        t = exEase.ExpoOut(t);
        t = 1.0f - t;

        trans.localScale = new Vector3(initScale.x * t, initScale.y * t, 1.0f);
    }

    protected override void EnterFalldownState(fsm.State _from, fsm.State _to)
    {
        base.EnterFalldownState(_from, _to);
    }

    #endregion Fsm
}
