/*
 * Holds display text for game modes and difficulties, two notice strings, difficulty icons and a
 * version string.
 */
using UnityEngine;

public class GameModeInfo : ScriptableObject
{
    public string[] modeStr;
    public string[] modeDesc;

    public string[] difficultyStr;
    public string[] difficultyDesc;

    public string fullEnergyNoticeStr;
    public string wakeupNoticeStr;

    public exTextureInfo[] difficultyIcon;

    public string versionNumber;
}
