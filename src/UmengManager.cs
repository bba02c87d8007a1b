using UnityEngine;
using Umeng;

public class UmengManager : MonoBehaviour
{

    private bool isPause = true;

    void Awake()
    {
        DontDestroyOnLoad(transform.gameObject);
        Analytics.onResume(Analytics.AppKey, Analytics.ChannelId);
    }

    void OnApplicationPause()
    {
        // The paused argument is not read. The first call pauses and each later call flips between
        // resume and pause.
        if (isPause)
        {
            Analytics.onPause();
        }
        else
        {
            Analytics.onResume(Analytics.AppKey, Analytics.ChannelId);
        }
        isPause = !isPause;
    }

    void OnApplicationQuit()
    {
        Analytics.onKillProcess();
    }
}
