/*
 * Shows a combo counter that pops in scale. ShowCombo sets the texts and starts the pop curve, and
 * Update multiplies each curve value by the base scale recorded in Init until the curve ends. Init
 * must run before ShowCombo so that initScale holds the real base scale.
 */
using UnityEngine;

public class ComboDisplay : MonoBehaviour
{
	public exTimebasedCurve popCurve;
	public exTimebasedCurve alphaCurve;
	public Transform popAnchor;
	public exUIProgressBar comboBar;
	public exSpriteFont numFont;
	public exSpriteFont percentageFont;

	private bool isUpdatingCombo;

	private float initScale = 1.0f;

	private void Awake()
	{
	}

	public void Init()
	{
		enabled = false;

		initScale = transform.localScale.x;
	}

	private void Update()
	{
		if(isUpdatingCombo) {
			// ステップ上げ下げ
			float scale = popCurve.Step() * initScale;
			transform.localScale = new Vector3(scale, scale, transform.localScale.z);

			// 終点チェック
			if(popCurve.IsTimeUp()) {
				isUpdatingCombo = false;
			}
		}
	}

	public void ShowCombo(int _count)
	{
		enabled = true;
		gameObject.SetActive(true);

		// 表示
		numFont.text = "x" + _count;
		// The bonus grows by 10% per combo beyond the first, so a count of 3 shows x3 and +20%,
		// and a count of 1 shows +0%.
		percentageFont.text = "+" + (_count - 1)*10 + "%";

		// 開始
		popCurve.Start(true, -1.0f);
		isUpdatingCombo = true;
	}

	public void UpdateComboBar(float _ratio)
	{
		comboBar.progress = _ratio;
	}

	public void Sleep()
	{
		enabled = false;
		gameObject.SetActive(false);
	}
}
