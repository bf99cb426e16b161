// Stand-in for UnityEngine.Component: the GameObject it sits on and component look-ups.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject gameObj;

        public GameObject gameObject
        {
            get { return gameObj; }
        }

        public Transform transform
        {
            get { return gameObj.tr; }
        }

        public Component GetComponent(Type type)
        {
            return gameObj.GetComponent(type);
        }

        public T GetComponent<T>()
        {
            return gameObj.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return gameObj.GetComponents<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return gameObj.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return gameObj.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            return gameObj.GetComponentInParent<T>(includeInactive);
        }
    }
}
