/*
 * Holds the per-hero super-coin effects. Each subclass overrides Cast to start its effect at the
 * tapped grid, and may override Tick for effects that last over frames; the casting flag shows
 * when an effect is active. The spawning casters set and clear casting within one call. The timed
 * ones keep their own counters, and some pause the board's move-up. They end casting from Tick
 * when their work count or timer runs out. All act through GameStage.inst and its board.
 */
using UnityEngine;
using System.Collections;

public class SuperCoinCaster
{
    public bool casting;
    
    public SuperCoinCaster() {
    }
	
	/// <summary>
	/// Both default to doing nothing, so a caster without a timed phase needs no Tick.
	/// </summary>
	public virtual void Cast(Grid _grid) {}
	public virtual void Tick() {}
}

public class SuperCoinCaster_Boopon : SuperCoinCaster
{
    public SuperCoinCaster_Boopon() {
    }
	
	public override void Cast(Grid _grid) {
		Board board = GameStage.inst.board;

		casting = true;
		// casting is true only for the length of this synchronous spawn.
		board.Spawn(_grid, ItemType.DropItem, DropItemType.Bomb);
		casting = false;
	}
}

public class SuperCoinCaster_Eira : SuperCoinCaster
{
	/// <summary>
	/// Counts up from zero, reset by Freeze, and is compared against freezeDuration in Tick.
	/// </summary>
	float timer = 0f;
	float freezeDuration;
	/// <summary>
	/// Stops a second Freeze while one is already active.
	/// </summary>
	bool freezing = false;

    public SuperCoinCaster_Eira() {
    }
	
	public IEnumerator Cast_Delay(Grid _grid, float _seconds) {
		yield return new WaitForSeconds(_seconds);
		CastBlast(_grid);
		float baseDuration = 0f;
		float increase = 0f;
		if(Game.gameMode == GameMode.Arcade) {
			baseDuration = 2f;
			increase = .5f;
		} else {
			baseDuration = 1.5f;
			increase = .3f;
		}
		// Freeze length grows with hero level: in arcade, level 2 gives 2 + 0.5 * 2 = 3 seconds;
		// otherwise 1.5 + 0.3 * 2 = 2.1. A cast during a freeze only replaces the duration and
		// does not reset the timer.
		freezeDuration = baseDuration + increase * Game.GetCurrentHeroLevel();
		if(!freezing) {
			casting = true;
			Freeze();
		}
	}
	
	public override void Cast(Grid _grid) {
		// Blast and freeze wait 0.2 seconds on the stage's coroutine host.
		GameStage.inst.StartCoroutine(Cast_Delay(_grid, 0.2f));
	}
	
	public override void Tick() {
		timer += Time.deltaTime;
		
		if(timer >= freezeDuration) {
			Unfreeze();
			casting = false;
		}
	}

	void CastBlast(Grid _grid) {

		int baseRow = _grid.row;
		int baseCol = _grid.col;
		int lvl = Game.GetCurrentHeroLevel();

		// Level 0 hits a plus shape of 5 cells. Each higher level, up to 4, adds two cells: the
		// diagonals at row-1, then at row+1, then col±2, then row±2. That gives 7, 9, 11 and 13
		// cells.
		int2[] gridsToBlast = new int2[] {
			new int2(baseRow - 1, baseCol),
			new int2(baseRow, baseCol),
			new int2(baseRow, baseCol + 1),
			new int2(baseRow, baseCol - 1),
			new int2(baseRow + 1, baseCol)
		};
		if(lvl > 0) {
			System.Array.Resize(ref gridsToBlast, 7);
			gridsToBlast[5] = new int2(baseRow - 1, baseCol + 1);
			gridsToBlast[6] = new int2(baseRow - 1, baseCol - 1);
			if(lvl > 1) {
				System.Array.Resize(ref gridsToBlast, 9);
				gridsToBlast[7] = new int2(baseRow + 1, baseCol + 1);
				gridsToBlast[8] = new int2(baseRow + 1, baseCol - 1);
				if(lvl > 2) {
					System.Array.Resize(ref gridsToBlast, 11);
					gridsToBlast[9] = new int2(baseRow, baseCol - 2);
					gridsToBlast[10] = new int2(baseRow, baseCol + 2);
					if(lvl > 3) {
						System.Array.Resize(ref gridsToBlast, 13);
						gridsToBlast[11] = new int2(baseRow + 2, baseCol);
						gridsToBlast[12] = new int2(baseRow - 2, baseCol);
					}
				}
			}
		}

		int success = 0;
		for(int i=0; i<gridsToBlast.Length; ++i) {
			int2 coord = gridsToBlast[i];
			// coord.x is the row and coord.y is the column. Each successful blast is counted and
			// credited in one batch at the centre cell.
			if(GameStage.inst.BlastAt(coord.x, coord.y)) {
				success++;
			}
		}
		if(success > 0) {
			(GameStage.inst as CasualStage).onQuestClearCoin(GameStage.inst.board.GridCenter(baseRow, baseCol), success);
		}

		GameStageAudioMng.inst.PlayExplosion();
	}

