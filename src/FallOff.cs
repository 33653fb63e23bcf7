/*
 * Behavior tree action that drops a hanging carrier and succeeds once it has landed and finished
 * its landing animation. OnStart triggers the fall animation, and OnUpdate keeps running while the
 * carrier is airborne. On the first grounded update it calls OnLanded, then waits for
 * FinishedLanding. OnFixedUpdate switches to the landing animation states early once ground is
 * within GroundDistanceToStartLandingAnim.
 */
using UnityEngine;

using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("Basic Enemy/Carrier")]
public class FallOff : Action
{
    public SharedEnemyController Controller;
    public SharedFloat GroundDistanceToStartLandingAnim;

    protected Carrier_Controller carrierController;
    protected bool waitForAnimEvent;
    protected bool havePlayedLandingAnimEarly;

    public override void OnStart()
    {
        // The cast controller is cached and kept across runs of the task.
        if (carrierController == null && Controller.Value is Carrier_Controller)
        {
            carrierController = Controller.Value as Carrier_Controller;
        }

        if (carrierController)
        {
            carrierController.StartFallOff();
            waitForAnimEvent = false;
            havePlayedLandingAnimEarly = false;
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

        if (!carrierController.CharacterController.isGrounded)
        {
            return TaskStatus.Running;
        }

        // waitForAnimEvent makes OnLanded run only once per fall.
        if (waitForAnimEvent && carrierController.FinishedLanding)
        {
            return TaskStatus.Success;
        }
        else if (!waitForAnimEvent)
        {
            carrierController.OnLanded();
            waitForAnimEvent = true;
        }

        return TaskStatus.Running;
    }

    public override void OnFixedUpdate()
    {
        if (havePlayedLandingAnimEarly)
        {
            return;
        }

        RaycastHit hitInfo = new RaycastHit();
        // Layer mask 1 probes only layer 0. Once ground is seen, the early switch is not repeated
        // during this fall.
        if (Physics.Raycast(carrierController.Transform.position, Vector3.down, out hitInfo, GroundDistanceToStartLandingAnim.Value, 1))
        {
            carrierController.SetInitialLandingAnimationStates();
            havePlayedLandingAnimEarly = true;
        }
    }
}
