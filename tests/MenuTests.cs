// The menu jobs (JOBS.md 1-19 and the recover panel of 2), run through the scenes the host builds.
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts the program through Play, so Game.playerProfile and the other Game statics
/// belong to whichever run was started last. Play turns off xunit's parallel runs because these
/// tests share that state.
/// </summary>
public class MenuTests
{
	/// <summary>
	/// This is read on every use, not cached, so after Play.Menu restarts the program the asserts
	/// see the new MainMenuStage instance.
	/// </summary>
	static MainMenuStageUI ui { get { return MainMenuStage.inst.ui; } }
	const string prepare = "/ui/StartGamePanel";
	const string hero = "/ui/StartGamePanel/heroSelEntry";

	[Fact]
	public void StartMakesANewAccountAndTheNextStartReadsTheSave()
	{
		// With no folder given, Play.Menu makes a fresh temp folder, so the account starts new;
		// the folder is kept so the restart below can reopen the same save.
		string dir = Play.Menu();
		Assert.Equal("HomePanel", Play.Panel(ui));
		Assert.Equal(100, Game.playerProfile.gold);
		Assert.Equal(10, Game.playerProfile.energy);
		Assert.Equal(new[] { 0 }, Game.playerProfile.unlockedHeroes);
		Assert.Equal(2, Game.GetSpellUsage(3));
		Game.SpendGold(30);
		Play.Do("resume");
		// After the "resume" command, no "[Umeng] onPause" line may appear in the log captured
		// since the start.
		Assert.DoesNotContain("[Umeng] onPause", Play.log);

		// Restarting on the same folder: gold reads 70 (100 - 30) only if the spend was saved and
		// loaded again, both in the profile and in the status label.
		Play.Menu(dir);
		Assert.Equal(70, Game.playerProfile.gold);
		Assert.Equal("70", Play.Text("/status/StatusPanel/txtGold"));
		Play.NoErrors();
	}

	[Fact]
	public void RecoverPanelCancelClearsTheSavedGame()
	{
		string dir = Play.Menu();
		// A non-null continueInfo in the saved profile is what makes the next start offer the
		// recover panel.
		Game.playerProfile.continueInfo = new PlayerProfile.ContinueInfo();
		Game.SavePlayerProfile();

		// Start without Menu's 3-second wait, so the splash with its recover panel is still up
		// after one second.
		Play.Start(dir);
		Play.Do("wait 1");
		Assert.True(GameObject.Find("/Splash").GetComponent<SplashStage>().recoverPanel.activeSelf);
		Play.Do("press /Splash OnCancelRecover", "wait 3");
		// Cancel must both null continueInfo and go on to Home within the 3 seconds waited.
		Assert.Null(Game.playerProfile.continueInfo);
		Assert.Equal("HomePanel", Play.Panel(ui));
	}

	[Fact]
	public void HomeStartsPrepareAndEscapeQuits()
	{
		Play.Menu();
		// A panel's button out of view can't be pressed.
		Play.Do("press /modalUI/QuestInfoPanel OnContinue", "wait 1");
		// Energy still at its starting 10 is the evidence that the hidden Continue started
		// nothing.
		Assert.Equal(10, Game.playerProfile.energy);
		Play.Do("press /ui/HomePanel OnStart", "wait 1");
		Assert.Equal("StartGamePanel", Play.Panel(ui));
		Play.Do("key Escape", "wait 1");
		Assert.Equal("HomePanel", Play.Panel(ui));
		// The first Escape only steps back from StartGamePanel to Home; only an Escape on Home
		// requests quit.
		Assert.False(Engine.quitRequested);
		Play.Do("key Escape");
		Assert.True(Engine.quitRequested);
	}

	[Fact]
	public void OptionsToggleAndPersist()
	{
		string dir = Play.Menu();
		Play.Do("press /ui/HomePanel OnOption", "wait 1", "press /ui/OptionPanel OnToggleMusic");
		// The expected label ends in a space and is matched exactly.
		Assert.Equal("Music: OFF ", Play.Text("/ui/OptionPanel/panelBtn/status0"));
		Play.Do("press /ui/OptionPanel OnToggleCredit", "wait 1", "press /ui/OptionPanel OnBack", "wait 1");
		Assert.Equal("HomePanel", Play.Panel(ui));

		// After a restart, music stays off, so the toggle was saved; the credit toggle left sound
		// effects on.
		Play.Menu(dir);
		Assert.False(Game.isPlayMusic);
		Assert.True(Game.isPlaySoundFX);
	}