	/// <summary>
	/// Swaps run at 1.3 times the stage's original exchange scale and movement at half its original
	/// speed. In quest levels other than survival, moves cost nothing while frozen.
	/// </summary>
	void Freeze() {
		freezing = true;
		timer = 0f;
		GameStage.inst.ui.freezeCtrl.Show();
		GameStage.inst.isEiraFreeze = true;
		GameStage.inst.board.exchangeScale = GameStage.inst.origExchangeScale * 1.3f;
		GameStage.inst.board.speedScale = GameStage.inst.origMoveSpeedScale * 0.5f;
		if(Game.gameMode == GameMode.Quest && (GameStage.inst as CasualStage).levelInfo.goalType != GoalType.Survival) {
			GameStage.inst.isNoMoveCost = true;
		}
	}
	
	/// <summary>
	/// Restores both scales from the stage's originals, not from values saved by Freeze, and clears
	/// the no-move-cost flag for any quest level.
	/// </summary>
	public void Unfreeze() {
		freezing = false;
		GameStage.inst.ui.freezeCtrl.Hide();
		GameStage.inst.isEiraFreeze = false;
		GameStage.inst.board.exchangeScale = GameStage.inst.origExchangeScale;
		GameStage.inst.board.speedScale = GameStage.inst.origMoveSpeedScale;
		if(Game.gameMode == GameMode.Quest) {
			GameStage.inst.isNoMoveCost = false;
		}
	}
}

public class SuperCoinCaster_Molika : SuperCoinCaster
{
	/// <summary>
	/// Counts sweeps still running; each Cast adds one and a finishing callback takes it back.
	/// </summary>
	int skillCount = 0;
	
    public SuperCoinCaster_Molika() {
    }
	
	public override void Cast(Grid _grid) {
		Board board = GameStage.inst.board;
		Grid grid = board.GetGrid(board.maxRow - 1, _grid.col);
		Vector2 pos = board.GridToWorld(grid.center);
		pos.y += board.gridSize;
		
		LineClearFX fx = GameStagePoolMng.inst.SpawnLineClearFX(pos);
		fx.col = _grid.col;
		fx.onStep += CleanColStep;
		// OnFinishCleanCol runs when the effect raises onFinishTFirstPart.
		fx.onFinishTFirstPart += OnFinishCleanCol;
		fx.PlayLineClearFX(LineClearFX.Direction.Down);
		
		casting = true;
		GameStage.inst.CanMoveUp(false);
		
		skillCount++;
	}
	
	/// <summary>
	/// Move-up resumes and casting ends only when no sweep remains, so overlapping casts keep the
	/// board paused.
	/// </summary>
	public override void Tick() {
		if(skillCount == 0) {
			casting = false;
			GameStage.inst.CanMoveUp(true);
		}
	}
	
