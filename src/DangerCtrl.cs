/*
 * Shows and hides the danger warning through its BgGlow; the danger sound plays only when the glow
 * was not already running.
 */
using UnityEngine;

public class DangerCtrl : MonoBehaviour
{
	public exSpriteFont text;
	public BgGlow bgGlow;

	private void Awake()
	{
		bgGlow.Init(text);
	}
	

	public void Show() 
	{
		if(bgGlow.ShowBgGlow()) {
			GameStageAudioMng.inst.PlayDanger();
		}
	}

	public void Hide()
	{
		bgGlow.StopBgGlow();
	}
}
