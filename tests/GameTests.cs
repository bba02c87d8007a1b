// The playing jobs (JOBS.md 2, 3, 11, 12, 20-28, 30, 31), run through the game scenes the host
// builds, from the menu as a player gets there.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests
{
	const string quests = "/ui/QuestSelPanel/scrollView/contentAnchor/BtnQuestSel(Clone)";
	const string spells = "/inGameUI/InGamePanel/Responsive/HeroDisplay/SpellBtn";
	static GameStageUI ui { get { return GameStage.inst.ui; } }
	static Board board { get { return GameStage.inst.board; } }
	static CasualStage quest { get { return (CasualStage)GameStage.inst; } }

	// A fresh account, set up as the test needs, at the Prepare panel.
	static string Prepare(Action<PlayerProfile> _setup = null, int _hero = 0)
	{
		string dir = Play.Menu();
		if (_setup != null)
		{
			_setup(Game.playerProfile);
			Game.SavePlayerProfile();
			Play.Menu(dir);
		}
		Play.Do("press /ui/HomePanel OnStart", "wait 1");
		for (int i = 0; i < _hero; i++)
			Play.Do("press /ui/StartGamePanel/heroSelEntry OnRollRight", "wait 1");
		Assert.Equal(_hero, Game.currentHeroID);
		return dir;
	}

	// Quest n from the quest list (past quest 05 the starter pack offer comes first), playing.
	static string Quest(int _n, Action<PlayerProfile> _setup = null)
	{
		string dir = Prepare(_setup);
		Play.Do("press /ui/StartGamePanel OnQuestMode", "wait 1", "press " + quests + "#" + _n, "wait 1");
		if (_n > 4)
			Play.Do("press /modalUI/GiftBuyPanel OnCancel", "wait 1");
		Play.Do("press /modalUI/QuestInfoPanel OnContinue", "wait 4");
		return dir;
	}

	// An event level from the Difficulty panel (OnTest1..3), playing.
	static string Event(int _n)
	{
		string dir = Prepare();
		Play.Do("press /ui/StartGamePanel OnArcadeMode", "wait 1", "press /ui/DifficultyPanel OnTest" + _n, "wait 1",
			"press /modalUI/QuestInfoPanel OnContinue", "wait 4");
		return dir;
	}

	// Arcade from the Difficulty panel, past its first-game tutorial unless asked for.
	static string Arcade(Action<PlayerProfile> _setup = null, int _hero = 0, bool _tutorial = false)
	{
		string dir = Prepare(_setup, _hero);
		if (!_tutorial)
			Game.playerProfile.tutorialState = TutorialState.AllDone;
		Play.Do("press /ui/StartGamePanel OnArcadeMode", "wait 1", "press /ui/DifficultyPanel OnContinue", "wait 4");
		return dir;
	}

	static IEnumerable<Item> Items()
	{
		for (int r = 0; r < board.maxRow; r++)
			for (int c = 0; c < board.maxCol; c++)
				if (board.GetGrid(r, c).owner != null)
					yield return board.GetGrid(r, c).owner;
	}

	// The highest row that holds an item.
	static int Top()
	{
		for (int r = board.maxRow - 1; r >= 0; r--)
			for (int c = 0; c < board.maxCol; c++)
				if (board.GetGrid(r, c).owner != null)
					return r;
		return -1;
	}

	static string Cells()
	{
		string s = "";
		for (int r = 0; r < board.maxRow; r++)
			for (int c = 0; c < board.maxCol; c++)
			{
				Item i = board.GetGrid(r, c).owner;
				s += i == null ? ". " : (i.isCoin ? "C" + ((Coin)i).level : "B") + i.armorType + i.armorLevel + " ";
			}
		return s;
	}

	// Runs frames until the condition holds (at most _seconds); returns whether it did.
	static bool Until(Func<bool> _condition, float _seconds, float _step = 0.05f)
	{
		for (float t = 0; t < _seconds && !_condition(); t += _step)
			Play.Do("wait " + _step.ToString(System.Globalization.CultureInfo.InvariantCulture));
		return _condition();
	}

	static void EndScreen(string _panel)
	{
		Assert.True(Until(() => Play.Panel(ui) == "TipsPanel", 10));
		Play.Do("press /ui/TipsPanel OnConfirmed", "wait 6");
		Assert.Equal(_panel, Play.Panel(ui));
	}

	[Fact]
	public void QuestStartsFromTheMenu()
	{
		Quest(0);
		Assert.Equal(0, quest.levelInfo.levelID);
		Assert.Equal(9, Game.playerProfile.energy);
		Assert.Equal("Quest - 01", Play.Text("/inGameUI/InGamePanel/txtLevelInfo"));
		Assert.Equal("0/60", Play.Text("/inGameUI/ProgressCtrl/txtGoal"));
		Assert.True(Items().Any());
		Play.NoErrors();
	}

	[Fact]
	public void ArcadeStartsFromTheMenu()
	{
		Arcade(_tutorial: true);
		Assert.IsType<ArcadeStage>(GameStage.inst);
		Assert.Equal(9, Game.playerProfile.energy);
		Assert.Equal("Lv1", Play.Text("/inGameUI/ProgressCtrl/txtLv"));
		Assert.True(Items().Any());
		Play.NoErrors();
	}

	[Fact]
	public void QuestsOfBothTickTypesCountTheirGoalAndEndInAWinOrALoss()
	{
		// Event 02 counts moves: break five locks, from its pattern, won by merging.
		Event(2);
		Assert.Equal(TickType.Step, quest.tickType);
		Assert.Equal(ArmorType.Lock, board.GetGrid(1, 0).owner.armorType);
		Play.Do("drag 1 0 2 2", "wait 3");
		Assert.Equal("2/5", Play.Text("/inGameUI/ProgressCtrl/txtGoal"));
		Assert.Equal("24", Play.Text("/inGameUI/ProgressCtrl/txtLimit"));
		Play.Do("drag 5 0 5 1");
		EndScreen("WinPanel");
		Play.NoErrors();

		// Event 01 counts seconds: score 200 in 60; the clock runs out first.
		Event(1);
		Assert.Equal(TickType.Time, quest.tickType);
		Play.Do("drag 3 6 4 2", "wait 3");
		Assert.True(quest.GetCurrentGoalCount() > 0);
		Assert.Equal(quest.totalScore, quest.GetCurrentGoalCount());
		Assert.Equal(quest.totalScore + "/200", Play.Text("/inGameUI/ProgressCtrl/txtGoal"));
		Assert.InRange(float.Parse(Play.Text("/inGameUI/ProgressCtrl/txtLimit")), 50, 57);
		Assert.True(Until(() => GameStage.inst.IsGameOver(), 70));
		Assert.Equal("0.0", Play.Text("/inGameUI/ProgressCtrl/txtLimit"));
		Play.NoErrors();
	}

	[Fact]
	public void ArcadeRowsRiseLevelUpAndAFullBoardEndsItSavingTheDifficultyReached()
	{
		string dir = Arcade();
		int top = Top();
		Play.Do("wait 10.5");
		Assert.True(Top() > top);
		// On the level-up frame the bar starts the new level and glows.
		Assert.True(Until(() => Play.Text("/inGameUI/ProgressCtrl/txtLv") == "Lv2", 60, 1 / 60f));
		Assert.True(ui.arcadeProgressCtrl.GetCurrentProgress() < 1f && ui.arcadeProgressCtrl.barGlow.enabled);
		Assert.True(ui.levelUpCtrl.txtLevelUp.enabled);
		Assert.True(Until(() => Play.Text("/inGameUI/ProgressCtrl/txtLv") == "Lv10", 400));
		// Past the last level's goal the game stays on it.
		ui.arcadeProgressCtrl.AddScore(100000000);
		Assert.True(Until(() => Play.Text("/inGameUI/ProgressCtrl/txtLv") == "Lv40", 400));
		Play.Do("wait 3");
		Play.NoErrors();

		// A full board where no three coins touch: the next settled frame is game over.
		BoardPattern full = ScriptableObject.CreateInstance<BoardPattern>();
		for (int i = 0; i < full.grids.Length; i++)
			full.grids[i] = new BoardPattern.GridInfo { type = ItemType.Coin, level = (i / 7 + i % 7) % 2 };
		board.SetItems(full);
		((ArcadeStage)GameStage.inst).ResetMoveUpTimer();
		Play.Do("wait 1");
		Assert.True(GameStage.inst.IsGameOver());
		Assert.Equal(4, Game.playerProfile.arcadeHeadstartIdx);

		Play.Menu(dir);
		Assert.Equal(4, Game.playerProfile.arcadeHeadstartIdx);
		Play.NoErrors();
	}

	// Merging three top coins of quest 06 (two drags) casts the chosen hero's skill.
	[Fact]
	public void MergingTopCoinsCastsEachHerosSkill()
	{
		Func<bool>[] cast = {
			() => Items().Any(i => i is DropItem),                                          // Boopon drops a bomb
			() => GameStage.inst.isEiraFreeze,                                              // Eira freezes the board
			() => GameStagePoolMng.inst.lineClearFXPool.data.Any(fx => fx.activeSelf),      // Molika sweeps the column
			() => Items().OfType<Coin>().Count(c => c.level == 3 && c.state == Item.State.Eliminate) == 2,  // Cleola clears a kind
			() => quest.GetCurrentGoalCount() == 1,                                         // The Fool blows up a wood first
		};
		for (int hero = 0; hero < 5; hero++)
		{
			Prepare(p => { p.unlockedQuest = 5; p.unlockedHeroes = new List<int> { 0, 1, 2, 3, 4 }; }, hero);
			Play.Do("press /ui/StartGamePanel OnQuestMode", "wait 1", "press " + quests + "#5", "wait 1",
				"press /modalUI/GiftBuyPanel OnCancel", "wait 1", "press /modalUI/QuestInfoPanel OnContinue", "wait 4");
			Play.Do("drag 1 1 1 2", "wait 1", "drag 1 0 1 1");
			Assert.True(Until(cast[hero], 2), ((Hero)hero).ToString());
			Play.NoErrors();
		}
	}

	// Boopon's and Eira's spells are the five there are.
	[Fact]
	public void EachSpellSpendsAChargeAndWorksOnTheBoard()
	{
		foreach (int hero in new int[] { 0, 1 })
		{
			Arcade(p => p.unlockedHeroes = new List<int> { 0, 1 }, hero);
			for (int i = 0; i < 3; i++)
			{
				SpellInfo info = Game.GetSpellInfo((int)Game.heroList[hero].spells[i], 0);
				int score = GameStage.inst.totalScore;
				Assert.True(GameStage.inst.canCastSpell);
				Play.Do("press " + spells + i + " OnClick", "wait 0.5");
				Assert.Equal(info.spellName, Play.Text("/inGameUI/InGamePanel/SpellAnnouncer/spellName"));
				Assert.Equal("1", Play.Text(spells + i + "/usage"));
				Assert.Equal(1, Game.playerProfile.spellUsage[(int)info.type]);
				if (info.type == SpellType.ShieldUp)
					Assert.True(Until(() => Items().Any(it => it.armorType == ArmorType.Shield), 2));
				Assert.True(Until(() => GameStage.inst.canCastSpell, 6));
				Assert.True(GameStage.inst.totalScore > score, info.type.ToString());
			}
			Play.NoErrors();
		}
	}

	[Fact]
	public void PauseStopsTheGameUntilResumedOrQuit()
	{
		Arcade();
		Play.Do("press /inGameUI/InGamePanel/btnPause", "wait 1");
		Assert.Equal("PausePanel", Play.Panel(ui));
		float timer = GameStage.inst.levelTimer;
		Play.Do("wait 2");
		Assert.Equal(timer, GameStage.inst.levelTimer);
		Play.Do("press /ui/PausePanel OnResume", "wait 1");
		Assert.Equal("InGamePanel", Play.Panel(ui));
		Assert.True(GameStage.inst.levelTimer > timer);

		Play.Do("press /inGameUI/InGamePanel/btnPause", "wait 1", "press /ui/PausePanel OnQuit", "wait 3");
		Assert.NotNull(MainMenuStage.inst);
		Play.NoErrors();
	}

	// Losing offers a revive (arcade offers the gift pack one time in three first).
	static void Lose()
	{
		Play.Do("key L", "wait 1");
		if (Play.Panel(ui) == "GiftBuyPanel")
			Play.Do("press /ui/GiftBuyPanel OnCancel", "wait 1");
		Assert.Equal(Vector3.zero, GameStage.inst.reviveCtrl.transform.position);
	}

	[Fact]
	public void ReviveSpendsDiamondsOrOffersTheStore()
	{
		Arcade(p => p.diamond = 6);
		Lose();
		Assert.Equal("4", Play.Text("/GameStage/ReviveCtrl/price"));
		Play.Do("press /GameStage/ReviveCtrl OnButtonPressed", "wait 3");
		Assert.Equal(2, Game.playerProfile.diamond);
		Assert.False(GameStage.inst.IsGameOver());
		Assert.Equal("InGamePanel", Play.Panel(ui));

		// The second revive costs 5: short of diamonds, the store is offered and answers unpaid.
		Lose();
		Assert.Equal("5", Play.Text("/GameStage/ReviveCtrl/price"));
		Play.Do("press /GameStage/ReviveCtrl OnButtonPressed", "wait 1");
		Assert.Equal("BuyPanel", Play.Panel(ui));
		Play.Do("press /ui/BuyPanel OnBuy", "wait 1");
		Assert.Contains(Play.log, l => l.Contains("OnUniPayFailed"));
		Assert.Equal(2, Game.playerProfile.diamond);
		Play.Do("press /ui/BuyPanel OnBack");
		Assert.True(Until(() => Play.Panel(ui) == "TipsPanel", 3));
		Play.NoErrors();
	}

	// Quests before 05 always offer the value pack on losing.
	[Fact]
	public void LosingOffersTheGiftPackThenTheRevive()
	{
		Quest(0);
		Play.Do("key L", "wait 1");
		Assert.Equal("GiftBuyPanel", Play.Panel(ui));
		Assert.Equal(Game.GetGiftPack(Purchase.ValuePack).giftName, Play.Text("/ui/GiftBuyPanel/title"));
		Play.Do("press /ui/GiftBuyPanel OnBuy", "wait 1");
		Assert.Contains(Play.log, l => l.Contains("OnUniPayFailed"));
		Assert.Equal(0, Game.playerProfile.diamond);
		Play.Do("press /ui/GiftBuyPanel OnCancel", "wait 1");
		Assert.Equal("InGamePanel", Play.Panel(ui));
		Assert.Equal(Vector3.zero, GameStage.inst.reviveCtrl.transform.position);
		Play.NoErrors();
	}

	// Quest 06 won with nothing scored: the unused moves' bonus is exactly its rank-2 score.
	[Fact]
	public void WinShowsRatingStarsAndGoldUnlocksTheNextQuestAndRestartsOrContinues()
	{
		Quest(5, p => p.unlockedQuest = 5);
		int gold = Game.playerProfile.gold;
		Play.Do("key W");
		EndScreen("WinPanel");
		WinPanelCtrl win = ui.winCtrl;
		Assert.Equal(new[] { true, true, false }, win.stars.Select(s => s.enabled));
		Assert.Equal(1, Game.playerProfile.questRating[5]);
		Assert.Equal(6, Game.playerProfile.unlockedQuest);
		Assert.Equal(gold + 25, Game.playerProfile.gold);
		Assert.Equal("25", Play.Text("/ui/WinPanel/goldEarned"));

		Play.Do("press /ui/WinPanel OnRestart", "wait 4");
		Assert.Equal(8, Game.playerProfile.energy);
		Assert.Equal(5, quest.levelInfo.levelID);
		Assert.NotEqual(win, ui.winCtrl);

		// The same rating again keeps the best and pays the base 5.
		gold = Game.playerProfile.gold;
		Play.Do("key W");
		EndScreen("WinPanel");
		Assert.Equal(gold + 5, Game.playerProfile.gold);
		Assert.Equal(1, Game.playerProfile.questRating[5]);
		Play.Do("press /ui/WinPanel OnContinue", "wait 3");
		Assert.NotNull(MainMenuStage.inst);
		Play.NoErrors();
	}

	[Fact]
	public void LoseShowsTheArcadeGoldRewardAndRestartsOrQuits()
	{
		Arcade();
		int gold = Game.playerProfile.gold;
		Lose();
		EndScreen("LosePanel");
		int reward = Game.GetGoldReward(GameStage.inst.totalScore);
		Assert.Equal(gold + reward, Game.playerProfile.gold);
		Assert.Equal(reward.ToString(), Play.Text("/ui/LosePanel/txtGold"));

		ArcadeStage first = (ArcadeStage)GameStage.inst;
		Play.Do("press /ui/LosePanel OnRestart", "wait 5");
		Assert.Equal(8, Game.playerProfile.energy);
		Assert.True(first == null && GameStage.inst is ArcadeStage);

		Lose();
		EndScreen("LosePanel");
		Play.Do("press /ui/LosePanel OnQuit", "wait 3");
		Assert.Equal("StartGamePanel", Play.Panel(MainMenuStage.inst.ui));
		Play.NoErrors();
	}

	// Event 03 is won like a quest but earns no gold, rating or unlock.
	[Fact]
	public void EventLevelPlaysWithoutRatingOrUnlock()
	{
		Event(3);
		Assert.Equal(1003, quest.levelInfo.levelID);
		Assert.Equal("QuestEvent: Last Stand", Play.Text("/inGameUI/InGamePanel/txtLevelInfo"));
		int gold = Game.playerProfile.gold;
		Play.Do("key W");
		EndScreen("WinPanel");
		Assert.Equal(gold, Game.playerProfile.gold);
		Assert.Equal(0, Game.playerProfile.unlockedQuest);
		Assert.Equal("0", Play.Text("/ui/WinPanel/goldEarned"));
		Play.NoErrors();
	}

	[Fact]
	public void DeveloperKeysRaiseARowAndLose()
	{
		Arcade();
		int top = Top();
		Play.Do("key UpArrow", "wait 0.5");
		Assert.Equal(top + 1, Top());
		Lose();
		Play.NoErrors();
	}

	// Leaving the app mid-quest saves it; the next start offers it back as it was.
	[Fact]
	public void PauseSavesTheGameAndTheNextStartResumesIt()
	{
		string dir = Event(2);
		Play.Do("drag 1 1 3 4", "wait 3", "pause");
		Assert.NotNull(Game.playerProfile.continueInfo);
		string cells = Cells();
		int score = quest.totalScore;

		Play.Start(dir);
		Play.Do("wait 1", "press /Splash OnContinueRecover", "wait 5");
		Assert.Equal(1002, quest.levelInfo.levelID);
		Assert.Equal(cells, Cells());
		Assert.Equal(score, quest.totalScore);
		Assert.Equal("2/5", Play.Text("/inGameUI/ProgressCtrl/txtGoal"));
		Assert.Equal("24", Play.Text("/inGameUI/ProgressCtrl/txtLimit"));
		Play.NoErrors();
	}
}
