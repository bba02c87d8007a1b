// Stand-in for the fsm library: a named state with enter/exit/action callbacks that src runs itself.
using System;
using System.Collections.Generic;

namespace fsm
{
    public class State
    {
        public string name;
        public State parent;
        public readonly List<State> children = new List<State>();

        public Action<State, State> onEnter;
        public Action<State, State> onExit;
        public Action<State> onAction;

        public State(string _name, State _parent = null)
        {
            name = _name;
            parent = _parent;
            if (parent != null)
                parent.children.Add(this);
        }

        public override string ToString()
        {
            return name;
        }
    }
}
