/*
 * Drives the in-game HUD. Init builds the mode and level label, initialises the goal announcer,
 * background and spell announcer, shows a score of zero, hides the win texts and hooks the pause
 * button to pause the stage. UpdateScore starts a one-second count from the currently shown score
 * to a new target, and LateUpdate advances that count each frame through SetScore. Reset stops any
 * count and shows zero. ShowWinText is a coroutine that pops each win text in turn, using the
 * shared alpha and scale curves.
 */
using UnityEngine;
using System.Collections;
using System;

public class InGamePanelCtrl: MonoBehaviour {


    public exSpriteFont txtScore;
    public exSpriteFont txtLevelInfo;       // level / wave
    public exSpriteFont[] winTxt;

    public GoalAnnounce goalAnnounce;
    public SpellAnnouncer spellAnnouncer;
    public exTimebasedCurve winTxtAlphaCurve;
    public exTimebasedCurve winTxtScaleCurve;

    public exUIButton btnPause;

    public BackgroundFrame bgMng;

    /// <summary>
    /// The next four fields belong to the score count: updateScore is true while a count runs,
    /// srcScore and destScore are its start and target, and curScore is the value last shown.
    /// </summary>
    private bool updateScore = false;
    private float scoreTimer = 0.0f;
    private int curScore = 0;
    private int srcScore = 0;
    private int destScore = 0;


    public void Init()
    {

        // The mode label is looked up by the integer value of gameMode, so modeStr needs an entry
        // for that value.
        string mode = Game.modeInfo.modeStr[(int)Game.gameMode];
        string level = String.Empty;

        if (Game.gameMode == GameMode.Arcade) {
            level = String.Empty;
        } else {

            // Every non-Arcade mode expects the running stage to be a CasualStage; if it is not,
            // the cast gives null and reading levelInfo throws.
            CasualStage casual = GameStage.inst as CasualStage;
            if (String.IsNullOrEmpty( casual.levelInfo.levelName ))
            {
                // Unnamed levels show their zero-based id plus one, padded to two digits: levelID
                // 4 gives " - 05".
                level = " - " + (casual.levelInfo.levelID + 1).ToString("00");
            }
            else
            {
                level = casual.levelInfo.levelName;
            }
        }

        goalAnnounce.Init();
        bgMng.Init();
        spellAnnouncer.Init();

        txtLevelInfo.text = mode + level;
        SetScore( 0 );

        #region Init Win Text
        if (winTxt != null && winTxt.Length > 0) {
            for (int i = 0; i < winTxt.Length; i++ )
            { winTxt[i].enabled = false; }
        }
        #endregion

        // Each call to Init adds another listener, so calling it twice would pause twice per
        // press.
        btnPause.AddEventListener("onPressDown", (_event) => {
            GameStage.inst.Pause();
        });

    }

    public void Reset()
    {
        updateScore = false; ;
        scoreTimer = 0;
        curScore = 0;
        srcScore = 0; 
        destScore = 0;
        SetScore( 0 );
    }

    public void SetScore (int _score)
    {
        txtScore.text = _score.ToString();
    }

    /// <summary>
    /// The count starts from curScore, the value on screen now, so a new target during a running
    /// count carries on from there rather than jumping.
    /// </summary>
    public void UpdateScore( int _score, int _delta)
    {
        updateScore = true;
        scoreTimer = 0f;
        srcScore = curScore;
        destScore = _score;
    }

    private void LateUpdate()
    {
        if (updateScore)
        {
            // With a one-second duration the ratio equals elapsed seconds: counting from 100 to
            // 300, after 0.5 s it shows 200.
            scoreTimer += Time.deltaTime;

            float ratio = scoreTimer / 1.0f;
            if (ratio >= 1)
            {
                ratio = 1f;
                updateScore = false;
            }

            // Truncating to int means the shown score stays below the target until ratio reaches
            // exactly 1 on the last frame.
            curScore = (int) Mathf.Lerp(srcScore, destScore, ratio);
            SetScore(curScore);

        }
    }

    /// <summary>
    /// Each text needs an exSimpleFX among its children. The popup effect plays first, then after
    /// 0.2 s the shared curves restart and the text fades and scales in. The loop ends when the
    /// alpha curve runs out, so the scale curve is stepped the same number of frames. There is a
    /// 0.1 s pause between texts and 0.6 s after the last one.
    /// </summary>
    public IEnumerator ShowWinText()
    {
        for (int i = 0; i < winTxt.Length; i++)
        {
			exSpriteFont txt = winTxt[i];
			
			exSimpleFX fx = txt.GetComponentInChildren<exSimpleFX>();
			fx.enabled = true;
			fx.SetAnchor(Anchor.MidCenter);
			fx.Play( "textPopFX" );

			
			yield return new WaitForSeconds( 0.2f );
			
			winTxtAlphaCurve.Start(true);
			winTxtScaleCurve.Start(true);
            txt.enabled = true;
            // Alpha is zeroed before the first step so the text does not show at full opacity on
            // the frame it is enabled.
            txt.color = new Color( txt.color.r, txt.color.g, txt.color.b, 0f);
            while (!winTxtAlphaCurve.IsTimeUp())
            {
                float alpha = winTxtAlphaCurve.Step();
                float scale = winTxtScaleCurve.Step();
                txt.transform.localScale = new Vector3( scale, scale, 1f);
                txt.color = new Color( txt.color.r, txt.color.g, txt.color.b, alpha);
                yield return 0;
            }
            yield return new WaitForSeconds(0.1f);
        }
        yield return new WaitForSeconds(0.6f);
    }

}
