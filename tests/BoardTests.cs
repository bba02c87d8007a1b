// The board's rules (BOARD.md §6), played on a quest stage that the host builds as the game does:
// quest 05 (no tutorial) is loaded, then each test lays out its own cells and drives them with
// `drag` and `wait`, counting the board's events.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class BoardTests
{
	static Board board { get { return GameStage.inst.board; } }

	// Calls a check every frame, right after the stage's Update (which ticks the board).
	class Probe : MonoBehaviour
	{
		public Action tick;
		void Update() { tick(); }
	}

	// Loads quest 05 as the quest panel does and waits until it plays. Automatic refills are off,
	// and the rows that SpawnRow raises are mud, so they hold no coins.
	static void Quest()
	{
		Play.Menu();
		LevelInfo level = Resources.Load<LevelInfo>("LevelInfo/Level_05");
		Assert.Equal(-1, level.tutorialID);
		level.itemTypeCoinLV1 = level.itemTypeCoinLV2 = level.itemTypeCoinLV3 = level.itemTypeCoinLV4 = level.itemTypeCoinLV5 = 0;
		level.itemTypeBlockerWood = 0;
		level.itemTypeBlockerMud = 1;
		Game.currentLevel = level;
		Game.gameMode = GameMode.Quest;
		Game.LoadStage("CasualGame");
		Play.Do("wait 6");
		GameStage.inst.CanMoveUp(false);
	}

	// Lays out the board, bottom row first: a digit is a coin of that level, 's' a stone cell.
	static void Lay(params string[] _rows)
	{
		BoardPattern pattern = ScriptableObject.CreateInstance<BoardPattern>();
		pattern.Init();
		for (int r = 0; r < _rows.Length; r++)
			for (int c = 0; c < _rows[r].Length; c++)
			{
				char ch = _rows[r][c];
				if (char.IsDigit(ch))
					pattern.grids[r * 7 + c] = new BoardPattern.GridInfo { type = ItemType.Coin, level = ch - '0' };
				else if (ch == 's')
					pattern.grids[r * 7 + c] = new BoardPattern.GridInfo { gridAttr = GridAttr.Stone };
			}
		board.SetItems(pattern);
	}

	static Coin CoinAt(int _r, int _c)
	{
		return board.GetGrid(_r, _c).owner as Coin;
	}

	static void Frames(int _n)
	{
		for (int i = 0; i < _n; i++)
			Engine.Frame();
	}

	static void AssertAtCentre(Item _item, int _r, int _c)
	{
		Assert.Same(_item, board.GetGrid(_r, _c).owner);
		Assert.Equal(board.GridCenter(_r, _c).x, _item.transform.position.x);
		Assert.Equal(board.GridCenter(_r, _c).y, _item.transform.position.y);
	}

	[Fact]
	public void TwoCoinsStayAndThreeBecomeOneCoinOfTheNextLevelInTheLastMovedCoinsCell()
	{
		Quest();
		Lay("4..12.1", "0..2...", "1......", "1......", "1......");
		Play.Do("wait 1");
		Coin second = CoinAt(2, 0);
		var exchanges = new List<int>();
		int exchangeFrame = -1, steps = 0, cleared = 0;
		var spawned = new List<int>();
		board.onExchange += (level, coins) =>
		{
			exchanges.Add(level);
			if (exchanges.Count > 1)
				return;
			exchangeFrame = Time.frameCount;
			Assert.Equal(1, level);
			Assert.Equal(3, coins.Distinct().Count(co => co.level == 1));
			Assert.Same(second, coins[2]);
			Assert.Same(board.GetGrid(0, 2), coins[2].grid);
		};
		board.onSpawnCoin += spawned.Add;
		board.onClearCoin += co => cleared++;
		board.onStep += () => steps++;

		// Lands at (0,5) beside the level-1 coin at (0,6): a group of two.
		Play.Do("drag 4 0 4 5", "wait 1");
		Assert.Empty(exchanges);
		Assert.Equal(1, steps);

		// Locked, two coins land at (0,1) then (0,2), beside the one at (0,3): nothing happens,
		// not even the steps, until Unlock. The group is found from (0,1), but the coin that
		// moved last, at (0,2), is the main one.
		board.Lock();
		Play.Do("drag 3 0 3 1", "wait 1", "drag 2 0 2 2", "wait 1");
		Assert.Empty(exchanges);
		Assert.Equal(1, steps);
		board.Unlock();
		Engine.Frame();
		Assert.Single(exchanges);
		// exchangeDuration (30 frames) plus one frame later, the main coin's cell has the new coin.
		Frames(exchangeFrame + Mathf.RoundToInt(board.exchangeDuration / Time.deltaTime) + 1 - Time.frameCount);
		Assert.Equal(2, CoinAt(0, 2).level);
		Assert.Equal(new[] { 2 }, spawned);
		Assert.Equal(3, cleared);
		Assert.Equal(3, steps);

		// The level-2 coin from (1,3) falls between the new one and the one at (0,4): a chain,
		// with no input.
		Play.Do("wait 2");
		Assert.Equal(new[] { 1, 2 }, exchanges);
		Assert.Equal(new[] { 2, 3 }, spawned);
		Assert.Equal(new[] { 3 }, new[] { CoinAt(0, 2), CoinAt(0, 3) }.Where(co => co != null).Select(co => co.level));
		Play.NoErrors();
	}

	[Fact]
	public void ItemsFallToTheLowestFreeCellAndThreeQueuedRowsRiseTogether()
	{
		Quest();
		// Falls onto the bottom, onto a coin, onto a stone.
		Lay(".3.....", "..s....", ".......", ".......", ".......", ".......", "012....");
		Coin[] falling = { CoinAt(6, 0), CoinAt(6, 1), CoinAt(6, 2) };
		Play.Do("wait 1");
		AssertAtCentre(falling[0], 0, 0);
		AssertAtCentre(falling[1], 1, 1);
		AssertAtCentre(falling[2], 2, 2);

		// A full column; three rows asked for in one frame, as the stage asks.
		Lay("0", "1", "0", "1", "0", "1", "0", "1", "0");
		Play.Do("wait 0.1");
		Coin[] column = Enumerable.Range(0, 9).Select(r => CoinAt(r, 0)).ToArray();
		board.SpawnRow();
		board.SpawnRow();
		board.SpawnRow();
		GameStage.inst.GameSpawnUp();
		for (int i = 0; i < 600 && !board.IsStable(); i++)
			Engine.Frame();

		// Stable only once the third row is up: everything is three rows higher.
		for (int r = 0; r < 6; r++)
			AssertAtCentre(column[r], r + 3, 0);
		for (int r = 0; r < 3; r++)
			for (int c = 0; c < 7; c++)
				Assert.IsType<Blocker>(board.GetGrid(r, c).owner);
		// The coins pushed out of the top row died and went back to the pool.
		for (int r = 6; r < 9; r++)
			Assert.False(column[r].gameObject.activeSelf);
		Play.NoErrors();
	}

	[Fact]
	public void OneStepPerMoveAndTheBoardIsUnstableWhileAnythingMoves()
	{
		Quest();
		Lay("11.4.3.", "...0.1.");
		Play.Do("wait 1");
		int steps = 0, exchanges = 0;
		board.onStep += () => steps++;
		board.onExchange += (l, co) => exchanges++;

		// Every frame: stable only when no item on the board moves; a lone drag keeps the combo
		// countdown going.
		int dragFrames = 0, busyFrames = 0;
		new GameObject("probe").AddComponent<Probe>().tick = () =>
		{
			bool busy = false;
			for (int r = -1; r <= board.maxRow; r++)
				for (int c = 0; c < board.maxCol; c++)
				{
					Item it = board.GetGrid(r, c).owner;
					busy |= it != null && !it.isStable;
				}
			if (busy)
			{
				busyFrames++;
				Assert.False(board.IsStable());
			}
			if (board.HasDragItems())
			{
				dragFrames++;
				Assert.True(board.IsStableForComboCooldown());
			}
		};

		// Moved to another cell, and it falls: one step.
		Play.Do("drag 1 3 1 4", "wait 1");
		Assert.Equal(1, steps);
		Assert.True(dragFrames >= 10);
		Assert.True(busyFrames > dragFrames); // the fall was seen too

		// Put back in its own cell: no step.
		Play.Do("drag 0 4 0 4", "wait 1");
		Assert.Equal(1, steps);

		// Moved to make a group of three: one step, and unstable until the new coin settles.
		int before = busyFrames;
		Play.Do("drag 1 5 1 2", "wait 2");
		Assert.Equal(1, exchanges);
		Assert.Equal(2, steps);
		Assert.Equal(2, CoinAt(0, 2).level);
		Assert.True(busyFrames - before > 50); // the exchange and the spawn were seen too
		Assert.True(board.IsStable());
		Play.NoErrors();
	}
}
