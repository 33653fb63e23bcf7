// Stand-in for BehaviorDesigner.Runtime.Tasks (Opsive Behavior Designer): Task, Action, Conditional, ParentTask, Composite, Decorator, Interrupt, TaskStatus and the task attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    public enum TaskStatus { Inactive, Failure, Success, Running }

    public abstract class Task
    {
        protected GameObject gameObject;
        protected Transform transform;

        public GameObject GameObject { get { return gameObject; } set { gameObject = value; } }
        public Transform Transform { get { return transform; } set { transform = value; } }
        public Behavior Owner { get; set; }
        public int ID { get; set; }
        public string FriendlyName { get; set; }
        public bool IsInstant { get; set; } = true;
        public bool Disabled { get; set; }

        public virtual void OnAwake() { }
        public virtual void OnStart() { }
        public virtual TaskStatus OnUpdate() { return TaskStatus.Success; }
        public virtual void OnLateUpdate() { }
        public virtual void OnFixedUpdate() { }
        public virtual void OnEnd() { }
        public virtual void OnPause(bool paused) { }
        public virtual float GetPriority() { return 0; }
        public virtual float GetUtility() { return 0; }
        public virtual void OnBehaviorRestart() { }
        public virtual void OnBehaviorComplete() { }
        public virtual void OnReset() { }
        public virtual void OnDrawGizmos() { }
        public virtual void OnCollisionEnter(Collision collision) { }
        public virtual void OnCollisionExit(Collision collision) { }
        public virtual void OnTriggerEnter(Collider other) { }
        public virtual void OnTriggerExit(Collider other) { }
        public virtual void OnControllerColliderHit(ControllerColliderHit hit) { }

        protected T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
        protected Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        protected GameObject GetDefaultGameObject(GameObject go) { return go == null ? gameObject : go; }
        protected Coroutine StartCoroutine(IEnumerator routine) { return Owner.StartCoroutine(routine); }
        protected void StopCoroutine(IEnumerator routine) { Owner.StopCoroutine(routine); }
        protected void StopAllCoroutines() { Owner.StopAllCoroutines(); }

        public override string ToString() { return string.IsNullOrEmpty(FriendlyName) ? GetType().Name : FriendlyName; }
    }

    public abstract class Action : Task { }

    public abstract class Conditional : Task { }

    public abstract class ParentTask : Task
    {
        protected List<Task> children;
        public List<Task> Children { get { return children; } set { children = value; } }

        public virtual int MaxChildren() { return int.MaxValue; }
        public virtual bool CanRunParallelChildren() { return false; }
        public virtual int CurrentChildIndex() { return 0; }
        public virtual bool CanExecute() { return true; }
        public virtual TaskStatus Decorate(TaskStatus status) { return status; }
        public virtual void OnChildExecuted(TaskStatus childStatus) { }
        public virtual void OnChildStarted() { }
        public virtual TaskStatus OverrideStatus(TaskStatus status) { return status; }
        public virtual TaskStatus OverrideStatus() { return TaskStatus.Running; }
        public virtual void OnConditionalAbort(int childIndex) { }

        public void AddChild(Task child, int index)
        {
            if (children == null) children = new List<Task>();
            // An index past the end appends here. The library inserts at the index as given, so
            // such an index throws there. A negative index throws in both.
            children.Insert(Math.Min(index, children.Count), child);
        }
    }

    public enum AbortType { None, Self, LowerPriority, Both }

    public abstract class Composite : ParentTask
    {
        [SerializeField] protected AbortType abortType = AbortType.None;
        public AbortType AbortType { get { return abortType; } }
    }

    public abstract class Decorator : ParentTask
    {
        public override int MaxChildren() { return 1; }
    }

    // Runs its child until DoInterrupt is called; then the child is stopped and the given status returned.
    public class Interrupt : Decorator
    {
        internal bool interrupted;
        internal TaskStatus interruptStatus = TaskStatus.Failure;

        public void DoInterrupt(TaskStatus status)
        {
            interruptStatus = status;
            interrupted = true;
            if (Owner != null) Owner.Interrupt(this, status);
        }

        public override TaskStatus OverrideStatus(TaskStatus status)
        {
            if (!interrupted) return status;
            interrupted = false;
            return interruptStatus;
        }

        public override void OnEnd() { interrupted = false; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class TaskCategoryAttribute : Attribute
    {
        public readonly string mCategory;
        public TaskCategoryAttribute(string category) { mCategory = category.TrimEnd('/'); }
        public string Category { get { return mCategory; } }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class TaskDescriptionAttribute : Attribute
    {
        public readonly string mDescription;
        public TaskDescriptionAttribute(string description) { mDescription = description; }
        public string Description { get { return mDescription; } }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class TaskIconAttribute : Attribute
    {
        public readonly string mIconPath;
        public TaskIconAttribute(string iconPath) { mIconPath = iconPath; }
        public string IconPath { get { return mIconPath; } }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class RequiredFieldAttribute : Attribute { }
}

namespace BehaviorDesigner.Runtime.Tactical
{
    public interface IDamageable
    {
        void Damage(float amount);
        bool IsAlive();
    }
}
