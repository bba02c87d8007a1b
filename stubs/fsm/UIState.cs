// Stand-in for the fsm library: a state showing one UI panel; edges cross-fade between panels.
using System;
using System.Collections.Generic;

namespace fsm
{
    public class UIState : State
    {
        public class Transition
        {
            public UIState target;
            public Func<bool> condition;
            public float duration;
        }

        public exUIPanel panel;
        public readonly List<Transition> transitions = new List<Transition>();

        public UIState(exUIPanel _panel, State _machine)
            : base(_panel != null ? _panel.name : "", _machine)
        {
            panel = _panel;
        }

        /// Declares an edge: when the condition holds, fade to `_target` over `_duration` seconds.
        public void to(UIState _target, Func<bool> _condition, float _duration)
        {
            transitions.Add(new Transition { target = _target, condition = _condition, duration = _duration });
        }
    }
}
