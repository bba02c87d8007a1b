/*
 * Drives the win screen of a casual quest level. Init reads the level and hero from the current
 * CasualStage and hides the stars, bars and buttons. When the fade-in starts, PrepareOpen computes
 * the bonus, rating and gold and records them in Game. When the fade-in ends, Open_CO runs a timed
 * sequence of counters, rating bars and stars, which LateUpdate animates through the trans flags
 * and timers. It then reveals the buttons.
 */
using UnityEngine;
using System.Collections;

public class WinPanelCtrl : MonoBehaviour {
	public exSpriteFont title;
	public exSpriteFont score;
	public exSpriteFont goldEarned;
	public exSpriteFont rank2Score;
	public exSpriteFont rank3Score;
	public exSprite[] stars;
	public exSprite[] starFX;
	public exSprite charPortrait;
	public exSprite barHead;
	public exUIProgressBar scoreBar1;
	public exUIProgressBar scoreBar2;
	public exSpriteFont remainTitle;
	public exSpriteFont remainNum;
	public string stepStr;
	public string timeStr;
	public exUIButton[] btns;
	public exUIButton btnShare;
	public exTimebasedCurve popCurve;
	public exTimebasedCurve popStarCurve;
	public exSprite radialLight;

	private bool isPopping = false;
	private exSpriteFont popText;
	private float origScale;
	private bool isPoppingStar = false;
	private exSprite popStar;
	private float origStarScale;
	/// <summary>
	/// Star rating for total score plus bonus, set in PrepareOpen.
	/// </summary>
	protected int rating;

	/// <summary>
	/// Set on the first restart tap so later taps do nothing.
	/// </summary>
	private bool isRestarting;

	// score bar related
	private int bonusScore;

	// gold
	private int gold;

	/// <summary>
	/// Limit left at the win: seconds (floored) on time levels, steps otherwise; stays 0 for
	/// survival.
	/// </summary>
	private int remain;

	protected LevelInfo levelInfo;
	private CasualStage casualStage;

	/// <summary>
	/// Each trans group is a timed tween. A Transition method sets its source, destination and
	/// duration and raises the flag; LateUpdate advances the timer and clears the flag at the end.
	/// </summary>
	protected bool transTotalScore;
	protected float totalScoreTimer;
	protected float totalScoreDuration;
	protected int curTotalScore;
	protected int srcTotalScore;
	protected int destTotalScore;

	protected bool transRatingBar;
	/// <summary>
	/// 1 tweens scoreBar1 and 2 tweens scoreBar2; any other value logs and ends LateUpdate for that
	/// frame.
	/// </summary>
	protected int transBarIndex;
	protected float ratingBarTimer;
	protected float ratingBarDuration;
	protected float destRatingBar;

	private bool transLimit;
	private float limitTimer;
	private float limitDuration;
	private int curLimit;
	private int srcLimit;

	private bool transGold;
	private float goldTimer;
	private float goldDuration;
	private int curGold;
	private int destGold;

	/// <summary>
	/// Expects GameStage.inst to be a CasualStage, since every later step reads casualStage and
	/// levelInfo.
	/// </summary>
	public void Init() {

		var panel = GetComponent<exUIPanel>();
		panel.enabled = false;

		if (panel) {
			panel.AddEventListener("onStartFadeIn", 
				(evt) => {
					transform.position = Vector3.zero;
					PrepareOpen();
				}
				, false
			);
			panel.AddEventListener("onFinishFadeIn", 
				(evt) => { 
					Open (); 
				}
				, false
			);

			panel.AddEventListener("onFinishFadeOut",
				(evt) => { 
					transform.position = GameStagePoolMng.outOfWorld; 
				}
				, false
			);
		}

		casualStage = GameStage.inst as CasualStage;
		levelInfo = casualStage.levelInfo;

		// Thresholds show in thousands with one decimal: 12500 becomes "12.5K".
		rank2Score.text = (levelInfo.rank2Score / 1000.0f).ToString("0.0") + "K";
		rank3Score.text = (levelInfo.rank3Score / 1000.0f).ToString("0.0") + "K";

		// replace title text
		title.text = title.text.Replace("[n]", (levelInfo.levelID + 1).ToString("00"));

		// Needs at least three entries in both stars and starFX.
		for (int i = 0; i < 3; ++i) {
			stars[i].enabled = false;
			starFX[i].enabled = false;
		}

		scoreBar2.gameObject.SetActive(false);
		barHead.enabled = false;

		charPortrait.textureInfo = casualStage.heroInfo.victoryPose;

		for (int i = 0; i < btns.Length; ++i) {
			btns[i].gameObject.SetActive(false);
		}

		scoreBar1.gameObject.SetActive(false);

		radialLight.enabled = false;
	}

