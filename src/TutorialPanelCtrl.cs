/*
 * Tutorial text overlay. Init shows step _index of a TutorialInfo, moves the panel on screen and
 * starts the continue blink that LateUpdate drives. InitWithImage also shows the guide picture.
 * Hide moves the panel off-world and stops the blink. Continue hands control to the stage's
 * tutorial controller.
 */
using UnityEngine;

public class TutorialPanelCtrl : MonoBehaviour {


    public exSpriteFont txtDesc;
    public exSpriteFont txtContinue;
    public exSprite guidePic;
    public exTimebasedCurve continueBlinkCurve;

    private bool isShowing ;

    public bool showTutorialText{ get { return isShowing ;}  }

    private void Awake()
    {
        guidePic.enabled = false;
    }
    public void Init(TutorialInfo _info, int _index)
    {
        guidePic.enabled = false;
        transform.position = Vector3.zero;

        // An index past either array leaves the previous text or position unchanged instead of
        // throwing.
        if (_info.descStr.Length > _index)
        {
            txtDesc.text = _info.descStr[_index];

        }

        if (_info.descPos.Length > _index)
        {
            txtDesc.transform.position = _info.descPos[_index];
        }

        continueBlinkCurve.Start(true);
        isShowing = true;

    }

    public void InitWithImage(TutorialInfo _info, int _descID)
    {
        Init(_info, _descID);
        // The picture is enabled after Init, because Init hides it.
        guidePic.enabled = true; 
    }


    public void Hide()
    {
        transform.position = GameStagePoolMng.outOfWorld;
        guidePic.enabled = false;
        isShowing = false;
    }

    private void LateUpdate()
    {
        if (isShowing)
        {
            float alpha = continueBlinkCurve.Step();
            // The continue text is forced to white; only its alpha comes from the curve.
            txtContinue.color = new Color( 1f, 1f, 1f, alpha);
        }
    }
    private void OnContinue(exUIEvent _event)
    {

        GameStage.inst.tutorialCtrl.NextStep();
    }

}
