// Stands in for the Unity engine: legacy Animation and AnimationState (no curves; states keep time).
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationState
    {
        internal bool playing;

        public string name;
        /// <summary>Seconds; a state never set up is a blank one of 0.5 s.</summary>
        public float length = 0.5f;
        public float speed = 1f;
        public float time;
        public bool enabled;
        /// <summary>Stand-in for the clip's animation event: the method sent to the object when a
        /// play reaches its end (null: none).</summary>
        public string endMessage;
    }

    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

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

        internal void CopyStatesFrom(Animation other)
        {
            foreach (KeyValuePair<string, AnimationState> kv in other.states)
            {
                AnimationState s = kv.Value;
                states[kv.Key] = new AnimationState { name = s.name, length = s.length, speed = s.speed, time = s.time,
                    enabled = s.enabled, endMessage = s.endMessage, playing = s.playing };
            }
        }

        internal void Advance(float dt)
        {
            List<string> ended = null;
            foreach (AnimationState s in new List<AnimationState>(states.Values))
            {
                if (!s.playing) continue;
                s.time += dt * s.speed;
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
