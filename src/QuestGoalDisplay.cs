/*
 * Floats a +N goal popup upward and fades it out. ShowQuestGoalUpdate saves the starting y, shows
 * the object at alpha 0 and starts both curves. Update then raises the popup by up to riseDist and
 * applies the alpha curve, deactivating the object when the alpha curve ends. OnEnable and
 * OnDisable tie the visibility of the two font sprites to this component.
 */
using UnityEngine;

public class QuestGoalDisplay : MonoBehaviour
{
	public exTimebasedCurve yPopCurve;
	public exTimebasedCurve alphaCurve;
	public exSpriteFont spNum;
	public exSpriteFont spTxt;

	private float origYPos;
	private float riseDist = 100;

	private void OnEnable()
	{
		spTxt.enabled = true;
		spNum.enabled = true;			
	}

	private void OnDisable()
	{
		spTxt.enabled = false;
		spNum.enabled = false;			
	}

	private void Update()
	{
		// カーブ処理
		float hPer = yPopCurve.Step();
		float a = alphaCurve.Step();
		
		// 数値フォントのアルファ値を変更
		spNum.color = new Color(spNum.color.r, spNum.color.g, spNum.color.b, a);
		spTxt.color = new Color(spTxt.color.r, spTxt.color.g, spTxt.color.b, a);
		
		// y方向上昇
		transform.position = new Vector3(transform.position.x, origYPos + riseDist*hPer, transform.position.z);
		
		// 時間（カーブ上原点->終点）に達していたら処理を終了させる
		if(alphaCurve.IsTimeUp()) {
			// Only the alpha curve decides the end, so a longer y curve is cut off at that point.
			Finish();
		}
	}

	public void ShowQuestGoalUpdate(int _delta)
	{
		// 初期位置保存
		origYPos = transform.position.y;
		
		gameObject.SetActive(true);
		
		// フォント文のアニメ開始
		spNum.text = "+" + _delta;
		spNum.color = new Color(spNum.color.r, spNum.color.g, spNum.color.b, 0);
		spTxt.color = new Color(spTxt.color.r, spTxt.color.g, spTxt.color.b, 0);
		
		// カーブスタート
		yPopCurve.Start(true, -1);
		alphaCurve.Start(true, -1);

		// 開始
		enabled = true;
	}

	private void Finish()
	{
		enabled = false;
		gameObject.SetActive(false);
	}
}
