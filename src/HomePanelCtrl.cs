/*
 * Sets up the home screen: registers sprite colors, slides the panel in and out on its fade events
 * and sends button events to other panels. At every fade-in start, and in Init itself, it hides
 * the starter-pack button once the profile has received it and adds QuitApp to the stage's native
 * back event; a finished fade-out removes it. QuitApp gets the current Android activity through
 * the Unity player class and asks it to run QuitApp on its UI thread.
 */
using UnityEngine;

public class HomePanelCtrl : MonoBehaviour {
	public exUIButton btnArcade;
	public exUIButton btnQuest;
	public exUIButton btnQuickStart;
	public exUIButton btnKTPlay;
	public exUIButton btnLeaderboard;
	public GameObject newModeNotice;
	public exUIButton btnStarterPack;
	
	public void Init(){
		transform.position = Vector3.zero;
		exSpriteColorController colorCtrl = GetComponent<exSpriteColorController>();
		if(colorCtrl){
			colorCtrl.RegisterAllChildren();
		}
		
		exUIPanel panel = GetComponent<exUIPanel>();
		if(panel){
			panel.AddEventListener("onFadeIn",
				(_event)=>{
					exUIRatioEvent ratioEvt = _event as exUIRatioEvent;
					transform.position = Vector3.Lerp(new Vector3(-1000f,0,0),new Vector3(0f,0f,0f),ratioEvt.ratio);
			});
			panel.AddEventListener("onFadeOut",
				(_event)=>{
					exUIRatioEvent ratioEvt = _event as exUIRatioEvent;
					transform.position = Vector3.Lerp(new Vector3(0,0,0f),new Vector3(1000f,0f,0f),ratioEvt.ratio);
			});

			panel.AddEventListener("onStartFadeIn",
				(_event)=>{
					transform.position = Vector3.zero;
					Metrics.PageBegin("HomePanel");
				
					if(!Application.isEditor){
						CheckSocialVisibility();
					}

					if(Game.playerProfile.gotStarterPack){
						btnStarterPack.gameObject.SetActive(false);
					}
				
					MainMenuStage.inst.onNativeBack += QuitApp;
			});
			panel.AddEventListener("onFinishFadeOut",
				(_event)=>{
					transform.position = new Vector3(2000,0f,0f);
					Metrics.PageEnd("HomePanel");
					MainMenuStage.inst.onNativeBack -= QuitApp;
			});
		}
		
		if(!Application.isEditor){
			CheckSocialVisibility();
		}

		if(Game.playerProfile.gotStarterPack){
			btnStarterPack.gameObject.SetActive(false);
		}
		
		MainMenuStage.inst.onNativeBack += QuitApp;
	}
	
	private void CheckSocialVisibility(){
	}
	
	private void OnSocial(exUIEvent _event){
		if(!Application.isEditor){
			Game.ktPlayCtrl.ShowKTPlay();
		}
	}

	private void OnMoreApps(exUIEvent _event){
		Debug.Log("click more app button.");
		Game.iapCtrl.UniMoreGames();
	}
	
	private void OnOption(exUIEvent _event){
		MainMenuStage.inst.ui.GoTo(MainMenuStageUI.PanelType.Option);
	}

	private void OnGoldShop(exUIEvent _event){
		// The gold shop opens only in the editor or once the store reports ready; otherwise the
		// tap does nothing. backToPanel is set first so the shop returns home.
		if(Application.isEditor||Game.iapCtrl.isStoreReady){
			MainMenuStage.inst.ui.goldShopCtrl.backToPanel = MainMenuStageUI.PanelType.Home;
			MainMenuStage.inst.ui.GoTo(MainMenuStageUI.PanelType.GoldShop);
		}
	}
	
	private void OnStatement(exUIEvent _event){
		MainMenuStage.inst.ui.GoTo(MainMenuStageUI.PanelType.UnlockNotice);
	}
	
	private void OnStarterPackBuy(exUIEvent _event){
		// The gift panel is filled with the starter pack and told to return home before it is
		// shown.
		GiftPack starterPack = Game.GetGiftPack(Purchase.StarterPack);
		MainMenuStage.inst.ui.giftBuyCtrl.Refresh(starterPack);
		MainMenuStage.inst.ui.giftBuyCtrl.backToPanel = MainMenuStageUI.PanelType.Home;
		MainMenuStage.inst.ui.GoTo(MainMenuStageUI.PanelType.GiftBuy);
	}
	
	private void OnStart(exUIEvent _event){
		MainMenuStage.inst.ui.GoTo(MainMenuStageUI.PanelType.Prepare);
	}
	
	private void QuitApp(){
		try{
			AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			
			jo.Call("runOnUiThread", new AndroidJavaRunnable(()=>{
				jo.Call("QuitApp");
			}));
		}catch(System.Exception e){
			Debug.LogWarning(e.Message);
		}
	}
}
