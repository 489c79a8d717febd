// Stand-in for Unity (Animator): the host describes states (extra AddState/AddTrigger); Play/SetTrigger
// switch states; a state's events call methods by name (SendMessage semantics) when its time passes them; at its length
// it moves to its next state (if any). The first added state is the default; the animator returns to it (parameters
// cleared) when re-enabled after being disabled, and a clone starts in it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [Serializable]
        class State
        {
            public string name;
            public float length;
            public string next;
            public (float time, string method)[] events;
        }

        [Serializable]
        class Transition
        {
            public string parameter;
            public string state;
        }

        List<State> states = new List<State>();
        List<Transition> transitions = new List<Transition>();
        [NonSerialized] Dictionary<string, bool> bools = new Dictionary<string, bool>();
        [NonSerialized] string current;
        [NonSerialized] float stateTime;
        [NonSerialized] int changes;
        [NonSerialized] bool wasDisabled;

        /// <summary>Extra: the state the animator is in (unknown states passed to Play are recorded as well).</summary>
        public string currentState
        {
            get
            {
                if (current == null && states.Count > 0)
                {
                    current = states[0].name;
                }
                return current;
            }
        }

        /// <summary>Extra (host): a state of <paramref name="length"/> seconds that goes on to <paramref name="next"/> when it ends
        /// (null: it stays), calling each event's method when its time passes.</summary>
        public void AddState(string state, float length, string next = null, params (float time, string method)[] events)
        {
            states.Add(new State { name = state, length = length, next = next, events = events });
        }

        /// <summary>Extra (host): SetTrigger(trigger) enters <paramref name="state"/> from any state (re-entering it too).</summary>
        public void AddTrigger(string trigger, string state)
        {
            transitions.Add(new Transition { parameter = trigger, state = state });
        }

        /// <summary>Enters the state from its start; playing the current state again does not restart it (Unity's
        /// default normalizedTime), so one-shot states that should replay need a next state.</summary>
        public void Play(string stateName)
        {
            if (stateName != currentState)
            {
                Enter(stateName);
            }
        }

        void Enter(string stateName)
        {
            current = stateName;
            stateTime = 0f;
            changes++;
        }

        public void SetTrigger(string name)
        {
            foreach (Transition t in transitions)
            {
                if (t.parameter == name)
                {
                    Enter(t.state);
                    return;
                }
            }
        }

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }

        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;

        void OnEnable()
        {
            if (wasDisabled)
            {
                wasDisabled = false;
                current = null;
                stateTime = 0f;
                bools.Clear();
            }
        }

        void OnDisable()
        {
            wasDisabled = true;
        }

        State Find(string name) => states.Find(s => s.name == name);

        internal static void AdvanceAll(float dt)
        {
            foreach (Component c in Engine.components.ToArray())
            {
                if (c is Animator a && !a.destroyed && a.enableCalled)
                {
                    a.Advance(dt);
                }
            }
        }

        void Advance(float dt)
        {
            for (int guard = 0; guard < 100 && dt > 0f; guard++)
            {
                State state = Find(currentState ?? "");
                if (state == null)
                {
                    return;
                }
                float from = stateTime;
                stateTime += dt;
                // Small tolerance so that summed frame steps reach event times and lengths exactly.
                bool ends = stateTime >= state.length - 1e-5f;
                int before = changes;
                foreach ((float time, string method) in state.events ?? Array.Empty<(float, string)>())
                {
                    if ((from == 0f || time >= from + 1e-5f) && (time < stateTime + 1e-5f || (ends && time <= state.length)))
                    {
                        gameObject.SendMessage(method);
                        if (changes != before || destroyed || !enableCalled)
                        {
                            return;
                        }
                    }
                }
                if (!ends || state.next == null)
                {
                    return;
                }
                dt = Math.Max(0f, stateTime - state.length);
                Enter(state.next);
            }
        }
    }
}
