/*
 * Fades a sprite hierarchy's alpha in or out over a given duration as a coroutine while playing
 * the flip animation. Awake must run first: it registers the children with the colour controller,
 * and Fade does nothing without that controller.
 */
using UnityEngine;
using System.Collections;

public class Connecting : MonoBehaviour
{
	public exSpriteAnimation spAnim;
	exSpriteColorController colorCtrl;
	
	void Awake() {
		colorCtrl = GetComponent<exSpriteColorController>();
		colorCtrl.RegisterAllChildren();
	}
	
	public IEnumerator Fade(bool _show, float _duration) {
		if(colorCtrl == null)
			yield break;
		
		if(_show)
			gameObject.SetActive(true);

		spAnim.Play("flip");
		
		float timer = 0f;
		Color from = Color.white;
		Color to = new Color(1f, 1f, 1f, 0f);
		if(_show) {
			from = new Color(1f, 1f, 1f, 0f);
			to = new Color(1f, 1f, 1f, 1f);
		}
		while(timer < _duration) {
			float ratio = timer / _duration;
			
			colorCtrl.color = Color.Lerp(from, to, ratio);
			
			yield return null;
			timer += Time.deltaTime;
		}
		// The loop exits before ratio reaches 1, so the exact target alpha is set here.
		colorCtrl.color = to;
		
		if(!_show)
			gameObject.SetActive(false);
	}
}
