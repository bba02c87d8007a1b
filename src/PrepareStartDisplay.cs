using UnityEngine;
using System.Collections;

/// <summary>
/// Controller for prepare start sequence, the sequence is controled by <see cref="GameStage" />.
/// </summary>
public class PrepareStartDisplay : MonoBehaviour {
	public exSprite spHead;
	public exSpriteFont txtLevel;
	public exSpriteFont txtName;
	public exSpriteFont txtMode;
	public exSpriteFont txtGo;
	public exTimebasedCurve riseYCurve;
	public exTimebasedCurve goPopCurve;

	/// <summary>
	/// The stage instance.
	/// </summary>
	protected GameStage stage;
	float goScale = 1;



	/// <summary>
	/// Init with the stage instance.
	/// </summary>
	/// <param name="_stage">
	/// A <see cref="GameStage"/>
	/// </param>
	public void Init(GameStage _stage) {
		stage = _stage;
		transform.position = Vector3.zero;
		txtGo.enabled = false;

		// The authored scale is kept so the pop curve multiplies it instead of replacing it.
		goScale = txtGo.transform.localScale.x;
	}

	/// <summary>
	/// Play start sequence.
	/// </summary>
	public IEnumerator PlayPrepareStart() {
		// Wait one second before the rise starts.
		yield return new WaitForSeconds(1);

		riseYCurve.Start(true, -1f);
		while (!riseYCurve.IsTimeUp()) {
			float ratio = riseYCurve.Step();
			// The ratio maps to height: 1 gives y 1350, 0.5 gives 675. Z is kept.
			transform.position = new Vector3(0, 1350*ratio, transform.position.z);
			yield return 0;
		}

		txtGo.transform.position = Vector3.zero;
		txtGo.enabled = true;
		goPopCurve.Start(true, -1f);
		while (!goPopCurve.IsTimeUp()) {
			float ratio = goPopCurve.Step();
			txtGo.transform.localScale = new Vector3(ratio*goScale, ratio*goScale, 1);
			yield return 0;
		}

		// "Go" stays visible for half a second, then hides.
		yield return new WaitForSeconds(0.5f);
		txtGo.enabled = false;
	}
}
