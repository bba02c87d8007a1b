/*
 * Shows one of three warnings, taking the title, body and button text from string arrays indexed
 * by the WarningType value. Refresh sets the type and the texts, and the currency overload puts a
 * currency name in place of [n]. InitNewVersionDownload reads the stored type, so it must follow
 * Refresh; it puts the version number in place of [n] and shows the ignore button. The main button
 * opens the gold shop or the download link, depending on type.
 */
using UnityEngine;

/// <summary>
/// Controller for the warning panel. Takes care of warning string and back panel settings.
/// </summary>
public class WarningPanelCtrl : MonoBehaviour {
	public exSpriteFont title;
	public exSpriteFont txtBtn;
	public exSpriteFont txtContent;
	/// <summary>
	/// Each array is indexed by (int)WarningType, so it needs one entry per value, in declaration
	/// order.
	/// </summary>
	public string[] strTitle;
	public string[] strContent;
	public string[] strBtnTxt;
	/// <summary>
	/// Indexed by (int)CurrencyType.
	/// </summary>
	public string[] strCurrency;
	public GameObject btnIgnore;
    public enum WarningType { NotEnoughGold, NewGameVersion, ContinueGame }
    
	[System.NonSerialized] public WarningType type = WarningType.NotEnoughGold;
	/// <summary>
	/// With None, back and native back only log a message.
	/// </summary>
	[System.NonSerialized] public MainMenuStageUI.PanelType backToPanel = MainMenuStageUI.PanelType.Home;



	/// <summary>
	/// Init exUI delegates and default panel position.
	/// </summary>
	public void Init() {
        
		exUIPanel panel = GetComponent<exUIPanel>();
		if (panel) {
			panel.AddEventListener("onStartFadeIn", delegate(exUIEvent _event) {
				transform.position = Vector3.zero;
				MainMenuStageAudioMng.inst.PlayWarning();
				// Native back is hooked when fade-in starts and unhooked after fade-out.
				MainMenuStage.inst.onNativeBack += OnNativeBack;
			});
			panel.AddEventListener("onFinishFadeOut", delegate(exUIEvent _event) {
				transform.position = new Vector3(2000, 0, 0);
				MainMenuStage.inst.onNativeBack -= OnNativeBack;
			});
		}
		
		btnIgnore.SetActive(false);
	}

	/// <summary>
	/// Refresh warning string by given warning type.
	/// </summary>
	/// <param name="_type">Warning type.</param>
	public void Refresh(WarningType _type) {
        type = _type;
		
		title.text = strTitle[(int)_type];
		txtContent.text = strContent[(int)_type];
		// The currency overload does not set the button text.
		txtBtn.text = strBtnTxt[(int)_type];
		btnIgnore.SetActive(false);
	}

	string downloadUrl = string.Empty;
	public void InitNewVersionDownload(string _versionNumber, string _url) {
		downloadUrl = _url;
		txtContent.text = strContent[(int)type].Replace("[n]", _versionNumber);
		
		btnIgnore.SetActive(true);
	}
	
	public void Refresh(WarningType _type, CurrencyType _currencyType) {
		type = _type;
		
		title.text = strTitle[(int)_type].Replace("[n]", strCurrency[(int)_currencyType]);
		txtContent.text = strContent[(int)_type].Replace("[n]", strCurrency[(int)_currencyType]);
		btnIgnore.SetActive(false);
	}

	void OnBack(exUIEvent _event) {
        if (backToPanel == MainMenuStageUI.PanelType.None) {
            Debug.Log("invalid backToPanel.");
            return;
        }
        MainMenuStage.inst.ui.GoTo(backToPanel);
	}
	
	void OnBtnPressed(exUIEvent _event) {
		// ContinueGame has no action here.
		if (type == WarningType.NotEnoughGold) {
            // The shop receives this warning's back target, so leaving the shop returns to the
            // same place.
            MainMenuStage.inst.ui.goldShopCtrl.backToPanel = backToPanel;
            MainMenuStage.inst.ui.GoTo(MainMenuStageUI.PanelType.GoldShop);
		} else if (type == WarningType.NewGameVersion) {
            MainMenuStage.inst.ui.GoTo(MainMenuStageUI.PanelType.Home);
			// Navigates home, then opens the stored download link.
			Application.OpenURL(downloadUrl);
		}
	}
	
	void OnIgnoreUpdate(exUIEvent _event) {
        MainMenuStage.inst.ui.GoTo(backToPanel);
	}
	
	void OnNativeBack() {
        if (backToPanel == MainMenuStageUI.PanelType.None) {
            Debug.Log("invalid backToPanel.");
            return;
        }
        MainMenuStage.inst.ui.GoTo(backToPanel);
	}
}
