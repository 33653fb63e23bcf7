/*
 * Conditional tasks for enemy trees. One succeeds once accumulated damage reaches a threshold, and
 * the other succeeds while a named transient bool on the controller is set. Each fails otherwise
 * and ignores the status returned by the base OnUpdate.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("Basic Enemy")]
public class DamageAccumulated : BaseEnemyConditional, IHandlesHealth
{
    [SerializeField]
    SharedFloat TotalDamageAccumulated;
    [SerializeField]
    SharedFloat DamageAmountToTrigger;

    public override void OnAwake()
    {
        base.OnAwake();
        // Registers this task with the health component so that incoming damage reaches
        // handleDamage.
        m_enemyController.myHealth.declareInterest(this, 0);
    }

    public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate()
    {
        base.OnUpdate();
        return TotalDamageAccumulated.Value >= DamageAmountToTrigger.Value ? BehaviorDesigner.Runtime.Tasks.TaskStatus.Success : BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
    }

    public void handleDamage(ref HealthHandler.DamageInfo damageInfo)
    {
        // Adds each hit's damage to the shared total; this class only ever raises it.
        TotalDamageAccumulated.Value += damageInfo.Damage;
    }
}

[TaskCategory("Basic Enemy/Blackboard")]
public class CheckTransientBool : BaseEnemyConditional
{
    [SerializeField]
    string TransientName;

    public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate()
    {
        base.OnUpdate();
        return m_enemyController.GetTransientBool(TransientName) ? BehaviorDesigner.Runtime.Tasks.TaskStatus.Success : BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
    }
}
