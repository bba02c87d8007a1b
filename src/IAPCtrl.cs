/*
 * Runs in-app purchases. On iOS it starts a store purchase or restore, fades in a connecting
 * overlay with UI input off, and verifies the receipt with a server before granting goods. On
 * Android it asks the current activity to pay, and grants goods when the activity calls back with
 * an alias. isPurchasing, curProductID and curPurchaseID describe the one purchase in flight;
 * OnPurchaseSuccessful and the failure callbacks clear them. Each outcome stops running coroutines
 * and starts the hide coroutine, which fades the overlay and restores input.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using MiniJSON;

public class IAPCtrl : MonoBehaviour 
{
	[System.NonSerialized]
	public bool isStoreReady = false;
	/// <summary>
	/// Makes PurchaseItem ignore new requests until the current purchase succeeds or fails.
	/// </summary>
	private bool isPurchasing = false;
	private bool isSandBox = true;
	string curProductID = string.Empty;
	/// <summary>
	/// -1 means no purchase in flight; VerifyLastPurchase grants goods only when it is 0 or more.
	/// </summary>
	int curPurchaseID = -1;

	public void Init()
	{
		isStoreReady = true;
		// Init must run before buying so the store callbacks below reach this component.
		IOSInAppPurchaseManager.instance.addEventListener(IOSInAppPurchaseManager.STORE_KIT_INITIALIZED, OnStoreKitInited);
		IOSInAppPurchaseManager.instance.addEventListener(IOSInAppPurchaseManager.PRODUCT_BOUGHT, onProductBought);
		IOSInAppPurchaseManager.instance.addEventListener(IOSInAppPurchaseManager.TRANSACTION_FAILED, onTransactionFailed);
		IOSInAppPurchaseManager.instance.addEventListener(IOSInAppPurchaseManager.RESTORE_TRANSACTION_FAILED, onRestoreTransactionFailed);
	}
	
	public void PurchaseItem(int _purchaseID)
	{
		if (isPurchasing)
		{
			return;
		}
		// The requested ids are stored so the product the store reports can be checked against
		// them after verification.
		curProductID = Game.GetProductIdentifier(_purchaseID);
		curPurchaseID = _purchaseID;
		IOSInAppPurchaseManager.instance.buyProduct(curProductID);
		
		isPurchasing = true;
		// Cancels any show or hide fade still running, so the overlays never overlap.
		StopAllCoroutines();
		StartCoroutine("ShowPurchaseConnecting_CO");
	}
	
	public void RestoreIAP() 
	{
		isPurchasing = true;
		IOSInAppPurchaseManager.instance.restorePurchases ();
		StopAllCoroutines();
		StartCoroutine("ShowPurchaseConnecting_CO");
	}
	
	IEnumerator ShowPurchaseConnecting_CO()
	{
		// Input stays off until HidePurchaseConnecting_CO turns it back on after its fade.
		exUIMng.inst.enabled = false;
		yield return StartCoroutine(Game.connecting.Fade(true, 0.3f));
	}
	
	IEnumerator HidePurchaseConnecting_CO()
	{
		yield return StartCoroutine(Game.connecting.Fade(false, 0.3f));
		exUIMng.inst.enabled = true;
	}

	//// IOS 购买 events 
	void OnStoreKitInited()
	{
		
		IOSInAppPurchaseManager.instance.removeEventListener("store_kit_initialized", OnStoreKitInited);
		
		Debug.Log("StoreKit Inited, Avaliable products count: " + IOSInAppPurchaseManager.instance.products.Count);

		if (IOSInAppPurchaseManager.instance.products.Count > 0)
		{
			isStoreReady = true;

		}
	}

	IEnumerator VerifyLastPurchase(string _receipt)
	{
		// The online config value "sandbox" decides whether the receipt is sent as a test. If it
		// fails to parse, TryParse sets isSandBox to false.
		if (Boolean.TryParse(Metrics.GetOnlineConfigParamForKey("sandbox"), out isSandBox))
		{
			Debug.Log("isSandBox: " + isSandBox);
		}
		else 
		{
			Debug.Log("sandbox value: " + Metrics.GetOnlineConfigParamForKey("sandbox"));
		}
		
		WWWForm form = new WWWForm();
		form.AddField("receipt", _receipt);
		if (isSandBox)
		{
			form.AddField("isTest", "1");
		}

		WWW wwwRequest = new WWW("http://203.0.113.10/validation.php", form);
		yield return wwwRequest;
		
		Debug.Log("Request Text: " + wwwRequest.text);
		IDictionary status = Json.Deserialize (wwwRequest.text) as IDictionary;
		// A null parse result, or a missing or nonzero status, takes the invalid-receipt branch.
		if (status != null && status["status"] != null && status["status"].ToString() == "0") 
		{
			// onProductBought replaced curProductID with the store's id, so this compares what was
			// requested with what was bought. On a mismatch only the overlay is hidden.
			if (curPurchaseID >= 0 && Game.GetProductIdentifier(curPurchaseID) == curProductID)
			{
				IOSNativePopUpManager.showMessage("Purchase Successful", "You have got " + curProductID);
				OnPurchaseSuccessful(curPurchaseID);
			}
			else 
			{
				Debug.Log("invalid productIdentifier.");
				StopAllCoroutines();
				StartCoroutine("HidePurchaseConnecting_CO");
			}
		}
		else 
		{
			IOSNativePopUpManager.showMessage("Invalid Transaction Receipt.", "Please remove any IAP hacker app to proceed the purchase.");
			isPurchasing = false;
			curProductID = string.Empty;
			curPurchaseID = -1;
			StopAllCoroutines();
			StartCoroutine("HidePurchaseConnecting_CO");
		}
	}

	void onProductBought(CEvent e) 
	{
		IOSStoreKitResponse response = e.data as IOSStoreKitResponse;

		Debug.Log("STORE KIT GOT BUY: " + response.productIdentifier);
		
		curProductID = response.productIdentifier;
		Debug.Log("RECIPT length: " + (response.receipt != null ? response.receipt.Length : 0));
		
		// Goods are granted only after VerifyLastPurchase succeeds, not here.
		StartCoroutine(VerifyLastPurchase(response.receipt));
	}

	void onTransactionFailed(CEvent e) 
	{
		IOSStoreKitResponse response = e.data as IOSStoreKitResponse;
		
		IOSNativePopUpManager.showMessage("Fail", response.error);
		isPurchasing = false;
		curProductID = string.Empty;
		curPurchaseID = -1;
		StopAllCoroutines();
		StartCoroutine("HidePurchaseConnecting_CO");
	}
	
	void onRestoreTransactionFailed() 
	{
		IOSNativePopUpManager.showMessage("Fail", "Restore Failed");
		isPurchasing = false;
		curProductID = string.Empty;
		curPurchaseID = -1;
		StopAllCoroutines();
		StartCoroutine("HidePurchaseConnecting_CO");
	}

	//// 安卓UNI支付 api
	public void AutoPurchase(int _purchaseID)
	{
		// Grants the goods directly, with no store call or receipt.
		OnPurchaseSuccessful(_purchaseID);
	}

	public void UniMessagePay(string _payAlias, string _payDesc)
	{
		try{
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			// The Java call is posted to the activity's UI thread.
			jo.Call("runOnUiThread",new AndroidJavaRunnable(() => {
				jo.Call("PayWithProductID",_payAlias, _payDesc);
			}));
		}
		catch(Exception e)
		{
			Debug.LogWarning(e.Message);
		}
	}
	
	public void UniMoreGames()
	{
		try{
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			jo.Call("runOnUiThread",new AndroidJavaRunnable(() => {
				jo.Call("ShowMoreGames");
			}));
		}
		catch(Exception e)
		{
			Debug.LogWarning(e.Message);
		}
	}
	
    private void OnPurchaseSuccessful(int _purchaseID)
    {
        PurchaseInfo info = Game.GetPurchaseInfo(_purchaseID);

        bool isSuccess = false;
        // Gold and diamond packs grant amount plus giftAmount; 100 plus 20 gives 120. DoubleGold
        // sets a flag, and the three pack ids go through GainGiftPack. Any other id grants
        // nothing, but the profile is still saved and the purchase state cleared.
        switch ((Purchase)_purchaseID)
        {
            case Purchase.DoubleGold:
                isSuccess = true;
                Game.playerProfile.isDoubleGold = true;

                if (MainMenuStage.inst.ui.goldShopCtrl)
                {
                    MainMenuStage.inst.ui.goldShopCtrl.RefreshEntries();
                }
                break;
            case Purchase.SmallGold:
                Game.GainGold(info.amount + info.giftAmount);
                isSuccess = true;
                break;
            case Purchase.MediumGold:
                Game.GainGold(info.amount + info.giftAmount);
                isSuccess = true;
                break;
            case Purchase.BigGold:
                Game.GainGold(info.amount + info.giftAmount);
                isSuccess = true;
                break;
            case Purchase.SmallDiamond:
                Game.GainDiamond(info.amount + info.giftAmount);
                isSuccess = true;
                break;
            case Purchase.MediumDiamond:
                Game.GainDiamond(info.amount + info.giftAmount);
                isSuccess = true;
                break;
            case Purchase.BigDiamond:
                Game.GainDiamond(info.amount + info.giftAmount);
                isSuccess = true;
                break;
            case Purchase.MegaDiamond:
                Game.GainDiamond(info.amount + info.giftAmount);
                isSuccess = true;
                break;
            case Purchase.StarterPack:
				case Purchase.ProgressPack:
				case Purchase.ValuePack:
                GainGiftPack((Purchase)_purchaseID);
                isSuccess = true;
                break;
        }

        if (isSuccess)
        {
			if (MainMenuStageAudioMng.inst != null)
			{
            MainMenuStageAudioMng.inst.PlayPay();
			}
            // Any successful purchase switches off ads in the profile.
            Game.playerProfile.hasAD = false;
        }
        Game.SavePlayerProfile();
		
		isPurchasing = false;
		curProductID = string.Empty;
		curPurchaseID = -1;
		StopAllCoroutines();
		StartCoroutine("HidePurchaseConnecting_CO");

		// An open in-game buy panel is notified after the purchase state has been cleared.
		if (GameStage.inst != null && GameStage.inst.ui.isInGameBuy())
		{
			GameStage.inst.ui.buyCtrl.OnPurchaseSuccessful();
		}
    }

    private void GainGiftPack(Purchase _purchaseType)
    {
        Debug.Log("get giftpack: " + _purchaseType);
        GiftPack giftPack = Game.GetGiftPack(_purchaseType);

        // Bought and free currency are granted separately, then spells if the pack has any. The
        // Eira hero is unlocked and made current only if it is not unlocked yet.
        if (giftPack.buyCurrency == CurrencyType.Gold)
        {
            Game.GainGold(giftPack.buyItemCount);
        }
        else
        {
            Game.GainDiamond(giftPack.buyItemCount);
        }

        if (giftPack.freeCurrency == CurrencyType.Gold)
        {
            Game.GainGold(giftPack.freeItemCount);
        }
        else
        {
            Game.GainDiamond(giftPack.freeItemCount);
        }

        if (giftPack.freeSpellCount > 0)
        {
            Game.AddSpellUsageAll(giftPack.freeSpellCount);
        }
        if (giftPack.giveHero == true && Game.isHeroUnlocked((int)Hero.Eira) == false)
        {
            Game.UnlockHero((int)Hero.Eira);
            Game.SetCurrentHero((int)Hero.Eira);
        }
        // Set for all three pack kinds, not just the starter pack.
        Game.playerProfile.gotStarterPack = true;
        Game.SavePlayerProfile();

        // The gift panel opens in whichever stage exists, checking the main menu first.
        if (MainMenuStage.inst)
        {
            MainMenuStage.inst.ui.giftGotCtrl.Refresh(giftPack);
            MainMenuStage.inst.ui.giftGotCtrl.backToPanel = MainMenuStage.inst.ui.giftBuyCtrl.backToPanel;
            MainMenuStage.inst.ui.GoTo(MainMenuStageUI.PanelType.GiftGot);
        }
        else if (GameStage.inst)
        {
            GameStage.inst.ui.giftGotCtrl.Refresh(giftPack);
            GameStage.inst.ui.GoTo(GameStageUI.PanelType.GiftGot);
        }
    }
	
	private void PreparePaymentCount(int _purchaseID)
	{
		PurchaseInfo info = Game.GetPurchaseInfo(_purchaseID);
		
		string proID = info.productIdentifier;
		ProductTemplate pro = IOSInAppPurchaseManager.instance.GetProductById(proID);
		
		// The store's price string is parsed as a number and reported together with the pack's
		// amount.
		double price = Double.Parse(pro.price);
		Metrics.CountPaymentGold(price, info.amount);
	}

    public void OnUniPaySuccess(string _payIDAlias)
    {
        // Maps the Android pay alias back to a purchase id before granting.
        int purchaseID = Game.GetPurchaseIDByAlias(_payIDAlias);
        OnPurchaseSuccessful(purchaseID);
    }

    public void OnUniPayFailed(string _alias)
    {
        Debug.Log("unipay failed, alias: " + _alias);
    }
    
    public void OnUniPayCanceled(string _alias)
    {
        Debug.Log("unipay failed, alias: " + _alias);
    }

}
