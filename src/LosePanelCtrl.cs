/*
 * Lose screen for a run, driven by its exUIPanel fade events. When fade-in starts, the panel moves
 * on screen, shows the hero and energy, stores the total score, grants the gold reward and hides
 * the share button. When fade-in finishes, it counts the score and then the gold up from zero.
 * After fade-out it moves off-world and runs the stage again. The score and bonus fields are
 * written at fade-in start and read later by ShowScoreAndGold and OnShare, so that order matters.
 * Restart spends one energy and animates a heart before loading the game stage.
 */
using UnityEngine;
using System.Collections;

public class LosePanelCtrl : MonoBehaviour
{

    public exSpriteFont txtScore;
    public exSpriteFont txtGold;
    public exSprite spChar;

    public exSprite heartLose;
    public exTimebasedCurve heartXCurve;
    public exTimebasedCurve heartYCurve;
    public exTimebasedCurve alphaCurve;
    public exTimebasedCurve scaleCurve;
    public Transform heartDest;

    public exSpriteFont txtEnergy;

    public exUIButton btnShare ;

    private int bonus;
    private int score;


    /// <summary>
    /// Guards against starting a second restart. Subclasses share it, and nothing in this class
    /// clears it.
    /// </summary>
    protected bool isRestarting = false;


    public virtual void Init()
    {

        exUIPanel panel = GetComponent<exUIPanel>();
        if (panel)
        {
            panel.AddEventListener("onStartFadeIn", (uievent) =>
            {
                transform.position = Vector3.zero;
                InitChar();
                SetScore( GameStage.inst.totalScore );
                // Gold is granted at the start of fade-in, before the count-up displays it.
                GoldReward();
                CheckShareButtonVisibility();
            });

            panel.AddEventListener("onFinishFadeIn", (uievent) =>
            {
                SetEndGameEvent();
                StartCoroutine( ShowScoreAndGold() );
            });

            panel.AddEventListener("onFinishFadeOut", (uievent) =>
            {
                transform.position = GameStagePoolMng.outOfWorld;
                GameStage.inst.Run();
            });

        }

        // The texts start at zero so no earlier values show before the count-up runs.
        txtScore.text = "0";
        txtGold.text = "0";

        heartLose.enabled = false;

    }


    public void Reset()
    {

    }

    protected virtual void InitChar()
    {
        spChar.textureInfo = GameStage.inst.heroInfo.portrait;
        txtEnergy.text = Game.playerProfile.energy.ToString();
    }

    private void CheckShareButtonVisibility()
    {
        if (btnShare == null) { return; }
        // The share button is hidden on every fade-in whenever it is assigned.
        btnShare.gameObject.SetActive(false);
    }

    private void OnRestart(exUIEvent _event)
    {
        if (!isRestarting) {

            isRestarting = true;
            if (Game.SpendEnergy( 1 ))
            {
                txtEnergy.text = Game.playerProfile.energy.ToString();
                StartCoroutine(EnterGameWithEnergyLose("ArcadeGame"));
            }
            else
            {
                Game.ShowAD();
                Game.LoadStage("MainMenu");
            }
        }
        
    }

    /// <summary>
    /// The three animation phases run in order. First the heart fades in by alphaCurve. Then it
    /// moves toward heartDest with separate X and Y curves. Then it scales by scaleCurve. After
    /// that an ad is shown and the stage loads.
    /// </summary>
    protected  IEnumerator EnterGameWithEnergyLose(string _levelName)
	{
		alphaCurve.Start(true);
		heartLose.enabled = true;
		
		while( !alphaCurve.IsTimeUp() )
		{
			float ratio = alphaCurve.Step();
			Color tempColor = heartLose.color;
			tempColor.a = ratio;
			heartLose.color = tempColor ;
			yield return 0;	
		}
		
		heartXCurve.Start(true);
		heartYCurve.Start(true);
		
		Vector2 heartOrigPos = heartLose.transform.position;
		// Distances are taken once from the start point, so each frame places the heart at start
		// plus distance times ratio. Moving x from 0 to 4 with ratioX 0.25 puts it at 1.
		float xDist = heartDest.position.x - heartLose.transform.position.x;
		float yDist = heartDest.position.y - heartLose.transform.position.y;
		
		
		// The move ends when the Y curve runs out, and the X curve is stepped the same number of
		// frames.
		while( !heartYCurve.IsTimeUp() )
		{
			float ratioX = heartXCurve.Step();
			float ratioY = heartYCurve.Step();
			heartLose.transform.position = new Vector3(heartOrigPos.x + (xDist * ratioX), heartOrigPos.y + (yDist * ratioY), heartLose.transform.position.z );
			yield return 0;	
		}
		// Snaps to the exact destination in case the last stepped ratios did not reach 1.
		heartLose.transform.position = heartDest.position;
		
		scaleCurve.Start(true);
		// The curve value multiplies the original x scale, so a value of 1 leaves the size
		// unchanged.
		float origScale = heartLose.transform.localScale.x;
		while ( !scaleCurve.IsTimeUp() )
		{
			float scale = origScale * scaleCurve.Step();
			heartLose.transform.localScale = new Vector3(scale, scale, 1f);
			yield return 0;	
		}


        Game.ShowAD();
        Game.LoadStage(_levelName);
	}






    protected void OnQuit(exUIEvent _event)
    {
        // Quest mode returns to quest selection; every other mode returns to the home panel.
        if( Game.gameMode == GameMode.Quest)
        {
            Game.initPanel = MainMenuStageUI.PanelType.QuestSel;
        }
        else
        {
            Game.initPanel = MainMenuStageUI.PanelType.Home;
        }
        Game.ShowAD();
        Game.LoadStage("MainMenu");
    }

    protected void SetScore( int _score )
    {
        score = _score;
    }

    protected void GoldReward()
    {
        // With double gold the reward doubles, so 50 becomes 100. In unit tests the gold is not
        // granted, but the bonus is still displayed.
        bonus = Game.GetGoldReward( GameStage.inst.totalScore );
        if( Game.playerProfile.isDoubleGold )
        {
            bonus *= 2;
        }
        if (!Game.isUnitTest)
        {
            Game.GainGold(bonus);
        }
    }

    private IEnumerator ShowScoreAndGold()
    {
        float timer = 0;

        float duration = 1;
        while( timer < duration )
        {
            // The shown value is the floored lerp: a score of 1000 at 0.5 s shows 500. The loop
            // stops once the timer reaches the duration, so the exact final value is written after
            // it.
            int curScore = Mathf.FloorToInt(Mathf.Lerp( 0 , score, timer/duration));
            txtScore.text = curScore.ToString("0");
            timer += Time.deltaTime;
            yield return 0 ;
        }
        txtScore.text = score.ToString("0");

        timer = 0;
        duration = 0.5f ;
        while( timer < duration )
        {
            int curGold = Mathf.FloorToInt(Mathf.Lerp( 0 , bonus, timer/duration));
            txtGold.text = curGold.ToString();
            timer += Time.deltaTime;
            yield return 0 ;
        }
        txtGold.text = bonus.ToString();

    }

    protected void SetEndGameEvent()
    {
    }

    private void OnShare(exUIEvent _event)
    {
        // Shares the score stored at the start of fade-in.
        Game.ktPlayCtrl.ShareArcadeResult(score);
    }

}
