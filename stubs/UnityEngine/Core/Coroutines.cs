// Stand-in for Unity's coroutine types: Coroutine, YieldInstruction and the Wait* instructions, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Progress here is a fixed value: 1 when done, otherwise 0.5, or 0.9 while scene activation is
    /// held back, whereas Unity reports how far loading has actually got.
    /// </summary>
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum WaitKind { Frame, FixedUpdate, EndOfFrame }
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal int m_Resumed = -1;
        object m_Wait;
        float m_WaitUntil;

        internal void SetWait(object y)
        {
            m_Wait = y;
            if (y is WaitForSeconds w) m_WaitUntil = Time.time + w.m_Seconds;
        }
        internal bool Ready(WaitKind phase)
        {
            switch (m_Wait)
            {
                case WaitForFixedUpdate _: return phase == WaitKind.FixedUpdate;
                case WaitForEndOfFrame _: return phase == WaitKind.EndOfFrame;
                case WaitForSeconds _: return phase == WaitKind.Frame && Time.time >= m_WaitUntil;
                case Coroutine c: return phase == WaitKind.Frame && c.m_Done;
                case AsyncOperation a: return phase == WaitKind.Frame && a.isDone;
                default: return phase == WaitKind.Frame;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        float m_Until = -1f;
        public override bool keepWaiting
        {
            get
            {
                if (m_Until < 0f) m_Until = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < m_Until) return true;
                m_Until = -1f;
                return false;
            }
        }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;
        internal Action m_OnActivate;
        bool m_Allow = true;
        public bool isDone { get { return m_Done; } }
        public float progress { get { return m_Done ? 1f : (m_Allow ? 0.5f : 0.9f); } }
        /// <summary>
        /// This stub only stores priority, while Unity uses it to order pending asynchronous
        /// operations.
        /// </summary>
        public int priority { get; set; }
        public bool allowSceneActivation
        {
            get { return m_Allow; }
            set { m_Allow = value; }
        }
        /// <summary>
        /// A handler added after Complete has run is never called here, whereas Unity calls such a
        /// handler at once.
        /// </summary>
        public event Action<AsyncOperation> completed;
        internal void Complete() { m_Done = true; completed?.Invoke(this); }
    }
}