	[Fact]
	public void NoticePageOpensAndGoesBack()
	{
		Play.Menu();
		Play.Do("press /ui/HomePanel OnStatement", "wait 1");
		Assert.Equal("UnlockNoticePanel", Play.Panel(ui));
		Play.Do("press /modalUI/UnlockNoticePanel OnBack", "wait 1");
		Assert.Equal("HomePanel", Play.Panel(ui));
	}

	[Fact]
	public void RollingShowsLockedHeroesWithTheirPrice()
	{
		Play.Menu();
		Play.Do("press /ui/HomePanel OnStart", "wait 1", "press " + hero + " OnRollRight", "wait 1");
		Assert.Equal("Eira", Play.Text(hero + "/heroName"));
		// The first hero to the right has a starter unlock mark and no price object at all.
		Assert.True(GameObject.Find(hero).GetComponent<HeroSelEntry>().starterUnlock.enabled);
		Assert.Null(GameObject.Find(hero + "/price"));
		Play.Do("press " + hero + " OnRollRight", "wait 1");
		// The second hero to the right has a 100-gold price, the same as the new account's whole
		// gold.
		Assert.Equal("100", Play.Text(hero + "/price"));
		Play.Do("press " + hero + " OnRollLeft", "wait 1", "press " + hero + " OnRollLeft", "wait 1", "press " + hero + " OnRollLeft", "wait 1");
		Assert.Equal("TheFool", Enum.GetName(typeof(Hero), GameObject.Find(hero).GetComponent<HeroSelEntry>().heroID));
		// Rolling only changes the shown entry: after two rights and three lefts it shows TheFool,
		// and the current hero is still 0.
		Assert.Equal(0, Game.currentHeroID);
	}

	[Fact]
	public void UnlockingAHeroSpendsGoldAndSelectsIt_ShortOfGoldWarns()
	{
		Play.Menu();
		Play.Do("press /ui/HomePanel OnStart", "wait 1", "press " + hero + " OnRollRight", "wait 1", "press " + hero + " OnRollRight", "wait 1");
		Play.Do("press " + hero + " OnUnlock", "wait 1", "press " + prepare + "/unlockConfirm OnConfirm", "wait 1");
		// Confirming the 100-gold hero leaves 0 gold, unlocks hero ID 2 and makes it current.
		Assert.Equal(0, Game.playerProfile.gold);
		Assert.Contains(2, Game.playerProfile.unlockedHeroes);
		Assert.Equal(2, Game.playerProfile.currentHero);
		// An unlocked hero's unlock can't be pressed again.
		Play.Do("press " + hero + " OnUnlock", "wait 1");
		Assert.Null(GameObject.Find(prepare + "/unlockConfirm"));

		Play.Do("press " + hero + " OnRollRight", "wait 1", "press " + hero + " OnUnlock", "wait 1", "press " + prepare + "/unlockConfirm OnCancel", "wait 1");
		// Cancel closes only the confirm and stays on StartGamePanel.
		Assert.Equal("StartGamePanel", Play.Panel(ui));
		Play.Do("press " + hero + " OnUnlock", "wait 1", "press " + prepare + "/unlockConfirm OnConfirm", "wait 1");
		Assert.Equal("WarningPanel", Play.Panel(ui));
		// With 0 gold, confirming warns and the next hero is not added.
		Assert.DoesNotContain(3, Game.playerProfile.unlockedHeroes);
	}

	[Fact]
	public void SpellChargesAreBoughtWithGold_LongPressShowsDetails()
	{
		Play.Menu();
		// The price and charges are read from the game's own data for hero 0's first spell at
		// level 0, so the asserts follow the tables rather than fixed numbers.
		int spell = (int)Game.GetHeroEntry(0).spells[0];
		SpellInfo info = Game.GetSpellInfo(spell, 0);
		// A plain press without a handler name buys one batch of charges.
		Play.Do("press /ui/HomePanel OnStart", "wait 1", "press " + prepare + "/spell0");
		Assert.Equal(100 - info.price, Game.playerProfile.gold);
		Assert.Equal(2 + info.usagePerBuy, Game.GetSpellUsage(spell));

		Play.Do("press " + prepare + "/spell0 OnPressedDown", "wait 0.2");
		// 0.2 seconds into a hold, the detail display is not up yet; by 0.7 seconds it is.
		Assert.False(GameObject.Find(prepare).GetComponent<StartGamePanelCtrl>().isShowingSpellDisplay);
		Play.Do("wait 0.5");
		Assert.True(GameObject.Find(prepare).GetComponent<StartGamePanelCtrl>().isShowingSpellDisplay);
		Play.Do("press " + prepare + "/spell0 OnPressedUp", "wait 1");

		Game.playerProfile.gold = 0;
		Play.Do("press " + prepare + "/spell0", "wait 1");
		Assert.Equal("WarningPanel", Play.Panel(ui));
	}

