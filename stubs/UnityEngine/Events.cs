// Stands in for UnityEngine.Events: UnityEvent with runtime listeners and persistent (scene data) calls by target and method name.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public object argument;

        internal void Invoke(object[] args)
        {
            if (target == null)
                return;
            var a = argument != null ? new[] { argument } : args;
            // This stub runs the first public instance method whose name and argument count match,
            // without matching parameter types, unlike Unity, which binds a persistent call to the
            // method whose parameter types fit.
            foreach (var m in target.GetType().GetMethods())
            {
                var ps = m.GetParameters();
                if (m.Name != methodName || m.IsStatic || ps.Length != a.Length)
                    continue;
                var call = new object[a.Length];
                for (int i = 0; i < a.Length; i++)
                    call[i] = ps[i].ParameterType.IsEnum && a[i] != null ? Enum.ToObject(ps[i].ParameterType, a[i]) : a[i];
                m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, call, null);
                return;
            }
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        // Stand-in for a call set in the Inspector: public method `methodName` of `target`, with a fixed argument or the event's own.
        public void AddPersistentListener(Object target, string methodName, object argument = null)
        {
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
        }

        protected void InvokePersistent(params object[] args)
        {
            foreach (var p in m_PersistentCalls.ToArray())
                p.Invoke(args);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] UnityAction calls;

        public void AddListener(UnityAction call) { calls += call; }
        public void RemoveListener(UnityAction call) { calls -= call; }
        public void RemoveAllListeners() { calls = null; }

        public void Invoke()
        {
            InvokePersistent();
            calls?.Invoke();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] UnityAction<T0> calls;

        public void AddListener(UnityAction<T0> call) { calls += call; }
        public void RemoveListener(UnityAction<T0> call) { calls -= call; }
        public void RemoveAllListeners() { calls = null; }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            calls?.Invoke(arg0);
        }
    }
}
