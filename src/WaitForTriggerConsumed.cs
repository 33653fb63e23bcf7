/*
 * Waits for the animator to use up a trigger. Reading a trigger parameter with GetBool gives true
 * while the trigger is set, so the task runs until that turns false and then succeeds.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using OTPhysics;

[TaskCategory("Basic Enemy/Animation")]
public class WaitForTriggerConsumed : BaseEnemyAction
{
    public SharedString TriggerName;
    private Animator animator;

    private int triggerNameHash = -1;

    public override void OnStart()
    {
        base.OnStart();
        triggerNameHash = Animator.StringToHash(TriggerName.Value);
        animator = m_enemyController.GetComponent<Animator>();
    }

    public override TaskStatus OnUpdate()
    {
        if (animator.GetBool(triggerNameHash) == false)
        {
            return TaskStatus.Success;
        }

        return TaskStatus.Running;
    }
}
