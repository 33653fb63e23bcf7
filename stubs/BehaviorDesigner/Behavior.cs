// Stand-in for BehaviorDesigner.Runtime.Behavior / BehaviorTree / BehaviorSource / ExternalBehavior / BehaviorReference / BehaviorManager (Opsive Behavior Designer): variables by name and a task tree ticked on the frame loop.
using System;
using System.Collections.Generic;
using System.Reflection;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    /// <summary>
    /// A behavior's tree is expanded, wired and awoken once, then ticked from the component's own
    /// Update, FixedUpdate and LateUpdate rather than by a shared BehaviorManager, which here only
    /// forwards enable, disable and restart calls. Each tick runs the root through Run and
    /// RunParent. Conditional aborts are not evaluated, and Interrupt only ends the running tasks
    /// below the interrupt without passing on the status it is given.
    /// </summary>
    [Serializable]
    public class BehaviorSource
    {
        public string behaviorName = "Behavior";
        public string behaviorDescription = "";
        public Task EntryTask;
        public Task RootTask;
        public List<Task> DetachedTasks;
        public List<SharedVariable> Variables = new List<SharedVariable>();
        public object Owner;

        public SharedVariable GetVariable(string name)
        {
            if (name == null || Variables == null) return null;
            for (int i = 0; i < Variables.Count; i++)
                if (Variables[i] != null && Variables[i].Name == name) return Variables[i];
            return null;
        }

        public void SetVariable(string name, SharedVariable item)
        {
            if (Variables == null) Variables = new List<SharedVariable>();
            SharedVariable existing = GetVariable(name);
            if (existing != null && item != null && (existing.GetType() == item.GetType() || existing is SharedGenericValue))
            {
                if (existing is SharedGenericValue && existing.GetType() != item.GetType())
                {
                    item.Name = name;
                    Variables[Variables.IndexOf(existing)] = item;
                }
                else existing.SetValue(item.GetValue());
                return;
            }
            if (existing != null) Variables.Remove(existing);
            if (item == null) return;
            item.Name = name;
            Variables.Add(item);
        }
    }

    public abstract class ExternalBehavior : ScriptableObject
    {
        [SerializeField] private BehaviorSource mBehaviorSource = new BehaviorSource();
        public BehaviorSource BehaviorSource { get { return mBehaviorSource; } set { mBehaviorSource = value; } }
        public BehaviorSource GetBehaviorSource() { return mBehaviorSource; }
        public void SetBehaviorSource(BehaviorSource source) { mBehaviorSource = source; }
        public SharedVariable GetVariable(string name) { return mBehaviorSource.GetVariable(name); }
        public void SetVariable(string name, SharedVariable item) { mBehaviorSource.SetVariable(name, item); }
        public void SetVariableValue(string name, object value) { var v = GetVariable(name); if (v != null) v.SetValue(value); }
    }

    public abstract class Behavior : MonoBehaviour, ISerializationCallbackReceiver
    {
        public enum TreeStatus { Inactive, Running, Paused, Completed }
        public delegate void BehaviorHandler(Behavior behavior);

        [SerializeField] private bool startWhenEnabled = true;
        [SerializeField] private bool pauseWhenDisabled;
        [SerializeField] private bool restartWhenComplete;
        [SerializeField] private bool resetValuesOnRestart;
        [SerializeField] private int group;
        [SerializeField] private ExternalBehavior externalBehavior;
        [SerializeField] private BehaviorSource mBehaviorSource = new BehaviorSource();

        public bool StartWhenEnabled { get { return startWhenEnabled; } set { startWhenEnabled = value; } }
        public bool PauseWhenDisabled { get { return pauseWhenDisabled; } set { pauseWhenDisabled = value; } }
        public bool RestartWhenComplete { get { return restartWhenComplete; } set { restartWhenComplete = value; } }
        public bool ResetValuesOnRestart { get { return resetValuesOnRestart; } set { resetValuesOnRestart = value; } }
        public int Group { get { return group; } set { group = value; } }
        public string BehaviorName { get { return mBehaviorSource.behaviorName; } set { mBehaviorSource.behaviorName = value; } }
        public TreeStatus ExecutionStatus { get; private set; }

        public event BehaviorHandler OnBehaviorStart;
        public event BehaviorHandler OnBehaviorRestart;
        public event BehaviorHandler OnBehaviorEnd;

        public ExternalBehavior ExternalBehavior
        {
            get { return externalBehavior; }
            set
            {
                bool wasRunning = ExecutionStatus == TreeStatus.Running;
                if (wasRunning) DisableBehavior();
                externalBehavior = value;
                if (value != null)
                {
                    var src = value.GetBehaviorSource();
                    mBehaviorSource.RootTask = src.RootTask;
                    foreach (var v in src.Variables)
                        if (v != null && mBehaviorSource.GetVariable(v.Name) == null) mBehaviorSource.Variables.Add(v);
                }
                // The asset's root task and variable objects are used by reference, not copied.
                // Several behaviors given the same ExternalBehavior therefore share task instances
                // and their state, whereas Behavior Designer builds a separate tree for each.
                awoken = false;
                if (wasRunning) EnableBehavior();
            }
        }

        // Instantiate copies a tree by value, as Behavior Designer's serialization does: the Unity objects its tasks and variables
        // reference are kept in a list that the copy gets remapped, and the copy builds its own tasks and variables from it.
        [SerializeField] private List<UnityEngine.Object> unityObjects = new List<UnityEngine.Object>();
        sealed class Serialized { internal BehaviorSource Source; internal List<UnityEngine.Object> Objects; }
        Serialized serialized;   // the original's tree, shared with the copy

        public void OnBeforeSerialize()
        {
            var objects = new List<UnityEngine.Object>();
            Walk(mBehaviorSource, objects, new HashSet<object>(ReferenceEqualityComparer.Instance));
            unityObjects = objects;
            serialized = new Serialized { Source = mBehaviorSource, Objects = objects };
        }

        public void OnAfterDeserialize()
        {
            if (serialized == null || !ReferenceEquals(serialized.Source, mBehaviorSource)) return;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            for (int i = 0; i < serialized.Objects.Count; i++) map[serialized.Objects[i]] = unityObjects[i];
            mBehaviorSource = (BehaviorSource)Copy(mBehaviorSource, map);
            serialized = null;
            awoken = false;
        }

        static bool Leaf(object o) { var t = o.GetType(); return t.IsPrimitive || t.IsEnum || o is string || o is Delegate || o is MemberInfo || o is UnityEngine.Object; }

        static IEnumerable<FieldInfo> AllFields(Type t)
        {
            for (; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) yield return f;
        }

        static void Walk(object o, List<UnityEngine.Object> objects, HashSet<object> seen)
        {
            if (o == null) return;
            if (o is UnityEngine.Object u) { if (!objects.Contains(u)) objects.Add(u); return; }
            if (Leaf(o) || !seen.Add(o)) return;
            if (o is Array a) { foreach (var e in a) Walk(e, objects, seen); return; }
            foreach (var f in AllFields(o.GetType())) if (!f.FieldType.IsPrimitive) Walk(f.GetValue(o), objects, seen);
        }

        static object Copy(object o, Dictionary<object, object> map)
        {
            if (o == null) return null;
            object done;
            if (map.TryGetValue(o, out done)) return done;
            if (Leaf(o)) return o;
            var type = o.GetType();
            if (o is Array a)
            {
                var arrayCopy = Array.CreateInstance(type.GetElementType(), a.Length);
                map[o] = arrayCopy;
                for (int i = 0; i < a.Length; i++) arrayCopy.SetValue(Copy(a.GetValue(i), map), i);
                return arrayCopy;
            }
            var copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            // Value types are not entered in the map because each boxed occurrence is a separate
            // value. Reference fields go through Copy, so tasks referenced twice in the original
            // stay one shared instance in the copy.
            if (!type.IsValueType) map[o] = copy;
            foreach (var f in AllFields(type)) f.SetValue(copy, f.FieldType.IsPrimitive ? f.GetValue(o) : Copy(f.GetValue(o), map));
            return copy;
        }

        public BehaviorSource GetBehaviorSource() { return mBehaviorSource; }
        public void SetBehaviorSource(BehaviorSource source) { mBehaviorSource = source; awoken = false; }
        public SharedVariable GetVariable(string name) { return mBehaviorSource.GetVariable(name); }
        public void SetVariable(string name, SharedVariable item) { mBehaviorSource.SetVariable(name, item); }
        public List<SharedVariable> GetAllVariables() { return mBehaviorSource.Variables; }

        public void SetVariableValue(string name, object value)
        {
            SharedVariable v = GetVariable(name);
            if (v == null)
            {
                // An unknown name adds a new SharedGenericValue under that name instead of
                // reporting that no such variable exists, as Behavior Designer does.
                v = new SharedGenericValue();
                mBehaviorSource.SetVariable(name, v);
            }
            v.SetValue(value);
            v.ValueChanged();
        }

        // ---- execution ----
        bool awoken;
        bool started;
        readonly HashSet<Task> running = new HashSet<Task>();
        readonly List<Task> allTasks = new List<Task>();

        void Start()
        {
            started = true;
            if (startWhenEnabled) EnableBehavior();
        }

        void OnEnable()
        {
            if (ExecutionStatus == TreeStatus.Paused) { Pause(false); return; }
            if (started && startWhenEnabled) EnableBehavior();
        }

        void OnDisable()
        {
            if (pauseWhenDisabled) Pause(true);
            else DisableBehavior();
        }

        void OnDestroy() { DisableBehavior(); }

        void Pause(bool paused)
        {
            if (paused && ExecutionStatus != TreeStatus.Running) return;
            ExecutionStatus = paused ? TreeStatus.Paused : TreeStatus.Running;
            foreach (var t in allTasks) t.OnPause(paused);
        }

        public void EnableBehavior()
        {
            if (ExecutionStatus == TreeStatus.Running) return;
            if (ExecutionStatus == TreeStatus.Paused) { Pause(false); return; }
            if (!awoken) Prepare();
            ExecutionStatus = TreeStatus.Running;
            if (OnBehaviorStart != null) OnBehaviorStart(this);
        }

        public void DisableBehavior() { DisableBehavior(false); }

        public void DisableBehavior(bool pause)
        {
            if (pause) { Pause(true); return; }
            if (ExecutionStatus == TreeStatus.Inactive || ExecutionStatus == TreeStatus.Completed) { ExecutionStatus = TreeStatus.Inactive; return; }
            EndAll();
            ExecutionStatus = TreeStatus.Inactive;
            foreach (var t in allTasks) t.OnBehaviorComplete();
            if (OnBehaviorEnd != null) OnBehaviorEnd(this);
        }

        internal void Restart()
        {
            EndAll();
            foreach (var t in allTasks) t.OnBehaviorRestart();
            if (OnBehaviorRestart != null) OnBehaviorRestart(this);
            ExecutionStatus = TreeStatus.Running;
        }

        public List<Task> GetActiveTasks() { return new List<Task>(running); }

        public List<T> FindTasks<T>() where T : Task
        {
            var list = new List<T>();
            foreach (var t in allTasks) if (t is T) list.Add((T)t);
            return list;
        }

        public T FindTask<T>() where T : Task
        {
            foreach (var t in allTasks) if (t is T) return (T)t;
            return null;
        }

        // Wires every task to this behavior, binds shared fields to the tree's variables by name, then wakes the tasks.
        void Prepare()
        {
            awoken = true;
            allTasks.Clear();
            running.Clear();
            mBehaviorSource.RootTask = Expand(mBehaviorSource.RootTask);
            Collect(mBehaviorSource.RootTask);
            foreach (var t in allTasks)
            {
                t.Owner = this;
                t.GameObject = gameObject;
                t.Transform = transform;
                BindVariables(t);
            }
            foreach (var t in allTasks) if (!t.Disabled) t.OnAwake();
        }

        Task Expand(Task t)
        {
            var reference = t as BehaviorReference;
            if (reference != null)
            {
                var ext = reference.GetExternalBehaviors();
                if (ext != null && ext.Length > 0 && ext[0] != null)
                {
                    var src = ext[0].GetBehaviorSource();
                    foreach (var v in src.Variables)
                        if (v != null && mBehaviorSource.GetVariable(v.Name) == null) mBehaviorSource.Variables.Add(v);
                    // As with the ExternalBehavior setter, the external root is spliced in by
                    // reference, so the external asset's tasks are shared rather than instantiated
                    // per behavior.
                    return Expand(src.RootTask);
                }
            }
            var parent = t as ParentTask;
            if (parent != null && parent.Children != null)
                for (int i = 0; i < parent.Children.Count; i++) parent.Children[i] = Expand(parent.Children[i]);
            return t;
        }

        void Collect(Task t)
        {
            if (t == null || allTasks.Contains(t)) return;
            allTasks.Add(t);
            var parent = t as ParentTask;
            if (parent != null && parent.Children != null) foreach (var c in parent.Children) Collect(c);
        }

        void BindVariables(Task t)
        {
            for (Type type = t.GetType(); type != null && type != typeof(Task); type = type.BaseType)
            {
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!typeof(SharedVariable).IsAssignableFrom(f.FieldType)) continue;
                    var current = f.GetValue(t) as SharedVariable;
                    if (current != null && current.IsShared && !string.IsNullOrEmpty(current.Name))
                    {
                        var shared = mBehaviorSource.GetVariable(current.Name);
                        if (shared != null && f.FieldType.IsInstanceOfType(shared)) f.SetValue(t, shared);
                    }
                    else if (current == null && !f.FieldType.IsAbstract && f.FieldType.GetConstructor(Type.EmptyTypes) != null)
                        f.SetValue(t, Activator.CreateInstance(f.FieldType));
                }
            }
        }

        void Update()
        {
            if (ExecutionStatus != TreeStatus.Running) return;
            Task root = mBehaviorSource.RootTask;
            if (root == null) return;
            TaskStatus status = Run(root);
            if (status == TaskStatus.Running || ExecutionStatus != TreeStatus.Running) return;
            if (restartWhenComplete) { Restart(); return; }
            ExecutionStatus = TreeStatus.Completed;
            foreach (var t in allTasks) t.OnBehaviorComplete();
            if (OnBehaviorEnd != null) OnBehaviorEnd(this);
        }

        void FixedUpdate()
        {
            if (ExecutionStatus != TreeStatus.Running) return;
            foreach (var t in new List<Task>(running)) t.OnFixedUpdate();
        }

        void LateUpdate()
        {
            if (ExecutionStatus != TreeStatus.Running) return;
            foreach (var t in new List<Task>(running)) t.OnLateUpdate();
        }

        void OnCollisionEnter(Collision c) { foreach (var t in new List<Task>(running)) t.OnCollisionEnter(c); }
        void OnCollisionExit(Collision c) { foreach (var t in new List<Task>(running)) t.OnCollisionExit(c); }
        void OnTriggerEnter(Collider c) { foreach (var t in new List<Task>(running)) t.OnTriggerEnter(c); }
        void OnTriggerExit(Collider c) { foreach (var t in new List<Task>(running)) t.OnTriggerExit(c); }

        // One tick of a task: start it if needed, run it (a parent runs its children as its API asks), end it when done.
        TaskStatus Run(Task t)
        {
            if (t == null || t.Disabled) return TaskStatus.Inactive;
            if (!running.Contains(t))
            {
                running.Add(t);
                t.OnStart();
            }
            TaskStatus status;
            var parent = t as ParentTask;
            if (parent != null) status = RunParent(parent);
            else status = t.OnUpdate();
            if (status != TaskStatus.Running && running.Remove(t)) t.OnEnd();
            return status;
        }

        TaskStatus RunParent(ParentTask p)
        {
            TaskStatus childStatus = TaskStatus.Inactive;
            int count = p.Children == null ? 0 : p.Children.Count;
            // This caps how many children a parent may run in one tick at its child count plus
            // one, so a parent that keeps CanExecute true cannot loop forever within a frame. A
            // parent with three children that succeed at once, and that stops being able to
            // execute after the third, gets a budget of 4 and ends normally. A repeater with one
            // instant child gets 2, runs it twice, then reports Running until the next frame.
            int budget = Math.Max(1, count) + 1;
            while (count > 0 && p.CanExecute() && budget-- > 0)
            {
                int index = p.CurrentChildIndex();
                if (index < 0 || index >= count) break;
                Task child = p.Children[index];
                if (!running.Contains(child)) p.OnChildStarted();
                childStatus = Run(child);
                if (childStatus == TaskStatus.Running) return p.OverrideStatus(p.Decorate(TaskStatus.Running));
                p.OnChildExecuted(childStatus);
                if (budget == 0 && p.CanExecute()) return TaskStatus.Running;
            }
            if (count == 0 && !(p is Decorator)) childStatus = TaskStatus.Success;
            else if (count == 0) childStatus = TaskStatus.Failure;
            return p.OverrideStatus(p.Decorate(childStatus));
        }

        internal void Interrupt(Interrupt task, TaskStatus status)
        {
            if (!running.Contains(task)) return;
            EndBelow(task);
        }

        void EndBelow(ParentTask p)
        {
            if (p.Children == null) return;
            foreach (var c in p.Children)
            {
                if (!running.Remove(c)) continue;
                var cp = c as ParentTask;
                if (cp != null) EndBelow(cp);
                c.OnEnd();
            }
        }

        void EndAll()
        {
            foreach (var t in new List<Task>(running)) { running.Remove(t); t.OnEnd(); }
        }
    }

    public class BehaviorTree : Behavior { }

    public class BehaviorManager : MonoBehaviour
    {
        static BehaviorManager s_instance;
        public static BehaviorManager instance
        {
            get
            {
                if (s_instance == null)
                {
                    var go = new GameObject("Behavior Manager");
                    s_instance = go.AddComponent<BehaviorManager>();
                }
                return s_instance;
            }
            set { s_instance = value; }
        }

        public void EnableBehavior(Behavior behavior) { behavior.EnableBehavior(); }
        public void DisableBehavior(Behavior behavior) { behavior.DisableBehavior(); }
        public void DisableBehavior(Behavior behavior, bool paused) { behavior.DisableBehavior(paused); }

        public void RestartBehavior(Behavior behavior)
        {
            if (behavior == null) return;
            if (behavior.ExecutionStatus == Behavior.TreeStatus.Inactive || behavior.ExecutionStatus == Behavior.TreeStatus.Completed)
                behavior.EnableBehavior();
            else behavior.Restart();
        }
    }
}

namespace BehaviorDesigner.Runtime.Tasks
{
    // Runs another (external) tree in place of this task: the owning behavior splices the external root in when it starts.
    public abstract class BehaviorReference : Action
    {
        public ExternalBehavior[] externalBehaviors;
        public virtual ExternalBehavior[] GetExternalBehaviors() { return externalBehaviors; }
    }
}
