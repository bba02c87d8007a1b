/*
 * Tip screen. Init picks a random tip and registers fade callbacks. Once fade-in finishes,
 * LateUpdate blinks the continue text with blinkCurve until the player confirms. Confirming
 * returns the UI to backToPanel. ShowNewModeNotice and ShowCasualTips overwrite the tip text after
 * Init.
 */
using UnityEngine;

public class TipsPanelCtrl : MonoBehaviour
{
	
	
	public exSpriteFont tipsContent;
	public exSpriteFont txtContinue;
    public exTimebasedCurve blinkCurve;



	private string strTip;
    private bool isShowBlinking = false;

    /// <summary>
    /// Not serialized, so it starts as Lose on each load unless a caller sets it before
    /// confirmation.
    /// </summary>
    [System.NonSerialized]
    public GameStageUI.PanelType backToPanel = GameStageUI.PanelType.Lose;
	
	public string newModeNotice;
	
	
	public void Init()
	{

        exUIPanel panel = GetComponent<exUIPanel>();
        if (panel)
        {
            panel.AddEventListener("onStartFadeIn", (uievent) =>
            {
                transform.position = Vector3.zero;
            });

            panel.AddEventListener("onFinishFadeIn", (uievent) =>
            {
                blinkCurve.Start(true, -1f);
                isShowBlinking = true;
            });

            panel.AddEventListener("onFinishFadeOut", (uievent) =>
            {
                transform.position = new Vector3(2000f, 0f, 0f);
            });

        }
		
		if( Game.gameMode == GameMode.Arcade )
		{
			strTip = Game.GetRandomTip(); 
		}
		else
		{
			strTip = Game.GetRandomTip(); 
		}
		
		tipsContent.text = strTip;
		
	}
	
	public void ShowNewModeNotice()
	{
		tipsContent.text = newModeNotice ;
	}

    public void ShowCasualTips( int _index )
    {
        tipsContent.text = Game.GetCasualTip(_index);
    }
	
	private void LateUpdate()
	{
		if( isShowBlinking )
		{ 
			float alpha = blinkCurve.Step();
			Color tempColor = txtContinue.color;
			tempColor.a = alpha;
			txtContinue.color = tempColor;
		}
	}

    private void OnConfirmed(exUIEvent _event)
    {
        // Blinking stops, but the continue text keeps the alpha it had on the last step.
        isShowBlinking = false;
        GameStage.inst.ui.GoTo(backToPanel);
    }
	

}
