/*
 * Shows and grants the current star-quest reward each time the panel starts fading in. It also
 * slides the panel with the same fade handlers as the other panels, and Continue returns to
 * backToPanel.
 */
using UnityEngine;

public class StarRewardPanelCtrl : MonoBehaviour {
    public exSpriteFont questNum;
    public exSpriteFont rewardNum;

    public exSprite diamondIcon;
    public exSprite energyIcon;

    [System.NonSerialized] public MainMenuStageUI.PanelType backToPanel = MainMenuStageUI.PanelType.Home; 

    public void Init() {
        exSpriteColorController colorCtrl = GetComponent<exSpriteColorController>();
        if(colorCtrl) 
            colorCtrl.RegisterAllChildren();

        exUIPanel uiPanel = GetComponent<exUIPanel>();
        if(uiPanel) {
            uiPanel.AddEventListener("onFadeIn", delegate(exUIEvent _event) {
                exUIRatioEvent ratioEvent = (exUIRatioEvent)_event;
                transform.position = Vector3.Lerp(new Vector3(-1000, 0, 0), new Vector3(0, 0, 0), ratioEvent.ratio);
            });
            uiPanel.AddEventListener("onFadeOut", delegate(exUIEvent _event) {
                exUIRatioEvent ratioEvent = (exUIRatioEvent)_event;
                transform.position = Vector3.Lerp(new Vector3(0, 0, 0), new Vector3(1000, 0, 0), ratioEvent.ratio);
            });

            // Refresh runs at every fade-in start, so each opening of the panel calls a
            // Game.GainReward method.
            uiPanel.AddEventListener("onStartFadeIn", delegate(exUIEvent _event) {
                transform.position = Vector3.zero;

                Metrics.PageBegin("StarReward");

                Refresh();
            });

            uiPanel.AddEventListener("onFinishFadeOut", delegate(exUIEvent _event) {
                transform.position = new Vector3(2000f, 0f, 0f);

                Metrics.PageEnd("StarReward");
            });
        }
    }

    void Refresh() {
        // Energy takes priority over diamonds. If both are zero, an error is logged, nothing is
        // granted and "0" is shown.
        int rewardEnergy = Game.GetCurrentRewardEnergy();
        int rewardDiamond = Game.GetCurrentRewardDiamond();
        int rewardAmount = 0;

        // The reward index's quest is shown 1-based, so quest 0 reads "1".
        questNum.text = (Game.GetCurrentQuestByRewardIndex() + 1).ToString();
        if(rewardEnergy > 0) {
            rewardAmount = rewardEnergy;

            Game.GainRewardEnergy(rewardAmount);

            energyIcon.enabled = true;
            diamondIcon.enabled = false;
        } else if(rewardDiamond > 0) {
            rewardAmount = rewardDiamond;

            Game.GainRewardDiamond(rewardAmount);

            energyIcon.enabled = false;
            diamondIcon.enabled = true;
        } else {
            Debug.LogError("invalid reward.");
        }

        rewardNum.text = rewardAmount.ToString();

        // Sets Game.initPanel back to Home after the reward is granted.
        Game.initPanel = MainMenuStageUI.PanelType.Home;
    }

    void OnContinue(exUIEvent _event) {
        MainMenuStage.inst.ui.GoTo(backToPanel);
    }
}
