/*
 * Keeps running until the base-layer state of the controller's Animator carries the tag in
 * TagName, and then succeeds. With WaitForAnyOtherTag set, it instead waits until that state
 * carries any other tag.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using OTPhysics;

[TaskCategory("Basic Enemy/Animation")]
public class WaitForTag : BaseEnemyAction
{
    public SharedString TagName;
    private Animator animator;

    private int tagNameHash = -1;
    public SharedBool WaitForAnyOtherTag = false;

    public override void OnStart()
    {
        base.OnStart();
        tagNameHash = Animator.StringToHash(TagName.Value);
        // Unlike InStateWithTag, this takes the Animator from the controller's GameObject rather
        // than from this task's own.
        animator = m_enemyController.GetComponent<Animator>();
    }

    public override TaskStatus OnUpdate()
    {
        if (  WaitForAnyOtherTag.Value == false )
        {
            if (animator.GetCurrentAnimatorStateInfo(0).tagHash == tagNameHash)
            {
                return TaskStatus.Success;
            }
        }

        if (WaitForAnyOtherTag.Value == true)
        {
            if (animator.GetCurrentAnimatorStateInfo(0).tagHash != tagNameHash)
            {
                return TaskStatus.Success;
            }
        }

        return TaskStatus.Running;
    }
}