	[Fact]
	public void UpgradesSpendTheirPriceRaiseTheLevelAndStopAtTheCap()
	{
		// "#" plus an index picks one of the cloned rows by position.
		string row = "/ui/UpgradePanel/scrollView/contentAnchor/UpgradeEntry(Clone)#";
		Play.Menu();
		Play.Do("press /ui/HomePanel OnStart", "wait 1");
		Assert.Equal("1", Play.Text(prepare + "/txtNotice"));
		Play.Do("press " + prepare + " OnUpgrade", "wait 1", "press " + row + "0");
		Assert.Equal(1, Game.GetHeroLevel(0));
		// Upgrading row 0 raises hero 0 to level 1 and costs all 100 starting gold.
		Assert.Equal(0, Game.playerProfile.gold);

		int spell = (int)Game.GetHeroEntry(0).spells[0];
		Game.playerProfile.gold = 100000;
		Game.playerProfile.diamond = 1000;
		for (int i = 0; i < 3; i++)
			Play.Do("press " + row + "1");
		// Ample gold and diamonds make sure the third press is stopped by the level cap, not by
		// price: the spell ends at level 2 and its label reads MAX.
		Assert.Equal(2, Game.GetSpellLevel(spell));
		Assert.Equal("MAX", Play.Text(row + "1/level"));

		Game.playerProfile.gold = 0;
		Play.Do("press " + row + "0", "wait 1");
		Assert.Equal("WarningPanel", Play.Panel(ui));
		// No "Exception" or "Error" line may be logged during the whole run, including the refused
		// upgrade.
		Play.NoErrors();
	}

	[Fact]
	public void QuestsPastTheUnlockedOneAndPastAStarRegionStayLocked()
	{
		Play.Menu();
		Play.Do("press /ui/HomePanel OnStart", "wait 1", "press " + prepare + " OnQuestMode", "wait 1");
		Play.Do("press /ui/QuestSelPanel/scrollView/contentAnchor/BtnQuestSel(Clone)#1", "wait 1");
		Assert.Equal("QuestSelPanel", Play.Panel(ui));
		// The blocker shows 0 of the stars required by the first unlock entry, and its lock is on,
		// so quest #1 does not open.
		Assert.Equal("0/" + Game.unlockProgress.unlockList[0].star, Play.Text("/ui/QuestSelPanel/blocker0/star"));
		Assert.True(GameObject.Find("/ui/QuestSelPanel/blocker0").GetComponent<QuestBlocker>().locked.enabled);
	}

	[Fact]
	public void ShopAsksTheStoreWhichAnswersUnpaid_RestoreEnds()
	{
		Play.Menu();
		Play.Do("press /status/StatusPanel OnGoldShop", "wait 1");
		Assert.Equal("GoldShopPanel", Play.Panel(ui));
		Play.Do("press /ui/GoldShopPanel/scrollView/contentAnchor/ShopEntry(Clone)#1", "wait 1");
		// The test host's store answers the request as unpaid; the log line carries the pack's
		// alias, and diamonds stay 0.
		Assert.Contains("unipay failed, alias: " + Game.GetPurchaseInfo(1).uniPayAlias, Play.log);
		Assert.Equal(0, Game.playerProfile.diamond);

		Play.Do("press /ui/GoldShopPanel OnRestorePurchase", "wait 0.2");
		// While the restore runs, UI input is off; after 2 more seconds it is back on and the
		// connecting indicator is hidden.
		Assert.False(exUIMng.inst.enabled);
		Play.Do("wait 2");
		Assert.True(exUIMng.inst.enabled);
		Assert.False(Game.connecting.gameObject.activeSelf);
		Play.Do("press /ui/GoldShopPanel OnBack", "wait 1");
		Assert.Equal("HomePanel", Play.Panel(ui));
	}

	[Fact]
	public void StarterPackOfferIsUnpaid_AfterQuestFiveItLeadsToTheQuest()
	{
		Play.Menu();
		Play.Do("press /ui/HomePanel OnStarterPackBuy", "wait 1");
		Assert.Equal("GiftBuyPanel", Play.Panel(ui));
		Play.Do("press /modalUI/GiftBuyPanel OnBuy", "wait 1");
		Assert.False(Game.playerProfile.gotStarterPack);
		Assert.DoesNotContain(1, Game.playerProfile.unlockedHeroes);
		Play.Do("press /modalUI/GiftBuyPanel OnCancel", "wait 1");
		Assert.Equal("HomePanel", Play.Panel(ui));

		Game.playerProfile.unlockedQuest = 6;
		Game.SavePlayerProfile();
		// GAME_DATA_DIR still holds the folder that Play.Start set, so this restart reads the
		// profile saved just above.
		Play.Menu(Environment.GetEnvironmentVariable("GAME_DATA_DIR"));
		Play.Do("press /ui/HomePanel OnStart", "wait 1", "press " + prepare + " OnQuestMode", "wait 1");
		Play.Do("press /ui/QuestSelPanel/scrollView/contentAnchor/BtnQuestSel(Clone)#5", "wait 1");
		// With quest 6 unlocked, the sixth button (#5) first offers the starter pack; cancelling
		// goes on to QuestInfoPanel.
		Assert.Equal("GiftBuyPanel", Play.Panel(ui));
		Play.Do("press /modalUI/GiftBuyPanel OnCancel", "wait 1");
		Assert.Equal("QuestInfoPanel", Play.Panel(ui));
	}

