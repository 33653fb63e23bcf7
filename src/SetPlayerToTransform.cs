/*
 * Writes the player's transform, read from StrafeMan_Controller.playerGameObject, into a shared
 * variable so other tasks can use it. It fails with an error when TargetTransform is not bound to
 * a shared variable.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using OTPhysics;

/// <summary>
/// Get player's transform
/// </summary>
[TaskCategory("Basic Enemy")]
public class SetPlayerToTransform : Action
{
    public SharedTransform TargetTransform;

    public override TaskStatus OnUpdate()
    {
        if (TargetTransform.IsShared == false)
        {
            Debug.LogError("Need a Shared Transform assigned to Target Transform");
            return TaskStatus.Failure;
        }

        TargetTransform.Value = StrafeMan_Controller.playerGameObject.transform;

        return TaskStatus.Success;
    }
}
