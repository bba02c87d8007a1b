/*
 * Runs the main menu scene. Awake registers a single static instance, hides the heart sprite,
 * initializes the asset and pool managers on the same object and finds the two UI layers. Start
 * then initializes the menu UI and starts its state machine. Update forwards the Escape key to
 * subscribers of onNativeBack, and the coroutines animate the heart before loading a game stage or
 * fade sprite colors in and out.
 */
using UnityEngine;
using System.Collections;

public class MainMenuStage : Stage
{
	/// <summary>
	/// Set by the first instance to reach it in Awake; any later instance returns before base.Awake
	/// and skips the rest of its setup.
	/// </summary>
	public static MainMenuStage inst = null;
	
	public exSprite heartLose;
	/// <summary>
	/// Each curve is started, then stepped once per frame in EnterGameWithEnergyLose, and its Step
	/// result is used as a fade, move or scale ratio.
	/// </summary>
	public exTimebasedCurve heartXCurve,heartYCurve,alphaCurve,scaleCurve;
	
	[System.NonSerialized] public MainMenuStageAssetMng assetMng;
	[System.NonSerialized] public MainMenuStageUI ui;
	[System.NonSerialized] public exLayer uiLayer;
	[System.NonSerialized] public exLayer modalUILayer;
	
	public event System.Action onNativeBack;

	protected void Awake()
	{	
		if (inst != null)
			return;
		
		base.Awake();
		
		inst = this;
		
		if (Game.isUnitTest)
		{
			Game.LoadLevels();
			Game.LoadLoadingScreen();
			Game.LoadResources();
			Game.LoadPlayerProfile();
		}
		
		heartLose.enabled = false;
		
		assetMng = GetComponent<MainMenuStageAssetMng>();
		assetMng.Init();
		
		MainMenuStagePoolMng poolMng = GetComponent<MainMenuStagePoolMng>();
		poolMng.Init();
		
		uiLayer = exGameUtility.SafeFind<exLayer>("/ui");
		modalUILayer = exGameUtility.SafeFind<exLayer>("/modalUI");
	}
	
	// Use this for initialization
	void Start () 
	{
		ui = gameObject.GetComponent<MainMenuStageUI>();
		if (ui != null)
		{
			ui.Init();
			ui.StartFSM();
		}
		else
			Debug.LogError("Can not find MainMenuStageUI component");
		
		if (Game.isUnitTest)
			Run();
	}
	
	// Update is called once per frame
	void Update () 
	{		
		// Subscribers are checked first because invoking an event with no handlers throws.
		if(Input.GetKeyDown(KeyCode.Escape) && onNativeBack != null)
		{
			onNativeBack();
		}
	}
	
	public IEnumerator EnterGameWithEnergyLose(Transform _heartDest)
	{
		alphaCurve.Start(true);
		heartLose.enabled = true;
		
		while (!alphaCurve.IsTimeUp())
		{
			float ratio = alphaCurve.Step();
			Color tempColor = heartLose.color;
			tempColor.a = ratio;
			heartLose.color = tempColor;
			yield return 0;
		}
		

		heartXCurve.Start(true);
		heartYCurve.Start(true);
		
		Vector2 heartOrigPos = heartLose.transform.position;
		float xDist = _heartDest.position.x - heartLose.transform.position.x;
		float yDist = _heartDest.position.y - heartLose.transform.position.y;
		// The loop ends when the Y curve is done while the X curve steps alongside it; the
		// position is then snapped to the destination. Example: start (0,0), destination (4,2) and
		// ratios 0.5 and 0.25 give (2,0.5), keeping the current z.
		while (!heartYCurve.IsTimeUp())
		{
			float ratioX = heartXCurve.Step();
			float ratioY = heartYCurve.Step();
			heartLose.transform.position = new Vector3(heartOrigPos.x + xDist * ratioX, heartOrigPos.y + yDist * ratioY, heartLose.transform.position.z);
			yield return 0;
		}
		heartLose.transform.position = _heartDest.position;		
		
		scaleCurve.Start(true);
		float origScale = heartLose.transform.localScale.x;
		while (!scaleCurve.IsTimeUp())
		{
			float scale = origScale * scaleCurve.Step();
			heartLose.transform.localScale = new Vector3(scale,scale,1);
			yield return 0;
		}
		
		if (Game.gameMode == GameMode.Arcade)
			Game.LoadStage("ArcadeGame");
		else
			Game.LoadStage("CasualGame");
	}
	
	public IEnumerator FadeIn_CO(exSpriteColorController _colorCtrl)
	{
		float timer = 0;
		float duration = 0.3f;
		// Alpha rises linearly over 0.3 seconds, so 0.15 s in gives 0.5; the final value is forced
		// to 1 because the loop can stop short of it.
		while (timer < duration)
		{
			float alpha = (timer/duration);
			_colorCtrl.color = new Color(1,1,1,alpha);
			timer += Time.deltaTime;
			yield return 0;
		}
		
		_colorCtrl.color = new Color(1,1,1,1);
	}
	
	public IEnumerator FadeOut_CO(exSpriteColorController _colorCtrl)
	{
		float timer = 0;
		float duration = 0.3f;
		while (timer < duration)
		{
			float ratio = (timer/duration);
			float alpha = 1 - ratio;
			_colorCtrl.color = new Color(1,1,1,alpha);
			timer += Time.deltaTime;
			yield return 0;
		}
		
		_colorCtrl.color = new Color(1,1,1,0);
	}
	
	public void EnableButtons(bool _enable, exUIButton[] _btns)
	{
		for (int i=0; i<_btns.Length; i++)
		{
			_btns[i].activeSelf = _enable;
		}
	}
	
	public void ShowStarterPackBuy(MainMenuStageUI.PanelType _backTo)
	{
		// Uses the static instance's ui, which is assigned at the top of Start; a call made before
		// that finds inst.ui null.
		GiftPack pack = Game.GetGiftPack(Purchase.StarterPack);
		inst.ui.giftBuyCtrl.Refresh(pack);
		inst.ui.giftBuyCtrl.backToPanel = _backTo;
		inst.ui.GoTo(MainMenuStageUI.PanelType.GiftBuy);
	}
}
