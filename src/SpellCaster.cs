/*
 * Runs a spell on the stage. Prepare stores a SpellInfo and marks the caster ready, and Cast
 * starts Cast_CO on the stage's coroutine host. Cast_CO plays the time-stop sound and fades in,
 * which pauses input and board movement and shows the mask and announcer. It then runs the effect
 * chosen by info.type while casting is true, and fades out to restore everything. The effects
 * score each hit through OnSpecialClear with the spell's score multiplier.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SpellCaster
{
	/// <summary>
	/// Set by Prepare and cleared by Cast, so true means a spell is loaded but not started.
	/// </summary>
	public bool ready;
	/// <summary>
	/// True only while the type-specific effect runs, between the two fades.
	/// </summary>
	public bool casting;
	public bool fading;

	public SpellInfo info = null;

	public SpellCaster() {
	}
	
	public void Prepare(SpellInfo _info) {
		info = _info;
		ready = true;
		casting = false;
		fading = false;
	}
	
	/// <summary>
	/// ready is false from this call onward, before the coroutine first yields.
	/// </summary>
	public void Cast() {
		ready = false;
		
		GameStage.inst.StartCoroutine(Cast_CO());
	}
	
	IEnumerator Cast_CO() {
		GameStageAudioMng.inst.PlayTimeStop();
		
		yield return GameStage.inst.StartCoroutine(FadeIn_CO());
		
		casting = true;
		// Types not listed here go straight to fade-out; casting still switches on and off around
		// the switch.
		switch(info.type) {
		case SpellType.ShieldUp:
			yield return GameStage.inst.StartCoroutine(CastSpell_ShieldUp(info.amount, info.scoreMultiplier));
			break;
		case SpellType.Broom:
			yield return GameStage.inst.StartCoroutine(CastSpell_Broom(info.amount, info.scoreMultiplier));
			break;
		case SpellType.Shuffle:
			yield return GameStage.inst.StartCoroutine(CastSpell_Shuffle(info.amount, info.scoreMultiplier));
			break;
		case SpellType.HighValueUp:
			yield return GameStage.inst.StartCoroutine(CastSpell_HighValueUp(info.amount, info.scoreMultiplier));
			break;
		case SpellType.LowValueUp:
			yield return GameStage.inst.StartCoroutine(CastSpell_LowValueUp(info.amount, info.scoreMultiplier));
			break;
		}
		casting = false;
		
		yield return GameStage.inst.StartCoroutine(FadeOut_CO());
	}
	
	/// <summary>
	/// Input and board movement stop before the mask appears. The announcer coroutine is started
	/// but not awaited; the fixed one-second wait alone decides when the effect begins.
	/// </summary>
	IEnumerator FadeIn_CO() {
		fading = true;
		GameStage.inst.CanMoveUp(false);

		GameStage.inst.board.AllowInput(false);
		GameStage.inst.PauseMoveUp();
		GameStage.inst.PauseDropDown();
		
		GameStage.inst.board.FadeInMask(.5f);
		GameStage.inst.StartCoroutine(GameStage.inst.ui.inGameCtrl.spellAnnouncer.Play(info));
		yield return new WaitForSeconds(1f);
		fading = false;
	}
	
	IEnumerator FadeOut_CO() {
		fading = true;
		GameStage.inst.board.FadeOutMask(.5f);
		// Input and movement come back only after the announcer has finished hiding, so the board
		// stays still through the closing animation.
		yield return GameStage.inst.StartCoroutine(GameStage.inst.ui.inGameCtrl.spellAnnouncer.Hide());
		
		GameStage.inst.board.AllowInput(true);
		GameStage.inst.CanMoveUp(true);
		GameStage.inst.ResumeMoveUp();
		GameStage.inst.ResumeDropDown();
		fading = false;
	}
	
	/// <summary>
	/// Drops _amount bombs on row maxRow in distinct random columns. Each picked slot is
	/// overwritten with the last live entry and the live length shrinks: with maxCol 6, picking i=2
	/// gives column 2, colList[2] becomes 5, and the length becomes 5. _amount must not exceed
	/// maxCol. _onFinish runs before the coroutine ends.
	/// </summary>
	IEnumerator CastSpell_AirSupply(int _amount, float _scoreRatio, System.Action _onFinish) {		
		Board board = GameStage.inst.board;
		
		int[] colList = new int[board.maxCol];
		int i = 0, colLength = colList.Length;
		while(i < colLength) {
			colList[i] = i;
			i++;
		}
		
		while(_amount > 0) {
			i = Random.Range(0, colLength);
			int col = colList[i];
			colList[i] = colList[colLength - 1];
			colLength--;

			board.Spawn(board.GetGrid(board.maxRow, col), ItemType.DropItem, DropItemType.Bomb, _scoreRatio);
			_amount--;
		}
		_onFinish();
		
		yield break;
	}
	
	/// <summary>
	/// Sweeps rows 0 to _amount-1 at the same time, one effect per row. It then waits frame by
	/// frame until every effect's onFinish has counted in; with _amount 0 it ends at once.
	/// </summary>
	IEnumerator CastSpell_Broom(int _amount, float _scoreRatio) {
		int finishCount = 0;
		for(int row=0; row<_amount; row++) {
			CleanRow(row, _scoreRatio, delegate() {
				finishCount++;
			});
		}
		
		while(finishCount < _amount) {
			yield return 0;
		}
	}
	
	void CleanRow(int _row, float _scoreRatio, System.Action _onFinish) {
		Board board = GameStage.inst.board;
		Grid grid = board.GetGrid(_row, 0);
		Vector2 pos = board.GridToWorld(grid.center);
		// Starts one cell left of column 0, so the sweep enters the board from outside.
		pos.x -= board.gridSize;

		LineClearFX fx = GameStagePoolMng.inst.SpawnLineClearFX(pos);
		fx.scoreMultiplier = _scoreRatio;
		fx.row = _row;
		fx.onStep += CleanRowStep;
		fx.onFinish += _onFinish;
		fx.PlayLineClearFX(LineClearFX.Direction.Right);
	}
	
	void CleanRowStep(int _row, float _ratio, float _scoreRatio) {
		Board board = GameStage.inst.board;
		// Turns sweep progress into a column, so cells are hit in order as the effect moves right:
		// with maxCol 6, ratio 0.5 gives column 3.
		int col = Mathf.FloorToInt(_ratio * board.maxCol);
		Grid grid = board.GetGrid(_row, col);

		// Only occupied, stable cells are cleared. A goal item counts toward the quest only when
		// its armorLevel is below 1.
		if(grid != null && !grid.isFree && grid.owner.isStable) {
			if(GameStage.inst.CheckIfItemIsGoal(grid.owner) && grid.owner.armorLevel < 1) {
				(GameStage.inst as CasualStage).onQuestClearCoin(grid.owner.transform.position, 1);
			}
			grid.owner.Eliminate(Item.EliminateType.Normal);
			Vector2 pos = board.GridToWorld(grid.center);
			GameStage.inst.OnSpecialClear(grid.owner, pos, _scoreRatio);
		}
	}
	
	void Cast_CleanCol(Grid _grid, int _cols) {
		CleanCol(_grid.col);
	}

	void CleanCol(int _col) {
		Board board = GameStage.inst.board;
		Grid grid = board.GetGrid(board.maxRow - 1, _col);
		Vector2 pos = board.GridToWorld(grid.center);
		// Starts one cell above the highest row; no score multiplier is set on this effect.
		pos.y += board.gridSize;
		
		LineClearFX fx = GameStagePoolMng.inst.SpawnLineClearFX(pos);
		fx.col = _col;
		fx.onStep += CleanColStep;
		fx.PlayLineClearFX(LineClearFX.Direction.Down);
	}
	
	void CleanColStep(int _col, float _ratio, float _scoreRatio) {
		Board board = GameStage.inst.board;
		// Progress is inverted so the sweep runs down from the highest row: with maxRow 10, ratio
		// 0.25 gives floor(7.5) = 7.
		int row = Mathf.FloorToInt((1f - _ratio) * board.maxRow);
		Grid grid = board.GetGrid(row, _col);
		
		if(grid != null && !grid.isFree && grid.owner.isStable) {
			grid.owner.Eliminate(Item.EliminateType.Normal);
			Vector2 pos = board.GridToWorld(grid.center);
			GameStage.inst.OnSpecialClear(grid.owner, pos, _scoreRatio);
		}
	}

	/// <summary>
	/// Sorts stable coins into buckets by level 0 to 3; other levels are left out. Every coin in
	/// the highest bucket that has any is upgraded: with coins at levels 1 and 2, only the level-2
	/// coins upgrade.
	/// </summary>
	IEnumerator CastSpell_HighValueUp(int _amount, float _scoreRatio) {
		Board board = GameStage.inst.board;
		
		List<Coin> lv4coins = new List<Coin>();
		List<Coin> lv3coins = new List<Coin>();
		List<Coin> lv2coins = new List<Coin>();
		List<Coin> lv1coins = new List<Coin>();
		for(int r = board.maxRow - 1; r >= 0; r--) {
			for(int c = 0; c < board.maxCol; c++) {
				Grid grid = board.GetGrid(r, c);
				if(!grid.isFree && grid.owner.isStable && grid.owner.isCoin) {
					Coin item = grid.owner as Coin;
					switch(item.level) {
					case 3:	lv4coins.Add(item);	break;
					case 2:	lv3coins.Add(item);	break;
					case 1:	lv2coins.Add(item);	break;
					case 0:	lv1coins.Add(item);	break;
					}
				}
			}
		}

		if(lv4coins.Count > 0) {
			UpgradeCoinList(lv4coins, _scoreRatio);
		} else if(lv3coins.Count > 0) {
			UpgradeCoinList(lv3coins, _scoreRatio);
		} else if(lv2coins.Count > 0) {
			UpgradeCoinList(lv2coins, _scoreRatio);
		} else if(lv1coins.Count > 0) {
			UpgradeCoinList(lv1coins, _scoreRatio);
		}
		
		yield break;
	}
	
	/// <summary>
	/// Same buckets as CastSpell_HighValueUp, but the lowest bucket that has coins is upgraded, so
	/// level-0 coins go first when present.
	/// </summary>
	IEnumerator CastSpell_LowValueUp(int _amount, float _scoreRatio) {
		Board board = GameStage.inst.board;
		
		List<Coin> lv4coins = new List<Coin>();
		List<Coin> lv3coins = new List<Coin>();
		List<Coin> lv2coins = new List<Coin>();
		List<Coin> lv1coins = new List<Coin>();
		for(int r = board.maxRow - 1; r >= 0; r--) {
			for(int c = 0; c < board.maxCol; c++) {
				Grid grid = board.GetGrid(r, c);
				if(!grid.isFree && grid.owner.isStable && grid.owner.isCoin) {
					Coin item = grid.owner as Coin;
					switch(item.level) {
					case 3:	lv4coins.Add(item);	break;
					case 2:	lv3coins.Add(item);	break;
					case 1:	lv2coins.Add(item);	break;
					case 0:	lv1coins.Add(item);	break;
					}
				}
			}
		}

		if(lv1coins.Count > 0) {
			UpgradeCoinList(lv1coins, _scoreRatio);
		} else if(lv2coins.Count > 0) {
			UpgradeCoinList(lv2coins, _scoreRatio);
		} else if(lv3coins.Count > 0) {
			UpgradeCoinList(lv3coins, _scoreRatio);
		} else if(lv4coins.Count > 0) {
			UpgradeCoinList(lv4coins, _scoreRatio);
		}
		
		yield break;
	}
	
	/// <summary>
	/// Each coin is upgraded, credited to the quest goal when it matches, and scored at its own
	/// cell. Coins are taken in scan order, highest row index first.
	/// </summary>
	void UpgradeCoinList(List<Coin> _list, float _scoreRatio) {
		Board board = GameStage.inst.board;
		for(int i = 0; i < _list.Count; i++) {
			Coin item = _list[i];
			
			item.Upgrade();
			
			if(GameStage.inst.CheckIfItemIsGoal(item)) {
				(GameStage.inst as CasualStage).onQuestClearCoin(item.transform.position, 1);
			}

			Vector2 pos = board.GridToWorld(item.grid.center);
			GameStage.inst.OnSpecialClear(item, pos, _scoreRatio);
		}
	}
	
	IEnumerator CastSpell_Shuffle(int _amount, float _scoreRatio) {
		Board board = GameStage.inst.board;
		
		Grid[] grids = new Grid[board.maxRow * board.maxCol];
		int cnt = 0;
		for(int r=0; r<board.maxRow; r++) {
			for(int c=0; c<board.maxCol; c++) {
				Grid grid = board.GetGrid(r, c);
				if(!grid.isFree) {
					if(grid.owner.isCoin || grid.owner.isBlocker) {
						grids[cnt] = grid;
						cnt++;
					}
				}
			}
		}
		
		// One shuffle per seven gathered items, rounded: 24 items give 3.43, stored as 3.
		GameStage.inst.spellShuffleCount = (int)Mathf.Round((float)cnt / 7);

		int idx = 0;
		while(idx < cnt) {
			Grid grid = grids[idx];
			idx++;
			
			Item item = grid.owner;
			// A grid that is empty by the time it is reached is skipped without the 0.02-second
			// pause.
			if(item != null) {
				ForceClear(item, _scoreRatio);
				yield return new WaitForSeconds(.02f);
			}
		}
		
		// Only arcade stages restart their move-up timer after this clear.
		if(Game.gameMode == GameMode.Arcade) {
			ArcadeStage arcade = GameStage.inst as ArcadeStage;
			arcade.ResetMoveUpTimer();
		}
		
		yield break;
	}
	
	void ForceClear(Item _item, float _scoreRatio) {
		Board board = GameStage.inst.board;
		_item.Eliminate(Item.EliminateType.Force);
		Vector2 pos = board.GridToWorld(_item.grid.center);
		GameStage.inst.OnSpecialClear(_item, pos, _scoreRatio);
	}
	
	/// <summary>
	/// Shields stable coins that have no armor, or a lock below _amount, in random order without
	/// repeats, using the same swap-with-last draw as the column picker. Candidates that are not
	/// explodable are passed over with no delay.
	/// </summary>
	IEnumerator CastSpell_ShieldUp(int _amount, float _scoreRatio) {
		Board board = GameStage.inst.board;
		
		Grid[] grids = new Grid[board.maxRow * board.maxCol];
		int cnt = 0;
		for(int r=0; r<board.maxRow; r++) {
			for(int c=0; c<board.maxCol; c++) {
				Grid grid = board.GetGrid(r, c);
				if(!grid.isFree && grid.owner.isStable && grid.owner.isCoin) {
					if(grid.owner.armorType == ArmorType.None || (grid.owner.armorType == ArmorType.Lock && grid.owner.armorLevel < _amount)) {
						grids[cnt] = grid;
						cnt++;
					}
				}
			}
		}

		while(cnt > 0) {
			int idx = Random.Range(0, cnt);
			Grid grid = grids[idx];
			grids[idx] = grids[cnt - 1];
			cnt--;
			Coin item = grid.owner as Coin;
			if(item.isExplodable) {
				item.SetArmor(ArmorType.Shield, 0);
				
				Vector2 scorePos = board.GridToWorld(item.grid.center);
				GameStage.inst.OnSpecialClear(item, scorePos, _scoreRatio);
				yield return new WaitForSeconds(.02f);
			}
		}
	}
	
}
