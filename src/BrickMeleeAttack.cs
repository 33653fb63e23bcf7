using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

[TaskCategory("Basic Enemy/Brick")]
public class BrickMeleeAttack : Action
{
    public SharedEnemyController Controller;

    public SharedFloat SkidRange;
    public SharedFloat MeleeRange;

    public SharedTransform TargetTransform;

    // Skid forward before we perform our screw attack.
    // We want a forward movement before we start spinning our face, but if we're spinning and skidding, then we better not
    // change our decision afterwards.
    // We'll base this off at the current status of the position difference between us and our target.
    public SharedBool PerformSkidBeforeAttack = false;

    protected Brick_Controller brickController;

    // Skid forward first before we start attacking.
    protected bool startedMeleeAttack;

    // We don't actively wait for the animation to start; we just start it and quickly mark
    // the task as a completed task.
    protected bool cantMeleeAttack;

    protected AnimatorStateInfo previousAnimatorState;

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
        cantMeleeAttack = !brickController.TryMeleeAttack(PerformSkidBeforeAttack.Value);

        // We don't push a new pathfinding input; instead we do rotation manually.
        brickController.Pathing.Rotate = false;

        // A layer 0 snapshot taken at start, compared against later to notice animator state
        // changes.
        previousAnimatorState = brickController.myAnimator.GetCurrentAnimatorStateInfo(0);

        // If set to skid, then initially turn on the forward velocity and have the skidding thing occur first before we do the melee attack.
        // This most likely happens when we're performing the instant attacks while chasing the player.
        if (PerformSkidBeforeAttack.Value && previousAnimatorState.IsTag("Run"))
        {
            brickController.MoveVector = new Vector2(0.0f, 1.0f);
            startedMeleeAttack = false;
        }
        else
        {
            brickController.MoveVector = Vector2.zero;
            startedMeleeAttack = true;
        }
    }

    public override TaskStatus OnUpdate()
    {
        if (brickController == null)
        {
            Debug.Log("Please Assign a controller");
            return TaskStatus.Failure;
        }

        if (cantMeleeAttack)
        {
            Debug.LogWarning("Can't start melee attack; is this correct?");
            return TaskStatus.Failure;
        }

        AnimatorStateInfo curStateInfo = brickController.myAnimator.GetCurrentAnimatorStateInfo(0);

        // Perform rotations to aim properly
        Vector3 dir = TargetTransform.Value.position - brickController.Transform.position;
        // Aim freezes once damage is dealt, so the follow-through does not track the target.
        if (!brickController.DealtMeleeDamage)
        {
            RotateTowards(dir);
        }

        // We wait until we are in the Attack stage.
        if (!startedMeleeAttack)
        {
            // The skid speed falls off linearly over SkidRange past MeleeRange. With MeleeRange 2,
            // SkidRange 4 and distance 4, the factor is 0.5; at distance 2 or less it is 0. A
            // SkidRange of 0 divides by zero.
            float speedFactor = Mathf.Clamp01((dir.magnitude - MeleeRange.Value) / SkidRange.Value);
            brickController.MoveVector = new Vector2(0.0f, speedFactor);

            // Waits until we are in Attack for melee attacking.
            if (curStateInfo.IsTag("Attack"))
            {
                startedMeleeAttack = true;
                brickController.MoveVector = Vector2.zero;
            }

            // Pretty rare; if I switch state then this means the first cycle simply switched from Run to Attack. No upcoming loops?
            if (curStateInfo.fullPathHash != previousAnimatorState.fullPathHash)
            {
                // Something's changed in the animator; that means we've gone into Attack and back.
                previousAnimatorState = curStateInfo;
            }

            return TaskStatus.Running;
        }

        if (brickController.IsMeleeAttacking)
        {
            // Zeros any leftover skid movement while the attack plays.
            brickController.MotorThrottle = Vector3.zero;
            brickController.MoveVector = Vector2.zero;

            // Pretty rare; if I switch state then this means the first cycle simply switched from skid to Attack. No upcoming loops?
            if (curStateInfo.fullPathHash != previousAnimatorState.fullPathHash)
            {
                // Something's changed in the animator; that means we've gone into Attack and back.
                previousAnimatorState = curStateInfo;
            }

            return TaskStatus.Running;
        }

        // Not skidding and no longer melee attacking, so the attack has finished.
        return TaskStatus.Success;
    }

    protected virtual void RotateTowards(Vector3 dir)
    {
        if (dir == Vector3.zero)
        {
            return;
        }

        // Rotate towards the target.
        Quaternion rot = brickController.Transform.rotation;
        Quaternion toTarget = Quaternion.LookRotation(dir);

        rot = Quaternion.Slerp(rot, toTarget, brickController.Pathing.turningSpeed * Time.deltaTime);

        Vector3 euler = rot.eulerAngles;
        euler.z = 0.0f;

        // Brick falls forward or backwards after a certain speed; this seemingly
        // lowers the chance for it to happen.
        euler.x = 0.0f;

        rot = Quaternion.Euler(euler);

        brickController.Transform.rotation = rot;
    }
}
