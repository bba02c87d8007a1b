// Stands in for the Unity engine: legacy Animation and AnimationState (no curves; states keep time).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public class AnimationState
    {
        internal bool playing;

        public string name;
        /// <summary>Seconds; a state never set up is a blank one of 0.5 s.</summary>
        public float length = 0.5f;
        public float speed = 1f;
        public float time;
        public float weight = 1f;
        public bool enabled;
        public WrapMode wrapMode = WrapMode.Default;
        /// <summary>Stand-in for the clip's animation event: the method sent to the object when a
        /// non-looping play reaches its end (null: none).</summary>
        public string endMessage;

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }
    }

    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        public WrapMode wrapMode = WrapMode.Once;
        public bool playAutomatically = true;
        /// <summary>Name of the default clip played by Play().</summary>
        public string clip;

        public AnimationState this[string name]
        {
            get
            {
                AnimationState s;
                if (!states.TryGetValue(name, out s))
                {
                    s = new AnimationState { name = name };
                    states[name] = s;
                }
                return s;
            }
        }

        public bool isPlaying
        {
            get { foreach (AnimationState s in states.Values) if (s.playing) return true; return false; }
        }

        public bool IsPlaying(string name)
        {
            AnimationState s;
            return states.TryGetValue(name, out s) && s.playing;
        }

        public bool Play() { return clip != null && Play(clip); }

        /// <summary>Plays the named state from its start and stops the others.</summary>
        public bool Play(string name)
        {
            foreach (AnimationState other in states.Values) { other.playing = false; other.enabled = false; }
            AnimationState s = this[name];
            s.time = 0f;
            s.playing = true;
            s.enabled = true;
            return true;
        }

        public void Stop()
        {
            foreach (AnimationState s in states.Values) { s.playing = false; s.enabled = false; s.time = 0f; }
        }

        public void Stop(string name)
        {
            AnimationState s;
            if (states.TryGetValue(name, out s)) { s.playing = false; s.enabled = false; s.time = 0f; }
        }

        internal void CopyStatesFrom(Animation other)
        {
            foreach (KeyValuePair<string, AnimationState> kv in other.states)
            {
                AnimationState s = kv.Value;
                states[kv.Key] = new AnimationState { name = s.name, length = s.length, speed = s.speed, time = s.time, weight = s.weight,
                    enabled = s.enabled, wrapMode = s.wrapMode, endMessage = s.endMessage, playing = s.playing };
            }
        }

        internal void Advance(float dt)
        {
            List<string> ended = null;
            foreach (AnimationState s in new List<AnimationState>(states.Values))
            {
                if (!s.playing) continue;
                s.time += dt * s.speed;
                WrapMode mode = s.wrapMode == WrapMode.Default ? wrapMode : s.wrapMode;
                if (mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever) continue;
                if (s.time < s.length) continue;
                s.playing = false;
                s.enabled = false;
                s.time = 0f;
                if (s.endMessage != null) (ended = ended ?? new List<string>()).Add(s.endMessage);
            }
            if (ended != null)
                foreach (string m in ended) gameObject.SendMessage(m);
        }
    }
}
