/*
 * Pulses a background sprite, and an optional text, by a looping alpha curve. ShowBgGlow starts
 * the pulse unless one is already running. StopBgGlow only sets a flag, which LateUpdate acts on
 * once colorTimer passes the curve length. The glow therefore ends on a cycle boundary: it hides
 * everything, disables the component and stops the danger sound.
 */
using UnityEngine;

public class BgGlow : MonoBehaviour
{
	public exSprite spbg;
	public exTimebasedCurve alphaCurve;
	public Color bgColor;
	public bool isFreezed;

	private exSpriteFont text;
	private float colorTimer;
	private bool willStop;
	private bool starting;

	private void LateUpdate()
	{
		if(starting) {
			// カーブからアルファ値を取得
			float a = alphaCurve.Step();

			colorTimer += Time.smoothDeltaTime;
			// colorTimer counts one curve length at a time, so a pending stop waits here until the
			// current pulse completes.
			if(colorTimer>=alphaCurve.data.length) {
				colorTimer = 0.0f;

				if(willStop) {
					if(text) {
						text.enabled = false;
					}

					starting = false;
					spbg.enabled = false;
					this.enabled = false;

					GameStageAudioMng.inst.StopDanger();		//音楽制御
				}
			}

			// 色設定
			if(!isFreezed) {
				// bg -> alphaのみ
				Color tempbg = bgColor;
				tempbg.a = a;
				spbg.color = tempbg;
			}
			else {
				// bg -> 指定したままの色
				spbg.color = bgColor;
			}

			if(text) {
				Color temp = text.color;
				temp.a = a;
				text.color = temp;
			}
		}
	}
	

	public void Init(exSpriteFont _text)
	{
		this.enabled = false;
		spbg.enabled = false;
		text = _text;
		
		if(text) {
			text.enabled = false;
		}
	}
	


	public void Reset()
	{
		willStop = false;
		starting = false;
		this.enabled = false;
		spbg.enabled = false;
		// Besides clearing state, Reset parks the object at the pool's off-world position.
		transform.position = GameStagePoolMng.outOfWorld;
	}
	
	// true -> 実行 : false -> 実行中のため処理がスキップされた
	public bool ShowBgGlow()
	{
		if(!starting) {
			starting = true;
			willStop = false;
			this.enabled = true;
			
			alphaCurve.Start(true, -1.0f);
			
			colorTimer = 0.0f;
			
			spbg.enabled = true;
			
			Color temp = bgColor;
			temp.a = 0.0f;
			spbg.color = temp;
			
			if(text) {
				text.enabled = true;
				
				temp = text.color;
				temp.a = 0.0f;
				text.color = temp;
			}
			
			return true;
		}
		
		return false;
	}
	
	public void StopBgGlow()
	{
		willStop = true;
	}
}
