/*
 * Shows the splash behind a black mask and resets the camera unless a unit test is running. One
 * frame later it either opens the recover panel for a saved continue or loads MainMenu. The two
 * handlers then cancel or resume that continue.
 */
using UnityEngine;
using System.Collections;

public class SplashStage : MonoBehaviour
{
	public exSprite mask;
	public GameObject recoverPanel;

	void Awake()
	{
		mask.enabled = true;
		mask.color = Color.black;

		recoverPanel.SetActive(false);

		if(!Game.isUnitTest)
			Game.inst.ResetCamera();
	}

	void Start()
	{
		StartCoroutine(ShowSplash());
	}

	IEnumerator ShowSplash()
	{
		yield return 0;

		if(Game.playerProfile.continueInfo != null)
		{
			ShowRecoverPanel();
		}
		else
		{
			Game.LoadStage("MainMenu");
		}
	}

	void ShowRecoverPanel()
	{
		recoverPanel.SetActive(true);
	}

	void OnCancelRecover(exUIEvent _event)
	{
		Game.ResetCurrentPattern();
		Game.LoadStage("MainMenu");
	}

	void OnContinueRecover(exUIEvent _event)
	{
		Game.LoadRecoverStage();
	}
}