	private void PrepareOpen() {
		if (levelInfo.tickType == TickType.Time) {
			if (levelInfo.goalType == GoalType.Survival) {
				remainTitle.enabled = false;
				remainNum.enabled = false;
			} else {
				// Time left is floored: limit 60 and timer 42.7 give 17.
				remain = Mathf.FloorToInt(levelInfo.limitAmount - casualStage.levelTimer);
				remainTitle.text += timeStr;
			}
		} else {	// step
			remain = levelInfo.limitAmount - casualStage.levelStep;
			remainTitle.text += stepStr;
		}
		remainNum.text = remain.ToString();

		// The bonus is rank2Score times the share of the limit left: rank2 5000 with 17 of 60 left
		// gives 1416.
		bonusScore = Mathf.FloorToInt(levelInfo.rank2Score * 1.0f * (remain / (float)levelInfo.limitAmount));
		rating = levelInfo.GetRating(casualStage.totalScore + bonusScore);
		
		gold = 0;
		// Gold, quest rating and the next unlock apply only to levelID below 1000.
		if (levelInfo.levelID < 1000) {
			gold = Game.GetGoldRewardFromRating(levelInfo.levelID, rating);

			Game.GainQuestRate(levelInfo.levelID, rating);

			Game.UnlockNewQuest(levelInfo.levelID + 1);
		}
		goldEarned.gameObject.SetActive(false);
		// Doubling happens before the grant, so the counter also shows the doubled amount.
		if (Game.playerProfile.isDoubleGold) {
			gold *= 2;
		}
		Game.GainGold(gold);
		// The counters start from 0 and from the unbonused score; Open_CO animates them to their
		// final values.
		goldEarned.text = "0";

		score.text = casualStage.totalScore.ToString();
	}

	private void LateUpdate() {
		if (transTotalScore) {
			totalScoreTimer += Time.deltaTime;
			// Each tween interpolates by timer over duration, then snaps to the destination once
			// past the duration, so the last frame shows the exact value.
			if (totalScoreTimer <= totalScoreDuration) {
				float ratio = totalScoreTimer / totalScoreDuration;
				curTotalScore = (int)Mathf.Lerp(srcTotalScore, destTotalScore, ratio);
			} else {
				curTotalScore = destTotalScore;
				transTotalScore = false;
			}

			// Groups thousands: 1234567 shows "1,234,567".
			score.text = curTotalScore.ToString("##,###,##0");
		}//~if (transTotalScore)

		if (transLimit) {
			limitTimer += Time.deltaTime;
			if (limitTimer <= limitDuration) {
				float ratio = limitTimer / limitDuration;
				curLimit = (int)Mathf.Lerp(srcLimit, 0, ratio);
			} else {
				curLimit = 0;
				transLimit = false;
			}

			remainNum.text = curLimit.ToString();
		}//~if (transLimit)

		if (transGold) {
			goldTimer += Time.deltaTime;
			if (goldTimer <= goldDuration) {
				float ratio = goldTimer / goldDuration;
				curGold = (int)Mathf.Lerp(0, destGold, ratio);
			} else {
				curGold = destGold;
				transGold = false;
			}
			goldEarned.text = curGold.ToString();
		}//~if (transGold)

		if (transRatingBar) {
			exUIProgressBar scoreBar = null;
			switch (transBarIndex) {
			case 1:
				scoreBar = scoreBar1;
				break;
			case 2:
				scoreBar = scoreBar2;
				break;
			default:
				Debug.Log("invalid score bar index.");
				return;
			}//~switch
			
			ratingBarTimer += Time.deltaTime;
			float currentprogress = 0.0f;
			if (ratingBarTimer <= ratingBarDuration) {
				float ratio = ratingBarTimer / ratingBarDuration;
				currentprogress = Mathf.Lerp(0f, destRatingBar, ratio);
				scoreBar.progress = currentprogress;
			} else {
				// The bar is set exactly to its target, and CheckIfContinueBarTrans decides
				// whether bar 2 follows; return skips head placement and popping for this frame.
				currentprogress = destRatingBar;
				transRatingBar = false;
				scoreBar.progress = currentprogress;
				CheckIfContinueBarTrans();
				return;
			}//~if (ratingBarTimer <= ratingBarDuration)
			
			exSprite bar = scoreBar.bar;			
			// Places the head at the bar's right end, the bar's x plus its width.
			float headx = bar.transform.position.x + bar.width;
			barHead.transform.position = new Vector3(headx, 
			                                             barHead.transform.position.y, barHead.transform.position.z);
		}//~if (transRatingBar)

		// Scales the popped text by the curve's value each frame and restores its original scale
		// when the curve ends.
		if (isPopping) {
			float ratio = popCurve.Step();
			float scale = origScale * ratio;
			popText.transform.localScale = new Vector3(scale, scale, 1.0f);
			if (popCurve.IsTimeUp()) {
				isPopping = false;
				popText.transform.localScale = new Vector3(origScale, origScale, 1.0f);
			}
		}

		if (isPoppingStar) {
			float ratio = popStarCurve.Step();
			float scale = origStarScale * ratio;
			if (popStarCurve.IsTimeUp()) {
				isPoppingStar = false;
				popStar.enabled = true;
			}
		}
	}
	
