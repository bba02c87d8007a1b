// Stand-in for the KTPlay SDK (social sign-in and leaderboard service): KTPlay, the component the
// game adds to its Game object, and the parameters of its callback.
// The service is switched off in this build: IsEnabled() is false, the other calls only log.
using System.Collections;
using UnityEngine;

public class KTPlay : MonoBehaviour
{
    public static bool IsEnabled()
    {
        return false;
    }

    public static void Show()
    {
        Debug.Log("[KTPlay] Show (service switched off)");
    }

    public static void SetScreenshotRotation(int _rotation)
    {
        Debug.Log("[KTPlay] SetScreenshotRotation " + _rotation);
    }

    /// <summary>A reward the service hands out.</summary>
    public class KTPlayRewardsItem
    {
        public string name = string.Empty;
        public string typeId = string.Empty;
        public long value;
    }

    /// <summary>The parameters of a KTPlay callback; in this build none is ever made.</summary>
    public class KTPlayCallbackParams
    {
        public enum KTPlayEvent
        {
            DidAppear,
            DidDisappear,
            DidDispatchReward,
            OnKTPlayError,
            ActivityStatusChanged,
        }

        public KTPlayEvent KTPlayEventResult;
        /// <summary>KTPlayRewardsItem objects (DidDispatchReward).</summary>
        public ArrayList rewards = new ArrayList();
        public KTError playError = new KTError();
        public bool hasNewActivity;

        public KTPlayCallbackParams(string param)
        {
        }
    }
}
