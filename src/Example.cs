/*
 * On start, sets up analytics with an app key and channel, turns on its logging and marks a level
 * as started.
 */
using UnityEngine;
using Umeng;

public class Example : MonoBehaviour
{
    void Start()
    {
        Analytics.StartWithAppKeyAndChannelId("app key","App Store");
        Analytics.SetLogEnabled(true);

        GA.StartLevel("your level name");
    }
}
