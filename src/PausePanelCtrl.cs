/*
 * Pause overlay. Its exUIPanel callbacks move it on screen when fade-in starts. When fade-out
 * ends, they park it at x 2000 and resume the stage. In Quest mode, Init also fills the goal icon
 * and description from the CasualStage level info.
 */
using UnityEngine;

public class PausePanelCtrl : MonoBehaviour
{

    public exSprite goalIcon;
    public exSpriteFont goalDesc;
    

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
            });

            panel.AddEventListener("onFinishFadeOut", (uievent) =>
            {
                transform.position = new Vector3( 2000f, 0, 0);
                GameStage.inst.Resume(); 
            });

        }

        // No need to display for other modes
        if (Game.gameMode == GameMode.Quest)
        {
            // Quest mode expects the running stage to be a CasualStage.
            CasualStage stage = GameStage.inst as CasualStage;
            LevelInfo levInfo = stage.levelInfo;

            goalIcon.textureInfo = levInfo.goalIcon;
            goalDesc.text = levInfo.GetGoalDesc();
        }

    }


    private void OnResume(exUIEvent _event)
    {
        // Resumes as soon as the button event arrives, without waiting for a fade.
        GameStage.inst.Resume();
    }

    private void OnQuit(exUIEvent _event)
    {
        // Loads the main menu directly, with no ad and no panel choice.
        Game.LoadStage("MainMenu");
    }

}
