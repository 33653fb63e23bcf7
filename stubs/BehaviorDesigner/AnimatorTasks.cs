// Stand-in for Behavior Designer's stock animator task SetTrigger (Opsive Behavior Designer, Unity/Animator tasks): a tree
// sets a trigger on the Animator of its own object, as a prefab's tree tells its animator to play a state.
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.Unity.UnityAnimator
{
    [TaskCategory("Unity/Animator")]
    public class SetTrigger : Action
    {
        public SharedVariable<string> parameterName;

        public override TaskStatus OnUpdate()
        {
            var animator = GetComponent<Animator>();
            if (animator == null) return TaskStatus.Failure;
            animator.SetTrigger(parameterName.Value);
            return TaskStatus.Success;
        }
    }
}
