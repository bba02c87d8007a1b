/*
 * Plays the level-up effect: two speed-line particle systems start, and the text sweeps upward
 * along its curve, then hides when the curve ends.
 */
using UnityEngine;

public class LevelUpCtrl : MonoBehaviour
{
	public exSpriteFont txtLevelUp;
	public exTimebasedCurve txtMoveCurve;

	public ParticleSystem[] speedlines;

	private bool isTxtMoving;

	private void Awake()
	{
		txtLevelUp.enabled = false;
	}

	private void LateUpdate()
	{
		if(isTxtMoving) {
			float per = txtMoveCurve.Step();

			// The curve value maps linearly to y, from -568 at 0 through 0 at 0.5 to 568 at 1.
			float ypos = -568.0f + per*1136.0f;
			txtLevelUp.transform.position = new Vector3(0, ypos, txtLevelUp.transform.position.z);

			if(txtMoveCurve.IsTimeUp()) {
				isTxtMoving = false;
				txtLevelUp.enabled = false;
			}
		}
	}

	private void PlaySpeedline()
	{
		speedlines[0].Play();
		speedlines[1].Play();
	}

	public void PlayLevelUpText()
	{
		PlaySpeedline();

		txtLevelUp.enabled = true;
		isTxtMoving = true;
		txtMoveCurve.Start(true, -1.0f);
	}
}
