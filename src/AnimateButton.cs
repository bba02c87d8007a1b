/*
 * Bobs an object up and down: Awake records the resting y and holds the motion, a coroutine
 * releases it after delay seconds, and each LateUpdate sets y to that resting height plus the
 * curve value times floatDist, so offsets never accumulate. The two event handlers pause and
 * resume the motion.
 */
using UnityEngine;
using System.Collections;

// 上下動
public class AnimateButton : MonoBehaviour {

	public exTimebasedCurve animCurve;
	public float floatDist;
	public float delay;

	private bool holdAnim;
	private float initPosY;

	private void Awake()
	{
		initPosY = transform.position.y;

		holdAnim = true;
	}

	private void Start()
	{
		StartCoroutine("StartAnimation");
	}

	IEnumerator StartAnimation()
	{
		yield return new WaitForSeconds(delay);

		animCurve.Start(true, -1);

		holdAnim = false;
	}

	void LateUpdate()
	{
		if(!holdAnim) {
			float y = animCurve.Step();

			var pos = transform.position;
			pos.y = initPosY + y * floatDist;
			transform.position = pos;
		}
	}

	void OnHoldAnim(exUIEvent _event)
	{
		holdAnim = true;
	}

	void OnUnholdAnim(exUIEvent _event)
	{
		holdAnim = false;
	}
}
