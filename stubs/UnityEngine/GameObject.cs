// Stand-in for UnityEngine.GameObject: components, active state and component look-ups.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform tr;
        internal bool active = true;
        internal bool asset;
        internal SceneData sceneData;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name, params Type[] components)
        {
            objName = name;
            Engine.Init(this);
            foreach (Type t in components)
                AddComponent(t);
        }

        public Transform transform
        {
            get { return tr; }
        }

        public Scene scene
        {
            get { return new Scene { data = sceneData }; }
        }

        /// <summary>
        /// Any string is accepted as a tag and CompareTag only compares strings. Unity throws when
        /// the tag being set is not defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = tr; t != null; t = t.parentT)
                    if (!t.gameObj.active)
                        return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            // A destroyed object silently ignores the call here, while Unity throws
            // MissingReferenceException when a destroyed GameObject is used.
            if (active == value || destroyed)
                return;
            bool was = activeInHierarchy;
            active = value;
            if (asset || was == activeInHierarchy)
                return;
            if (value)
                Engine.Activate(this, false);
            else
                Engine.Deactivate(this, true);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(tr is RectTransform))
                    Transform.Upgrade(this);
                return tr;
            }
            // Only the first type named by each RequireComponent is added here. Unity also adds
            // the second and third types that the attribute can name.
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (r.m_Type0 != null && !r.m_Type0.IsAbstract && GetComponent(r.m_Type0) == null)
                    AddComponent(r.m_Type0);
            var c = (Component)Activator.CreateInstance(componentType, true);
            Engine.Attach(this, c);
            if (c is Behaviour b && !asset && Engine.defer == 0 && activeInHierarchy)
                Engine.Awaken(b);
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t)
                    return t;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var res = new List<T>();
            foreach (Component c in components)
                if (c is T t)
                    res.Add(t);
            return res.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var res = new List<T>();
            if (includeInactive || activeInHierarchy)
                Collect(this, includeInactive, res, true);
            return res.Count > 0 ? res[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var res = new List<T>();
            if (includeInactive || activeInHierarchy)
                Collect(this, includeInactive, res, false);
            return res.ToArray();
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform t = tr; t != null; t = t.parentT)
            {
                if (!includeInactive && !t.gameObj.activeInHierarchy)
                    continue;
                T c = t.gameObj.GetComponent<T>();
                if (c != null)
                    return c;
            }
            return default(T);
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> res, bool first)
        {
            foreach (Component c in go.components)
                if (c is T t)
                {
                    res.Add(t);
                    if (first)
                        return;
                }
            foreach (Transform child in go.tr.children)
            {
                if (includeInactive || child.gameObj.active)
                    Collect(child.gameObj, includeInactive, res, first);
                if (first && res.Count > 0)
                    return;
            }
        }
    }
}
