/*
 * Drives the quest progress bar, a count-over-goal label and a remaining-limit label. UpdateGoal
 * sets a new target count, and LateUpdate lerps the bar toward it over progressDuration seconds,
 * then glows and raises onReachGoal once the bar is full. UpdateLimit shows time with one decimal
 * or steps as whole numbers. The SqueezeRemainStep coroutine counts the remaining limit down to
 * zero at stage end.
 */
using UnityEngine;
using System.Collections;

public class CasualProgressCtrl : MonoBehaviour
{
	public exSprite spIcon;
	public exSpriteFont txtGoal;
	public exSprite barGlow;
	public exTimebasedCurve barGlowCurve;
	public exSpriteFont txtLimit;
	public exUIProgressBar progressBar;

	private LevelInfo levelInfo;

	private bool isUpdatingProgress;
	private bool isBarGlowing;

	private float progressTimer;
	private float progressDuration = 0.3f;

	private int srcGoalCount;
	private int destGoalCount;
	private int curCount;
	private int goal;

	public event System.Action onReachGoal;

	public void Init(LevelInfo _levelInfo, float _curLimitTimer, float _progress = 0.0f, int _curGoalCount = 0)
	{
		if(progressBar != null) {
			progressBar.progress = 0.0f;
		}

		barGlow.enabled = false;

		levelInfo = _levelInfo;
		goal = levelInfo.goalAmount;

		// 消去アイコン変更
		spIcon.textureInfo = levelInfo.goalIcon;

		curCount = _curGoalCount;

		srcGoalCount = 0;
		// The next UpdateGoal overwrites srcGoalCount with curCount, so only destGoalCount carries
		// meaning until then.
		destGoalCount = _curGoalCount;

		progressBar.progress = _progress;
	
		isUpdatingProgress = false;
		isBarGlowing = false;

		txtGoal.text = curCount.ToString() + "/" + goal.ToString();
		// The label shows what is left; limitAmount 60 and _curLimitTimer 12.5 give 47.
		txtLimit.text = Mathf.FloorToInt(_levelInfo.limitAmount - _curLimitTimer).ToString();
	}

	public void UpdateLimit(float _timer)
	{
		// A timer that has run past zero is shown as zero.
		if(_timer < 0.0f) {
			_timer = 0.0f;
		}

		if(levelInfo.tickType == TickType.Time) {
			txtLimit.text = _timer.ToString("0.0");
		}
		else {
			txtLimit.text = Mathf.FloorToInt(_timer).ToString();
		}
	}

	public void UpdateGoal(int _dest)
	{
		progressTimer = 0.0f;
		srcGoalCount = curCount;
		destGoalCount = _dest;
		isUpdatingProgress = true;
	}

	void LateUpdate()
	{
		if(isUpdatingProgress){
			progressTimer += Time.deltaTime;

			float progress = 0.0f;

			// Both ratios divide by goal, so a goalAmount of zero gives infinite or NaN progress.
			float srcProgress = (float)srcGoalCount / (float)goal;
			float destProgress = (float)destGoalCount / (float)goal;

			if(progressTimer <= progressDuration) {
				float ratio = progressTimer / progressDuration;
				progress = Mathf.Lerp(srcProgress, destProgress, ratio);
			}
			else {
				progress = destProgress;
				isUpdatingProgress = false;

				// The glow starts before onReachGoal runs, so handlers see it already enabled.
				if(progress >= 1.0f) {
					barGlow.enabled = true;
					isBarGlowing = true;
					barGlowCurve.Start(true, -1.0f);

					if(onReachGoal != null) {
						onReachGoal();
					}
				}
			}

			// Rounding down means the count text only reaches the goal once the bar gets to
			// exactly 1. A finished update shows the count itself.
			curCount = isUpdatingProgress ? Mathf.FloorToInt(progress * goal) : destGoalCount;
			progressBar.progress = progress;
			txtGoal.text = curCount.ToString() + "/" + goal.ToString();
		}

		if(isBarGlowing) {
			float alpha = barGlowCurve.Step();
			barGlow.color = new Color(1.0f, 1.0f, 1.0f, alpha);

			if(barGlowCurve.IsTimeUp()) {
				barGlow.enabled = false;
				isBarGlowing = false;
			}
		}
	}

	public IEnumerator SqueezeRemainStep(float _duration)
	{
		int squeezeCounter = 0;

		// 残時間or残ステップカウント計算
		CasualStage stage = GameStage.inst as CasualStage;
		stage.UpdateFinalScore();

		// For timed levels the count is the whole seconds left, e.g. limitAmount 90 and levelTimer
		// 30.4 give 59; for step levels it is the unused steps.
		if(stage.levelInfo.tickType == TickType.Time) {
			squeezeCounter = Mathf.FloorToInt(stage.levelInfo.limitAmount - stage.levelTimer);
		}
		else {
			squeezeCounter = stage.levelInfo.limitAmount - stage.levelStep;
		}

		float squeezeTimer = 0.0f;
		while(squeezeTimer < _duration) {
			float ratio = squeezeTimer / _duration;
			// The label falls linearly from the remaining count toward 0 over _duration; the loop
			// can end before the label reaches 0, which is why the final line sets it.
			float cnt = Mathf.Lerp(squeezeCounter, 0, ratio);

			txtLimit.text = Mathf.FloorToInt(cnt).ToString();

			squeezeTimer += Time.deltaTime;

			// Yielding 0 resumes the coroutine on the next frame.
			yield return 0;
		}

		txtLimit.text = "0";
	}

	public float GetCurrentProgress()
	{
		return progressBar.progress;
	}
}
