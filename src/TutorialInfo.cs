/*
 * Ties a tutorial id to its arrows, text with positions, a board pattern and target paths.
 */
using UnityEngine;

public class TutorialInfo : ScriptableObject
{
    public int id;
    public ArrowInfo[] arrows;
    public string[] descStr;
    public Vector2[] descPos;
    public BoardPattern pattern;
    public string[] pointArrowTargetPath;
}
