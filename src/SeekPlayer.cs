/*
 * Action that runs the controller's seek step only while its character controller is grounded, and
 * fails on airborne frames.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("Basic Enemy")]
public class SeekPlayer : Action
{
    public SharedEnemyController Controller;
    public override TaskStatus OnUpdate()
    {
        if (!Controller.Value.CharacterController.isGrounded)
            return TaskStatus.Failure;

        Controller.Value.OldSeekPlayer();
        return TaskStatus.Success;
    }
}
