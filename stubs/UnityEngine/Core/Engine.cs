// Host side of the Unity stand-in: object registry, message dispatch, frame loop, coroutines, invokes, destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<float, Object>> s_DestroyQueue = new List<KeyValuePair<float, Object>>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
        static float s_FixedAccumulator;

        public static event Action FixedStepHooks;
        public static event Action FrameHooks;
        public static event Action ResetHooks;
        internal static Action<GameObject, PrimitiveType> PrimitiveCreated;

        // Length of one frame of the loop, in seconds.
        public static float FrameTime = 1f / 60f;
        public static bool QuitRequested { get; internal set; }
        internal static bool InFixedStep;
        // Unity's Edit mode (the editor, not playing): only MonoBehaviours whose own class carries [ExecuteInEditMode] get
        // their messages (the engine's components keep their bookkeeping); no fixed step, physics, coroutine, invoke or load.
        public static bool EditMode;
        static bool RunsInEditMode(Component c) { return c is MonoBehaviour && c.GetType().IsDefined(typeof(ExecuteInEditMode), false); }

        public static IEnumerable<Object> AllObjects
        {
            get
            {
                foreach (var g in GameObjects())
                {
                    yield return g;
                    foreach (var c in g.m_Components.ToArray()) if (!c.m_Destroyed) yield return c;
                }
            }
        }
        internal static IEnumerable<GameObject> GameObjects() { return s_Objects.Where(g => !g.m_Destroyed).ToArray(); }
        internal static IEnumerable<GameObject> Roots() { return GameObjects().Where(g => g.transform.parent == null); }
        internal static void Register(GameObject go) { s_Objects.Add(go); }

        internal static IEnumerable<Object> Find(Type type, bool includeInactive)
        {
            // A search for Object yields only GameObjects here, while Unity's search for Object
            // also returns components and assets.
            if (type == typeof(GameObject) || type == typeof(Object))
                return GameObjects().Where(g => includeInactive || g.activeInHierarchy).Cast<Object>();
            return GameObjects().Where(g => includeInactive || g.activeInHierarchy)
                .SelectMany(g => g.m_Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)
                    && (includeInactive || !(c is Behaviour b) || b.enabled)));
        }

        public static Type FindType(string name)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t;
                try { t = asm.GetTypes().FirstOrDefault(x => x.Name == name || x.FullName == name); }
                catch (ReflectionTypeLoadException) { continue; }
                if (t != null) return t;
            }
            return null;
        }

        // Finds a message method by name on the type or its bases, private ones too.
        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            var key = (type, name, args);
            lock (s_Methods)
            {
                if (s_Methods.TryGetValue(key, out var cached)) return cached;
                MethodInfo found = null;
                for (var t = type; t != null && found == null && t != typeof(Object); t = t.BaseType)
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && !m.IsGenericMethodDefinition && (m.GetParameters().Length == args || args == 1 && m.GetParameters().Length == 0))
                        { if (found == null || m.GetParameters().Length == args) found = m; }
                s_Methods[key] = found;
                return found;
            }
        }

        // Calls a message such as Awake or Update on the target, as Unity does; returns whether it had one.
        public static bool Message(Object target, string name, object arg = null, bool withArg = false)
        {
            var method = FindMethod(target.GetType(), name, withArg ? 1 : 0);
            if (method == null) return false;
            try
            {
                var result = method.Invoke(target, method.GetParameters().Length == 1 ? new[] { arg } : null);
                if (result is IEnumerator e && target is MonoBehaviour mb && method.ReturnType == typeof(IEnumerator))
                    StartCoroutine(mb, e, name);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
            return true;
        }

        internal static void ComponentAdded(Component c)
        {
            if (c.m_GameObject.activeInHierarchy) Wake(c);
        }
        static void Wake(Component c)
        {
            if (c.m_Destroyed || EditMode && c is MonoBehaviour && !RunsInEditMode(c)) return;
            if (!c.m_Awoken) { c.m_Awoken = true; Message(c, "Awake"); }
            if (!c.m_Destroyed && c.IsEnabledForMessages && c.m_GameObject.activeInHierarchy) Message(c, "OnEnable");
        }
        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            foreach (var c in go.m_Components.ToArray())
            {
                if (nowActive) Wake(c);
                else if (c.m_Awoken && c.IsEnabledForMessages) Message(c, "OnDisable");
            }
            if (!nowActive) s_Coroutines.RemoveAll(co => co.m_Owner != null && co.m_Owner.m_GameObject == go);
            foreach (var child in go.transform.m_Children.ToArray())
                if (child.gameObject.m_ActiveSelf) ActiveChanged(child.gameObject, nowActive);
        }

        internal static void QueueDestroy(Object obj, float delay) { s_DestroyQueue.Add(new KeyValuePair<float, Object>(Time.time + delay, obj)); }
        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                // as Unity: the whole hierarchy is disabled (OnDisable everywhere) before any OnDestroy
                if (go.activeInHierarchy) DisableTree(go);
                DestroyTree(go);
                go.transform.m_Parent?.m_Children.Remove(go.transform);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c)
            {
                bool active = c.m_GameObject != null && c.m_GameObject.activeInHierarchy;
                DestroyComponent(c, active);
                c.m_GameObject?.m_Components.Remove(c);
            }
            else obj.m_Destroyed = true;
        }
        static void DestroyTree(GameObject go)
        {
            if (go.m_Destroyed) return;
            foreach (var child in go.transform.m_Children.ToArray()) { DestroyTree(child.gameObject); go.transform.m_Children.Remove(child); }
            foreach (var c in go.m_Components.ToArray()) DestroyComponent(c, false);
            go.m_Destroyed = true;
            s_Objects.Remove(go);
        }
        static void DisableTree(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray()) if (!c.m_Destroyed && c.m_Awoken && c.IsEnabledForMessages) Message(c, "OnDisable");
            foreach (var child in go.transform.m_Children.ToArray()) if (child.gameObject.m_ActiveSelf && !child.gameObject.m_Destroyed) DisableTree(child.gameObject);
        }
        static void DestroyComponent(Component c, bool active)
        {
            if (c.m_Destroyed) return;
            if (c.m_Awoken && active && c.IsEnabledForMessages) Message(c, "OnDisable");
            if (c.m_Awoken) Message(c, "OnDestroy");
            c.m_Destroyed = true;
            s_Coroutines.RemoveAll(co => co.m_Owner == c);
            s_Invokes.RemoveAll(i => i.Target == c);
        }

        // ---- the frame loop ----
        public static void RunFrames(int n) { for (int i = 0; i < n && !QuitRequested; i++) Step(); }
        public static void RunSeconds(float seconds) { RunFrames(Mathf.CeilToInt(seconds / FrameTime)); }

        public static void Step()
        {
            // Every frame lasts exactly FrameTime here, so time is deterministic; in Unity a
            // frame's delta is the measured real time.
            Time.BeginFrame(FrameTime);
            // Edit mode calls Update and LateUpdate on every step here, while the Unity editor
            // calls Update on such scripts only when something in the scene changes.
            if (EditMode) { StartPending(); Each("Update"); Each("LateUpdate"); Input.EndFrame(); return; }
            s_FixedAccumulator += Mathf.Min(Time.deltaTime, Time.maximumDeltaTime);
            while (s_FixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                s_FixedAccumulator -= Time.fixedDeltaTime;
                InFixedStep = true;
                Time.BeginFixedStep();
                StartPending();
                Each("FixedUpdate");
                FixedStepHooks?.Invoke();
                ResumeCoroutines(Coroutine.WaitKind.FixedUpdate);
                InFixedStep = false;
            }
            StartPending();
            Each("Update");
            RunInvokes();
            ResumeCoroutines(Coroutine.WaitKind.Frame);
            FrameHooks?.Invoke();
            Each("LateUpdate");
            SceneManagement.SceneManager.ProcessPendingLoads();
            ResumeCoroutines(Coroutine.WaitKind.EndOfFrame);
            StartPending();   // objects made during the frame start before its end (before its deferred destroys), as Unity does
            ProcessDestroys();
            Input.EndFrame();
        }

        static IEnumerable<Component> LiveComponents()
        {
            foreach (var g in s_Objects.ToArray())
                if (!g.m_Destroyed && g.activeInHierarchy)
                    foreach (var c in g.m_Components.ToArray())
                        if (!c.m_Destroyed && c.m_Awoken && c.IsEnabledForMessages && (!EditMode || RunsInEditMode(c))) yield return c;
        }
        static void StartPending()
        {
            foreach (var c in LiveComponents().ToArray())
                if (!c.m_Started && !c.m_Destroyed && c.m_GameObject.activeInHierarchy) { c.m_Started = true; Message(c, "Start"); }
        }
        static void Each(string message)
        {
            foreach (var c in LiveComponents().ToArray())
                if (c.m_Started && !c.m_Destroyed && c.IsEnabledForMessages && c.m_GameObject.activeInHierarchy) Message(c, message);
        }
        static void ProcessDestroys()
        {
            var due = s_DestroyQueue.Where(p => p.Key <= Time.time).ToArray();
            foreach (var p in due) { s_DestroyQueue.Remove(p); DestroyNow(p.Value); }
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null) return null;
            var co = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = method };
            co.m_Stack.Push(routine);
            if (owner != null && !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return co;
            }
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }
        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var co in s_Coroutines.Where(c => c.m_Owner == owner && which(c)).ToArray()) Finish(co);
        }
        static void Finish(Coroutine co) { co.m_Done = true; s_Coroutines.Remove(co); }

        static void Advance(Coroutine co)
        {
            while (!co.m_Done)
            {
                if (co.m_Stack.Count == 0) { Finish(co); return; }
                var top = co.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); Finish(co); return; }
                if (!more) { co.m_Stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested && !(y is Coroutine)) { co.m_Stack.Push(nested); continue; }
                co.SetWait(y);
                return;
            }
        }
        static void ResumeCoroutines(Coroutine.WaitKind phase)
        {
            foreach (var co in s_Coroutines.ToArray())
            {
                if (co.m_Done || co.m_Resumed == Time.frameCount && phase == Coroutine.WaitKind.Frame) continue;
                if (co.m_Owner != null && (co.m_Owner.m_Destroyed || !co.m_Owner.m_GameObject.activeInHierarchy)) { Finish(co); continue; }
                if (co.Ready(phase)) { co.m_Resumed = Time.frameCount; Advance(co); }
            }
        }

        // ---- Invoke ----
        sealed class InvokeEntry { public MonoBehaviour Target; public string Method; public float Due; public float Repeat; }
        internal static void AddInvoke(MonoBehaviour mb, string method, float delay, float repeat)
        {
            s_Invokes.Add(new InvokeEntry { Target = mb, Method = method, Due = Time.time + delay, Repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour mb, string method) { s_Invokes.RemoveAll(i => i.Target == mb && (method == null || i.Method == method)); }
        internal static bool IsInvoking(MonoBehaviour mb, string method) { return s_Invokes.Any(i => i.Target == mb && (method == null || i.Method == method)); }
        static void RunInvokes()
        {
            foreach (var i in s_Invokes.Where(x => x.Due <= Time.time).OrderBy(x => x.Due).ToArray())
            {
                if (!s_Invokes.Contains(i)) continue;
                if (i.Repeat > 0f) i.Due += i.Repeat; else s_Invokes.Remove(i);
                if (i.Target.m_Destroyed) { s_Invokes.Remove(i); continue; }
                if (!i.Target.m_GameObject.activeInHierarchy && i.Repeat > 0f) continue;
                if (!Message(i.Target, i.Method)) Debug.LogError("Trying to Invoke method: " + i.Target.GetType().Name + "." + i.Method + " couldn't be called.");
            }
        }

        // Destroys every object and clears the engine's and the registered plugins' static state: an empty scene.
        public static void Reset()
        {
            foreach (var g in s_Objects.ToArray()) if (g.transform.parent == null) DestroyNow(g);
            s_Objects.Clear(); s_Coroutines.Clear(); s_Invokes.Clear(); s_DestroyQueue.Clear();
            s_FixedAccumulator = 0f;
            QuitRequested = false;
            EditMode = false;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reset();
            Resources.HostAssets.Clear();
            SceneManagement.SceneManager.Reset();
            ResetHooks?.Invoke();
        }
    }
}