	public void TransitionTotalScore(int _destScore, float _duration) {
		totalScoreTimer = 0.0f;
		totalScoreDuration = _duration;
		// Starts from the stage's score without the bonus, so the count rises by exactly
		// bonusScore.
		srcTotalScore = casualStage.totalScore;
		destTotalScore = _destScore;
		transTotalScore = true;
	}

	public void TransitionRatingBar(int _barIndex, float _dest, float _duration) {
		barHead.enabled = true;
		ratingBarTimer = 0.0f;
		ratingBarDuration = _duration;
		destRatingBar = _dest;
		transRatingBar = true;
		transBarIndex = _barIndex;
	}

	public void TransitionLimitCount(float _duration) {
		limitTimer = 0.0f;
		limitDuration = _duration;
		srcLimit = remain;
		transLimit = true;
	}

	public void TransitionGold(float _duration) {
		goldTimer = 0.0f;
		goldDuration = _duration;
		destGold = gold;
		transGold = true;
	}

	private void PopText(exSpriteFont _font) {
		isPopping = true;
		popText = _font;
		popCurve.Start();
		// The current x scale is taken as the scale to return to after the pop.
		origScale = popText.transform.localScale.x;
	}

	/// <summary>
	/// Bar 1 fills toward rank2Score. If the score reaches rank2Score, star 1 lights and bar 2 fills
	/// over the rank2-to-rank3 gap. For example, rank2 5000, rank3 8000 and score 6500 give a bar-2
	/// ratio of 0.5.
	/// </summary>
	protected void CheckIfContinueBarTrans() {
		int playerScore = casualStage.totalScore + bonusScore;

		if (transBarIndex == 1) {
			int rank2Interval = levelInfo.rank3Score - levelInfo.rank2Score;
			float scoreDiff = playerScore - levelInfo.rank2Score;
			float barRatio2 = 0.0f;
			if (playerScore >= levelInfo.rank2Score) {
				LightStarByIndex(transBarIndex);
				barRatio2 = Mathf.Min(scoreDiff / rank2Interval, 1.0f);
				scoreBar2.gameObject.SetActive(true);
				TransitionRatingBar(2, barRatio2, 0.6f);
			} else {
				scoreBar2.gameObject.SetActive(false);
				barHead.enabled = false;
				// Scores below rank2Score stop after bar 1 and show the gold counter.
				goldEarned.gameObject.SetActive(true);
			}
		} else if (transBarIndex == 2) {
			// Bar 2 lights star 2 at rank3Score or above, as bar 1 does at rank2Score.
			if (playerScore >= levelInfo.rank3Score) {
				LightStarByIndex(transBarIndex);
			}
			barHead.enabled = false;
			transRatingBar = false;
			goldEarned.gameObject.SetActive(true);
		}
	}

