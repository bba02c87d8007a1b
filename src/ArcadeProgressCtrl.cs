/*
 * Animates a level progress bar toward an accumulated score. AddScore raises the target, and
 * LateUpdate lerps the bar from the current ratio to the target ratio over progressDuration
 * seconds. When the finished bar reaches the goal, it stores the overflow in remain, raises
 * onReachGoal and pulses a glow sprite by a curve. A handler that calls Init for the next level
 * gets that overflow replayed there as a fresh AddScore.
 */
using UnityEngine;

public class ArcadeProgressCtrl : MonoBehaviour
{
	public exSprite spIcon;
	public exSpriteFont txtLv;
	public exSprite barGlow;
	public exTimebasedCurve barGlowCurve;
	public exUIProgressBar progressBar;

	private bool isUpdatingProgress;
	private bool isBarGlowing;

	private float progressTimer;
	private float progressDuration = 0.3f;

	private int srcScore;
	private int destScore;
	private int curScore;
	private int goal;
	private int remain;

	public event System.Action onReachGoal;

	public void Init(int _level, int _goal, float _progress = 0.0f)
	{
		if(progressBar != null) {
			progressBar.progress = 0.0f;
		}

		barGlow.enabled = false;

		SetLevel(_level);
		SetGoal(_goal);

		curScore = Mathf.FloorToInt(goal * _progress);

		srcScore = 0;
		// The target starts at the score the given progress stands for; with goal 100 and
		// _progress 0.25 it is 25, and later AddScore calls add on top of it.
		destScore = Mathf.FloorToInt(goal * _progress);

		progressBar.progress = _progress;
	
		isUpdatingProgress = false;
		isBarGlowing = false;

		// remain holds the overflow past the previous goal, so it is carried into the new level
		// and animated up from the starting progress.
		if(remain > 0) {
			AddScore(remain);
		}
	}

	public void SetLevel(int _level)
	{
		txtLv.text = "Lv" + _level.ToString();
	}

	public void SetGoal(int _score)
	{
		goal = _score;
	}

	public void AddScore(int _score)
	{
		progressTimer = 0.0f;
		srcScore = curScore;
		destScore += _score;
		isUpdatingProgress = true;
	}

	void LateUpdate()
	{
		if(isUpdatingProgress){
			progressTimer += Time.deltaTime;

			float progress = 0.0f;

			float srcProgress = (float)srcScore / (float)goal;
			float destProgress = (float)destScore / (float)goal;

			if(progressTimer <= progressDuration) {
				float ratio = progressTimer / progressDuration;
				progress = Mathf.Lerp(srcProgress, destProgress, ratio);
			}
			else {
				progress = destProgress;
				isUpdatingProgress = false;

				if(progress >= 1.0f) {
					// This is the overflow past the goal; for example, destScore 130 with goal 100
					// leaves remain 30 for the next Init.
					remain = destScore - goal;

					if(onReachGoal != null) {
						onReachGoal();
						// The next level's Init has set the bar; it is kept below.
						progress = progressBar.progress;
					}

					// Started after Init, which turns the glow off.
					barGlow.enabled = true;
					isBarGlowing = true;
					barGlowCurve.Start(true, -1.0f);
				}
			}

			// curScore follows the shown bar, so an AddScore that arrives mid-animation lerps from
			// where the bar is rather than from the last target.
			curScore = Mathf.FloorToInt(progress * goal);
			progressBar.progress = progress;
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

	public float GetCurrentProgress()
	{
		return progressBar.progress;
	}
}
