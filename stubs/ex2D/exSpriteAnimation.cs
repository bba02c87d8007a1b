// Stand-in for the ex2D library: sprite animation clips by name, timed in game time.
using System.Collections.Generic;
using UnityEngine;

/// An animation asset. A blank one has a short length; `endMessage`, when set (by the host's
/// prefab builder), names the method sent to the animated object when the clip ends.
public class exSpriteAnimationClip : Object
{
    public float length = 0.5f;
    public bool loop;
    public string endMessage;

    public exSpriteAnimationClip() { }
}

public class exSpriteAnimationState
{
    public string name;
    public exSpriteAnimationClip clip;
    public float speed = 1f;
    public float time;

    public float length {
        get { return clip != null ? clip.length : 0f; }
    }
}

public class exSpriteAnimation : MonoBehaviour
{
    public exSpriteAnimationClip defaultAnimation;
    public List<exSpriteAnimationClip> animations = new List<exSpriteAnimationClip>();
    public bool playAutomatically;

    [System.NonSerialized] Dictionary<string, exSpriteAnimationState> states;
    [System.NonSerialized] exSpriteAnimationState current;

    /// The state of a clip; an unknown name gets a blank clip of that name.
    public exSpriteAnimationState this[string _name] {
        get { return GetState(_name); }
    }

    public void AddAnimation(exSpriteAnimationClip _clip)
    {
        if (_clip != null)
            AddAnimation(_clip.name, _clip);
    }

    public void AddAnimation(string _name, exSpriteAnimationClip _clip)
    {
        if (_clip == null)
            return;
        var all = States();
        exSpriteAnimationState st;
        if (all.TryGetValue(_name, out st))
            st.clip = _clip;
        else
            all[_name] = new exSpriteAnimationState { name = _name, clip = _clip };
    }

    public void Play(string _name)
    {
        current = GetState(_name);
        current.time = 0f;
    }

    public void Stop()
    {
        if (current != null)
            current.time = 0f;
        current = null;
    }

    public bool IsPlaying(string _name = "")
    {
        if (current == null)
            return false;
        return string.IsNullOrEmpty(_name) || current.name == _name;
    }

    void Start()
    {
        if (playAutomatically && defaultAnimation != null && current == null)
            Play(defaultAnimation.name);
    }

    void Update()
    {
        var st = current;
        if (st == null)
            return;
        st.time += Time.deltaTime * st.speed;
        if (st.clip.loop || st.time < st.length)
            return;
        current = null;
        st.time = 0f;
        if (!string.IsNullOrEmpty(st.clip.endMessage))
            gameObject.SendMessage(st.clip.endMessage);
    }

    exSpriteAnimationState GetState(string _name)
    {
        var all = States();
        exSpriteAnimationState st;
        if (!all.TryGetValue(_name, out st)) {
            var clip = new exSpriteAnimationClip();
            clip.name = _name;
            st = new exSpriteAnimationState { name = _name, clip = clip };
            all[_name] = st;
        }
        return st;
    }

    Dictionary<string, exSpriteAnimationState> States()
    {
        if (states == null) {
            states = new Dictionary<string, exSpriteAnimationState>();
            if (defaultAnimation != null)
                states[defaultAnimation.name] = new exSpriteAnimationState { name = defaultAnimation.name, clip = defaultAnimation };
            if (animations != null)
                foreach (var c in animations)
                    if (c != null)
                        states[c.name] = new exSpriteAnimationState { name = c.name, clip = c };
        }
        return states;
    }
}