	public void Open() {
		StartCoroutine(Open_CO());
	}

	private IEnumerator Open_CO() {
		// disable exUIMng for a while to make number transition faster
		exUIMng.inst.enabled = false;

		// The waits overlap the tweens: the 1.5 s score count gets 1.4 s of waits (1.2 + 0.2)
		// before its pop.
		yield return new WaitForSeconds(0.5f);
		if (levelInfo.goalType != GoalType.Survival) {
			TransitionLimitCount(0.7f);
			yield return new WaitForSeconds(0.2f);
		}

		TransitionTotalScore(casualStage.totalScore + bonusScore, 1.5f);		
		yield return new WaitForSeconds(1.2f);

		exSimpleFX scoreFX = score.GetComponentInChildren<exSimpleFX>();
		scoreFX.SetAnchor(Anchor.MidCenter);
		scoreFX.Play("textPopFX");
		yield return new WaitForSeconds(0.2f);

		PopText(score);

		int playerScore = casualStage.totalScore + bonusScore;

		// Bar 1 shows the score as a share of rank2Score, capped at 1: 4000 of 5000 fills 0.8.
		float barRatio1 = Mathf.Min(playerScore / (float)levelInfo.rank2Score, 1.0f);
		LightStarByIndex(0);
		scoreBar1.gameObject.SetActive(true);
		TransitionRatingBar(1, barRatio1, 0.6f);

		// Waits until bar 1 and any bar 2 started by CheckIfContinueBarTrans have both ended.
		while (transRatingBar) {
			yield return 0;
		}
		
		// play radial light
		radialLight.enabled = true;
		radialLight.animation.Play("lightPop");
		// Waits out the full lightPop clip before switching to the rotating loop.
		yield return new WaitForSeconds(radialLight.animation["lightPop"].length);
		radialLight.animation.Play("lightRotate");

		TransitionGold(0.5f);
		yield return new WaitForSeconds(0.4f);
		exSimpleFX goldFX = goldEarned.GetComponentInChildren<exSimpleFX>();
		goldFX.SetAnchor(Anchor.MidCenter);
		goldFX.Play("textPopFX");
		yield return new WaitForSeconds(0.2f);

		PopText(goldEarned);

		var panel = GetComponent<exUIPanel>();
		// Input returns only here, at the end of the sequence, when the panel and exUIMng are
		// turned on.
		panel.enabled = true;

		exUIMng.inst.enabled = true;

		for (int i = 0; i < btns.Length; ++i) {
			btns[i].gameObject.SetActive(true);
		}

		CheckShareButtonVisibility();
	}

	private void LightStarByIndex(int _index) {
		starFX[_index].enabled = true;
		starFX[_index].GetComponent<exSpriteAnimation>().Play("starGet");
		stars[_index].enabled = true;
		isPoppingStar = true;
		popStarCurve.Start();
		popStar = stars[_index];
	}

	private void CheckShareButtonVisibility() {
		btnShare.gameObject.SetActive(false);
	}

	public void OnRestart(exUIEvent _event) {
		if (!isRestarting) {
			isRestarting = true;
			// With energy the level replays; without it, the main menu loads. An ad is shown
			// before either load.
			if (Game.SpendEnergy(1)) {
				Game.ShowAD();
				Game.LoadStage("CasualGame");
			} else {
				Game.ShowAD();
				Game.LoadStage("MainMenu");
			}
		}
	}

	public void OnContinue(exUIEvent _event) {
		// Chooses the panel the main menu opens on: gift purchase once the gift level is reached,
		// otherwise quest select.
		if (Game.HasReachedGiftLevel(levelInfo.levelID)) {
			Game.initPanel = MainMenuStageUI.PanelType.GiftBuy;
		} else {
			Game.initPanel = MainMenuStageUI.PanelType.QuestSel;
		}
		Game.ShowAD();
		Game.LoadStage("MainMenu");
	}

	private void OnShare(exUIEvent _event) {
		Game.ktPlayCtrl.ShareCasualResult(levelInfo.levelID);
	}
}
