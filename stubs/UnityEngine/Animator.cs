// Stand-in for the Unity engine: Animator with parameters, named states and StateMachineBehaviour callbacks.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string stateName;
        public float length { get; internal set; }
        public float normalizedTime { get; internal set; }
        public bool loop { get; internal set; }
        /// <summary>
        /// The speed is fixed at 1 in this stub, while Unity reports the playback speed set on the
        /// state.
        /// </summary>
        public float speed { get { return 1f; } }
        public bool IsName(string name) { return name == stateName || name == "Base Layer." + stateName; }
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    // States are set up by the host (as a controller asset would): Play(state) or a trigger naming a
    // state (or mapped by AddTransition) enters it; a state other than the default ends after its
    // length and the animator returns to DefaultState.
    public class Animator : Behaviour
    {
        class State { public string name; public float length = -1; public readonly List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>(); }

        Dictionary<string, State> states = new Dictionary<string, State>();
        Dictionary<string, string> transitions = new Dictionary<string, string>();
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        Dictionary<string, int> ints = new Dictionary<string, int>();
        Dictionary<string, float> floats = new Dictionary<string, float>();
        HashSet<string> triggers = new HashSet<string>();
        string current;
        float stateTime;

        public float StateLength = 0.1f;
        public string DefaultState = "Idle";
        public float speed { get; set; } = 1f;
        public string CurrentState { get { return current ?? DefaultState; } }
        public IEnumerable<string> Triggers { get { return triggers; } }

        // ---- host API ----
        public void AddState(string stateName, float length = -1)
        {
            Get(stateName).length = length;
        }
        public void AddBehaviour(string stateName, StateMachineBehaviour b) { Get(stateName).behaviours.Add(b); }
        public void AddTransition(string trigger, string toState) { Get(toState); transitions[trigger] = toState; }
        State Get(string n)
        {
            if (!states.TryGetValue(n, out var s)) states[n] = s = new State { name = n };
            return s;
        }

        // ---- parameters ----
        public void SetTrigger(string name)
        {
            // A trigger that names a mapped or known state enters that state at once, inside this
            // call, and is not stored. In Unity a trigger is held until the next animator update
            // uses it in a transition.
            if (transitions.TryGetValue(name, out var to) || (states.ContainsKey(name) && (to = name) != null)) Enter(to);
            else triggers.Add(name);
        }
        public void ResetTrigger(string name) { triggers.Remove(name); }
        public void SetBool(string name, bool v) { bools[name] = v; }
        public bool GetBool(string name) { return bools.TryGetValue(name, out var v) && v; }
        public void SetInteger(string name, int v) { ints[name] = v; }
        public void SetFloat(string name, float v) { floats[name] = v; }

        public void Play(string stateName) { Enter(stateName); }
        /// <summary>
        /// The layer argument is ignored, and every state plays on one shared layer, unlike Unity,
        /// which plays the state on the given layer.
        /// </summary>
        public void Play(string stateName, int layer) { Enter(stateName); }
        /// <summary>
        /// Always false in this stub, because states switch with no blend, while Unity returns true
        /// during a transition.
        /// </summary>
        public bool IsInTransition(int layerIndex) { return false; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return Info(CurrentState); }

        float LengthOf(string state)
        {
            return states.TryGetValue(state, out var s) && s.length >= 0 ? s.length : StateLength;
        }
        AnimatorStateInfo Info(string state)
        {
            float len = LengthOf(state);
            return new AnimatorStateInfo { stateName = state, length = len, normalizedTime = len > 0 ? stateTime / len : 1f, loop = state == DefaultState };
        }

        void Enter(string stateName)
        {
            var old = CurrentState;
            Call(old, 2);
            current = stateName;
            stateTime = 0;
            Call(stateName, 0);
        }

        // kind: 0 enter, 1 update, 2 exit.
        void Call(string state, int kind)
        {
            if (!states.TryGetValue(state, out var s)) return;
            var info = Info(state);
            foreach (var b in s.behaviours.ToArray())
            {
                try
                {
                    if (kind == 0) b.OnStateEnter(this, info, 0);
                    else if (kind == 1) b.OnStateUpdate(this, info, 0);
                    else b.OnStateExit(this, info, 0);
                }
                catch (Exception e) { Engine.Report(e); }
            }
        }

        internal void Tick(float dt)
        {
            var state = CurrentState;
            stateTime += dt * speed;
            Call(state, 1);
            if (state != CurrentState || state == DefaultState) return;
            if (stateTime >= LengthOf(state) && !float.IsPositiveInfinity(LengthOf(state)))
            {
                Call(state, 2);
                if (CurrentState != state) return;
                current = DefaultState;
                stateTime = 0;
                Call(DefaultState, 0);
            }
        }

        internal override void OnCloned(Component source)
        {
            base.OnCloned(source);
            var a = (Animator)source;
            bools = new Dictionary<string, bool>(a.bools);
            ints = new Dictionary<string, int>(a.ints);
            floats = new Dictionary<string, float>(a.floats);
            triggers = new HashSet<string>();
            current = null; stateTime = 0;
        }
    }
}
