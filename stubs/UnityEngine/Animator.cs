// Stand-in for Unity's Animator with a placeholder controller: named states with a length, timed events and a next state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public float floatParameter;
        public int intParameter;
        public string stringParameter;
    }

    public class AnimatorState
    {
        public string name;
        public float length;
        public string next;
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        internal readonly List<AnimationEvent> events = new List<AnimationEvent>();

        public AnimatorState AddEvent(float time, string functionName, float floatParameter = 0f, int intParameter = 0, string stringParameter = "")
        {
            events.Add(new AnimationEvent { time = time, functionName = functionName, floatParameter = floatParameter, intParameter = intParameter, stringParameter = stringParameter });
            return this;
        }
    }

    public class RuntimeAnimatorController : Object
    {
        internal readonly Dictionary<string, AnimatorState> states = new Dictionary<string, AnimatorState>();
        public string defaultState;

        public AnimatorState AddState(string name, float length = 1f, string next = null)
        {
            AnimatorState s = new AnimatorState { name = name, length = length, next = next };
            states[name] = s;
            if (defaultState == null)
                defaultState = name;
            return s;
        }
    }

    public struct AnimatorStateInfo
    {
        internal string name;
        public float length { get; internal set; }
        public float normalizedTime { get; internal set; }

        public bool IsName(string name) => this.name == name;
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        private AnimatorState state, pending;
        private float time, pendingTime;
        private bool ended;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public void Play(string stateName) => Go(stateName, float.NegativeInfinity);
        public void Play(string stateName, int layer, float normalizedTime) => Go(stateName, normalizedTime);
        /// <summary>
        /// The state switches at once with no blend over the duration, where Unity cross-fades from
        /// the current state into the new one.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration) => Go(stateName, float.NegativeInfinity);

        // A bool set true whose name is a state's name enters that state; parameters drive nothing else.
        public void SetBool(string name, bool value)
        {
            if (value)
                Go(name, float.NegativeInfinity);
        }

        /// <summary>
        /// The value is discarded, where Unity stores it as a controller parameter that transitions
        /// can read.
        /// </summary>
        public void SetFloat(string name, float value) { }

        /// <summary>
        /// The layer index is ignored because a single layer is played, where Unity keeps separate
        /// state for each layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => state == null ? new AnimatorStateInfo()
            : new AnimatorStateInfo { name = state.name, length = state.length, normalizedTime = state.length > 0f ? time / state.length : 1f };

        // Without a normalized time the current state goes on; with one it is entered again at that point.
        private void Go(string stateName, float normalizedTime)
        {
            AnimatorState s;
            // A state name the controller lacks is skipped silently, where Unity logs a warning
            // that the state could not be found.
            if (runtimeAnimatorController == null || !runtimeAnimatorController.states.TryGetValue(stateName, out s))
                return;
            if (state != null && s.name == state.name && pending == null && float.IsNegativeInfinity(normalizedTime))
                return;
            pending = s;
            pendingTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
        }

        internal override void EngineUpdate()
        {
            if (state == null && pending == null && runtimeAnimatorController?.defaultState != null)
                Go(runtimeAnimatorController.defaultState, 0f);
            if (pending != null)
            {
                state = pending;
                pending = null;
                ended = false;
                time = pendingTime * state.length;
                AnimatorStateInfo info = GetCurrentAnimatorStateInfo(0);
                foreach (StateMachineBehaviour b in state.behaviours.ToArray())
                    b.OnStateEnter(this, info, 0);
            }
            if (state == null || ended || !isActiveAndEnabled)
                return;
            float from = time, to = time + Time.deltaTime;
            time = Math.Min(to, state.length);
            ended = to >= state.length;
            foreach (AnimationEvent e in state.events.ToArray())
                if (e.time >= from && (e.time < to || ended && e.time <= state.length))
                    Fire(e);
            if (ended && state.next != null && pending == null)
                Go(state.next, 0f);
        }

        // As Unity does, the method is looked up by name on every MonoBehaviour of this object, private and inherited ones included.
        private void Fire(AnimationEvent e)
        {
            bool found = false;
            foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
                for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    MethodInfo m = Array.Find(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
                        x => x.Name == e.functionName && x.GetParameters().Length <= 1);
                    if (m == null)
                        continue;
                    ParameterInfo[] ps = m.GetParameters();
                    Type p = ps.Length == 0 ? null : ps[0].ParameterType;
                    object arg = p == typeof(float) ? e.floatParameter : p == typeof(int) ? e.intParameter : p == typeof(string) ? e.stringParameter : p == typeof(AnimationEvent) ? e : null;
                    object r = Engine.Call(mb, m, p == null ? null : new[] { arg });
                    if (r is IEnumerator routine)
                        mb.StartCoroutine(routine);
                    found = true;
                    break;
                }
            if (!found)
                Debug.LogError("AnimationEvent '" + e.functionName + "' has no receiver!");
        }
    }
}
