/*
 * Steers an acid wretch away from the player as a behavior-tree action, until the player is
 * farther than FleeLength. OnReset finds the controller and its Seeker, starts a flee path and
 * sets forward motion. OnUpdate checks the distance and trims the vertical throttle toward the
 * height of the pathing target. OnFixedUpdate builds a new path on a timer while the player is in
 * front, or after level geometry was touched. The hittingLevelGeo flag is set by the collision
 * callback and cleared at the end of each fixed step.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Pathfinding;

[TaskCategory("Basic Enemy/Acid Wretch")]
public class AcidWretchFlee : Action
{
    public SharedEnemyController Controller;
    public SharedFloat FleeLength = 15f;
    public SharedFloat PlayerInFovFleeUpdate = 150f;

    protected AcidWretch_Controller acidWretchController;
    protected Seeker acidWretchSeeker;
    protected float fleeLengthSqr;
    protected float timeUntilNextRepath;

    protected bool hittingLevelGeo;

    public override void OnStart()
    {
        
        // Defers to OnReset, so a fresh start and a reset set up the same controller, path and
        // motion.
        OnReset();
    }

    public override void OnReset()
    {
        acidWretchController = null;
        var enemyCon = Controller.Value;
        if (enemyCon is AcidWretch_Controller)
        {
            acidWretchController = Controller.Value as AcidWretch_Controller;
            acidWretchSeeker = acidWretchController.GetComponent<Seeker>();

            if (acidWretchSeeker == null)
            {
                Debug.LogError("No seeker component found on acid wretch!");
                return;
            }

            // Squared once so OnUpdate can compare against sqrMagnitude with no square root; a
            // FleeLength of 15 gives 225.
            fleeLengthSqr = FleeLength.Value * FleeLength.Value;
            SetFleePath();
            // A constant forward input of (0, 1) with rotation on moves the body along its facing
            // while pathing turns it.
            acidWretchController.MoveVector = new Vector2(0, 1);
            acidWretchController.Pathing.Rotate = true;
        }
    }

    public override TaskStatus OnUpdate()
    {
        //if we lost our controller, then fail
        if (acidWretchController == null)
        {
            if (Controller.Value == null)
            {
                Debug.LogError("Nothing was assigned to Controller!");
            }
            else
            {
                Debug.LogError("Enemy_Controller assigned to Controller was not a AcidWretch_Controller!");
            }
            return TaskStatus.Failure;
        }

        Vector3 vecToPlayer = StrafeMan_Controller.playerComponent.Transform.position - acidWretchController.Transform.position;
        //if we are at the flee point sqrLength, then end the task with success
        if (vecToPlayer.sqrMagnitude > fleeLengthSqr)
        {
            // Stops horizontal and vertical drive before reporting success, so the wretch does not
            // keep drifting.
            acidWretchController.MoveVector = Vector2.zero;
            acidWretchController.setMotorThrottleY(0);
            return TaskStatus.Success;
        }

        float myHeight = acidWretchController.Transform.position.y;
        float tgtHeight = acidWretchController.Pathing.TargetPoint.y;
        float hDif = (tgtHeight - myHeight);
        // Height is held within half a unit of the target unless level geometry was hit, when any
        // difference drives the throttle. The throttle is hDif / 5 clamped to ±1, times 0.1: a
        // 2-unit gap gives 0.04, and 8 units or more gives the cap of 0.1.
        if(Mathf.Abs(hDif) >= (hittingLevelGeo ? 0f : 0.5f))
        {
            float scale = Mathf.Clamp(hDif / 5f, -1f, 1f);
            float desiredThrottle = 0.1f * scale;
            acidWretchController.setMotorThrottleY(desiredThrottle);
        }
        else
        {
            acidWretchController.setMotorThrottleY(0);
        }
        
        //if its not done by now, we need to just return running and hope we can make it
        return TaskStatus.Running;
    }

    public override void OnFixedUpdate()
    {
        Vector3 vecToPlayer = StrafeMan_Controller.playerComponent.Transform.position - acidWretchController.Transform.position;
        float angleToPlayer = Vector3.Angle(acidWretchController.Transform.forward, vecToPlayer.normalized);
        // The field is a full cone angle, so 150 builds a new path whenever the player is within
        // 75 degrees of the wretch's facing.
        if (angleToPlayer < PlayerInFovFleeUpdate.Value * 0.5f || hittingLevelGeo)
        {
            if (Time.time >= timeUntilNextRepath)
            {
                SetFleePath();
            }
        }
        // Cleared every fixed step, so the flag only reflects collisions reported since the last
        // one.
        hittingLevelGeo = false;
    }

    public override void OnControllerColliderHit(ControllerColliderHit hit)
    {
        if (hit.collider.gameObject.layer == LayerNumber.World)
        {
            hittingLevelGeo = true;
        }
    }

    protected void SetFleePath()
    {
        // The point to flee from is the player's mid-height, half the CharacterController height
        // above their position.
        Vector3 targetPosition = StrafeMan_Controller.playerComponent.Transform.position + Vector3.up * (StrafeMan_Controller.playerComponent.CharacterController.height * 0.5f);
        Vector3 startPosition = acidWretchController.Transform.position;
        // FleeLength is scaled by 1000 for the path's length argument; 15 gives 15000.
        int penalty = (int)(FleeLength.Value * 1000f);
        FleePath fleePath = FleePath.Construct(startPosition, targetPosition, penalty);
        fleePath.aimStrength = 1f;
        // After a wall hit the aim strength is random in 0..1, so successive paths built after a
        // hit can differ.
        if (hittingLevelGeo)
        {
            fleePath.aimStrength = Random.value;
        }

        acidWretchSeeker.StartPath(fleePath, null, acidWretchController.Pathing.GraphMask);
        // The debug line to the flee aim stays visible for 50 repath intervals.
        Debug.DrawLine(startPosition, fleePath.aim, Color.red, acidWretchController.Pathing.repathRate * 50f);
        // OnFixedUpdate will not build another path until one repathRate has passed.
        timeUntilNextRepath = Time.time + acidWretchController.Pathing.repathRate;
    }
}