	void CleanColStep(int _col, float _ratio, float _scoreRatio) {
		Board board = GameStage.inst.board;
		int row = Mathf.FloorToInt((1f - _ratio) * board.maxRow);
		Grid grid = board.GetGrid(row, _col);
		
		if(grid != null && !grid.isFree && grid.owner.isStable) {
			grid.owner.Eliminate(Item.EliminateType.Normal);
			
			if(GameStage.inst.CheckIfItemIsGoal(grid.owner)) {
				(GameStage.inst as CasualStage).onQuestClearCoin(grid.owner.transform.position, 1);
			}
			
			Vector2 pos = board.GridToWorld(grid.center);
			GameStage.inst.OnSpecialClear(grid.owner, pos, _scoreRatio);
		}
	}
	
	/// <summary>
	/// At hero level 0 the column sweep is the whole skill, so the count drops at once. At level n
	/// it also sweeps rows 0 to n-1 out from the column. Only row 0 carries the decrement, so each
	/// Cast is matched by exactly one decrement.
	/// </summary>
	void OnFinishCleanCol(int _col) {
		int lvl = Game.GetCurrentHeroLevel();
		if(lvl == 0) {
			skillCount--;
		} else {
			for(int r=0; r<lvl; r++) {
				if(r == 0) {
					CleanRowFromCol(r, _col, delegate() {
						skillCount--;
					});
				} else {
					CleanRowFromCol(r, _col, null);
				}
			}
		}
	}
	
	/// <summary>
	/// The loop below clears the whole row at once at score multiplier 1. The two effects moving
	/// left and right at double speed, over the board width plus 100 units, are only visual, and
	/// only the left one carries _onFinish.
	/// </summary>
	void CleanRowFromCol(int _row, int _col, System.Action _onFinish) {		
		Board board = GameStage.inst.board;
		Grid grid = board.GetGrid(_row, _col);
		Vector2 pos = board.GridToWorld(grid.center);
		
		LineClearFX fxRight = GameStagePoolMng.inst.SpawnLineClearFX(pos);
		fxRight.row = _row;
		fxRight.SetPosAndDist(pos.x, (board.maxCol * board.gridSize + 100f));
		fxRight.moveCurve.speed = 2f;
		fxRight.PlayLineClearFX(LineClearFX.Direction.Right);

		LineClearFX fxLeft = GameStagePoolMng.inst.SpawnLineClearFX(pos);
		fxLeft.row = _row;
		fxLeft.SetPosAndDist(pos.x, (board.maxCol * board.gridSize + 100f));
		fxLeft.moveCurve.speed = 2f;
		fxLeft.PlayLineClearFX(LineClearFX.Direction.Left);
		fxLeft.onFinish += _onFinish;
		
		for(int c=0; c<board.maxCol; c++) {
			grid = board.GetGrid(_row, c);
			if(grid != null && !grid.isFree && grid.owner.isStable) {
				grid.owner.Eliminate(Item.EliminateType.Normal);

				if(GameStage.inst.CheckIfItemIsGoal(grid.owner)) {
					(GameStage.inst as CasualStage).onQuestClearCoin(grid.owner.transform.position, 1);
				}
				
				pos = board.GridToWorld(grid.center);
				GameStage.inst.OnSpecialClear(grid.owner, pos, 1f);
			}
		}
	}
}

public class SuperCoinCaster_Cleola : SuperCoinCaster
{
    public SuperCoinCaster_Cleola() {
    }
	
	public override void Cast(Grid _grid) {
		Board board = GameStage.inst.board;

		casting = true;
		board.Spawn(_grid, ItemType.DropItem, DropItemType.Eliminate);
		casting = false;
	}
}

public class SuperCoinCaster_TheFool : SuperCoinCaster
{
	int curAmount = 0;
	float timer = 0f;
	bool foundWood = false;
	float interval = .2f;
    
    public SuperCoinCaster_TheFool() {
    }
	
