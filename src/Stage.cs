/*
 * Base stage holding a static singleton. The first instance to Awake becomes inst, sets up the
 * camera and sets a 60 fps target, while later instances leave inst alone. Run, Pause and Resume
 * set the running and paused flags and raise the matching events. Reset clears both flags and
 * stops coroutines and pending invokes.
 */
using UnityEngine;

public class Stage : MonoBehaviour
{
	public static Stage inst = null;

	protected bool paused;		// pause は ユーザーによるもの。唯一の変更者は Pause() と Resume() の1件のみ。
	protected bool running;		// running はステージが内部処理を行うかどうか。pause に対し internal な状態を表す。

	public static bool initialized { get { return (inst != null); } }

	public event System.Action onStart;
	public event System.Action onPaused;
	public event System.Action onResume;

	protected void Awake()
	{
		// A later instance returns here without touching the camera or the frame rate.
		if (inst != null) {
			return;
		}

		inst = this;

		running = false;

		if(!Game.isUnitTest) {
			Game.inst.ResetCamera();

		} 
		else {
			// 解像度によるカメラ設定
			float srcAspect = (float)Screen.width / (float)Screen.height;

			if(srcAspect >= 0.7f) {					// for iPad (3:4=0.75)
				Camera.main.orthographicSize = 512.0f;
				Screen.SetResolution(768, 1024, true);
			}
			else {
				// Narrower screens keep a width of 640; for 9:16 (aspect 0.5625) targetHeight is
				// about 1137.8, giving orthographic size 568 and resolution 640x1137.
				float targetHeight = 640.0f / srcAspect;
				Camera.main.orthographicSize = Mathf.FloorToInt(targetHeight / 2);
				Screen.SetResolution(640, Mathf.FloorToInt(targetHeight), true);
			}
		}

		// Application
		Application.targetFrameRate = 60;
	}

	// 継承先でオーバーライドする時は不正な状態にならないように注意すること
	public virtual void Reset()
	{
		paused = false;
		running = false;

		StopAllCoroutines();
		CancelInvoke();
	}

	public void Run()
	{
		running = true;
		if(onStart != null) {
			onStart();
		}
	}

	public void Pause()
	{
		paused = true;
		if(onPaused != null) {
			onPaused();
		}
	}
	
	public void Resume()
	{
		paused = false;
		if(onResume != null) {
			onResume();
		}
	}
}
