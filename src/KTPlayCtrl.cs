/*
 * Connects the game to the KTPlay SDK. Public methods check that both the SDK and
 * Game.ktplayEnabled are on, then open the KTPlay UI, request leaderboards, submit scores or start
 * share coroutines. The SDK replies through onKTPlay, onAccountManager and onLeaderboard, each of
 * which parses its raw string into a params object and switches on the event. The only state they
 * share is scoreToReport. A score submitted while logged out is kept there and the login view is
 * shown. After a login it is sent from either the account or the activity callback and then
 * cleared. Leaderboard pages are handed to MainMenuStage's leaderboard UI.
 */
using System;
using System.Collections;
using UnityEngine;

public class KTPlayCtrl : MonoBehaviour
{
    /// <summary>
    /// First index passed to InitLeaderboard with every page. Nothing in this class assigns it, so
    /// it stays 0.
    /// </summary>
    private int startIndex = 0;
	
	/// <summary>
	/// Score waiting for a login before it can be reported. 0 means nothing is pending, and only
	/// positive values are ever sent.
	/// </summary>
	int scoreToReport = 0;
	
	// localize	
    public string casualShareTxt;
	/// <summary>
	/// Share text template. Its "[n]" is replaced with the arcade score.
	/// </summary>
	public string arcadeShareTxt;
	
	public KTPlayCtrl()
	{
		
	}

	public void Init()
	{
	}
	
    #region KTPlay 
    /// <summary>
    /// KTPlay Listener CallBack
    /// </summary>
    private void onKTPlay(string param)
    {
        // Every event arrives as one string, and the params constructor turns it into the event
        // kind plus its data.
        KTPlay.KTPlayCallbackParams playCallbackParams = new KTPlay.KTPlayCallbackParams(param);
        switch (playCallbackParams.KTPlayEventResult)
        {
            case KTPlay.KTPlayCallbackParams.KTPlayEvent.DidAppear:
                Debug.Log("callback,KTPlay status = DidAppear");
                // The game stage is paused while the KTPlay UI covers it. The null check lets this
                // run when no GameStage instance exists.
                if(GameStage.inst != null)GameStage.inst.Pause();
                break;
            case KTPlay.KTPlayCallbackParams.KTPlayEvent.DidDisappear:
                Debug.Log("callback,KTPlay status = DidDisappear");
                break;
            case KTPlay.KTPlayCallbackParams.KTPlayEvent.DidDispatchReward:
                Debug.Log("callback,KTPlay status = DidDispatchReward");
                // Each reward is credited by its typeId: "gold" goes to GainGold and "diamond" to
                // GainDiamond, with the value cast to int. Other types and non-positive values are
                // only logged.
                int rewardSize = playCallbackParams.rewards.Count;
                for (int i = 0; i < rewardSize; i++)
                {
                    // rewards is an untyped ArrayList, so each item must be cast.
                    KTPlay.KTPlayRewardsItem singleReward = (KTPlay.KTPlayRewardsItem)playCallbackParams.rewards[i];
                    Debug.Log("OnDispatchRewoards:::::   callback, DispatchRewoards  = " + singleReward.name +
                        ", TypeId = " + singleReward.typeId + ", Value = " + singleReward.value);
					
					if(singleReward.typeId == "gold" && singleReward.value > 0)Game.GainGold((int)singleReward.value);
					else if(singleReward.typeId == "diamond" && singleReward.value > 0)Game.GainDiamond((int)singleReward.value);
                }
                break;
            case KTPlay.KTPlayCallbackParams.KTPlayEvent.OnKTPlayError:
                {
                    KTError error = playCallbackParams.playError;
                    Debug.Log("KTPlayParams.OnKTPlayError::::   code:" + error.code + "    description:" + error.description);
                }
                break;
            case KTPlay.KTPlayCallbackParams.KTPlayEvent.ActivityStatusChanged:
                Debug.Log("callback,KTPlay status = ActivityStatusChanged" + playCallbackParams.hasNewActivity);
				// This is the second place a pending score is flushed. It only runs if the user is
				// logged in by the time the activity status changes.
				if(KTAccountManager.IsLoggedIn())
				{
					Debug.Log("scoreToReport: " + scoreToReport.ToString());
					if(scoreToReport > 0)ReportScoreAfterLogin();
				}
                break;
        }
    }
	

