/*
 * Shows and hides the freeze effect through its BgGlow. In quest mode it also tints the limit
 * label of the casual progress bar, with freezeColor on show and normalColor on hide.
 */
using UnityEngine;

public class FreezeCtrl : MonoBehaviour
{
	public exSpriteFont text;
	public BgGlow bgGlow;
	public Color normalColor;
	public Color freezeColor;

	private void Awake()
	{
		bgGlow.Init(text);
	}
	

	public void Show() 
	{
		if(bgGlow.ShowBgGlow()) {
			// The tint and the time-stop sound apply only when the glow was not already running.
			if(Game.gameMode == GameMode.Quest) {
				CasualProgressCtrl progress = GameStage.inst.ui.casualProgressCtrl;
				progress.txtLimit.color = freezeColor;
			}
			
			GameStageAudioMng.inst.PlayTimeStop();
		}
	}

	public void Hide()
	{
		if(Game.gameMode == GameMode.Quest) {
			CasualProgressCtrl progress = GameStage.inst.ui.casualProgressCtrl;
			progress.txtLimit.color = normalColor;
		}

		bgGlow.StopBgGlow();
	}
}
