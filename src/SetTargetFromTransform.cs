using OTPhysics;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[TaskCategory("Basic Enemy")]
public class SetTargetFromTransform : BaseEnemyAction
{
    [SerializeField]
    private SharedTransform TransformToTarget;

    public override TaskStatus OnUpdate()
    {
        //call base action to setup reference, this should be done before anything!
        //Rationale: always call the base action before performing local behaviour
        base.OnUpdate();

        // Stores the shared transform as the controller's target, null included, and always
        // succeeds.
        m_enemyController.CurrentTarget = TransformToTarget.Value;

        return TaskStatus.Success;
    }
}
