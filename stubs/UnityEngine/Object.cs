// Stand-in for UnityEngine.Object and ScriptableObject: identity, fake null after Destroy, Instantiate, Find, DontDestroyOnLoad.
using System;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        internal int instanceId = ++nextId;
        internal bool destroyed;
        internal string objName = "";

        public string name
        {
            get { return this is Component c && c.gameObj != null ? c.gameObj.objName : objName; }
            set { if (this is Component c && c.gameObj != null) c.gameObj.objName = value; else objName = value; }
        }

        public int GetInstanceID()
        {
            return instanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            return (other == null || other is Object) && this == other as Object;
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        static bool IsNull(Object o)
        {
            return (object)o == null || o.destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            return xn || yn ? xn && yn : ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNull(exists);
        }

        public static void Destroy(Object obj)
        {
            if (!IsNull(obj))
                Engine.toDestroy.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObj;
            if (go == null)
                return;
            if (go.tr.parentT != null)
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
            else
                Engine.SetTree(go, SceneManagement.SceneManager.dontDestroy, false);
        }

        public static T FindObjectOfType<T>(bool includeInactive = false) where T : Object
        {
            return (T)Engine.Find(typeof(T), includeInactive);
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object
        {
            return Array.ConvertAll(Engine.FindAll(typeof(T), includeInactive), o => (T)o);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if ((object)original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject || original is Component)
                return (T)Engine.Clone(original, parent);
            // This is a shallow copy: reference fields such as lists and arrays stay shared with
            // the original, and the name is kept unchanged. Unity copies serialized data into new
            // objects and appends (Clone) to the name.
            var copy = (T)original.MemberwiseClone();
            copy.instanceId = ++nextId;
            copy.destroyed = false;
            return copy;
        }
    }

    public class ScriptableObject : Object
    {
    }
}
