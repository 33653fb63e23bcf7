/*
 * Behavior tree action for the carrier's leap. It starts the leap animation and turns the carrier
 * toward the player until it leaves the ground. After the carrier comes down, it calls OnLanded
 * and waits WaitTimeAfterLanding seconds before succeeding. The upward push comes from the
 * carrier's AE_LeapAttack, not from this task. It fails at once if the controller is missing or
 * not a carrier, or if the carrier is airborne at start.
 */
using UnityEngine;

using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("Basic Enemy/Carrier")]
public class LeapAttack : Action
{
    public SharedEnemyController Controller;
    public SharedFloat WaitTimeAfterLanding;

    protected Carrier_Controller carrierController;
    protected bool stillOnGround = true;
    protected bool failImmediately;
    protected float waitingPeriod;

    public override void OnStart()
    {
        // Each run re-reads the controller and resets its state.
        OnReset();
    }

    public override void OnReset()
    {
        carrierController = null;
        
        if (Controller.Value is Carrier_Controller)
        {
            carrierController = Controller.Value as Carrier_Controller;

            // A carrier already in the air cannot start a leap, so the task reports failure on its
            // first update.
            if (!carrierController.Grounded)
            {
                failImmediately = true;
                return;
            }

            stillOnGround = true;
            failImmediately = false;
            waitingPeriod = 0f;
            carrierController.MotorAcceleration = 0f;
            carrierController.StartLeapAttack();
        }
    }

    public override TaskStatus OnUpdate()
    {
        if (carrierController == null)
        {
            if (Controller.Value == null)
            {
                Debug.LogError("Nothing was assigned to Controller!");
            }
            else
            {
                Debug.LogError("Enemy_Controller assigned to Controller was not a Carrier_Controller!");
            }
            return TaskStatus.Failure;
        }

        if (failImmediately)
        {
            return TaskStatus.Failure;
        }

        Vector3 targetPos = StrafeMan_Controller.playerComponent.Transform.position;
        Vector3 ownPos = carrierController.Transform.position;
        CharacterController charController = carrierController.CharacterController;

        if (stillOnGround)
        {
            RotateTowards(targetPos - ownPos);

            if (!charController.isGrounded)
            {
                stillOnGround = false;
            }
        }
        else
        {
            if (charController.isGrounded)
            {
                // Zero marks that the landing timer has not started. The first grounded frame
                // after being airborne starts it, and later frames compare against it.
                if (waitingPeriod == 0f)
                {
                    //calculate timer end
                    carrierController.OnLanded();
                    waitingPeriod = Time.time + WaitTimeAfterLanding.Value;
                }
                else if (Time.time >= waitingPeriod)
                {
                    return TaskStatus.Success;
                }
            }
        }

        return TaskStatus.Running;
    }

    protected virtual void RotateTowards(Vector3 dir)
    {
        if (dir == Vector3.zero)
        {
            return;
        }

        var rot = carrierController.Transform.rotation;
        var toTarget = Quaternion.LookRotation(dir);
        // Slerps by turningSpeed times frame time, so 5 × 0.02 moves a tenth of the way each
        // frame. Pitch and roll are then dropped, keeping only yaw.
        rot = Quaternion.Slerp(rot, toTarget, carrierController.Pathing.turningSpeed * Time.deltaTime);
        var euler = rot.eulerAngles;
        euler.z = 0;
        euler.x = 0;
        rot = Quaternion.Euler(euler);
        carrierController.Transform.rotation = rot;
    }
}
