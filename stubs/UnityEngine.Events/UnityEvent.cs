// Stand-in for UnityEngine.Events (Unity engine): UnityAction delegates and UnityEvents whose Invoke calls the persistent (scene data) and runtime listeners.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // Persistent listeners are scene data (a target object and a method name, copied with the object by Instantiate);
    // runtime listeners are added by code and never copied.
    [Serializable]
    public abstract class UnityEventBase
    {
        [Serializable]
        internal sealed class PersistentCall { [SerializeField] internal Object m_Target; [SerializeField] internal string m_MethodName; [SerializeField] internal object m_Argument; }

        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        private readonly List<Delegate> m_Calls = new List<Delegate>();

        public int GetPersistentEventCount() { return m_PersistentCalls.Count; }
        public Object GetPersistentTarget(int index) { return m_PersistentCalls[index].m_Target; }
        public string GetPersistentMethodName(int index) { return m_PersistentCalls[index].m_MethodName; }
        public void RemoveAllListeners() { m_Calls.Clear(); }

        internal void AddPersistent(Delegate call, object argument = null)
        {
            var target = call.Target as Object;
            if (target == null) throw new ArgumentException("Could not register callback " + call.Method.Name + ": its target is not a UnityEngine.Object");
            m_PersistentCalls.Add(new PersistentCall { m_Target = target, m_MethodName = call.Method.Name, m_Argument = argument });
        }

        // Persistent listeners run first, on targets still alive, then the runtime ones.
        protected void InvokePersistent(object[] args)
        {
            var eventArgs = args;
            foreach (var p in m_PersistentCalls.ToArray())
            {
                if (p.m_Target == null) continue;
                args = p.m_Argument != null ? new[] { p.m_Argument } : eventArgs;   // a call with its argument fixed in the scene data
                var m = p.m_Target.GetType().GetMethod(p.m_MethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Array.ConvertAll(args, a => a.GetType()), null)
                        ?? p.m_Target.GetType().GetMethod(p.m_MethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (m != null) m.Invoke(p.m_Target, m.GetParameters().Length == 0 ? null : args);
            }
        }

        protected void AddCall(Delegate call) { if (call != null) m_Calls.Add(call); }
        protected void RemoveCall(Delegate call) { m_Calls.RemoveAll(d => d.Equals(call)); }

        // A snapshot, so listeners may add or remove listeners while the event runs.
        protected Delegate[] Calls() { return m_Calls.ToArray(); }

        public override string ToString() { return base.ToString() + " " + GetType().FullName; }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }
        public void Invoke() { InvokePersistent(new object[0]); foreach (var c in Calls()) ((UnityAction)c)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
        public void Invoke(T0 arg0) { InvokePersistent(new object[] { arg0 }); foreach (var c in Calls()) ((UnityAction<T0>)c)(arg0); }
    }
}

namespace UnityEditor.Events
{
    // Stand-in for UnityEditor.Events.UnityEventTools (Unity editor): how scene data gets its persistent listeners.
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEngine.Events.UnityEvent unityEvent, UnityEngine.Events.UnityAction call) { unityEvent.AddPersistent(call); }
        public static void AddPersistentListener<T0>(UnityEngine.Events.UnityEvent<T0> unityEvent, UnityEngine.Events.UnityAction<T0> call) { unityEvent.AddPersistent(call); }
        public static void AddBoolPersistentListener(UnityEngine.Events.UnityEventBase unityEvent, UnityEngine.Events.UnityAction<bool> call, bool argument) { unityEvent.AddPersistent(call, argument); }
        public static void AddIntPersistentListener(UnityEngine.Events.UnityEventBase unityEvent, UnityEngine.Events.UnityAction<int> call, int argument) { unityEvent.AddPersistent(call, argument); }
    }
}