	[Fact]
	public void EnergyRefillSpendsDiamonds_ShortWarnsAndTheWarningLeadsToTheShop()
	{
		Play.Menu();
		Game.playerProfile.energy = 0;
		Play.Do("press /ui/HomePanel OnStart", "wait 1", "press " + prepare + " OnArcadeMode", "wait 1", "press /ui/DifficultyPanel OnContinue", "wait 1");
		// Continue with 0 energy opens the refill offer instead of starting.
		Assert.Equal("BuyConfirmPanel", Play.Panel(ui));
		Play.Do("press /modalUI/BuyConfirmPanel OnBuyEnergy", "wait 1");
		Assert.Equal("WarningPanel", Play.Panel(ui));
		Play.Do("press /modalUI/WarningPanel OnBtnPressed", "wait 1");
		// A refill with 0 diamonds warns, and the warning's button leads to the gold shop.
		Assert.Equal("GoldShopPanel", Play.Panel(ui));

		Game.playerProfile.diamond = 10;
		Play.Do("press /ui/GoldShopPanel OnBack", "wait 1", "press /modalUI/BuyConfirmPanel OnBuyEnergy", "wait 1");
		Assert.Equal(10, Game.playerProfile.energy);
		// 10 diamonds refill energy to 10 and are all spent.
		Assert.Equal(0, Game.playerProfile.diamond);
		// Back on Difficulty, Continue now starts the game.
		Play.Do("press /ui/DifficultyPanel OnContinue", "wait 1");
		// Starting the game takes one energy.
		Assert.Equal(9, Game.playerProfile.energy);
	}

	[Fact]
	public void EnergyComesBackOverTime()
	{
		Play.Menu();
		Game.playerProfile.energy = 5;
		// The last check is dated 45 minutes back, so the very next frame should add regenerated
		// energy.
		Game.playerProfile.energyCheckTime = (DateTime.Now - TimeSpan.FromMinutes(45)).Ticks;
		Play.Do("wait 0.1");
		Assert.Equal(7, Game.playerProfile.energy);
		// Two points come back (5 to 7), and the timer for the next point reads 14 minutes and
		// some seconds.
		Assert.StartsWith("14:", Play.Text("/status/StatusPanel/txtEnergyTimer"));
	}

	[Fact]
	public void LeaderboardShowsItsErrorAfterTenSecondsAndGoesBack()
	{
		Play.Menu();
		Play.Do("press /ui/HomePanel OnStart", "wait 1", "press " + prepare + " OnLeaderboard", "wait 9");
		// At 10 seconds (1 + 9) the error is still hidden; by 13 seconds it shows.
		Assert.False(GameObject.Find("/ui/LeaderboardPanel/txtConnectionError").GetComponent<exSpriteFont>().enabled);
		Play.Do("wait 3");
		Assert.True(GameObject.Find("/ui/LeaderboardPanel/txtConnectionError").GetComponent<exSpriteFont>().enabled);
		Play.Do("press /ui/LeaderboardPanel OnBack", "wait 1");
		Assert.Equal("StartGamePanel", Play.Panel(ui));
	}

	[Fact]
	public void BackKeyWalksBackFromEachPanel()
	{
		Play.Menu();
		// Escape from the shop opened off Home returns to Home.
		Play.Do("press /status/StatusPanel OnGoldShop", "wait 1", "key Escape", "wait 1");
		Assert.Equal("HomePanel", Play.Panel(ui));
		Play.Do("press /ui/HomePanel OnStart", "wait 1");
		foreach (string mode in new[] { "OnQuestMode", "OnArcadeMode", "OnUpgrade" })
		{
			// Each of the three panels opened from StartGamePanel must return to it on Escape.
			Play.Do("press " + prepare + " " + mode, "wait 1", "key Escape", "wait 1");
			Assert.Equal("StartGamePanel", Play.Panel(ui));
		}
	}
}
