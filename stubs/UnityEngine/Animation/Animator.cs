// Stand-in for UnityEngine.Animator, AnimatorStateInfo, AnimatorClipInfo, StateMachineBehaviour and IK enums (Unity engine): parameters and states kept; a controller's states run: transitions on their conditions and exit times, the playing clip's events sent; nothing posed.
using System.Collections.Generic;
using UnityEditor.Animations;

namespace UnityEngine
{
    public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }
    public enum AvatarTarget { Root, Body, LeftFoot, RightFoot, LeftHand, RightHand }

    public struct MatchTargetWeightMask
    {
        public MatchTargetWeightMask(Vector3 positionXYZWeight, float rotationWeight) { this.positionXYZWeight = positionXYZWeight; this.rotationWeight = rotationWeight; }
        public Vector3 positionXYZWeight { get; set; }
        public float rotationWeight { get; set; }
    }

    public struct AnimatorStateInfo
    {
        internal int m_Name, m_Path, m_Tag;
        internal float m_Time, m_Speed;
        public bool IsName(string name) { int h = Animator.StringToHash(name); return h == m_Name || h == m_Path; }
        public bool IsTag(string tag) { return Animator.StringToHash(tag) == m_Tag; }
        public int fullPathHash { get { return m_Path; } }
        public int shortNameHash { get { return m_Name; } }
        public int nameHash { get { return m_Path; } }
        public int tagHash { get { return m_Tag; } }
        public float normalizedTime { get { return m_Time; } }
        /// <summary>
        /// In this stub length is always 1 and loop always false; Unity gives the state's length in
        /// seconds and whether it loops.
        /// </summary>
        public float length { get { return 1f; } }
        public float speed { get { return m_Speed; } }
        public bool loop { get { return false; } }
    }

    public struct AnimatorClipInfo
    {
        internal AnimationClip m_Clip;
        public AnimationClip clip { get { return m_Clip; } }
        public float weight { get { return 1f; } }
    }

    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        Dictionary<int, object> m_Params = new Dictionary<int, object>();
        int m_Owner; // instance id: a clone has another, so it makes its own store
        Vector3[] ikPos = new Vector3[4];
        Quaternion[] ikRot = new Quaternion[4];
        float[] ikPosWeight = new float[4], ikRotWeight = new float[4];

        public Animator() { m_Owner = GetInstanceID(); }

        // A clone made by Instantiate keeps the original's values but gets its own store on first use.
        Dictionary<int, object> parameters
        {
            get
            {
                if (m_Owner != GetInstanceID())
                {
                    m_Params = new Dictionary<int, object>(m_Params);
                    ikPos = (Vector3[])ikPos.Clone(); ikRot = (Quaternion[])ikRot.Clone();
                    ikPosWeight = (float[])ikPosWeight.Clone(); ikRotWeight = (float[])ikRotWeight.Clone();
                    m_Owner = GetInstanceID();
                }
                return m_Params;
            }
        }
        string m_State = "";
        float m_Time;   // normalized time of the playing state
        AnimationClip m_StateClip;
        AnimatorState m_Current;   // the controller's playing state of the base layer

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        AnimatorStateMachine StateMachine()
        {
            var c = runtimeAnimatorController as AnimatorController;
            // Only the first layer's state machine runs in this stub; Unity runs every layer of
            // the controller.
            return c != null && c.layers.Length > 0 ? c.layers[0].stateMachine : null;
        }

        public float speed { get; set; } = 1f;
        public Vector3 lookAtPosition { get; private set; }

        public static int StringToHash(string name)
        {
            // FNV-1a: a stable per-name id (Unity uses CRC32; callers only compare ids).
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in name ?? "") { h ^= c; h *= 16777619; }
                int id = (int)h;
                lock (names) names[id] = name;
                return id;
            }
        }

        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetTrigger(int id) { parameters[id] = true; }
        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
        public void ResetTrigger(int id) { parameters[id] = false; }
        public void SetBool(string name, bool value) { parameters[StringToHash(name)] = value; }
        public void SetBool(int id, bool value) { parameters[id] = value; }
        public void SetFloat(string name, float value) { parameters[StringToHash(name)] = value; }
        public void SetFloat(int id, float value) { parameters[id] = value; }
        /// <summary>
        /// In this stub dampTime and deltaTime are ignored and the value is set at once; Unity
        /// eases the value toward it over the damp time.
        /// </summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(name, value); }
        public void SetFloat(int id, float value, float dampTime, float deltaTime) { SetFloat(id, value); }
        public void SetInteger(string name, int value) { parameters[StringToHash(name)] = value; }
        public void SetInteger(int id, int value) { parameters[id] = value; }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { object v; return parameters.TryGetValue(id, out v) && v is bool && (bool)v; }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id) { object v; return parameters.TryGetValue(id, out v) ? System.Convert.ToSingle(v) : 0f; }
        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
        public int GetInteger(int id) { object v; return parameters.TryGetValue(id, out v) ? System.Convert.ToInt32(v) : 0; }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(StringToHash(stateName), layer, normalizedTime); }
        /// <summary>
        /// In this stub layer is ignored and one state is kept for the whole animator; Unity keeps
        /// one per layer.
        /// </summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            string n;
            lock (names) names.TryGetValue(stateNameHash, out n);
            EnterState(n ?? stateNameHash.ToString(), float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime);
        }
        public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(stateName, layer, normalizedTime); }
        public void CrossFade(int stateNameHash, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(stateNameHash, layer, normalizedTime); }

        void EnterState(string name, float t)
        {
            if (name.StartsWith("Base Layer.")) name = name.Substring(11);
            m_State = name; m_Time = t; m_StateClip = null; m_Current = null;
            var sm = StateMachine();
            // This stub finds only states placed directly in the base machine; Unity also reaches
            // states inside sub-state machines.
            if (sm != null) foreach (var c in sm.states) if (c.state.name == name) m_Current = c.state;
            if (m_Current != null) m_StateClip = m_Current.motion as AnimationClip;
        }

        bool Holds(AnimatorStateTransition t)
        {
            if (t.hasExitTime && m_Time < t.exitTime) return false;
            if (!t.hasExitTime && t.conditions.Length == 0) return false;
            foreach (var c in t.conditions)
            {
                int id = StringToHash(c.parameter);
                bool ok = c.mode == AnimatorConditionMode.If ? GetBool(id) : c.mode == AnimatorConditionMode.IfNot ? !GetBool(id)
                    : c.mode == AnimatorConditionMode.Greater ? GetFloat(id) > c.threshold : c.mode == AnimatorConditionMode.Less ? GetFloat(id) < c.threshold
                    : c.mode == AnimatorConditionMode.Equals ? GetInteger(id) == (int)c.threshold : GetInteger(id) != (int)c.threshold;
                if (!ok) return false;
            }
            return true;
        }

        // Any-state transitions first, then the playing state's; a taken transition uses up its triggers.
        void Transit(AnimatorStateMachine sm)
        {
            var list = new List<AnimatorStateTransition>(sm.anyStateTransitions);
            list.AddRange(m_Current.transitions);
            foreach (var t in list)
            {
                if (t.destinationState == null || !Holds(t)) continue;
                var ctrl = (AnimatorController)runtimeAnimatorController;
                foreach (var c in t.conditions)
                    foreach (var p in ctrl.parameters) if (p.name == c.parameter && p.type == AnimatorControllerParameterType.Trigger) ResetTrigger(p.nameHash);
                // In this stub a taken transition switches at once to time 0 of the destination;
                // Unity blends over the transition's duration and starts at its offset.
                EnterState(t.destinationState.name, 0f);
                return;
            }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            int h = StringToHash(m_State);   // a state of a controller answers its tag; others (untagged, or played by name alone) their name
            int tag = m_Current != null && !string.IsNullOrEmpty(m_Current.tag) ? StringToHash(m_Current.tag) : h;
            return new AnimatorStateInfo { m_Name = h, m_Path = StringToHash("Base Layer." + m_State), m_Tag = tag, m_Time = m_Time, m_Speed = speed };
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            if (m_StateClip == null) m_StateClip = new AnimationClip { name = m_State };
            return new[] { new AnimatorClipInfo { m_Clip = m_StateClip } };
        }

        // No transitions run, so there is no next state.
        public AnimatorClipInfo[] GetNextAnimatorClipInfo(int layerIndex) { return new AnimatorClipInfo[0]; }

        /// <summary>
        /// In this stub this is always false because states switch at once; Unity returns true
        /// while a transition blends.
        /// </summary>
        public bool IsInTransition(int layerIndex) { return false; }

        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { var _ = parameters; ikPos[(int)goal] = goalPosition; }
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { var _ = parameters; ikRot[(int)goal] = goalRotation; }
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { var _ = parameters; ikPosWeight[(int)goal] = value; }
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) { var _ = parameters; ikRotWeight[(int)goal] = value; }
        public Vector3 GetIKPosition(AvatarIKGoal goal) { return ikPos[(int)goal]; }
        public Quaternion GetIKRotation(AvatarIKGoal goal) { return ikRot[(int)goal]; }
        public float GetIKPositionWeight(AvatarIKGoal goal) { return ikPosWeight[(int)goal]; }
        public float GetIKRotationWeight(AvatarIKGoal goal) { return ikRotWeight[(int)goal]; }
        public void SetLookAtPosition(Vector3 lookAtPosition) { this.lookAtPosition = lookAtPosition; }
        /// <summary>
        /// In this stub SetTarget and MatchTarget below do nothing; in Unity they move the
        /// character so a body part reaches the given target.
        /// </summary>
        public void SetTarget(AvatarTarget targetIndex, float targetNormalizedTime) { }

        public void MatchTarget(Vector3 matchPosition, Quaternion matchRotation, AvatarTarget targetBodyPart, MatchTargetWeightMask weightMask, float startNormalizedTime, float targetNormalizedTime = 1f)
        {
        }

        void Update()
        {
            var sm = StateMachine();
            if (sm != null && m_Current == null && sm.defaultState != null) EnterState(sm.defaultState.name, 0f);
            float len = m_StateClip != null && m_Current != null && m_StateClip.length > 0f ? m_StateClip.length : 1f;
            float from = m_Time;
            m_Time += Time.deltaTime * speed * (m_Current != null ? m_Current.speed : 1f) / len;
            if (m_Current == null) return;
            if (m_StateClip != null) m_StateClip.FireEvents(gameObject, from * len, m_Time * len);
            if (m_Current != null && this != null) Transit(sm);
        }
    }

    /// <summary>
    /// The Animator above calls none of these hooks; Unity calls them as states are entered,
    /// updated and exited.
    /// </summary>
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
