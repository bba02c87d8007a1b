/*
 * Fills a clipped scroll view with shop entries for purchase types and handles panel fades and the
 * native back action. Init creates the entry list and starts InitShopEntries. Outside the editor
 * that coroutine polls every 0.1 s until the store is ready, then rebuilds the entries;
 * RefreshEntries reruns it. Entries stack downward from the content anchor and are registered with
 * clipping, the scroll view, the UI manager and the stage UI layer. The native back handler is
 * added at each fade-in start and removed when a fade-out finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoldShopPanelCtrl : MonoBehaviour {
	
	public GameObject shopEntryPrefab;
	public GameObject freeGoldPrefab;
	private int itemCount = 0;
	
	private List<GameObject> elementList; 
	private exUIScrollView scrollView;
	private exClipping clipping;
	private exSpriteColorController colorCtrl;

	public MainMenuStageUI.PanelType backToPanel = MainMenuStageUI.PanelType.Home;
	
	private void Awake(){
		scrollView = GetComponentInChildren<exUIScrollView>();
		clipping = GetComponentInChildren<exClipping>();
		colorCtrl = GetComponent<exSpriteColorController>();
	}
	
	public void Init(){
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
					Metrics.PageBegin("GoldShopPanel");
					// Binding while shown makes the device back action return to backToPanel from
					// this panel.
					MainMenuStage.inst.onNativeBack += OnNativeBack;
			});
			panel.AddEventListener("onFinishFadeOut",
				(_event)=>{
					transform.position = new Vector3(2000,0f,0f);
					Metrics.PageEnd("GoldShopPanel");
					MainMenuStage.inst.onNativeBack -= OnNativeBack;
			});
		}
		
		elementList = new List<GameObject>();
		
		StartCoroutine(InitShopEntries());
	}
	
	public void RefreshEntries(){
		StartCoroutine(InitShopEntries());
	}
	
	private IEnumerator InitShopEntries(){
		if(!Application.isEditor){
			// Outside the editor, a missing iapCtrl ends the coroutine without building any
			// entries.
			if(Game.iapCtrl==null){
				yield break;
			}
			
			while(!Game.iapCtrl.isStoreReady){
				yield return new WaitForSeconds(0.1f);
			}
		}
		
		ClearEntries();
		// Lists Purchase values 0 through 7 in enum order and skips DoubleGold once the profile
		// already has it.
		for(int i=0;i<8;i++){
			if(i==(int)Purchase.DoubleGold){
				if(Game.playerProfile.isDoubleGold){
					continue;
				}
			}
			AddShopEntry((Purchase)i);
		}
		
		colorCtrl.RegisterColor(gameObject);
	}
	
	private void ClearEntries(){
		for(int i=0;i<elementList.Count;i++){
			Destroy(elementList[i]);
		}
		elementList.Clear();
		itemCount = 0;
	}
	
	private void AddWallEntry(){
		GameObject entry = Instantiate(freeGoldPrefab) as GameObject;
		exUIControl uiControl = entry.GetComponent<exUIControl>();
		
		exUIButton btn = entry.GetComponent<exUIButton>();
		btn.AddEventListener("onClick",
			(_event)=>{
				OnFreeGold();
		});
		
		float entryHeight = uiControl.height;
		// Entries are centered in rows one control height tall below the anchor: with height 100,
		// entry 0 sits at -50 and entry 1 at -150.
		float posY = 0 - itemCount*entryHeight - entryHeight/2;
		
		entry.transform.parent = scrollView.contentAnchor.transform;
		entry.transform.localPosition = new Vector3(0,posY,entry.transform.position.z);
		
		// Content height grows by height plus 5 per entry: after two entries of height 100 it is
		// 2*105=210.
		scrollView.contentSize = new Vector2(uiControl.width,(itemCount+1)*(entryHeight+5));
		
		clipping.Add(entry);
		scrollView.AddChild(uiControl);
		exUIMng.FindAndAddChild(uiControl);
		
		MainMenuStage.inst.uiLayer.Add(entry);
		elementList.Add(entry);
		itemCount++;
	}
	
	private void AddShopEntry(Purchase _purchase){
		GameObject entry = Instantiate(shopEntryPrefab) as GameObject;
		ShopEntry shopEntry = entry.GetComponent<ShopEntry>();
		exUIControl uiControl = entry.GetComponent<exUIControl>();
		shopEntry.Init((int)_purchase);
		
		float entryHeight = uiControl.height;
		float posY = 0 - itemCount*entryHeight - entryHeight/2;
		
		entry.transform.parent = scrollView.contentAnchor.transform;
		entry.transform.localPosition = new Vector3(0,posY,entry.transform.position.z);
		
		scrollView.contentSize = new Vector2(uiControl.width,(itemCount+1)*(entryHeight+5));
		
		clipping.Add(entry);
		scrollView.AddChild(uiControl);
		exUIMng.FindAndAddChild(uiControl);
		
		MainMenuStage.inst.uiLayer.Add(entry);
		elementList.Add(entry);
		itemCount++;
	}
	
	private void OnBack(exUIEvent _event){
		MainMenuStage.inst.ui.GoTo(backToPanel);
	}
	
	private void OnFreeGold(){
		Debug.Log("go to wall.");
		Game.ShowWall();
	}
	
	private void OnRestorePurchase(exUIEvent _event){
		Game.RestorePurchase();
	}
	
	private void OnNativeBack(){
		MainMenuStage.inst.ui.GoTo(backToPanel);
	}
}
