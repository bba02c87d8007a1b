/*
 * Holds two lists of tip strings, tips and casualTips.
 */
using UnityEngine;
using System.Collections.Generic;

public class TipsInfo : ScriptableObject
{
    public List<string> tips = new List<string>();
    public List<string> casualTips = new List<string>();
}
