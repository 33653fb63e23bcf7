// Stand-in for UnityEngine.SceneManagement (Unity engine): scenes are what the host says they hold.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal int m_Handle;
        internal static readonly Scene DontDestroy = new Scene { m_Handle = -2 };
        /// <summary>
        /// The name is the build list entry as given, so an entry with a folder keeps that folder,
        /// whereas Unity gives only the scene's file name.
        /// </summary>
        public string name { get { return m_Handle == -2 ? "DontDestroyOnLoad" : SceneManager.NameOf(buildIndex); } }
        public int buildIndex { get { int i; return SceneManager.s_Copies.TryGetValue(m_Handle, out i) ? i : m_Handle - 1; } }
        /// <summary>
        /// A made-up path under Assets, unlike Unity, which returns the scene asset's real path.
        /// </summary>
        public string path { get { return "Assets/" + name + ".unity"; } }
        public bool isLoaded { get { return SceneManager.s_Loaded.Contains(m_Handle); } }
        public bool IsValid() { return m_Handle != 0; }
        public int rootCount { get { return GetRootGameObjects().Length; } }
        public GameObject[] GetRootGameObjects()
        {
            int h = m_Handle;
            return Engine.Roots().Where(g => g.m_Scene.m_Handle == h).ToArray();
        }
        public static bool operator ==(Scene a, Scene b) { return a.m_Handle == b.m_Handle; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Handle != b.m_Handle; }
        public override bool Equals(object o) { return o is Scene s && s == this; }
        public override int GetHashCode() { return m_Handle; }
    }

    public static class SceneManager
    {
        // The build's scene list, and for each scene what the host puts in it when it loads.
        public static readonly List<string> BuildScenes = new List<string>();
        public static readonly Dictionary<string, Action> SceneBuilders = new Dictionary<string, Action>();
        internal static readonly List<int> s_Loaded = new List<int>();
        // A scene loaded additively while a copy of it is loaded is a scene of its own (as in Unity): its handle -> build index.
        internal static readonly Dictionary<int, int> s_Copies = new Dictionary<int, int>();
        static int s_NextCopy = 1 << 20;
        static int s_Active;
        static readonly List<KeyValuePair<Scene, LoadSceneMode>> s_Pending = new List<KeyValuePair<Scene, LoadSceneMode>>();
        static readonly List<AsyncOperation> s_PendingOps = new List<AsyncOperation>();

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        internal static string NameOf(int index) { return index >= 0 && index < BuildScenes.Count ? BuildScenes[index] : ""; }
        static Scene ByIndex(int index) { return new Scene { m_Handle = index + 1 }; }
        static Scene ByName(string name)
        {
            int i = BuildScenes.IndexOf(name);
            if (i < 0) { i = BuildScenes.FindIndex(n => n.EndsWith("/" + name)); }
            // A name missing from the build list is appended and loaded as a scene with nothing in
            // it, unlike Unity, which logs an error and loads nothing.
            if (i < 0) { BuildScenes.Add(name); i = BuildScenes.Count - 1; }
            return ByIndex(i);
        }

        public static int sceneCount { get { return s_Loaded.Count; } }
        public static int sceneCountInBuildSettings { get { return BuildScenes.Count; } }
        public static Scene GetActiveScene() { return new Scene { m_Handle = s_Active }; }
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            var old = GetActiveScene();
            s_Active = scene.m_Handle;
            activeSceneChanged?.Invoke(old, scene);
            return true;
        }
        public static Scene GetSceneAt(int index) { return new Scene { m_Handle = s_Loaded[index] }; }
        public static Scene GetSceneByName(string name)
        {
            int i = BuildScenes.IndexOf(name);
            return i >= 0 ? GetSceneByBuildIndex(i) : default(Scene);
        }
        public static Scene GetSceneByBuildIndex(int index) { return new Scene { m_Handle = s_Loaded.FirstOrDefault(h => new Scene { m_Handle = h }.buildIndex == index) }; }
        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            // As Unity: a scene that isn't loaded (GetSceneByName's invalid scene) is refused, the object left where it is.
            if (!scene.IsValid()) throw new ArgumentException("Destination scene is not valid");
            go.transform.root.gameObject.m_Scene = scene;
        }

        // Unity loads a scene at the end of the frame; outside the frame loop it is done at once.
        public static void LoadScene(int index) { LoadScene(index, LoadSceneMode.Single); }
        public static void LoadScene(string name) { LoadScene(name, LoadSceneMode.Single); }
        public static void LoadScene(int index, LoadSceneMode mode) { s_Pending.Add(new KeyValuePair<Scene, LoadSceneMode>(ByIndex(index), mode)); }
        public static void LoadScene(string name, LoadSceneMode mode) { s_Pending.Add(new KeyValuePair<Scene, LoadSceneMode>(ByName(name), mode)); }
        public static AsyncOperation LoadSceneAsync(int index, LoadSceneMode mode = LoadSceneMode.Single) { LoadScene(index, mode); return PendingOp(); }
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode = LoadSceneMode.Single) { LoadScene(name, mode); return PendingOp(); }
        static AsyncOperation PendingOp() { var op = new AsyncOperation(); s_PendingOps.Add(op); return op; }
        public static bool UnloadScene(int index) { return Unload(GetSceneByBuildIndex(index)); }
        public static bool UnloadScene(string name) { return Unload(GetSceneByName(name)); }
        public static bool UnloadScene(Scene scene) { return Unload(scene); }
        /// <summary>
        /// The scene is unloaded at once and the operation comes back already complete, while Unity
        /// unloads over later frames.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene) { Unload(scene); var op = new AsyncOperation(); op.Complete(); return op; }
        public static AsyncOperation UnloadSceneAsync(string name) { return UnloadSceneAsync(GetSceneByName(name)); }
        public static AsyncOperation UnloadSceneAsync(int index) { return UnloadSceneAsync(GetSceneByBuildIndex(index)); }

        static bool Unload(Scene scene)
        {
            // Unity refuses to unload the last loaded scene; this stub allows it, leaving no
            // active scene.
            if (!s_Loaded.Remove(scene.m_Handle)) return false;
            s_Copies.Remove(scene.m_Handle);
            foreach (var g in scene.GetRootGameObjects()) Engine.DestroyNow(g);
            if (s_Active == scene.m_Handle) s_Active = s_Loaded.Count > 0 ? s_Loaded[0] : 0;
            sceneUnloaded?.Invoke(scene);
            return true;
        }

        // Loads the scenes asked for since the last call: called by the frame loop, and by the host to load the first scene.
        public static void ProcessPendingLoads()
        {
            while (s_Pending.Count > 0)
            {
                var request = s_Pending[0];
                s_Pending.RemoveAt(0);
                var scene = request.Key;
                int previous = s_Active;
                if (request.Value == LoadSceneMode.Single)
                {
                    foreach (var h in s_Loaded.ToArray()) Unload(new Scene { m_Handle = h });
                    Time.LevelLoaded();
                }
                if (s_Loaded.Contains(scene.m_Handle)) { s_Copies[s_NextCopy] = scene.buildIndex; scene = new Scene { m_Handle = s_NextCopy++ }; }
                s_Loaded.Add(scene.m_Handle);
                s_Active = scene.m_Handle;
                bool first = !s_Started && !Engine.EditMode;
                if (first) RuntimeInitialize(RuntimeInitializeLoadType.BeforeSceneLoad);
                if (SceneBuilders.TryGetValue(scene.name, out var build)) build();
                else Debug.Log("Loaded scene '" + scene.name + "' (the host holds nothing for it)");
                if (request.Value == LoadSceneMode.Additive && previous != 0) s_Active = previous;
                sceneLoaded?.Invoke(scene, request.Value);
                if (first) { s_Started = true; RuntimeInitialize(RuntimeInitializeLoadType.AfterSceneLoad); }
            }
            foreach (var op in s_PendingOps.ToArray()) { s_PendingOps.Remove(op); op.Complete(); }
        }

        // The game's [RuntimeInitializeOnLoadMethod] static methods, called once a start as Unity does: before or after
        // the first scene loads (after its objects' Awake), not in edit mode.
        static bool s_Started;
        static void RuntimeInitialize(RuntimeInitializeLoadType when)
        {
            var methods = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && a.GetReferencedAssemblies().Any(r => r.Name == typeof(Object).Assembly.GetName().Name))
                .SelectMany(a => { try { return a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .SelectMany(t => t.GetMethods(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                .Where(m => m.GetCustomAttributes(typeof(RuntimeInitializeOnLoadMethodAttribute), false).Cast<RuntimeInitializeOnLoadMethodAttribute>().Any(a => a.loadType == when));
            foreach (var m in methods.ToArray())
            {
                try { m.Invoke(null, null); }
                catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
        }

        internal static void Reset()
        {
            s_Started = false;
            s_Loaded.Clear(); s_Copies.Clear(); s_Pending.Clear(); s_PendingOps.Clear(); s_Active = 0;
            BuildScenes.Clear(); SceneBuilders.Clear();
            sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null;
        }
    }
}
