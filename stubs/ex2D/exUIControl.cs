// Stand-in for the ex2D library: a UI control with named events; the host presses it with Press().
using System;
using System.Collections.Generic;
using UnityEngine;

public class exUIControl : MonoBehaviour
{
    class Listener
    {
        public Action<exUIEvent> handler;
        public bool capture;
    }

    public float width;
    public float height;

    /// False makes the control ignore presses (src uses it to lock buttons).
    public bool activeSelf = true;

    [NonSerialized] public exUIControl parent;
    [NonSerialized] public List<exUIControl> children;

    [NonSerialized] Dictionary<string, List<Listener>> listeners;

    /// Active itself, its object active in the hierarchy, and its parent control active.
    public bool activeInHierarchy {
        get {
            if (!activeSelf || gameObject == null || !gameObject.activeInHierarchy)
                return false;
            return parent == null || parent.activeInHierarchy;
        }
    }

    public void AddEventListener(string _name, Action<exUIEvent> _handler, bool _capture = false)
    {
        if (listeners == null)
            listeners = new Dictionary<string, List<Listener>>();
        List<Listener> list;
        if (!listeners.TryGetValue(_name, out list)) {
            list = new List<Listener>();
            listeners[_name] = list;
        }
        list.Add(new Listener { handler = _handler, capture = _capture });
    }

    public void RemoveEventListener(string _name, Action<exUIEvent> _handler, bool _capture = false)
    {
        List<Listener> list;
        if (listeners == null || !listeners.TryGetValue(_name, out list))
            return;
        int i = list.FindIndex(l => l.capture == _capture && Equals(l.handler, _handler));
        if (i >= 0)
            list.RemoveAt(i);
    }

    /// Runs every listener of the event in the order they were added.
    public void Send(string _name, exUIEvent _event)
    {
        List<Listener> list;
        if (listeners == null || !listeners.TryGetValue(_name, out list))
            return;
        foreach (var l in list.ToArray())
            l.handler(_event);
    }

    public void AddChild(exUIControl _child)
    {
        if (_child == null)
            return;
        if (children == null)
            children = new List<exUIControl>();
        if (_child.parent != null && _child.parent != this && _child.parent.children != null)
            _child.parent.children.Remove(_child);
        if (!children.Contains(_child))
            children.Add(_child);
        _child.parent = this;
    }

    public void RemoveChild(exUIControl _child)
    {
        if (_child == null)
            return;
        if (children != null)
            children.Remove(_child);
        if (_child.parent == this)
            _child.parent = null;
    }

    /// Host side: a tap on the control. Ignored while the UI manager is off or the control is not
    /// active; otherwise sends onPressDown, onPressUp, then onClick.
    public void Press()
    {
        if (exUIMng.inst == null || !exUIMng.inst.enabled || !activeInHierarchy)
            return;
        Send("onPressDown", new exUIEvent());
        Send("onPressUp", new exUIEvent());
        Send("onClick", new exUIEvent());
    }
}
