/*
 * Condition that succeeds while the Animator on this task's own GameObject is in a base-layer
 * state carrying the tag named by TagName, and fails otherwise; the tag name is hashed once per
 * start so each tick compares integers.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using OTPhysics;

[TaskCategory("Basic Enemy/Animation")]
public class InStateWithTag: Conditional
{
    public SharedString TagName;
    private Animator animator;

    private int tagNameHash = -1;

    public override void OnStart()
    {
        base.OnStart();
        tagNameHash = Animator.StringToHash(TagName.Value);
        animator = gameObject.GetComponent<Animator>();
    }

    public override TaskStatus OnUpdate()
    {
        
        if (animator.GetCurrentAnimatorStateInfo(0).tagHash == tagNameHash)
        {
            return TaskStatus.Success;
        }
        

        return TaskStatus.Failure;
    }
}
