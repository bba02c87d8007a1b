// Stand-in for the Umeng analytics SDK (namespace Umeng): Analytics.
// It sends nothing anywhere; every call only logs what it was given.
using UnityEngine;

namespace Umeng
{
    public class Analytics
    {
        static string appKey = string.Empty;
        static string channelId = string.Empty;

        /// <summary>The app key given to StartWithAppKeyAndChannelId (empty until then).</summary>
        public static string AppKey { get { return appKey; } }

        /// <summary>The channel id given to StartWithAppKeyAndChannelId (empty until then).</summary>
        public static string ChannelId { get { return channelId; } }

        public static void StartWithAppKeyAndChannelId(string _appKey, string _channelId)
        {
            appKey = _appKey ?? string.Empty;
            channelId = _channelId ?? string.Empty;
            Debug.Log("[Umeng] StartWithAppKeyAndChannelId appKey:" + appKey + " channelId:" + channelId);
        }

        public static void SetLogEnabled(bool _enabled)
        {
            Debug.Log("[Umeng] SetLogEnabled " + _enabled);
        }

        public static void onResume(string _appKey, string _channelId)
        {
            Debug.Log("[Umeng] onResume appKey:" + _appKey + " channelId:" + _channelId);
        }

        public static void onPause()
        {
            Debug.Log("[Umeng] onPause");
        }

        public static void onKillProcess()
        {
            Debug.Log("[Umeng] onKillProcess");
        }
    }
}
