// Stand-in for the KTPlay SDK (social sign-in and leaderboard service): KTAccountManager, the
// sign-in. No one is ever signed in; showing the login view only logs and never calls back.
using UnityEngine;

public static class KTAccountManager
{
    public static bool IsLoggedIn()
    {
        return false;
    }

    public static void ShowLoginView(bool _closeable, MonoBehaviour _listener, KTPlayCallback _callback)
    {
        Debug.Log("[KTPlay] ShowLoginView closeable:" + _closeable + " (service switched off, no answer)");
    }

    /// <summary>The parameters of a sign-in callback; in this build none is ever made.</summary>
    public class KTAccountManagerCallbackParams
    {
        public enum KTAccountManagerEvent
        {
            StatusChange,
            OnKTPlayError,
        }

        public KTAccountManagerEvent accountManagerEventResult;
        public bool isLogin;
        public KTUser statusUser = new KTUser();
        public KTError playError = new KTError();

        public KTAccountManagerCallbackParams(string param)
        {
        }
    }
}
