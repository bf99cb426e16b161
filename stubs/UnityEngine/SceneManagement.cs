// Stand-in for UnityEngine.SceneManagement: scenes registered with builders, loaded and unloaded by name or build index.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    internal sealed class SceneData
    {
        internal string name;
        internal int buildIndex;
    }

    public struct Scene
    {
        internal SceneData data;

        public string name
        {
            get { return data?.name; }
        }

        public int buildIndex
        {
            get { return data == null ? -1 : data.buildIndex; }
        }

        public bool isLoaded
        {
            get { return data != null && SceneManager.loaded.Contains(data); }
        }

        public static bool operator ==(Scene a, Scene b)
        {
            return a.data == b.data;
        }

        public static bool operator !=(Scene a, Scene b)
        {
            return a.data != b.data;
        }

        public override bool Equals(object other)
        {
            return other is Scene s && s == this;
        }

        public override int GetHashCode()
        {
            return data == null ? 0 : data.GetHashCode();
        }
    }

    public static class SceneManager
    {
        sealed class Entry
        {
            internal string name;
            internal int buildIndex;
            internal Action build;
        }

        static readonly List<Entry> registry = new List<Entry>();
        internal static readonly List<SceneData> loaded = new List<SceneData>();
        internal static readonly SceneData dontDestroy = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1 };
        internal static SceneData active;

        public static int sceneCount
        {
            get { return loaded.Count; }
        }

        /// <summary>
        /// Unity has no AddScene, because its scenes come from the build settings. Adding a name
        /// again replaces the earlier entry.
        /// </summary>
        public static void AddScene(string name, int buildIndex, Action build)
        {
            registry.RemoveAll(e => e.name == name);
            registry.Add(new Entry { name = name, buildIndex = buildIndex, build = build });
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            // The scene loads at once, so its objects exist when this returns. Unity's LoadScene
            // finishes the load during the next frame.
            Load(Get(e => e.name == sceneName, sceneName), mode);
        }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Load(Get(e => e.buildIndex == sceneBuildIndex, "#" + sceneBuildIndex), mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Entry e = Get(x => x.name == sceneName, sceneName);
            return Queue(() => Load(e, mode));
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Entry e = Get(x => x.buildIndex == sceneBuildIndex, "#" + sceneBuildIndex);
            return Queue(() => Load(e, mode));
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return UnloadSceneAsync(GetSceneByName(sceneName));
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            // The unload is queued for any scene, even the last loaded one or one that is not
            // loaded, and the operation still completes. Unity refuses to unload the last loaded
            // scene.
            return Queue(() => Unload(scene.data));
        }

        public static Scene GetActiveScene()
        {
            return new Scene { data = active };
        }

        public static Scene GetSceneAt(int index)
        {
            return new Scene { data = loaded[index] };
        }

        public static Scene GetSceneByName(string name)
        {
            return new Scene { data = loaded.Find(s => s.name == name) };
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (scene.data == null || !loaded.Contains(scene.data))
                return false;
            active = scene.data;
            return true;
        }

        internal static void ResetAll()
        {
            registry.Clear();
            loaded.Clear();
            active = null;
        }

        static Entry Get(Predicate<Entry> match, string what)
        {
            Entry e = registry.Find(match);
            if (e == null)
                throw new ArgumentException("Scene '" + what + "' couldn't be loaded because it has not been added with SceneManager.AddScene");
            return e;
        }

        static AsyncOperation Queue(Action action)
        {
            var op = new AsyncOperation();
            Engine.sceneOps.Add(() =>
            {
                action();
                op.isDone = true;
            });
            return op;
        }

        static void Load(Entry e, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (SceneData s in loaded.ToArray())
                    Unload(s);
            var data = new SceneData { name = e.name, buildIndex = e.buildIndex };
            loaded.Add(data);
            if (mode == LoadSceneMode.Single || active == null)
                active = data;
            Engine.Build(data, false, e.build);
        }

        static void Unload(SceneData s)
        {
            if (s == null || !loaded.Remove(s))
                return;
            foreach (GameObject go in Engine.objects.ToArray())
                if (!go.destroyed && go.sceneData == s && go.tr.parentT == null)
                    Engine.DestroyNow(go);
            if (active == s)
                active = loaded.Count > 0 ? loaded[0] : null;
        }
    }
}
