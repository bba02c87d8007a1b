/*
 * Casual-mode lose panel. Its Init replaces the base Init. Fade-in shows the hero's defeat pose,
 * the energy count and the level goal progress; there is no score and gold count-up. Fade-out only
 * moves the panel away, without resuming the stage. A restart spends one energy and plays the
 * inherited heart animation into the CasualGame stage. With no energy it returns to the main menu
 * at quest selection.
 */
using UnityEngine;

public class LosePanelCasualCtrl : LosePanelCtrl {

    public exSprite goalIcon;
    public exSpriteFont goalDesc;
    public exSpriteFont completion;

    public override void Init()
    {

        // base.Init is not called, so only these listeners are registered and the score and gold
        // texts are not reset here.
        exUIPanel panel = GetComponent<exUIPanel>();
        if (panel)
        {
            panel.AddEventListener("onStartFadeIn", (uievent) =>
            {
                transform.position = Vector3.zero;
                InitChar();
                InitQuest();
            });

            panel.AddEventListener("onFinishFadeIn", (uievent) =>
            {
            });

            panel.AddEventListener("onFinishFadeOut", (uievent) =>
            {
                transform.position = GameStagePoolMng.outOfWorld;
            });

        }


        heartLose.enabled = false;

    }



    private void InitQuest()
    {
        CasualStage stage = GameStage.inst as CasualStage;
        LevelInfo levInfo = stage.levelInfo;

        goalIcon.textureInfo = levInfo.goalIcon;

        int goalAmount = levInfo.goalAmount;
        int curAmount = stage.GetCurrentGoalCount() ;

        // Progress is shown as current over required, for example "3/10".
        completion.text = curAmount + "/" + goalAmount;
        goalDesc.text = levInfo.GetGoalDesc();

    }

    protected override void InitChar()
    {
        spChar.textureInfo = GameStage.inst.heroInfo.defeatPose;
        txtEnergy.text = Game.playerProfile.energy.ToString();
    }

    private void OnRestart(exUIEvent _event)
    {
        if (!isRestarting)
        {

            // The flag is set before spending energy, so further clicks during the animation or
            // stage load do nothing.
            isRestarting = true;
            if (Game.SpendEnergy(1))
            {
                txtEnergy.text = Game.playerProfile.energy.ToString();

                StartCoroutine(EnterGameWithEnergyLose("CasualGame"));
            }
            else
            {
                // initPanel is set before loading so the main menu opens on quest selection.
                Game.initPanel = MainMenuStageUI.PanelType.QuestSel;
                Game.ShowAD();
                Game.LoadStage("MainMenu");
            }
        }
        
    }
}
