/*
 * Fades the loading overlay in or out as a coroutine while a flip animation plays, tinting all
 * registered children from transparent to white or back. The object is activated before a show and
 * deactivated after a hide.
 */
using System.Collections;
using UnityEngine;

public class Loading : MonoBehaviour {
	public exSpriteAnimation spAnim;
	private exSpriteColorController colorCtrl;
	
	private void Awake() {
		colorCtrl = GetComponent<exSpriteColorController>();
		colorCtrl.RegisterAllChildren();
	}

	public IEnumerator Fade(bool _show, float _duration = 0.3f) {
		if (colorCtrl == null) {
			yield break;
		}

		if (_show) {
			gameObject.SetActive(true);
		}
		spAnim.Play("flip");

		float timer = 0.0f;
		Color from = Color.white;
		Color to = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		if (_show) {
			from = new Color(1.0f, 1.0f, 1.0f, 0.0f);
			to = Color.white;
		}

		while (timer < _duration) {
			float ratio = timer / _duration;
			colorCtrl.color = Color.Lerp(from, to, ratio);
			yield return null;
			timer += Time.deltaTime;
		}
		// Sets the final color, since the loop stops before the ratio reaches 1.
		colorCtrl.color = to;

		if (!_show) {
			gameObject.SetActive(false);
		}
	}
}