    /// <summary>
    /// KTPlay AccountManager Listener CallBack
    /// </summary>
    private void onAccountManager(string param)
    {

        KTAccountManager.KTAccountManagerCallbackParams accountManagerParams = new KTAccountManager.KTAccountManagerCallbackParams(param);
        switch (accountManagerParams.accountManagerEventResult)
        {
            case KTAccountManager.KTAccountManagerCallbackParams.KTAccountManagerEvent.StatusChange:
            {
                // Only a login (isLogin true) matters here, and a logout status change does
                // nothing.
                if (accountManagerParams.isLogin)
                {
                    KTUser currentUser = accountManagerParams.statusUser;
                    Debug.Log("KTPlayAccountEventStatusChange:::islogin:"
                        + accountManagerParams.isLogin + "   currentUser:" + currentUser.userId + "  headerUrl:"
                        + currentUser.headerUrl + "   nickname:"
                        + currentUser.nickname + "   gender:" + currentUser.gender + "   city:" + currentUser.city
                        + "   score:" + currentUser.score + "  rank:" + currentUser.rank + "   snsUserId:" + currentUser.snsUserId + "    loginType:" + currentUser.loginType);
                    // Sends the score that SubmitArcadeScore stored before it showed the login
                    // view.
                    if(scoreToReport > 0)ReportScoreAfterLogin();
                }
            }
                break;
            case KTAccountManager.KTAccountManagerCallbackParams.KTAccountManagerEvent.OnKTPlayError:
            {
                KTError error = accountManagerParams.playError;
                Debug.Log("KTPlayParams.OnKTPlayError::::   code:" + error.code + "    description:" + error.description);
            }
                break;

        }
    }

    /// <summary>
    /// KTPlay leaderboard Listener
    /// </summary>
    private void onLeaderboard(string param)
    {
        KTPlayLeaderboard.KTLeaderboardCallbackParams leaderboardCallbackParams = new KTPlayLeaderboard.KTLeaderboardCallbackParams(param);
        switch (leaderboardCallbackParams.leaderboardEventResult)
        {
            case KTPlayLeaderboard.KTLeaderboardCallbackParams.KTLeaderboardEvent.FriendsLeaderboard:
            {
                KTPlayLeaderboard.KTLeaderboardPaginator friendLeaderboardPaginator = leaderboardCallbackParams.friendLeaderboardPaginator;
                Debug.Log("KTPlayParams.KTPlayLeaderboardEventFriendsLeaderboard::::  total:" +
                    friendLeaderboardPaginator.total + "   nextCursor" + friendLeaderboardPaginator.nextCursor);
                ArrayList singleLeaderboardPage = friendLeaderboardPaginator.items;
                // The page goes to the leaderboard UI before the items are logged. There is no
                // null check, so MainMenuStage.inst and its ui must exist when this callback
                // arrives.
                MainMenuStage.inst.ui.leaderboardCtrl.InitLeaderboard(singleLeaderboardPage, startIndex);
				
                int leaderboardItemsize = singleLeaderboardPage.Count;
                for (int i = 0; i < leaderboardItemsize; i++)
                {
                    KTUser currentUser = (KTUser)singleLeaderboardPage[i];
                    Debug.Log("KTPlayLeaderboardEventFriendsLeaderboard:::   currentUser:"
                        + currentUser.userId + "  headerUrl:"
                        + currentUser.headerUrl + "   nickname:"
                        + currentUser.nickname + "   gender:" + currentUser.gender + "   city:" + currentUser.city
                        + "   score:" + currentUser.score + "  rank:" + currentUser.rank + "   snsUserId:" + currentUser.snsUserId + "    loginType:" + currentUser.loginType);
                }
            }
                break;
            case KTPlayLeaderboard.KTLeaderboardCallbackParams.KTLeaderboardEvent.GameLeaderboard:
            {
                KTPlayLeaderboard.KTLeaderboardPaginator singleLeaderboardPaginator = leaderboardCallbackParams.gameLeaderboardPaginator;
                Debug.Log("KTPlayParams.KTPlayLeaderboardEventGameLeaderboard::::  total:" +
                    singleLeaderboardPaginator.total + "   nextCursor" + singleLeaderboardPaginator.nextCursor);
                ArrayList singleLeaderboardPage = singleLeaderboardPaginator.items;
				// Global results fill the same leaderboard UI as friends results, also starting at
				// startIndex.
				MainMenuStage.inst.ui.leaderboardCtrl.InitLeaderboard(singleLeaderboardPage, startIndex);
				
                int leaderboardItemsize = singleLeaderboardPage.Count;
                for (int i = 0; i < leaderboardItemsize; i++)
                {
                    KTUser currentUser = (KTUser)singleLeaderboardPage[i];
                    Debug.Log("KTPlayLeaderboardEventGameLeaderboard:::   currentUser:" + currentUser.userId + "   nickname:"
                        + currentUser.nickname + "   score:" + currentUser.score + "  rank:" + currentUser.rank + "   snsUserId:" + currentUser.snsUserId + "    loginType:" + currentUser.loginType);
                }

            }
                break;
            case KTPlayLeaderboard.KTLeaderboardCallbackParams.KTLeaderboardEvent.ReportScore:
            {
                // A successful report is only logged. scoreToReport was already cleared when the
                // report was sent.
                Debug.Log("KTPlayParams.KTPlayLeaderboardEventReportScore::::");
            }
                break;

            case KTPlayLeaderboard.KTLeaderboardCallbackParams.KTLeaderboardEvent.OnKTPlayError:
            {
                KTError error = leaderboardCallbackParams.playError;
                Debug.Log("KTPlayParams.OnKTPlayError::::   code:" + error.code + "    description:" + error.description);
            }
                break;

        }

    }
	
