using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

[TaskCategory("Basic Enemy/Brick")]
public class BrickAoEAttack : Action
{
    public SharedEnemyController Controller;

    public SharedFloat SpeedModifier;
    public SharedFloat RotationSpeedModifier;

    public SharedBool Awake;
    public SharedFloat SetAwakeTime;

    protected Brick_Controller brickController;

    protected bool cantAoEAttack;
    protected bool waitingForAttack = true;

    public override void OnStart()
    {
        if (brickController == null && Controller.Value is Brick_Controller)
        {
            brickController = Controller.Value as Brick_Controller;
        }

        if (brickController == null)
        {
            return;
        }

        // This will fail if we're transitioning into idle.
        cantAoEAttack = !brickController.TryAoEAttack();

        // We don't push a new pathfinding input; instead we do rotation manually.
        brickController.Pathing.Rotate = false;

        // Task instances are reused between runs, so this flag has to be reset on every start.
        waitingForAttack = true;
    }

    public override TaskStatus OnUpdate()
    {
        if (brickController == null)
        {
            Debug.Log("Please Assign a controller");
            return TaskStatus.Failure;
        }

        if (cantAoEAttack)
        {
            Debug.LogWarning("Can't start AoE attack; is this correct?");
            return TaskStatus.Failure;
        }

        // Despite its name, inIdling is true when the brick is not idling, meaning the attack is
        // in progress.
        bool inIdling = !brickController.IsIdling;
        // The attack has been requested but the animator has not left idle yet.
        if (!inIdling && waitingForAttack)
        {
            return TaskStatus.Running;
        }

        // The attack has started; stop waiting for it.
        if (inIdling && waitingForAttack)
        {
            waitingForAttack = false;
        }
        else if (inIdling)
        {
            if (!brickController.DealtAoEDamage)
            {
                // AoE just before marking the flag to be true; nothing after. Nothing that needs the status
                // of DealAoEDamage at _this_ frame.

                // Get the direction towards the player; otherwise we keep rotating to the same side
                // even if it's locked onto the player.
                Vector3 dir = StrafeMan_Controller.playerComponent.Transform.position - brickController.Transform.position;
                // Steering follows the player's position each frame only until the damage lands,
                // so the spin stays aimed.
                RotateTowards(dir);

                // Brick's a bit unstable; if we don't apply a forward movement, it'll fall to the side
                // and won't continue on spinning. Probably because it's trying to avoid rigidbodies.
                brickController.MoveVector = new Vector2(0.0f, SpeedModifier.Value);
            }
            else
            {
                // Alright, done with the spinning attack; reset the state to normal.
                brickController.MotorThrottle = Vector3.zero;
                brickController.MoveVector = Vector2.zero;
            }
        }
        else
        {
            // Back in idle after the attack.
            brickController.SetAwakeState(Awake, SetAwakeTime.Value);
            return TaskStatus.Success;
        }

        // Still inside the attack.
        return TaskStatus.Running;
    }

    protected virtual void RotateTowards(Vector3 dir)
    {
        if (dir == Vector3.zero)
        {
            return;
        }

        Quaternion rot = brickController.Transform.rotation;
        Quaternion toTarget = Quaternion.LookRotation(dir);

        // The Slerp amount goes past 1 when the speed product times deltaTime is large, and Slerp
        // clamps it, so the brick snaps straight to the target.
        rot = Quaternion.Slerp(rot, toTarget,
            RotationSpeedModifier.Value * brickController.Pathing.turningSpeed * Time.deltaTime);

        Vector3 euler = rot.eulerAngles;
        euler.z = 0.0f;
        
        // Brick falls forward or backwards after a certain speed; this seemingly
        // lowers the chance for it to happen.
        euler.x = 0.0f;

        // Only yaw is kept; pitch and roll are zeroed every call.
        rot = Quaternion.Euler(euler);

        brickController.Transform.rotation = rot;
    }
}