	public override void Cast(Grid _grid) {
		GameStage.inst.CanMoveUp(false);
		
		// Hero levels 0 to 5 give 4 to 9 blasts; other levels add none. Amounts add up, so casting
		// again while the effect runs extends it.
		int lvl = Game.GetCurrentHeroLevel();
		int amt = 0;
		switch(lvl) {
		case 0: amt = 4; break;
		case 1: amt = 5; break;
		case 2: amt = 6; break;
		case 3: amt = 7; break;
		case 4: amt = 8; break;
		case 5: amt = 9; break;
		}
		curAmount += amt;
		
		casting = true;
		// Each cast may again target one wood blocker first.
		foundWood = false;
	}
	
	public override void Tick() {
		Board board = GameStage.inst.board;
		
		timer += Time.deltaTime;
		// Destroys one target per 0.2-second interval, on the frame where the timer passes it.
		if(timer >= interval) {
			Grid[] candidates = new Grid[board.maxRow * board.maxCol];
			
			int idx = 0;
			Grid grid = null;
			Blocker wood = null;
			int woodIdx = -1;
			for(int r=0; r<board.maxRow; r++) {
				for(int c=0; c<board.maxCol; c++) {
					grid = board.GetGrid(r, c);
					// Candidates are explodable items that are neither being dragged nor about to
					// be.
					if(!grid.isFree && grid.owner.isExplodable && grid.owner.state != Item.State.Drag && grid.owner.nextState != Item.State.Drag) {
						// wood is overwritten on each match, so the last wood in scan order is
						// chosen: the highest row index, then the rightmost column.
						if(!foundWood && grid.owner.isBlocker && (grid.owner as Blocker).blockerType == BlockerType.Wood) {
							wood = grid.owner as Blocker;
							woodIdx = idx;
						}
						candidates[idx] = grid;
						idx++;
					}
				}
			}
			
			if(idx > 0) {
				// The chosen wood goes first; later ticks of the same cast pick random candidates.
				if(wood != null && woodIdx != -1) {
					Vector2 pos = board.GridToWorld(wood.grid.center);
					pos.y -= board.gridSize / 2f;
					exSimpleFX fx = GameStagePoolMng.inst.SpawnSimpleFX(pos);
					fx.Play("explosion");

					if(GameStage.inst.CheckIfItemIsGoal(wood)) {
						(GameStage.inst as CasualStage).onQuestClearCoin(wood.transform.position, 1);
					}
					wood.Disappear();
					GameStage.inst.OnSpecialClear(wood, wood.transform.position, 1f);
					GameStageAudioMng.inst.PlayExplosion();
					
					timer = 0f;
					curAmount--;
					candidates[woodIdx] = candidates[idx-1];
					idx--;
					foundWood = true;
					
					wood = null;
					woodIdx = -1;
				} else {
					int randIdx = Random.Range(0, idx);
					grid = candidates[randIdx];
					candidates[randIdx] = candidates[idx-1];
					idx--;
					
					if(grid.owner != null) {
						Vector2 pos = board.GridToWorld(grid.center);
						pos.y -= board.gridSize / 2f;
						exSimpleFX fx = GameStagePoolMng.inst.SpawnSimpleFX(pos);
						fx.Play("explosion");
						
						if(GameStage.inst.CheckIfItemIsGoal(grid.owner)) {
							(GameStage.inst as CasualStage).onQuestClearCoin(grid.owner.transform.position, 1);
						}
						// An armored goal item can count twice: once as a goal item and once as a
						// goal armor break.
						if(GameStage.inst.CheckIfArmorBreakIsGoal(grid.owner.armorType)) {
							(GameStage.inst as CasualStage).onQuestClearCoin(grid.owner.transform.position, 1);
						}
						grid.owner.Disappear();
						GameStage.inst.OnSpecialClear(grid.owner, grid.owner.transform.position, 1f);
						GameStageAudioMng.inst.PlayExplosion();
					}
					
					timer = 0f;
					curAmount--;
				}
			} else {
				// A board with no candidates ends the effect by zeroing the remaining count.
				timer = 0f;
				curAmount = 0;
			}
		}
		
		// Checked every frame, so casting ends on the frame the last blast lands.
		if(curAmount == 0) {
			casting = false;
			GameStage.inst.CanMoveUp(true);
		}
	}
}
