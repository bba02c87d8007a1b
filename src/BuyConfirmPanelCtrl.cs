/*
 * Sells a full energy refill for diamonds. The panel slides in and out on the panel's fade ratio,
 * copies the status panel's energy timer each frame while energy is below the maximum, and returns
 * to backToPanel on back or after a purchase. A failed purchase opens the warning panel, set to
 * return here.
 */
using UnityEngine;

public class BuyConfirmPanelCtrl : MonoBehaviour {

	public exSpriteFont energyTimer;

	public int fullEnergyPrice;

	/// <summary>
	/// Set by callers before opening, such as the difficulty panel; Unity does not save it with the
	/// scene.
	/// </summary>
	[System.NonSerialized]
	public MainMenuStageUI.PanelType backToPanel = MainMenuStageUI.PanelType.Home;
	
	public void Init() {
		var spColorCtrl = GetComponent<exSpriteColorController>();
		if (spColorCtrl) {
			spColorCtrl.RegisterAllChildren();
		}//~if spColorCtrl
		
		var panel = GetComponent<exUIPanel>();
		if (panel) {
			panel.AddEventListener("onFadeIn",
				                       (evt) => {
					var ratioEvt = evt as exUIRatioEvent;
					transform.position = Vector3.Lerp(new Vector3(-1000,0,0), new Vector3(0,0,0), ratioEvt.ratio);
				}
				, false
			);
			
			panel.AddEventListener("onFadeOut",
				                       (evt) => {
					var ratioEvt = evt as exUIRatioEvent;
					transform.position = Vector3.Lerp(new Vector3(0,0,0), new Vector3(1000,0,0), ratioEvt.ratio);
				}
				, false
			);
			
			panel.AddEventListener("onStartFadeIn", 
				(evt) => { 
					transform.position = Vector3.zero; 
					Metrics.PageBegin("BuyConfirmPanel");
				}
				, false
			);
			
			panel.AddEventListener("onFinishFadeOut",
				(evt) => { 
					transform.position = new Vector3(2000,0,0); 
					Metrics.PageEnd("BuyConfirmPanel");
				}
				, false
			);
		}//~if panel
	}

	private void Update() {
		// At full energy the timer text keeps whatever was last copied.
		if(Game.playerProfile.energy < Game.MaxEnergy) {
			StatusPanelCtrl ctrl = MainMenuStage.inst.ui.statusCtrl;
			if(ctrl) {
				energyTimer.text = ctrl.txtEnergyTimer.text;
			}
		}
	}
	
	private void OnBack(exUIEvent _event) {
		MainMenuStage.inst.ui.GoTo(backToPanel);
	}
	
	private void OnBuyEnergy(exUIEvent _event) {
		if (Game.SpendDiamond(fullEnergyPrice)) {
			MainMenuStageAudioMng.inst.PlayPay();
			// Adds MaxEnergy whatever the current energy is.
			Game.AddEnergy(Game.MaxEnergy);
			MainMenuStage.inst.ui.GoTo(backToPanel);
		} else {
			MainMenuStage.inst.ui.warningCtrl.backToPanel = MainMenuStageUI.PanelType.BuyConfirm;
			MainMenuStage.inst.ui.warningCtrl.Refresh(WarningPanelCtrl.WarningType.NotEnoughGold, CurrencyType.Diamond);
			MainMenuStage.inst.ui.GoTo(MainMenuStageUI.PanelType.Warning);
		}
	}

}
