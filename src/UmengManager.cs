/*
 * Keeps one analytics object alive across scene loads and reports app pause, resume and quit to
 * the analytics service. It resumes with the stored app key and channel.
 */
using UnityEngine;
using Umeng;

public class UmengManager : MonoBehaviour
{

    private bool isPause = true;

    void Awake()
    {
        DontDestroyOnLoad(transform.gameObject);
        // A resume is reported as soon as the object wakes, before any pause event arrives.
        Analytics.onResume(Analytics.AppKey, Analytics.ChannelId);
    }

    void OnApplicationPause(bool _paused)
    {
        isPause = _paused;
        if (isPause)
        {
            Analytics.onPause();
        }
        else
        {
            Analytics.onResume(Analytics.AppKey, Analytics.ChannelId);
        }
    }

    void OnApplicationQuit()
    {
        Analytics.onKillProcess();
    }
}
