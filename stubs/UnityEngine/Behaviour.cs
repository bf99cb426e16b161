// Stand-in for UnityEngine.Behaviour and MonoBehaviour: enabled state, coroutines and Invoke timers.
using System.Collections;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool enabledSelf = true, awoken, started;

        public bool enabled
        {
            get { return enabledSelf; }
            set
            {
                if (enabledSelf == value)
                    return;
                enabledSelf = value;
                if (awoken && !destroyed && !gameObj.asset && gameObj.activeInHierarchy)
                    Engine.Send(this, value ? Engine.Msg.OnEnable : Engine.Msg.OnDisable);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return enabledSelf && gameObj.activeInHierarchy; }
        }

        internal virtual void EngineUpdate()
        {
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartRoutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
                routine.done = true;
        }

        public void StopAllCoroutines()
        {
            Engine.StopRoutines(this);
        }

        public void Invoke(string methodName, float time)
        {
            Engine.AddInvoke(this, methodName, time, 0f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.AddInvoke(this, methodName, time, repeatRate);
        }

        public bool IsInvoking(string methodName)
        {
            return Engine.invokes.Exists(i => i.owner == (object)this && !i.cancelled && i.name == methodName);
        }

        public void CancelInvoke()
        {
            Engine.invokes.ForEach(i => i.cancelled |= i.owner == (object)this);
        }

        public void CancelInvoke(string methodName)
        {
            Engine.invokes.ForEach(i => i.cancelled |= i.owner == (object)this && i.name == methodName);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
