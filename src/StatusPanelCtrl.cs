using UnityEngine;
using System;

public class StatusPanelCtrl : MonoBehaviour {
	public exSpriteFont txtGold;
	public exSpriteFont txtDiamond;
	public exSpriteFont txtEnergy;
	public exSpriteFont txtEnergyTimer;
	public exSpriteFont txtStar;
    
	void Awake() {
		
	}
    
	public void Init() {
		Game.onUpdateCurrency += OnUpdateCurrency;
		
		Refresh();
	}
	
	public void Update() {
		if(Game.isUnitTest) {
			return;
		}
		
		
		if(Game.playerProfile.energy < Game.MaxEnergy) {
            TimeSpan elapsed = DateTime.Now-new DateTime(Game.playerProfile.energyCheckTime);
			TimeSpan timeLeft = new TimeSpan(0);
			
            if(elapsed >= Game.recoverTimePerEnergy) {
                Game.CheckEnergy();
				timeLeft = Game.recoverTimePerEnergy;
            } else {
				timeLeft = Game.recoverTimePerEnergy - elapsed;
			}
            
			txtEnergyTimer.text = string.Format("{0}:{1}", timeLeft.Minutes.ToString("#0"), timeLeft.Seconds.ToString("00"));
        } else {
			txtEnergyTimer.text = "MAX";
		}
		
#if UNITY_EDITOR || DEVELOPMENT_BUILD
		if(Input.GetKeyDown (KeyCode.H)) {
			Game.AddEnergy(1);
		} else if(Input.GetKeyDown (KeyCode.J)) {
			Game.SpendEnergy(1);
		}
        
        if(Input.GetKey(KeyCode.D) && Input.GetKey(KeyCode.P)) {
            Game.ResetPlayerProfile();   
        }
		
		if(Input.GetKeyDown (KeyCode.G)) {
			Game.GainGold(100);
		}

		if(Input.GetKeyDown (KeyCode.H)) {
			Game.GainDiamond(5);
		}
		
		if(Input.GetKeyDown (KeyCode.S)) {
			Game.playerProfile.star ++;
		}
		
		if(Input.GetKeyDown (KeyCode.U)) {
			Game.ResetPlayerProfile();
		}

		if(Input.GetKeyDown(KeyCode.O)) {
			GiftPack pack = Game.GetGiftPack(Purchase.ProgressPack);
			MainMenuStage.inst.ui.giftBuyCtrl.Refresh(pack);
            MainMenuStage.inst.ui.giftBuyCtrl.backToPanel = MainMenuStageUI.PanelType.Prepare;
		    MainMenuStage.inst.ui.GoTo(MainMenuStageUI.PanelType.GiftBuy);
		}
#endif

	}

	void OnUpdateCurrency() {
        if(this) {
		    Refresh();
        }
	}

	public void Refresh() {
		if(!Game.isUnitTest) {
			txtGold.text = Game.playerProfile.gold.ToString();
			txtStar.text = Game.playerProfile.star.ToString();
			txtDiamond.text = Game.playerProfile.diamond.ToString();

			int energy = Game.playerProfile.energy;
			int maxEnergy = Game.MaxEnergy;
			txtEnergy.text = energy.ToString();
			
			if(energy >= maxEnergy) {
				txtEnergyTimer.text = "MAX";
			}
		}
	}
	
	public void OnGoldShop(exUIEvent _event) {
		MainMenuStage.inst.ui.goldShopCtrl.backToPanel = MainMenuStageUI.PanelType.Home;
		MainMenuStage.inst.ui.GoTo(MainMenuStageUI.PanelType.GoldShop);
	}
}
