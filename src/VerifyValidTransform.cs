/*
 * Makes sure the shared target can be used, and falls back to the player's transform when the
 * target is empty, has no HealthHandler, or has health of zero or below. The player itself is
 * never checked for health, and once the variable is shared the task always succeeds.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using OTPhysics;

[TaskCategory("Basic Enemy")]
public class VerifyValidTransform : Action
{
    public SharedTransform TargetTransform;

    public override TaskStatus OnUpdate()
    {
        if (TargetTransform.IsShared == false)
        {
            Debug.LogError("Need a Shared Transform assigned to Target Transform");
            return TaskStatus.Failure;
        }

        if (TargetTransform.Value == null)
        {
            TargetTransform.Value = StrafeMan_Controller.playerGameObject.transform;
        }

        //verify enemy's alive before targeting
        if (TargetTransform.Value != StrafeMan_Controller.playerGameObject.transform)
        {
            // A target without a HealthHandler cannot be judged alive, so it is replaced as well.
            HealthHandler temp = TargetTransform.Value.GetComponent<HealthHandler>();
            if (temp != null)
            {
                if (temp.health <= 0f)
                {
                    TargetTransform.Value = StrafeMan_Controller.playerGameObject.transform;
                }
            }
            else
            {
                TargetTransform.Value = StrafeMan_Controller.playerGameObject.transform;
            }
        }

        return TaskStatus.Success;
    }
}
