// Stand-in for the KTPlay SDK (social sign-in and leaderboard service): KTPlayLeaderboard.
// The service is switched off: each request only logs and never calls back.
using System.Collections;
using UnityEngine;

public static class KTPlayLeaderboard
{
    public static void GameLeaderboard(string _leaderboardId, int _startIndex, int _count, MonoBehaviour _listener, KTPlayCallback _callback)
    {
        Debug.Log("[KTPlay] GameLeaderboard id:" + _leaderboardId + " start:" + _startIndex + " count:" + _count + " (service switched off, no answer)");
    }

    public static void FriendsLeaderboard(string _leaderboardId, int _startIndex, int _count, MonoBehaviour _listener, KTPlayCallback _callback)
    {
        Debug.Log("[KTPlay] FriendsLeaderboard id:" + _leaderboardId + " start:" + _startIndex + " count:" + _count + " (service switched off, no answer)");
    }

    public static void ReportScore(long _score, string _leaderboardId, MonoBehaviour _listener, KTPlayCallback _callback)
    {
        Debug.Log("[KTPlay] ReportScore score:" + _score + " id:" + _leaderboardId + " (service switched off, no answer)");
    }

    /// <summary>One page of a leaderboard: items are KTUser objects.</summary>
    public class KTLeaderboardPaginator
    {
        public long total;
        public string nextCursor = string.Empty;
        public ArrayList items = new ArrayList();
    }

    /// <summary>The parameters of a leaderboard callback; in this build none is ever made.</summary>
    public class KTLeaderboardCallbackParams
    {
        public enum KTLeaderboardEvent
        {
            GameLeaderboard,
            FriendsLeaderboard,
            ReportScore,
            OnKTPlayError,
        }

        public KTLeaderboardEvent leaderboardEventResult;
        public KTLeaderboardPaginator gameLeaderboardPaginator = new KTLeaderboardPaginator();
        public KTLeaderboardPaginator friendLeaderboardPaginator = new KTLeaderboardPaginator();
        public KTError playError = new KTError();

        public KTLeaderboardCallbackParams(string param)
        {
        }

    }
}
