// Stand-in for the ex2D library: the UI manager; while disabled, presses are ignored.
using System.Collections.Generic;
using UnityEngine;

public class exUIMng : MonoBehaviour
{
    public static exUIMng inst;

    [System.NonSerialized] public List<exUIControl> controls = new List<exUIControl>();

    void Awake()
    {
        inst = this;
    }

    public void AddControl(exUIControl _control)
    {
        if (_control == null)
            return;
        if (controls == null)
            controls = new List<exUIControl>();
        if (!controls.Contains(_control))
            controls.Add(_control);
    }

    /// Makes the control a child of the nearest control above it in the transform hierarchy.
    public static void FindAndAddChild(exUIControl _control)
    {
        if (_control == null)
            return;
        for (var t = _control.transform.parent; t != null; t = t.parent) {
            var p = t.GetComponent<exUIControl>();
            if (p != null) {
                p.AddChild(_control);
                return;
            }
        }
    }
}
