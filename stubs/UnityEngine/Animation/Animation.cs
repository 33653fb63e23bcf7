// Stand-in for UnityEngine.Animation, AnimationState, AnimationClip, AnimationEvent, Motion, PlayMode, QueueMode (Unity engine, legacy animation): states keep and advance their times and fire their clips' events, nothing is posed.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

    public class Motion : Object { }

    public class AnimationClip : Motion
    {
        List<AnimationEvent> m_Events = new List<AnimationEvent>();
        public float length { get; set; } = 1f;
        public float frameRate { get; set; } = 60f;
        public bool legacy { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public bool isLooping { get { return wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong; } }
        /// <summary>
        /// In this stub nothing is posed; in Unity this applies the clip's curves at that time to
        /// the object.
        /// </summary>
        public void SampleAnimation(GameObject go, float time) { }
        public AnimationEvent[] events
        {
            get { return m_Events.ToArray(); }
            set { m_Events = new List<AnimationEvent>(value ?? new AnimationEvent[0]); m_Events.Sort((a, b) => a.time.CompareTo(b.time)); }
        }
        public void AddEvent(AnimationEvent evt) { var e = new List<AnimationEvent>(m_Events) { evt }; events = e.ToArray(); }

        // Sends the events whose time the playing clip passes from one time (in seconds, included) to the next; a looping clip's every pass.
        internal void FireEvents(GameObject go, float from, float to)
        {
            if (m_Events.Count == 0 || to <= from || go == null) return;
            float len = length > 0f ? length : 1f;
            int k0 = isLooping ? Mathf.FloorToInt(from / len) : 0, k1 = isLooping ? Mathf.FloorToInt(to / len) : 0;
            for (int k = k0; k <= k1; k++)
                foreach (var e in m_Events.ToArray()) { float x = k * len + e.time; if (x >= from && x < to) e.Send(go); }
        }
    }

    public sealed class AnimationEvent
    {
        public string functionName { get; set; } = "";
        public float time { get; set; }
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public string stringParameter { get; set; } = "";
        public Object objectReferenceParameter { get; set; }
        public SendMessageOptions messageOptions { get; set; } = SendMessageOptions.RequireReceiver;

        // Calls the function on the object's scripts, with the parameter its one argument's type takes.
        internal void Send(GameObject go)
        {
            foreach (var c in go.GetComponents<MonoBehaviour>())
            {
                var method = Engine.FindMethod(c.GetType(), functionName, 1);
                if (method == null) continue;
                var parameters = method.GetParameters();
                var parameterType = parameters.Length == 1 ? parameters[0].ParameterType : null;
                object arg = parameterType == typeof(float) ? floatParameter : parameterType == typeof(int) ? intParameter : parameterType == typeof(string) ? stringParameter
                    : parameterType == typeof(AnimationEvent) ? this : objectReferenceParameter;
                go.SendMessage(functionName, arg, SendMessageOptions.DontRequireReceiver);
                return;
            }
            if (messageOptions == SendMessageOptions.RequireReceiver) Debug.LogError("AnimationEvent '" + functionName + "' on object '" + go.name + "' has no receiver!");
        }
    }

    public class AnimationState
    {
        internal Animation owner;
        internal bool queued;
        public string name { get; set; }
        public AnimationClip clip { get; internal set; }
        public bool enabled { get; set; }
        public float weight { get; set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public WrapMode wrapMode { get; set; }
        public int layer { get; set; }
        public float length { get { return clip != null ? clip.length : 0f; } }
        internal object Clone() { return MemberwiseClone(); }
        public float normalizedTime
        {
            get { float l = length; return l > 0f ? time / l : 0f; }
            set { time = value * length; }
        }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> m_States = new List<AnimationState>();
        int m_Owner; // instance id: a clone has another, so it makes its own store
        AnimationClip m_Clip;

        public Animation() { m_Owner = GetInstanceID(); }

        // A clone made by Instantiate copies the original's states on first use.
        List<AnimationState> states
        {
            get
            {
                if (m_Owner != GetInstanceID())
                {
                    var copy = new List<AnimationState>();
                    foreach (var s in m_States) { var c = (AnimationState)s.Clone(); c.owner = this; copy.Add(c); }
                    m_States = copy; m_Owner = GetInstanceID();
                }
                return m_States;
            }
        }

        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }

        public AnimationClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; if (value != null && this[value.name] == null) AddClip(value, value.name); }
        }

        public AnimationState this[string name]
        {
            get { foreach (var s in states) if (s.name == name) return s; return null; }
        }

        public bool isPlaying { get { foreach (var s in states) if (s.enabled) return true; return false; } }
        public bool IsPlaying(string name) { var s = this[name]; return s != null && s.enabled; }
        public int GetClipCount() { return states.Count; }
        public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }

        public void AddClip(AnimationClip clip, string newName)
        {
            var s = this[newName];
            if (s == null) { s = new AnimationState { owner = this, name = newName }; states.Add(s); }
            s.clip = clip;
            s.wrapMode = clip.wrapMode;
        }

        public bool Play() { return m_Clip != null && Play(m_Clip.name); }
        /// <summary>
        /// The mode is ignored in this stub, so the default clip stops only states on its own
        /// layer, unlike Unity, which honours StopAll.
        /// </summary>
        public bool Play(PlayMode mode) { return Play(); }
        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
        {
            var s = this[animation];
            if (s == null) return false;
            foreach (var o in states) if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer)) Stop(o);
            if (!s.enabled) s.time = 0f;
            s.enabled = true; s.weight = 1f; s.queued = false;
            return true;
        }

        /// <summary>
        /// In this stub fadeLength is ignored: the clip starts at full weight and the others stop
        /// at once, whereas Unity blends their weights over that time.
        /// </summary>
        public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer) { Play(animation, mode); }

        public AnimationState PlayQueued(string animation, QueueMode queue = QueueMode.CompleteOthers, PlayMode mode = PlayMode.StopSameLayer)
        {
            var s = this[animation];
            if (s == null) return null;
            // Unity plays a queued clip through a new copy of its state; this stub marks and
            // returns the named state itself, so one clip queued twice runs only once.
            if (queue == QueueMode.PlayNow || !isPlaying) Play(animation, mode);
            else s.queued = true;
            return s;
        }

        public void Stop() { foreach (var s in states) Stop(s); }
        public void Stop(string name) { var s = this[name]; if (s != null) Stop(s); }
        static void Stop(AnimationState s) { s.enabled = false; s.time = 0f; s.weight = 0f; s.queued = false; }

        public void Rewind() { foreach (var s in states) s.time = 0f; }
        public void Rewind(string name) { var s = this[name]; if (s != null) s.time = 0f; }
        /// <summary>
        /// Empty in this stub; in Unity this applies the current states to the object.
        /// </summary>
        public void Sample() { }

        void OnEnable() { if (playAutomatically && m_Clip != null && !isPlaying) Play(); }

        void Update()
        {
            bool any = false;
            foreach (var s in states)
            {
                if (!s.enabled) continue;
                float from = s.time;
                s.time += Time.deltaTime * s.speed;
                if (s.clip != null) s.clip.FireEvents(gameObject, from, s.time);
                var mode = s.wrapMode == WrapMode.Default ? wrapMode : s.wrapMode;
                // a clip played backward (negative speed) ends at its start, as one played forward ends at its end
                if ((s.time >= s.length || s.time < 0f) && mode != WrapMode.Loop && mode != WrapMode.PingPong && mode != WrapMode.ClampForever) Stop(s);
                any |= s.enabled;
            }
            if (!any) foreach (var s in states) if (s.queued) { Play(s.name); break; }
        }
    }
}
