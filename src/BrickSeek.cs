using UnityEngine;
using Pathfinding;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

[TaskCategory("Basic Enemy/Brick")]
public class BrickSeek : Action
{
    public SharedEnemyController Controller;

    public SharedFloat SafeDistanceFromPlayer;

    public SharedBool Reckless;

    public SharedTransform SeekTarget;

    protected Brick_Controller brickController;
    protected Seeker brickSeeker;

    protected bool cantSeek;

    // Ok if we don't get to the player; we can let another mechanic (such as melee attacking or AoE attacking)
    // to try and close the gap if stuff happens (and it will).
    protected float safeDistanceFromPlayerSqr;

    // When falling into the skidding range, we'll want to move towards the player in some controlled fashion, rather than
    // just having a linear speed. Want to move it while we're in this range.
    // We can also use this range as a mechanism to determine whether we should attack.
    protected float skidRangeSqr;

    // Repath rate; used in order to tell how long until we can repath.
    protected float timeUntilNextRepath;

    public override void OnStart()
    {
        if (brickController == null && Controller.Value is Brick_Controller)
        {
            brickController = Controller.Value as Brick_Controller;
            brickSeeker = brickController.GetComponent<Seeker>();
        }

        if (brickController == null)
        {
            return;
        }

        // This should still fail if we're transitioning into Idle; should only
        // start the seek task when fully in Idle.
        cantSeek = !brickController.IsIdling || brickController.myAnimator.IsInTransition(0);

        // We still use this when enemy's waking up; otherwise we can wake up whenever we're this close to the enemy.
        safeDistanceFromPlayerSqr = SafeDistanceFromPlayer.Value * SafeDistanceFromPlayer.Value;

        SetSeekPath();

        // Rotate normal and don't change velocity
        brickController.Pathing.Rotate = true;

        // Set the animator's Seek so it won't go away.
        brickController.myAnimator.SetBool("Seek", true);
        brickController.myAnimator.SetBool("Reckless", Reckless.Value);
    }

    public override void OnFixedUpdate()
    {
        // The repath rate comes from the brick's pathing settings; the first path is requested in
        // OnStart.
        if (Time.time >= timeUntilNextRepath)
        {
            SetSeekPath();
        }
    }

    public override TaskStatus OnUpdate()
    {
        if (brickController == null)
        {
            Debug.Log("Please Assign a controller");
            return TaskStatus.Failure;
        }

        if (cantSeek)
        {
            // See task when initializing the field for why we shouldn't wait in the seek task.
            return TaskStatus.Failure;
        }

        // Instant attack code is only applicable when we're still running.
        if (brickController.myAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Run"))
        {
            // Forward input is only given in Run states, so the brick does not move during wind-up
            // or other animations.
            brickController.MoveVector = new Vector2(0.0f, 1.0f);
        }
        else
        {
            brickController.MoveVector = Vector2.zero;
        }

        Vector3 dirToTarget = SeekTarget.Value.position - brickController.Transform.position;

        if (dirToTarget.sqrMagnitude <= safeDistanceFromPlayerSqr)
        {
            brickController.MoveVector = Vector2.zero;

            // Right, done reaching the target; the next one should play a done to Idle animation.
            brickController.myAnimator.SetBool("Seek", false);
            return TaskStatus.Success;
        }

        return TaskStatus.Running;
    }

    protected void SetSeekPath()
    {
        ABPath newPath = ABPath.Construct(brickController.Transform.position, SeekTarget.Value.position, null);
        // The callback is null; this presumably leaves handling of the finished path to whatever
        // else listens on the Seeker.
        brickSeeker.StartPath(newPath, null, brickController.Pathing.GraphMask);
        timeUntilNextRepath = Time.time + brickController.Pathing.repathRate;
    }
}
