/*
 * Runs quest levels from a LevelInfo (the game's current level, or testLevel in unit tests) that
 * sets the tick type, goal type and limits. Awake restores the timer or step, goal count and score
 * from a continue record, then subscribes at most one counter to the board or score event matching
 * the goal type. TickLevel checks the goal and the time or step limit each frame, turns win or
 * lose into result states once the board is stable, and handles row spawning and drop-downs. The
 * state hooks drive the scan line only for Survival levels that have a move-up interval.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using fsm;

public class CasualStage : GameStage {
	[NonSerialized]
	public LevelInfo levelInfo;
	public LevelInfo testLevel;

	/// <summary>
	/// Progress toward levelInfo.goalAmount: a count of events for most goal types, accumulated
	/// score for GetScore, and whole elapsed seconds for Survival.
	/// </summary>
	private int currentGoalCount;

	/// <summary>
	/// Coin level compared against the specific-coin events; it holds -1 until Awake copies
	/// specificCoinLv.
	/// </summary>
	private int specificCoinLevel = -1;

    /// <summary>
    /// Raised from TickLevel when the stable board has no coin grids; only the ClearAll goal
    /// subscribes to it.
    /// </summary>
    private event Action onAllCleared;

	public int GetCurrentGoalCount() {
		return currentGoalCount;
	}

	public int GetLevelStep() {
		return levelStep;
	}

	public float GetLevelTimer() {
		return levelTimer;
	}

    protected void Awake() {
		Game.gameMode = GameMode.Quest;
		if (Game.isUnitTest) {
			levelInfo = testLevel;
		} else {
			levelInfo = Game.currentLevel;
		}
		tickType = levelInfo.tickType;

		// Check if we are continuing an interrupted level
		float startedTime = 0; 
		float startProgress = 0f;
		int startGoalAmount = 0;
		if (!Game.isUnitTest && Game.playerProfile.continueInfo != null) {
			if (tickType == TickType.Time) {
				startedTime = Game.playerProfile.continueInfo.levelTimer;
				levelTimer = startedTime;
			} else {
				startedTime = Game.playerProfile.continueInfo.levelStep;
				levelStep = Mathf.FloorToInt(startedTime);
			}
			startGoalAmount = Game.playerProfile.continueInfo.goalCount;
			startProgress = Game.playerProfile.continueInfo.curProgress;
			currentGoalCount = startGoalAmount;
			SetTotalScore(Game.playerProfile.continueInfo.totalScore);
		}

        // base.Awake runs after the restored timer, step and score are in place.
        base.Awake();

		GameStage.inst = this;

		specificCoinLevel = levelInfo.specificCoinLv;

		board.InitByLevelInfo(levelInfo);

		scanLineCtrl.Init();

		ui.casualProgressCtrl.Init(
			levelInfo,
			startedTime,
			startProgress,
			startGoalAmount);

		// Each handler is attached only for its own goal type, so events of other kinds never move
		// the goal count.
		if (levelInfo.goalType == GoalType.ClearAnyCoins) {
			board.onClearCoin += (Coin _coin) => {
				currentGoalCount++;
				ui.casualProgressCtrl.UpdateGoal(currentGoalCount);
			};
		}

		if (levelInfo.goalType == GoalType.SpawnAnyCoins) {
			board.onSpawnCoin += (int _level) => {
				currentGoalCount++;
				ui.casualProgressCtrl.UpdateGoal(currentGoalCount);
			};
		}

		if (levelInfo.goalType == GoalType.GetScore) {
			// The count grows by each score delta: a change of 150 points raises it by 150.
			onTotalScoreChanged += (int _score, int _delta) => {
				currentGoalCount += _delta;
				ui.casualProgressCtrl.UpdateGoal(currentGoalCount);
			};
		}

		if (levelInfo.goalType == GoalType.ClearAll) {
			onAllCleared += () => {
				currentGoalCount++;
				ui.casualProgressCtrl.UpdateGoal(currentGoalCount);
			};
		}

		if (levelInfo.goalType == GoalType.ClearLock) {
			board.onClearLock += () => {
				currentGoalCount++;
				ui.casualProgressCtrl.UpdateGoal(currentGoalCount);
			};
		}

		if (levelInfo.goalType == GoalType.ClearShield) {
			board.onClearShield += () => {
				currentGoalCount++;
				ui.casualProgressCtrl.UpdateGoal(currentGoalCount);
			};
		}

		if (levelInfo.goalType == GoalType.ClearWood) {
			board.onClearWood += () => {
				currentGoalCount++;
				ui.casualProgressCtrl.UpdateGoal(currentGoalCount);
			};
		}

		if (levelInfo.goalType == GoalType.ClearSpecificCoin) {
			// Only coins whose level equals specificCoinLv count toward the goal.
			board.onClearSpecificCoin += (int _level) => {
				if (_level == specificCoinLevel) {
					currentGoalCount++;
					ui.casualProgressCtrl.UpdateGoal(currentGoalCount);
				}
			};
		}

		if (levelInfo.goalType == GoalType.SpawnSpecificCoin) {
			board.onSpawnSpecificCoin += (int _level) => {
				if (_level == specificCoinLevel) {
					currentGoalCount++;
					ui.casualProgressCtrl.UpdateGoal(currentGoalCount);
				}
			};
		}

		// Survival starts at 0 even when resuming; OnLevelTimerUpdate then raises the count to the
		// elapsed seconds.
		if (levelInfo.goalType == GoalType.Survival) {
			currentGoalCount = 0;
		}

		// On step levels the drop-down timer advances once per step through onTickStep instead of
		// once per frame.
		if (levelInfo.tickType == TickType.Step && levelInfo.dropDownInterval > 0f) {
			onTickStep += TickStepForDropDown;
		}
    }

	/// <summary>
	/// Input is off until the tutorial or base start enables it. Fill order: continue record, then
	/// the tutorial's pattern when tutorialID is set (the level's own pattern is then ignored),
	/// then the level pattern, else random items. A size mismatch is logged and leaves the board
	/// unfilled.
	/// </summary>
	protected override void OnStart() {
		board.AllowInput(false);
		BoardPattern pattern = null;
		if (!Game.isUnitTest && Game.playerProfile.continueInfo != null) {
			board.SetItems(Game.playerProfile.continueInfo.currentPattern);
		} else if (levelInfo != null) {
			if (levelInfo.tutorialID > -1) {
				TutorialInfo tutInfo = Game.GetTutorialInfo(levelInfo.tutorialID);
				if (tutInfo != null && tutInfo.pattern != null) {
					pattern = tutInfo.pattern;
				}
			} else if (levelInfo.pattern != null) {
				pattern = levelInfo.pattern;
			}

			if (pattern != null) {
				if (pattern.maxRow != board.maxRow || pattern.maxCol != board.maxCol) {
					Debug.LogError("The pattern's row and col doesn't match the game");
				} else {
					board.SetItems(pattern);
				}
			} else {
				board.RandomInitItems();
			}
		}
		Metrics.CountQuestStart(levelInfo.GetLevelName());
		// base.OnStart is passed in so it runs only after the goal announcement.
		StartCoroutine(ShowGoalAnnounce(base.OnStart));
	}

	/// <summary>
	/// isRecover is read before the wait; the tutorial is started only for a fresh level, not when
	/// resuming.
	/// </summary>
	IEnumerator ShowGoalAnnounce(Action _func) {
		bool isRecover = false;
		if (Game.playerProfile.continueInfo != null) {
			isRecover = true;
		}
		
		ui.inGameCtrl.goalAnnounce.PlayGoalAnnounce();
		yield return new WaitForSeconds(ui.inGameCtrl.goalAnnounce.animation["goalAnnounce"].length);
		ui.inGameCtrl.goalAnnounce.Hide();
		GameStageAudioMng.inst.PlayReadyToGo();
		_func();
		if (levelInfo.tutorialID > -1 && !isRecover) {
			TutorialInfo tutInfo = Game.GetTutorialInfo(levelInfo.tutorialID);
			tutorialCtrl.Init(tutInfo);
			board.AllowInput(true);
			ShowTutorial();
		}
	}

    protected override void TickLevel() {
		if (levelPaused) {
			return;
		}
		// The move-up timer advances on every tick type at a quarter of the speed during
		// isEiraFreeze; the drop-down timer advances per frame only on time levels.
		if (!moveUpPaused) {
			if (isEiraFreeze) {
				moveUpTimer += Time.smoothDeltaTime / 4f;
			} else {
				moveUpTimer += Time.smoothDeltaTime;
			}
		}
		if (!dropDownPaused && tickType == TickType.Time) {	// time mode dropdown
			if (isEiraFreeze) {
				dropDownTimer += Time.smoothDeltaTime / 4f;
			} else {
				dropDownTimer += Time.smoothDeltaTime;
			}
			if (levelInfo.dropDownInterval > 0f && dropDownTimer / levelInfo.dropDownInterval > 0.6) {
				dropDownIndicator.ShowIndicator();
			}
		}
		// Reaching goalAmount calls Win, but the tick does not return here, so the limit checks
		// below still run this frame.
		if (currentGoalCount >= levelInfo.goalAmount) {
			gameover = true;
			GameStageAudioMng.inst.StopTimerTick();
			Win();
        }
		if (tickType == TickType.Time) {
			// Ticking sounds start under 10 s left, with the second level added under 5 s.
			float leftTime = levelInfo.limitAmount - levelTimer;
			if(leftTime < 10){
				GameStageAudioMng.inst.PlayTimerTickLv1();
				if(leftTime < 5){
					GameStageAudioMng.inst.PlayTimerTickLv2();
				}
			}
			// The level timer stands still while isNoMoveCost is set.
			if(!isNoMoveCost){
				levelTimer += Time.deltaTime;
				ui.casualProgressCtrl.UpdateLimit(levelInfo.limitAmount - levelTimer);
			}

			if (levelInfo.goalType == GoalType.Survival) {
				OnLevelTimerUpdate();
			}
			// Running out of time is a win for Survival and a loss for every other goal type.
			if (levelTimer >= levelInfo.limitAmount) {
				GameStageAudioMng.inst.StopTimerTick();
				if (levelInfo.goalType == GoalType.Survival) {
					gameover = true;
					Win();
				} else {
					gameover = true;
					Lose();
				}
			}
		} else if (tickType == TickType.Step) {
			// Step levels lose once levelStep reaches limitAmount.
			ui.casualProgressCtrl.UpdateLimit(levelInfo.limitAmount - levelStep);
			if (levelStep >= levelInfo.limitAmount) {
				gameover = true;
				Lose();
			}
		}
		if (board.GetSurvivedCoinGridCount() < levelInfo.spawnLessThan) {
        }
		if (board.GetCoinGridCount() < levelInfo.spawnLessThan) {
			moveUpIndicator.ShowIndicator();
		}

		// Results are acted on only once the board is stable. On a loss, the gift promotion is
		// shown when CheckIfAlwaysGiftPromote holds or Random.Range(0,3) returns 0 (one chance in
		// three); otherwise the revive offer is shown.
		if (board.IsStable() && canMoveUp) {

			if (hasWin) {
				GameWin();
				Metrics.CountQuestFinish(levelInfo.GetLevelName());
				PrepareQuestResultCount(true);
				return;
			} else if (hasLose) {
				Metrics.CountQuestFailed(levelInfo.GetLevelName());
				PrepareQuestResultCount(false);
				if (CheckIfAlwaysGiftPromote() || UnityEngine.Random.Range(0,3) == 0) {
					GamePromoteGift();
				} else {
					GameRevive();
				}
				return;
			} else {
				if (board.GetCoinGridCount() == 0) {
					if (onAllCleared != null && !GameStage.inst.IsGameOver()) {
						onAllCleared();
					}
				}

				if (spellShuffleCount != -1) {
					int spawnCount = Math.Min(spellShuffleCount, maxMoveUpCount);
					for (int i = 0; i < spawnCount; ++i) {
						board.SpawnRow();
					}
					spellShuffleCount = -1;
					GameSpawnUp();
					return;
				} else if (!board.HasExchangableItems() || board.GetCoinGridCount() < levelInfo.spawnLessThan) {
					// The refill adds rows until it would come within
					// spawnStoppedWhenEmptyLessThan of capacity. Example: an 8x6 board with 4
					// blockers has 44 item grids; a margin of 10 gives a stop of 34; from 10 items
					// it spawns rows at 10, 16 and 22, then stops at 28 because 28 + 6 is not
					// below 34.
					int maxItemGridCount = board.maxRow * board.maxCol - board.GetBlockerGridCount();
					int stopGridCount = maxItemGridCount - levelInfo.spawnStoppedWhenEmptyLessThan;
					int curGridCount = board.GetTotalItemGridCount();
					while (curGridCount + board.maxCol < stopGridCount) {
						board.SpawnRow();
						curGridCount += board.maxCol;
					}
					GameSpawnUp();
					return;
				} else if (levelInfo.goalType == GoalType.Survival
						  && levelInfo.moveUpInterval > 0f
						  && moveUpTimer >= levelInfo.moveUpInterval) {
					for (int i = levelInfo.moveUpAmount; i > 0; --i) {
						board.SpawnRow();
					}
					moveUpTimer = 0;
					GameSpawnUp();
					return;
				} else if (levelInfo.goalType == GoalType.Survival
						  && board.GetEmptyGridCount() == 0) {
					gameover = true;
					Lose();
					return;
				}
			}
		}

		// Outside Survival, danger resets the drop-down timer and hides its indicator. In
		// Survival, danger doubles the interval instead, so a 4 s interval becomes 8 s. On step
		// levels the timer counts steps.
		if (levelInfo.dropDownInterval > 0f) {
			float curDropDownInterval = 0f;
			if (levelInfo.goalType != GoalType.Survival && WillDie()) {
				dropDownTimer = 0f;
				dropDownIndicator.HideIndicator();	// stop showing indicator in the danger area
			} else {
				if (levelInfo.goalType == GoalType.Survival && WillDie()) {
					curDropDownInterval = levelInfo.dropDownInterval * 2f;
				} else {
					curDropDownInterval = levelInfo.dropDownInterval;
				}

				if (dropDownTimer >= curDropDownInterval) {
					board.SpawnDropDownRow();
					dropDownTimer = 0f;
					dropDownIndicator.HideIndicator();
				}
			}
		}
    }

	protected override void Update_Tutorial() {
		base.Update_Tutorial();
		if (tickType == TickType.Step) {
			ui.casualProgressCtrl.UpdateLimit(levelInfo.limitAmount - levelStep);
		} else {
			ui.casualProgressCtrl.UpdateLimit(levelInfo.limitAmount - levelTimer);
		}
	}

	/// <summary>
	/// Each step adds 1; with an interval of 8 the indicator shows from the 7th step, since 6/8 is
	/// not above 0.75.
	/// </summary>
	private void TickStepForDropDown() {
		if (tickType == TickType.Step && levelInfo.dropDownInterval > 0f) {
			++dropDownTimer;
			if (dropDownTimer / levelInfo.dropDownInterval > 0.75f) {
				dropDownIndicator.ShowIndicator();
			}
		}
	}

	/// <summary>
	/// Reviving leaves 30% of the limit: a 60 s limit sets the timer to 42 s (18 s left), and a
	/// 25-step limit sets levelStep to 17 (8 left). Timed Survival levels keep their timer.
	/// </summary>
	public override void ReviveSuccess() {
		if (tickType == TickType.Time && levelInfo.goalType != GoalType.Survival) {
			levelTimer = levelInfo.limitAmount * 0.7f;
			ui.casualProgressCtrl.UpdateLimit(levelInfo.limitAmount - levelTimer);
		} else if (tickType == TickType.Step) {
			levelStep = Mathf.FloorToInt(levelInfo.limitAmount * 0.7f);
			ui.casualProgressCtrl.UpdateLimit(levelInfo.limitAmount - levelStep);
		}
		base.ReviveSuccess();
	}

    public override bool WillDie() {
		return board.WillFullNextDropDown();
    }

	/// <summary>
	/// The goal count only rises, to the whole seconds elapsed: at 7.9 s it becomes 7.
	/// </summary>
	private void OnLevelTimerUpdate() {
		int levelTimerInt = Mathf.FloorToInt(levelTimer);
		if (levelTimerInt > currentGoalCount) {
			currentGoalCount = levelTimerInt;
			ui.casualProgressCtrl.UpdateGoal(currentGoalCount);
		}
	}

	protected override void ShowWinPanel() {
		StartCoroutine(ShowWinPanel_CO());
	}

	/// <summary>
	/// After the win text finishes, the Tips panel opens with Win set as the panel to return to.
	/// </summary>
	private IEnumerator ShowWinPanel_CO() {
		yield return StartCoroutine(ui.inGameCtrl.ShowWinText());
		GameStage.inst.ui.tipsCtrl.backToPanel = GameStageUI.PanelType.Win;
		// The new mode notice appears on the first clear of the fifth quest.
		if (Game.playerProfile.unlockedQuest == 4 && levelInfo.levelID == 4) {
			GameStage.inst.ui.tipsCtrl.ShowNewModeNotice();
		}
		ui.GoTo(GameStageUI.PanelType.Tips);
	}

	/// <summary>
	/// The bonus is rank2Score scaled by the share of the limit left: 1000 with 15 of 60 s
	/// remaining adds 250. The time remainder is floored first.
	/// </summary>
	public void UpdateFinalScore() {
		int remainLimit = 0;
		if (levelInfo.tickType == TickType.Time) {
			remainLimit = Mathf.FloorToInt(levelInfo.limitAmount - levelTimer);
		} else {
			remainLimit = levelInfo.limitAmount - levelStep;
		}
		int remainBonusScore = Mathf.FloorToInt(levelInfo.rank2Score * (remainLimit * 1f / levelInfo.limitAmount));
		totalScore += remainBonusScore;
	}

	/// <summary>
	/// The remaining limit is computed the same way as in UpdateFinalScore and sent with the rating
	/// for totalScore.
	/// </summary>
	private void PrepareQuestResultCount(bool _win) {
		Hero hero = (Hero)Game.currentHeroID;
		int lv = Game.GetCurrentHeroLevel();

		int remainLimit = 0;
		if (levelInfo.tickType == TickType.Time) {
			remainLimit = Mathf.FloorToInt(levelInfo.limitAmount - levelTimer);
		} else {
			remainLimit = levelInfo.limitAmount - levelStep;
		}
		int rating = levelInfo.GetRating(totalScore);
		Metrics.CountQuestResult(remainLimit, totalScore, hero, lv, _win, rating);
	}

	/// <summary>
	/// The scan line is used only by Survival levels with a move-up interval; other levels leave it
	/// hidden.
	/// </summary>
	protected override void EnterNormalState(fsm.State _from, fsm.State _to) {
		base.EnterNormalState(_from, _to);
		if (levelInfo.goalType == GoalType.Survival && levelInfo.moveUpInterval > 0f) {
			scanLineCtrl.PlayScanline();
		}
	}

	protected override void UpdateNormalState(fsm.State _cur) {
		if (levelInfo.goalType == GoalType.Survival && levelInfo.moveUpInterval > 0f) {
			float ratio = moveUpTimer / levelInfo.moveUpInterval;
			scanLineCtrl.SetRatio(Mathf.Min(ratio, 1f));
			scanLineCtrl.UpdateScanlineColor(isEiraFreeze);
		}
	}

	protected override void EnterSpawnUpState(fsm.State _from, fsm.State _to) {
		base.EnterSpawnUpState(_from, _to);
		if (levelInfo.goalType == GoalType.Survival && levelInfo.moveUpInterval > 0f) {
			scanLineCtrl.FinishScanline();
		}
	}

	protected override void EnterDangerState(fsm.State _from, fsm.State _to) {
		base.EnterDangerState(_from, _to);
		if (levelInfo.goalType == GoalType.Survival && levelInfo.moveUpInterval > 0f) {
			GameStageAudioMng.inst.PlayDangerVO();
			scanLineCtrl.PlayScanline();
		}
	}

	protected override void UpdateDangerState(fsm.State _cur) {
		if (levelInfo.goalType == GoalType.Survival && levelInfo.moveUpInterval > 0f) {
			float ratio = moveUpTimer / levelInfo.moveUpInterval;
			scanLineCtrl.SetRatio(Mathf.Min(ratio, 1f));
			scanLineCtrl.UpdateScanlineColor(isEiraFreeze);
		}
	}

	/// <summary>
	/// Spawns a pooled goal display at the given position showing the count.
	/// </summary>
	public void onQuestClearCoin(Vector2 _pos, int _count){
		QuestGoalDisplay questGoal = GameStagePoolMng.inst.SpawnQuestGoal(_pos);
		questGoal.ShowQuestGoalUpdate(_count);
	}
}
