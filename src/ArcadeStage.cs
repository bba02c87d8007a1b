/*
 * Runs the arcade mode of the game stage. Awake picks the starting level from a continue record,
 * the configured start level or a test level, loads that level's ArcadeInfo into the board and
 * progress bar, and wires level-up to the progress goal. OnStart fills the board and starts
 * ReadyToGo, which waits for the goal announcement before handing control to the base start.
 * TickLevel then advances the move-up and drop-down timers each frame, spawns rows, and raises
 * danger or game over, while the state hooks keep the scan line in step with the move-up timer.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using fsm;

public class ArcadeStage : GameStage {
	public Difficulty testDifficulty;
	public int testStartLevel;

	private int curLevel;
	private ArcadeInfo curArcadeInfo;

    /// <summary>
    /// curLevel, curArcadeInfo and comboModifier are settled before base.Awake runs; the board and
    /// UI are initialised only after it.
    /// </summary>
    protected void Awake() {
		Game.gameMode = GameMode.Arcade;

		// Check if we are continuing an interrupted arcade
		float startProgress = 0f;
		if (Game.isUnitTest) {
			Game.LoadArcadeInfos();
		} else if (Game.playerProfile.continueInfo != null) {
			curLevel = Game.playerProfile.continueInfo.curLevel;
			startProgress = Game.playerProfile.continueInfo.curProgress;
			SetTotalScore(Game.playerProfile.continueInfo.totalScore);
		} else {
			curLevel = Game.arcadeStartLevel;
		}
		curArcadeInfo = Game.arcadeInfos[curLevel];
		// In a unit test the level chosen above is replaced by testStartLevel, which must be a
		// valid index into arcadeInfos.
		if (Game.isUnitTest) {
			curLevel = testStartLevel;
			curArcadeInfo = Game.arcadeInfos[curLevel];
		}
		comboModifier = curArcadeInfo.comboModifier;

        base.Awake();

		GameStage.inst = this;

		board.InitByArcadeInfo(curArcadeInfo);

		scanLineCtrl.Init();
		scanLineCtrl.onFinish = null;

		// The bar shows a 1-based level number: curLevel 0 is displayed as level 1.
		ui.arcadeProgressCtrl.Init(
			curLevel + 1,
			curArcadeInfo.scoreToNextLevel,
			startProgress);

		// Level up: curLevel indexes arcadeInfos directly; the goal of the last entry keeps it.
		ui.arcadeProgressCtrl.onReachGoal += () => {
			// With 5 entries, reaching the goal at curLevel 4 keeps curLevel at 4, so the last
			// level repeats with its progress reset to 0.
			curLevel = Mathf.Min(curLevel + 1, Game.arcadeInfos.Length - 1);
			curArcadeInfo = Game.arcadeInfos[curLevel];
			comboModifier = curArcadeInfo.comboModifier;
			board.InitByArcadeInfo(curArcadeInfo);
			ui.arcadeProgressCtrl.Init(
				curLevel + 1,
				curArcadeInfo.scoreToNextLevel,
				0f);
			dropDownIndicator.HideIndicator();
			// Finishing before playing restarts the scan line, because PlayScanline does nothing
			// while the line is already running.
			scanLineCtrl.FinishScanline();
			scanLineCtrl.PlayScanline();

			ui.levelUpCtrl.PlayLevelUpText();

			GameStageAudioMng.inst.PlayLevelUp();

			// Zeroing both timers makes the new level's intervals count from the moment of
			// level-up.
			moveUpTimer = 0f;
			dropDownTimer = 0f;
		};
	}

    /// <summary>
    /// Board fill order: tutorial 1's pattern while the tutorial is in PrepareGuide, then the
    /// continue record (skipped in unit tests), then a one-off arcadePattern, else random items. A
    /// tutorial pattern whose size differs from the board is logged and the board is left unfilled.
    /// </summary>
    protected override void OnStart() {
		TutorialState tutState = Game.GetTutorialState();
		TutorialInfo tutInfo = Game.GetTutorialInfo(1);

		if (tutState == TutorialState.PrepareGuide && tutInfo != null) {
			if (tutInfo.pattern != null) {
				if (tutInfo.pattern.maxRow != board.maxRow || tutInfo.pattern.maxCol != board.maxCol) {
					Debug.LogError("The pattern's row and col doesn't match the game");
				} else {
					board.SetItems(tutInfo.pattern);
				}
			}

		} else if (!Game.isUnitTest && Game.playerProfile.continueInfo != null) {
			board.SetItems(Game.playerProfile.continueInfo.currentPattern);
		} else if (Game.arcadePattern != null) {
			board.SetItems(Game.arcadePattern);
			// Clearing it makes the pattern apply to this run only.
			Game.arcadePattern = null;
		} else {
			board.RandomInitItems();
		}
		StartCoroutine(ReadyToGo());
    }

	/// <summary>
	/// isRecover is read before the wait. base.OnStart is delayed by the goalAnnounce clip length,
	/// and the tutorial is shown only when not resuming from a continue record.
	/// </summary>
	IEnumerator ReadyToGo() {
		bool isRecover = false;
		if (Game.playerProfile.continueInfo != null) {
			isRecover = true;
		}

		GameStageAudioMng.inst.PlayReadyToGo();
		ui.inGameCtrl.goalAnnounce.PlayGoalAnnounce();
		yield return new WaitForSeconds(ui.inGameCtrl.goalAnnounce.animation["goalAnnounce"].length);
		ui.inGameCtrl.goalAnnounce.Hide();
		base.OnStart();

		TutorialState tutState = Game.GetTutorialState();
		TutorialInfo tutInfo = Game.GetTutorialInfo(1);
		if (tutState == TutorialState.PrepareGuide && tutInfo != null && !isRecover) {
			tutorialCtrl.Init(tutInfo);
			board.AllowInput(true);
			ShowTutorial();
        }
    }

    /// <summary>
    /// levelTimer uses real frame time, while the move-up and drop-down timers use smoothed time
    /// and run at a quarter of the speed while isEiraFreeze is set.
    /// </summary>
    protected override void TickLevel() {
		if (levelPaused) {
			return;
		}
		levelTimer += Time.deltaTime;
		if (!moveUpPaused) {
			if (isEiraFreeze) {
				moveUpTimer += Time.smoothDeltaTime / 4f;
			} else {
				moveUpTimer += Time.smoothDeltaTime;
			}
			// The move-up indicator appears past 90% of the interval: with a 10 s interval it
			// shows after 9 s.
			if (moveUpTimer / curArcadeInfo.moveUpInterval > 0.9) {
				moveUpIndicator.ShowIndicator();
			}
		}
		if (!dropDownPaused) {
			if (isEiraFreeze) {
				dropDownTimer += Time.smoothDeltaTime / 4f;
			} else {
				dropDownTimer += Time.smoothDeltaTime;
			}
			// The drop-down indicator appears past 60% of the interval; an interval of 0 or less
			// turns drop-downs off.
			if (curArcadeInfo.dropDownInterval > 0f && dropDownTimer / curArcadeInfo.dropDownInterval > 0.6) {
				dropDownIndicator.ShowIndicator();
			}
		}
		if (board.GetCoinGridCount() < curArcadeInfo.spawnLessThan) {
			moveUpIndicator.ShowIndicator();
		}

		// Rows are spawned only when the board is stable and canMoveUp is set. The branches are
		// tried in order: a pending shuffle count, a forced refill, the timed move-up, then game
		// over on a full board. Each spawning branch returns, so danger and drop-down are skipped
		// that frame.
		if (board.IsStable() && canMoveUp) {

			if (spellShuffleCount != -1) {
				// spellShuffleCount is -1 when nothing is pending; a count of 5 with
				// maxMoveUpCount 3 spawns 3 rows.
				int spawnCount = Math.Min(spellShuffleCount, maxMoveUpCount);
				for (int i = 0; i < spawnCount; ++i) {
					board.SpawnRow();
				}
				spellShuffleCount = -1;
				GameSpawnUp();
				return;
			} else if (!board.HasExchangableItems() || board.GetCoinGridCount() < curArcadeInfo.spawnLessThan) {
				// The refill spawns exactly three rows when no exchange is possible or too few
				// coin grids remain, and it restarts the move-up timer.
				for (int i = 3; i > 0; --i) {
					board.SpawnRow();
				}
				moveUpTimer = 0;
				comboState.ReCooldown();
				GameSpawnUp();
				return;
			} else if (moveUpTimer >= curArcadeInfo.moveUpInterval) {
				for (int i = curArcadeInfo.moveUpAmount; i > 0; --i) {
					board.SpawnRow();
				}
				moveUpTimer = 0;
				GameSpawnUp();
				return;
			} else if (board.GetEmptyGridCount() == 0) {
				GameOver();
				return;
			}
		}

		// Danger means the next move-up of moveUpAmount rows would fill the board. dropDownTimer
		// keeps counting during danger, so a drop-down can fire as soon as danger ends.
		if (WillDie()) {
			GameDanger();
			dropDownIndicator.HideIndicator();	// stop showing indicator in the danger area

		} else if (curArcadeInfo.dropDownInterval > 0f && dropDownTimer >= curArcadeInfo.dropDownInterval) {
            board.SpawnDropDownRow();
            dropDownTimer = 0f;
			dropDownIndicator.HideIndicator();
		}
    }

	private void GameOver() {
		Game.ResetCurrentPattern();
        heroDisplay.PlayTear();
        scanLineCtrl.FinishScanline();

		Metrics.CountArcadeResult(
			levelTimer, totalScore, (Hero)Game.currentHeroID, Game.GetCurrentHeroLevel());
		// The head start unlocked is the level reached when the run ended.
		Game.UnlockArcadeHeadStartIdx(curLevel);
		gameover = true;
		Lose();
	}

    public override bool WillDie() {
		return board.WillFullNextMoveUp(curArcadeInfo.moveUpAmount);
    }

    protected override void EnterNormalState(fsm.State _from, fsm.State _to) {
		base.EnterNormalState(_from, _to);
        scanLineCtrl.PlayScanline();

		if (Game.GetTutorialState() == TutorialState.PrepareGuide) {
			Game.SetTutorialState(TutorialState.AllDone);
		}
    }
    protected override void UpdateNormalState(fsm.State _cur) {
		// The scan line position follows the move-up progress, clamped at 1 so an overdue timer
		// does not push it past the top.
		float ratio = moveUpTimer / curArcadeInfo.moveUpInterval;
		scanLineCtrl.SetRatio(Mathf.Min(ratio, 1f));
		scanLineCtrl.UpdateScanlineColor(isEiraFreeze);
    }

    protected override void EnterSpawnUpState(fsm.State _from, fsm.State _to) {
		base.EnterSpawnUpState(_from, _to);
        scanLineCtrl.FinishScanline();
    }

    protected override void EnterDangerState(fsm.State _from, fsm.State _to) {
		base.EnterDangerState(_from, _to);
		GameStageAudioMng.inst.PlayDangerVO();
        scanLineCtrl.PlayScanline();
    }

    protected override void UpdateDangerState(fsm.State _cur) {
		float ratio = moveUpTimer / curArcadeInfo.moveUpInterval;
		scanLineCtrl.SetRatio(Mathf.Min(ratio, 1f));
		scanLineCtrl.UpdateScanlineColor(isEiraFreeze);
	}

	public int GetCurrentLevel() {
		return curLevel;
	}
}
