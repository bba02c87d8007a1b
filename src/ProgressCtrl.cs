/*
 * Animates a progress bar found on the same object toward a target ratio. UpdateProgress records
 * the bar's shown value and the target, and LateUpdate lerps between them over progressDuration
 * seconds. When the target is 1 or more, it then pulses a glow sprite by a curve.
 */
using UnityEngine;

public class ProgressCtrl : MonoBehaviour
{
	public exSprite spIcon;
	public exSpriteFont txtLv;
	public exSpriteFont txtCounter;
	public exSprite barGlow;
	public exTimebasedCurve barGlowCurve;
	private exUIProgressBar progressBar;

	private bool isUpdatingProgress;
	private bool isBarGlowing;

	private float progressTimer;
	private float progressDuration = 0.3f;
	private float srcProgress;
	private float destProgress;

	private void Awake()
	{
		// The bar is fetched in Awake, so Init and UpdateProgress rely on Awake having run first.
		progressBar = GetComponent<exUIProgressBar>();
	}

	public void Init()
	{
		if(Game.gameMode == GameMode.Normal) {
			txtCounter.gameObject.SetActive(false);
			SetLevel(1);
		}

		if(progressBar != null) {
			progressBar.progress = 0.0f;
		}

		barGlow.enabled = false;
	}

	public void SetLevel(int _level)
	{
		txtLv.text = "Lv" + _level.ToString();
	}

	public void UpdateProgress(float _dest)
	{
		progressTimer = 0.0f;
		// Starting from the shown value means a new target set mid-animation continues smoothly; a
		// bar at 0.4 on its way to 0.6 then lerps from 0.4 to the new target.
		srcProgress = progressBar.progress;
		destProgress = _dest;
		isUpdatingProgress = true;
	}

	void LateUpdate()
	{
		if(isUpdatingProgress){
			progressTimer += Time.deltaTime;

			float progress = 0.0f;

			if(progressTimer <= progressDuration) {
				float ratio = progressTimer / progressDuration;
				progress = Mathf.Lerp(srcProgress, destProgress, ratio);
			}
			else {
				progress = destProgress;
				isUpdatingProgress = false;

				// The glow starts only after the animation finishes, not when the bar passes 1
				// mid-lerp.
				if(progress >= 1.0f) {
					barGlow.enabled = true;
					isBarGlowing = true;
					barGlowCurve.Start(true, -1.0f);
				}
			}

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
}
