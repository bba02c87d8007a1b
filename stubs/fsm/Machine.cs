// Stand-in for the fsm library: the panel state machine; its first UIState is the start state.
using UnityEngine;

namespace fsm
{
    public class Machine : State
    {
        public UIState current;

        // the cross-fade in progress
        public UIState fadeFrom;
        public UIState fadeTo;
        float fadeDuration;
        float fadeElapsed;

        public Machine(string _name) : base(_name, null) { }

        public bool fading {
            get { return fadeTo != null; }
        }

        /// Enters the first UIState made, with no fade.
        public void Start()
        {
            fadeFrom = fadeTo = null;
            current = null;
            foreach (var s in children) {
                current = s as UIState;
                if (current != null)
                    break;
            }
        }

        public void Tick()
        {
            if (current == null)
                return;

            if (!fading) {
                foreach (var t in current.transitions.ToArray()) {
                    if (t.condition != null && t.condition()) {
                        BeginFade(t);
                        break;
                    }
                }
                return;
            }

            fadeElapsed += Time.deltaTime;
            float ratio = fadeDuration > 0f ? Mathf.Clamp01(fadeElapsed / fadeDuration) : 1f;
            Panel(fadeFrom)?.Fade(false, ratio);
            Panel(fadeTo)?.Fade(true, ratio);
            if (ratio < 1f)
                return;

            var from = fadeFrom;
            var to = fadeTo;
            fadeFrom = fadeTo = null;
            if (exUIMng.inst != null)
                exUIMng.inst.enabled = true;
            Panel(from)?.FinishFade(false);
            Panel(to)?.FinishFade(true);
            current = to;
        }

        void BeginFade(UIState.Transition _t)
        {
            fadeFrom = current;
            fadeTo = _t.target;
            fadeDuration = _t.duration;
            fadeElapsed = 0f;
            if (exUIMng.inst != null)
                exUIMng.inst.enabled = false;
            Panel(fadeFrom)?.StartFade(false);
            Panel(fadeTo)?.StartFade(true);
        }

        static exUIPanel Panel(UIState _s)
        {
            if (_s == null || _s.panel == null)
                return null;
            return _s.panel;
        }
    }
}