    #endregion
	
	
    public void ShowKTPlay()
    {
		// Nothing happens unless both the SDK reports itself enabled and the game's own flag is
		// on.
		if(!KTPlay.IsEnabled() || !Game.ktplayEnabled)return;
		
        if(KTAccountManager.IsLoggedIn())
        {
            Debug.Log("KTPlay Logged in.");
            KTPlay.Show();
        }
        else
        {
            Debug.Log("Show Login view.");
            // The login result comes back through onAccountManager, which flushes any pending
            // score.
            KTAccountManager.ShowLoginView(true, this, onAccountManager);
        }
		
    }

    public void ShowGlobalLeaderboard()
    {
		if(!KTPlay.IsEnabled() || !Game.ktplayEnabled)return;
		
        Debug.Log("KTPlay get global leaderboard data.");
        // The request is asynchronous, and its page arrives in onLeaderboard under the
        // GameLeaderboard event.
        KTPlayLeaderboard.GameLeaderboard("88", 0, 20, this, onLeaderboard);
    }
	
    public void ShowFriendsLeaderboard()
    {
		if(!KTPlay.IsEnabled() || !Game.ktplayEnabled)return;
		
        Debug.Log("KTPlay get global leaderboard data.");
        // The reply arrives in onLeaderboard under the FriendsLeaderboard event.
        KTPlayLeaderboard.FriendsLeaderboard("88", -1, 20, this, onLeaderboard);
    }


    public void SubmitArcadeScore(int _score)
    {
		if(!KTPlay.IsEnabled() || !Game.ktplayEnabled)return;
		
        // A logged-in user's score is reported at once. Otherwise it is deferred until a login
        // completes.
        if(KTAccountManager.IsLoggedIn())
        {
        Debug.Log("=======KTPlay Report Score...");
            KTPlayLeaderboard.ReportScore(_score, "88", this, onLeaderboard);
        }
        else{
            // The score is stored before the login view opens so that the login callback finds it.
            // Only the latest one is kept: submitting 120 and then 300 while logged out leaves
            // 300.
            SetScoreToReport(_score);
            KTAccountManager.ShowLoginView(true, this, onAccountManager);
            Debug.Log("Show Login view.");			
        }
		
    }
	
	void SetScoreToReport(int _score){
		scoreToReport = _score;
	}
	
	/// <summary>
	/// Sends the pending score and resets it to 0 so the other login-related callback does not send
	/// it again. For example, with 350 pending, StatusChange reports 350 and sets 0. A later
	/// ActivityStatusChanged then sees 0 and skips.
	/// </summary>
	void ReportScoreAfterLogin(){
        Debug.Log("report score after login.");			
        KTPlayLeaderboard.ReportScore(scoreToReport, "88", this, onLeaderboard);
        scoreToReport = 0;
	}
	
    public void ShareCasualResult(int _levelID)
    {
		if(!KTPlay.IsEnabled() || !Game.ktplayEnabled)return;
		
        // The work runs as a coroutine on this MonoBehaviour.
        StartCoroutine(ShareCasualResult_CO(_levelID));
    }

    private IEnumerator ShareCasualResult_CO(int _levelID)
    {
        KTPlay.SetScreenshotRotation(0);
        // The level index is zero-based, so _levelID 4 puts "5" into the text.
        string shareDesc = casualShareTxt.Replace("[n]", (_levelID+1).ToString());
        // Yields once, so the coroutine ends on the next frame.
        yield return 0;
    }
	
	
    public void ShareArcadeResult(int _score)
    {
		if(!KTPlay.IsEnabled() || !Game.ktplayEnabled)return;
		
        StartCoroutine(ShareArcadeResult_CO(_score));
    }

    private IEnumerator ShareArcadeResult_CO(int _score)
    {
        KTPlay.SetScreenshotRotation(0);
        // A score of 1200 puts "1200" in place of "[n]".
        string shareDesc = arcadeShareTxt.Replace("[n]", _score.ToString());
        yield return 0;
    }
}
