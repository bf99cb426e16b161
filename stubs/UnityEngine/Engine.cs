// Stand-in for Unity's player loop: frames, lifecycle messages, coroutines, Invoke timers, Destroy, Instantiate and scene/prefab builders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Simulates Unity's player loop for tests. Step advances one frame: it runs queued scene
    /// operations, Start, FixedUpdate, Update, coroutines, Invoke timers, per-behaviour engine
    /// updates, LateUpdate, end-of-frame coroutines and deferred destroys, then adds the fixed
    /// DeltaTime. Build and Clone create objects but call Awake and OnEnable only once the
    /// outermost build has finished, and they fill or copy serialized fields by reflection. Reset
    /// clears the shared static state between runs.
    /// </summary>
    public static class Engine
    {
        /// <summary>
        /// Every Step adds this fixed amount to time, unlike Unity, where Time.deltaTime follows
        /// the real frame time.
        /// </summary>
        public static float DeltaTime = 0.05f;

        internal enum Msg { Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnDisable, OnDestroy }

        internal sealed class Invocation
        {
            internal MonoBehaviour owner;
            internal string name;
            internal MethodInfo method;
            internal double at;
            internal float rate;
            internal bool cancelled;
        }

        internal static double time;
        internal static int frame;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Object> toDestroy = new List<Object>();
        internal static readonly List<Action> sceneOps = new List<Action>();
        internal static SceneData target;
        internal static bool assetMode;
        internal static int defer;
        static List<Component> created;
        static List<GameObject> createdGos;

        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly engineAsm = typeof(Object).Assembly;
        static readonly string[] msgNames = Enum.GetNames(typeof(Msg));
        static readonly Dictionary<Type, MethodInfo[]> msgCache = new Dictionary<Type, MethodInfo[]>();
        static readonly Dictionary<Type, FieldInfo[]> copyFields = new Dictionary<Type, FieldInfo[]>(), fillFields = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, bool> serTypes = new Dictionary<Type, bool>();

        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.tr.parentT == null)
                    DestroyNow(go);
            objects.Clear();
            behaviours.Clear();
            routines.Clear();
            invokes.Clear();
            toDestroy.Clear();
            sceneOps.Clear();
            SceneManager.ResetAll();
            time = 0;
            frame = 0;
            target = null;
            assetMode = false;
            defer = 0;
            created = null;
            createdGos = null;
            PlayerPrefs.prefs = null;
            Input.Reset();
        }

        public static void Step()
        {
            frame++;
            Action[] ops = sceneOps.ToArray();
            sceneOps.Clear();
            foreach (Action op in ops)
                op();
            foreach (Behaviour b in behaviours.ToArray())
                if (b is MonoBehaviour && b.awoken && !b.started && Live(b))
                {
                    b.started = true;
                    Send(b, Msg.Start);
                }
            // FixedUpdate runs exactly once per Step, unlike Unity, which runs it zero or more
            // times per frame on its own fixed timestep.
            Phase(Msg.FixedUpdate);
            Phase(Msg.Update);
            RunRoutines(false);
            RunInvokes();
            foreach (Behaviour b in behaviours.ToArray())
                if (b.awoken && Live(b))
                    try { b.EngineUpdate(); } catch (Exception e) { Debug.LogException(e); }
            Phase(Msg.LateUpdate);
            RunRoutines(true);
            for (int i = 0; i < 10 && toDestroy.Count > 0; i++)
            {
                Object[] list = toDestroy.ToArray();
                toDestroy.Clear();
                foreach (Object o in list)
                    DestroyNow(o);
            }
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            routines.RemoveAll(c => c.done);
            Input.NextFrame();
            time += DeltaTime;
        }

        public static bool RunUntil(Func<bool> done, int maxFrames = 20000)
        {
            for (int i = 0; i < maxFrames && !done(); i++)
                Step();
            return done();
        }

        public static GameObject CreatePrefab(string name, Action<GameObject> build)
        {
            GameObject root = null;
            Build(null, true, () =>
            {
                root = new GameObject(name);
                build(root);
            });
            return root;
        }

        static bool Live(Behaviour b)
        {
            return !b.destroyed && b.enabledSelf && !b.gameObj.asset && b.gameObj.activeInHierarchy;
        }

        static void Phase(Msg msg)
        {
            foreach (Behaviour b in behaviours.ToArray())
                if (b.started && Live(b))
                    Send(b, msg);
        }

        // ---- messages and reflection ----

        internal static void Send(Behaviour b, Msg msg)
        {
            if (!(b is MonoBehaviour))
                return;
            Type t = b.GetType();
            if (!msgCache.TryGetValue(t, out MethodInfo[] ms))
            {
                ms = new MethodInfo[msgNames.Length];
                for (int i = 0; i < ms.Length; i++)
                    ms[i] = FindMethod(t, msgNames[i]);
                msgCache[t] = ms;
            }
            if (ms[(int)msg] != null)
                Call(b, ms[(int)msg]);
        }

        internal static MethodInfo FindMethod(Type t, string name, Type[] args = null)
        {
            for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, All, null, args ?? Type.EmptyTypes, null);
                if (m != null)
                    return m;
            }
            return null;
        }

        internal static object Call(object target, MethodInfo method, object[] args = null)
        {
            try
            {
                return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }

        // ---- object lifecycle ----

        internal static void Init(GameObject go)
        {
            go.tr = new Transform { gameObj = go };
            go.components.Add(go.tr);
            go.asset = assetMode;
            go.sceneData = assetMode ? null : target ?? SceneManager.active;
            objects.Add(go);
            createdGos?.Add(go);
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.gameObj = go;
            go.components.Add(c);
            if (c is Behaviour b)
                behaviours.Add(b);
            created?.Add(c);
        }

        internal static void SetTree(GameObject go, SceneData scene, bool asset)
        {
            go.sceneData = scene;
            go.asset = asset;
            foreach (Transform t in go.tr.children)
                SetTree(t.gameObj, scene, asset);
        }

        internal static void Awaken(Behaviour b)
        {
            b.awoken = true;
            Send(b, Msg.Awake);
            if (b.enabledSelf && !b.destroyed && b.gameObj.activeInHierarchy)
                Send(b, Msg.OnEnable);
        }

        internal static void Activate(GameObject go, bool pendingOnly)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is Behaviour b) || b.destroyed || !go.activeInHierarchy)
                    continue;
                if (!b.awoken)
                {
                    if (defer == 0 && !go.asset)
                        Awaken(b);
                }
                else if (!pendingOnly && b.enabledSelf)
                    Send(b, Msg.OnEnable);
            }
            foreach (Transform t in go.tr.children.ToArray())
                if (t.gameObj.active && go.activeInHierarchy)
                    Activate(t.gameObj, pendingOnly);
        }

        internal static void Deactivate(GameObject go, bool root)
        {
            if (!root && !go.active)
                return;
            foreach (Component c in go.components.ToArray())
            {
                if (c is Behaviour b && b.awoken && b.enabledSelf && !b.destroyed)
                    Send(b, Msg.OnDisable);
                if (c is MonoBehaviour m)
                    StopRoutines(m);
            }
            foreach (Transform t in go.tr.children.ToArray())
                Deactivate(t.gameObj, false);
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed)
                return;
            if (o is GameObject go)
            {
                if (!go.asset && go.activeInHierarchy)
                    Deactivate(go, true);
                Kill(go);
                go.tr.parentT?.children.Remove(go.tr);
            }
            else if (o is Component c)
            {
                if (c is Transform)
                    return;
                if (c is Behaviour b && b.awoken && b.enabledSelf && c.gameObj.activeInHierarchy)
                    Send(b, Msg.OnDisable);
                if (c is MonoBehaviour m)
                    StopRoutines(m);
                if (c is Behaviour b2 && b2.awoken)
                    Send(b2, Msg.OnDestroy);
                c.gameObj.components.Remove(c);
                c.destroyed = true;
            }
            else
                o.destroyed = true;
        }

        static void Kill(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour m)
                    StopRoutines(m);
                if (c is Behaviour b && b.awoken && !b.destroyed)
                    Send(b, Msg.OnDestroy);
                c.destroyed = true;
            }
            foreach (Transform t in go.tr.children.ToArray())
                Kill(t.gameObj);
            go.destroyed = true;
        }

        internal static Object Find(Type t, bool includeInactive)
        {
            Object[] all = FindAll(t, includeInactive, true);
            return all.Length > 0 ? all[0] : null;
        }

        internal static Object[] FindAll(Type t, bool includeInactive = false, bool first = false)
        {
            var res = new List<Object>();
            foreach (GameObject go in objects)
            {
                if (go.destroyed || go.asset || !includeInactive && !go.activeInHierarchy)
                    continue;
                if (t.IsInstanceOfType(go))
                    res.Add(go);
                foreach (Component c in go.components)
                    if (!c.destroyed && t.IsInstanceOfType(c))
                        res.Add(c);
                if (first && res.Count > 0)
                    break;
            }
            return res.ToArray();
        }

        // ---- coroutines ----

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObj.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            routines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopRoutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in routines)
                if (co.owner == (object)owner)
                    co.done = true;
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    break;
                }
                if (co.done)
                    break;
                if (!more)
                {
                    co.stack.Pop();
                    co.done = co.stack.Count == 0;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.wait = y;
                co.frame = frame;
                // Waits are counted in whole Steps of DeltaTime with a 1e-4 tolerance. With 0.05
                // per Step, a 0.1 wait sets until to time+0.0999, which is reached two Steps
                // later. In Unity the wait follows Time.time, which advances by variable frame
                // times.
                co.until = y is WaitForSeconds w ? time + w.seconds - 1e-4 : 0;
                break;
            }
        }

        static bool Ready(Coroutine co)
        {
            switch (co.wait)
            {
                case CustomYieldInstruction c: return !c.keepWaiting;
                case AsyncOperation a: return a.isDone;
                case Coroutine c: return c.done;
                case WaitForSeconds _: return frame > co.frame && time >= co.until;
                default: return frame > co.frame;
            }
        }

        static void RunRoutines(bool endOfFrame)
        {
            foreach (Coroutine co in routines.ToArray())
            {
                if (co.done || (co.wait is WaitForEndOfFrame) != endOfFrame)
                    continue;
                if (co.owner.destroyed || !co.owner.gameObj.activeInHierarchy)
                    co.done = true;
                else if (endOfFrame || Ready(co))
                    Advance(co);
            }
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string name, float delay, float rate)
        {
            MethodInfo m = FindMethod(owner.GetType(), name);
            if (m == null)
                Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + name + " couldn't be called.");
            else
                invokes.Add(new Invocation { owner = owner, name = name, method = m, at = time + delay - 1e-4, rate = rate });
        }

        static void RunInvokes()
        {
            foreach (Invocation inv in invokes.ToArray())
            {
                if (inv.cancelled || time < inv.at)
                    continue;
                if (inv.owner.destroyed)
                {
                    inv.cancelled = true;
                    continue;
                }
                if (inv.rate > 0)
                    inv.at += inv.rate;
                else
                    inv.cancelled = true;
                Call(inv.owner, inv.method);
            }
            invokes.RemoveAll(i => i.cancelled || i.owner.destroyed);
        }

        // ---- builders and scene data ----

        internal static void Build(SceneData scene, bool asset, Action build)
        {
            var saved = (target, assetMode, created, createdGos);
            var comps = new List<Component>();
            var gos = new List<GameObject>();
            target = scene;
            assetMode = asset;
            created = comps;
            createdGos = gos;
            defer++;
            try
            {
                build();
                foreach (Component c in comps.ToArray())
                    if (!c.destroyed && c.GetType().Assembly != engineAsm)
                        Fill(c, c.gameObj, asset, 0);
            }
            finally
            {
                defer--;
                (target, assetMode, created, createdGos) = saved;
            }
            if (asset || defer > 0)
                return;
            var roots = new List<GameObject>();
            foreach (GameObject g in gos)
                AddRoot(roots, g);
            foreach (Component c in comps)
                AddRoot(roots, c.gameObj);
            foreach (GameObject r in roots)
                if (!r.destroyed && !r.asset && r.activeInHierarchy)
                    Activate(r, true);
        }

        static void AddRoot(List<GameObject> roots, GameObject g)
        {
            while (g.tr.parentT != null)
                g = g.tr.parentT.gameObj;
            if (!roots.Contains(g))
                roots.Add(g);
        }

        static bool IsList(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        static bool IsSer(Type t)
        {
            if (serTypes.TryGetValue(t, out bool r))
                return r;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
                r = true;
            else if (t.IsArray)
                r = t.GetArrayRank() == 1 && IsSer(t.GetElementType());
            else if (IsList(t))
                r = IsSer(t.GetGenericArguments()[0]);
            else if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsPointer || (t.Namespace ?? "").StartsWith("System"))
                r = false;
            else
                r = t.IsValueType ? t.Assembly == engineAsm || t.IsSerializable : Marked(t);
            return serTypes[t] = r;
        }

        static bool Marked(Type t)
        {
            for (; t != null; t = t.BaseType)
                if (t.IsSerializable)
                    return true;
            return false;
        }

        static bool IsEngineBase(Type t)
        {
            return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(RectTransform);
        }

        // Serialized fields: the engine's own fields (not [NonSerialized] or delegates), public or [SerializeField] fields of game types.
        static FieldInfo[] Fields(Type type, bool gameOnly)
        {
            Dictionary<Type, FieldInfo[]> cache = gameOnly ? fillFields : copyFields;
            if (cache.TryGetValue(type, out FieldInfo[] res))
                return res;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
            {
                bool engine = t.Assembly == engineAsm;
                if (engine && gameOnly)
                    continue;
                foreach (FieldInfo f in t.GetFields(All))
                {
                    Type ft = f.FieldType;
                    if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(ft))
                        continue;
                    if (engine ? ft == typeof(object) || ft.Assembly == engineAsm || IsSer(ft)
                        : !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSer(ft))
                        list.Add(f);
                }
            }
            return cache[type] = list.ToArray();
        }

        static object New(Type t)
        {
            ConstructorInfo ci = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ci != null ? ci.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }

        internal static Object Clone(Object original, Transform parent)
        {
            GameObject src = original as GameObject ?? ((Component)original).gameObj;
            var map = new Dictionary<Object, Object>();
            var comps = new List<Component>();
            GameObject root = CloneGo(src, map, comps);
            root.objName = src.objName + "(Clone)";
            root.tr.SetParentRaw(parent);
            if (parent == null && src.tr.parentT != null)
            {
                root.tr.position = src.tr.position;
                root.tr.rotation = src.tr.rotation;
            }
            foreach (Component c in comps)
                CopyFields(c, map[c], map, 0);
            if (!root.asset && defer == 0 && root.activeInHierarchy)
                Activate(root, true);
            return map[original];
        }

        static GameObject CloneGo(GameObject src, Dictionary<Object, Object> map, List<Component> comps)
        {
            var go = new GameObject(src.objName);
            if (src.tr is RectTransform)
                Transform.Upgrade(go);
            go.tr.CopyFrom(src.tr);
            go.tag = src.tag;
            go.active = src.active;
            map[src] = go;
            map[src.tr] = go.tr;
            foreach (Component c in src.components)
            {
                if (c is Transform)
                    continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                Attach(go, n);
                if (c is Behaviour b)
                    ((Behaviour)n).enabledSelf = b.enabledSelf;
                map[c] = n;
                comps.Add(c);
            }
            foreach (Transform t in src.tr.children)
                CloneGo(t.gameObj, map, comps).tr.SetParentRaw(go.tr);
            return go;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Fields(src.GetType(), false))
                f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null)
                return null;
            if (v is Object o)
                return map.TryGetValue(o, out Object m) ? m : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType && t.Assembly == engineAsm)
                return v;
            if (depth > 10)
                return null;
            if (v is Array a)
            {
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                    n.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return n;
            }
            if (IsList(t))
            {
                var n = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v)
                    n.Add(CopyValue(e, map, depth + 1));
                return n;
            }
            if (!Marked(t) || (t.Namespace ?? "").StartsWith("System"))
                return v;
            object copy = t.IsValueType ? Activator.CreateInstance(t) : New(t);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }

        static bool IsGameClass(Type t)
        {
            return t.IsClass && t.Assembly != engineAsm && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && !t.IsArray && !IsList(t);
        }

        static void Fill(object target, GameObject owner, bool prefab, int depth)
        {
            foreach (FieldInfo f in Fields(target.GetType(), true))
            {
                object v = f.GetValue(target);
                if (v == null)
                {
                    v = Blank(f.FieldType, f.Name, owner, prefab, depth);
                    if (v != null)
                        f.SetValue(target, v);
                }
                else if (depth < 7 && v is IList l && !(v is string))
                {
                    foreach (object e in l)
                        if (e != null && IsGameClass(e.GetType()))
                            Fill(e, owner, prefab, depth + 1);
                }
                else if (depth < 7 && IsGameClass(v.GetType()))
                    Fill(v, owner, prefab, depth + 1);
                else if (depth < 7 && f.FieldType.IsValueType && !f.FieldType.IsPrimitive && !f.FieldType.IsEnum && f.FieldType.Assembly != engineAsm)
                {
                    // A [Serializable] struct of the game: its fields are filled in the boxed copy, which is stored back.
                    Fill(v, owner, prefab, depth + 1);
                    f.SetValue(target, v);
                }
            }
        }

        static object Blank(Type ft, string name, GameObject owner, bool prefab, int depth)
        {
            if (ft == typeof(string))
                return "";
            if (ft.IsArray)
                return Array.CreateInstance(ft.GetElementType(), 0);
            if (IsList(ft))
                return Activator.CreateInstance(ft);
            // A null GameObject field gets a new child object named after the field. A null
            // component field of a game type gets a matching component found in the loaded scenes.
            // Unity leaves unassigned references null instead.
            if (ft == typeof(GameObject))
                return Child(owner, name);
            if (typeof(Component).IsAssignableFrom(ft))
            {
                // A scene's references point into its own scene first, as a scene file's do.
                if (ft.Assembly != engineAsm)
                    return prefab ? null : Array.Find(FindAll(ft, true), o => ((Component)o).gameObj.sceneData == owner.sceneData) ?? Find(ft, true);
                if (ft.IsAbstract || ft == typeof(Component) || ft == typeof(Behaviour) || ft == typeof(MonoBehaviour))
                    return null;
                return Child(owner, name).AddComponent(ft);
            }
            if (typeof(Object).IsAssignableFrom(ft))
            {
                if (ft.Assembly != engineAsm || ft.IsAbstract)
                    return null;
                var o = (Object)New(ft);
                o.objName = name;
                return o;
            }
            if (ft.IsValueType || depth >= 7)
                return null;
            object inst = New(ft);
            if (IsGameClass(ft))
                Fill(inst, owner, prefab, depth + 1);
            return inst;
        }

        static GameObject Child(GameObject owner, string name)
        {
            var g = new GameObject(name);
            if (owner.tr is RectTransform)
                Transform.Upgrade(g);
            g.tr.SetParentRaw(owner.tr);
            return g;
        }
    }
}
