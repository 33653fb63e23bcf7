// Stand-in for UnityEngine.RuntimeAnimatorController, AnimatorControllerParameter(Type) and UnityEditor.Animations (AnimatorController, its layers, state machines, states, transitions, conditions): the controller asset a prefab's Animator holds; the Animator runs it.
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public AnimatorControllerParameterType type { get; set; }
        public int nameHash { get { return Animator.StringToHash(name); } }
    }

    public class RuntimeAnimatorController : Object
    {
        /// <summary>
        /// The base class gives an empty array in this stub; only the AnimatorController override
        /// below lists clips.
        /// </summary>
        public virtual AnimationClip[] animationClips { get { return new AnimationClip[0]; } }
    }
}

namespace UnityEditor.Animations
{
    public enum AnimatorConditionMode { If = 1, IfNot = 2, Greater = 3, Less = 4, Equals = 6, NotEqual = 7 }

    public struct AnimatorCondition
    {
        public AnimatorConditionMode mode { get; set; }
        public string parameter { get; set; }
        public float threshold { get; set; }
    }

    public class AnimatorStateTransition : Object
    {
        List<AnimatorCondition> m_Conditions = new List<AnimatorCondition>();
        public AnimatorState destinationState { get; set; }
        public bool hasExitTime { get; set; }
        public float exitTime { get; set; } = 0.75f;
        public float duration { get; set; }
        public AnimatorCondition[] conditions { get { return m_Conditions.ToArray(); } set { m_Conditions = new List<AnimatorCondition>(value); } }
        public void AddCondition(AnimatorConditionMode mode, float threshold, string parameter)
        {
            m_Conditions.Add(new AnimatorCondition { mode = mode, threshold = threshold, parameter = parameter });
        }
    }

    public class AnimatorState : Object
    {
        List<AnimatorStateTransition> m_Transitions = new List<AnimatorStateTransition>();
        public Motion motion { get; set; }
        public float speed { get; set; } = 1f;
        public string tag { get; set; } = "";
        public AnimatorStateTransition[] transitions { get { return m_Transitions.ToArray(); } }
        public AnimatorStateTransition AddTransition(AnimatorState destinationState)
        {
            var t = new AnimatorStateTransition { destinationState = destinationState };
            m_Transitions.Add(t);
            return t;
        }
    }

    public struct ChildAnimatorState
    {
        public AnimatorState state { get; set; }
    }

    public class AnimatorStateMachine : Object
    {
        List<AnimatorState> m_States = new List<AnimatorState>();
        List<AnimatorStateTransition> m_Any = new List<AnimatorStateTransition>();
        public AnimatorState defaultState { get; set; }
        public ChildAnimatorState[] states { get { return m_States.ConvertAll(s => new ChildAnimatorState { state = s }).ToArray(); } }
        public AnimatorStateTransition[] anyStateTransitions { get { return m_Any.ToArray(); } }

        // The first state added becomes the default one, as in the editor.
        public AnimatorState AddState(string name)
        {
            var s = new AnimatorState { name = name };
            m_States.Add(s);
            if (defaultState == null) defaultState = s;
            return s;
        }
        public AnimatorStateTransition AddAnyStateTransition(AnimatorState destinationState)
        {
            var t = new AnimatorStateTransition { destinationState = destinationState };
            m_Any.Add(t);
            return t;
        }
    }

    public class AnimatorControllerLayer
    {
        public string name { get; set; }
        public AnimatorStateMachine stateMachine { get; set; }
    }

    public class AnimatorController : RuntimeAnimatorController
    {
        List<AnimatorControllerLayer> m_Layers = new List<AnimatorControllerLayer>();
        List<AnimatorControllerParameter> m_Parameters = new List<AnimatorControllerParameter>();
        public AnimatorControllerParameter[] parameters { get { return m_Parameters.ToArray(); } }
        public void AddParameter(string name, AnimatorControllerParameterType type) { m_Parameters.Add(new AnimatorControllerParameter { name = name, type = type }); }
        public AnimatorControllerLayer[] layers { get { return m_Layers.ToArray(); } set { m_Layers = new List<AnimatorControllerLayer>(value); } }
        public void AddLayer(string name) { m_Layers.Add(new AnimatorControllerLayer { name = name, stateMachine = new AnimatorStateMachine { name = name } }); }
        public override AnimationClip[] animationClips
        {
            get
            {
                var clips = new List<AnimationClip>();
                // Only clips set directly as a state's motion are gathered, once each; Unity also
                // lists the clips inside blend trees.
                foreach (var l in m_Layers) foreach (var c in l.stateMachine.states) if (c.state.motion is AnimationClip a && !clips.Contains(a)) clips.Add(a);
                return clips.ToArray();
            }
        }
    }
}
