/*
 * Runs the options screen, which toggles Game's music and sound-effect flags and rewrites the two
 * buttons' labels after each change. A credit toggle swaps between the button group and the credit
 * group. Init registers child colors, hooks fade events that slide the panel in from the left and
 * out to the right, and resets to the button group. Labels are refreshed on every fade-in, so they
 * match flags changed elsewhere.
 */
using UnityEngine;

public class OptionPanelCtrl : MonoBehaviour
{
	
	public exSpriteFont[] txtBtnTitles;
	public exSpriteFont[] txtBtnStatus;
	public string[] strBtnTitles;
	public string strStatusOn;
	public string strStatusOff;
	
	public GameObject panelBtn;
	public GameObject panelCredit;


	public void Init()
	{
		exSpriteColorController colorController = GetComponent<exSpriteColorController>();
		if(colorController)
		{
			colorController.RegisterAllChildren();
		}
		
		exUIPanel panel = GetComponent<exUIPanel>();
		if(panel)
		{
			panel.AddEventListener("onFadeIn", (_event) => {
				exUIRatioEvent e = _event as exUIRatioEvent;
				transform.position = Vector3.Lerp(new Vector3(-1000, 0), new Vector3(0, 0),
					e.ratio);
			});
			panel.AddEventListener("onFadeOut", (_event) => {
				exUIRatioEvent e = _event as exUIRatioEvent;
				transform.position = Vector3.Lerp(new Vector3(0, 0), new Vector3(1000, 0),
					e.ratio);
			});
			
			panel.AddEventListener("onStartFadeIn", (_event) => {
				transform.position = Vector3.zero;
				Metrics.PageBegin("OptionPanel");
				
				UpdateButtonStatus();
				
			});
			
			panel.AddEventListener("onFinishFadeOut", (_event) => {
				transform.position = new Vector3(2000, 0, 0);
				Metrics.PageEnd("OptionPanel");
			});
		}
		
		panelBtn.SetActive(true);
		panelCredit.SetActive(false);
	}
	
	/// <summary>
	/// Index 0 is music and index 1 is sound, so each label array needs at least two entries. Each
	/// title names the action a press would take, and each status line shows the current state. For
	/// example, with music on, the title is strStatusOff + strBtnTitles[0], and the status reads
	/// "strBtnTitles[0]: strStatusOn".
	/// </summary>
	void UpdateButtonStatus()
	{
		if(Game.isPlayMusic)
		{
			txtBtnTitles[0].text = strStatusOff + strBtnTitles[0];
			txtBtnStatus[0].text = strBtnTitles[0]+": "+strStatusOn;
		}
		else 
		{
			txtBtnTitles[0].text = strStatusOn + strBtnTitles[0];
			txtBtnStatus[0].text = strBtnTitles[0] + ": " + strStatusOff;
		}
		
		if(Game.isPlaySoundFX)
		{
			txtBtnTitles[1].text = strStatusOff + strBtnTitles[1];
			txtBtnStatus[1].text = strBtnTitles[1]+": " + strStatusOn;
		}
		else
		{
			txtBtnTitles[1].text = strStatusOn + strBtnTitles[1];
			txtBtnStatus[1].text = strBtnTitles[1] + ": " + strStatusOff;
		}
	}

	/// <summary>
	/// Plays the press sound, flips the flag, then redraws both labels so they match.
	/// </summary>
	void OnToggleMusic(exUIEvent _event)
	{
		MainMenuStageAudioMng.inst.PlayBtnPressed();
		
		Game.isPlayMusic = !Game.isPlayMusic;
		UpdateButtonStatus();
	}
	void OnToggleSound(exUIEvent _event)
	{
		MainMenuStageAudioMng.inst.PlayBtnPressed();
		
		Game.isPlaySoundFX = !Game.isPlaySoundFX;
		UpdateButtonStatus();
	}

	/// <summary>
	/// Init activates only the button group, and each call flips both groups, so exactly one group
	/// is visible at a time.
	/// </summary>
	void OnToggleCredit(exUIEvent _event)
	{
		panelBtn.SetActive(!panelBtn.activeSelf);
		panelCredit.SetActive(!panelCredit.activeSelf);
	}
	
	void OnBack(exUIEvent _event)
	{
		MainMenuStage.inst.ui.GoTo(MainMenuStageUI.PanelType.Home);
	}
}
