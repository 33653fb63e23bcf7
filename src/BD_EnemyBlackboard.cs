/*
 * Actions that set or reset a transient bool on the enemy controller, named by BoolName, and
 * succeed at once. Each calls the base update first and discards its result.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("Basic Enemy/Transient")]
public class SetTransientBool : BaseEnemyAction
{
    public SharedString BoolName;

    public override TaskStatus OnUpdate()
    {
        base.OnUpdate();
        m_enemyController.AE_SetBool(BoolName.Value);
        return TaskStatus.Success;
    }
}

[TaskCategory("Basic Enemy/Transient")]
public class ResetTransientBool : BaseEnemyAction
{
    public SharedString BoolName;

    public override TaskStatus OnUpdate()
    {
        base.OnUpdate();
        m_enemyController.AE_ResetBool(BoolName.Value);
        return TaskStatus.Success;
    }
}
