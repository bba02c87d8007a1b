// Job 29 (tutorials), run through the scenes the host builds: the tutorial of quest 02, played
// with the game's own TutorialCtrl: its texts, its guided drag, and the hand-back to play.
using UnityEngine;
using Xunit;

public class TutorialTests
{
	const string quests = "/ui/QuestSelPanel/scrollView/contentAnchor/BtnQuestSel(Clone)";

	[Fact]
	public void QuestTwoTutorialGuidesADragThenHandsBack()
	{
		string dir = Play.Menu();
		Game.playerProfile.unlockedQuest = 1;
		Game.SavePlayerProfile();
		Play.Menu(dir);
		Play.Do("press /ui/HomePanel OnStart", "wait 1", "press /ui/StartGamePanel OnQuestMode", "wait 1",
			"press " + quests + "#1", "wait 1", "press /modalUI/QuestInfoPanel OnContinue", "wait 5");

		TutorialInfo info = Game.GetTutorialInfo(2);
		Assert.Equal(2, Game.currentLevel.tutorialID);
		Assert.True(GameStage.inst.tutorialCtrl.tutorialUICtrl.showTutorialText);
		Assert.Equal(info.descStr[0], Play.Text("/ui/TutorialPanel/txtDesc"));
		Play.Do("press /ui/TutorialPanel OnContinue", "wait 0.5", "press /ui/TutorialPanel OnContinue", "wait 0.5");
		Assert.False(GameStage.inst.tutorialCtrl.tutorialUICtrl.showTutorialText);

		// The guided drag: the silver coin at (1,0) along the arrows to (1,2) merges three silvers.
		Assert.Equal(new[] { 1, 0, 1, 2 }, new[] { info.arrows[0].arrowList[0].pos.x, info.arrows[0].arrowList[0].pos.y,
			info.arrows[0].arrowList[2].pos.x, info.arrows[0].arrowList[2].pos.y });
		Play.Do("drag 1 0 1 2", "wait 2");
		Assert.Equal(2, ((Coin)GameStage.inst.board.GetGrid(0, 2).owner).level);
		Assert.Equal(info.descStr[2], Play.Text("/ui/TutorialPanel/txtDesc"));
		Play.Do("press /ui/TutorialPanel OnContinue", "wait 0.5");
		Assert.True(GameStage.inst.tutorialCtrl.pointArrow.enabled);
		Play.Do("press /ui/TutorialPanel OnContinue", "wait 1");

		Assert.False(GameStage.inst.tutorialCtrl.tutorialUICtrl.showTutorialText);
		Assert.Equal("InGamePanel", Play.Panel(GameStage.inst.ui));
		Assert.Equal("3/15", Play.Text("/inGameUI/ProgressCtrl/txtGoal"));
		Play.NoErrors();
	}
}
