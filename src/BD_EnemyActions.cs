/*
 * Behavior Designer action tasks that read and write an enemy's path settings and compute flat
 * direction vectors for seeking. GetEnemyPathComponent puts the object's Enemy_Path into a shared
 * variable, and the turning-speed getter and setter dereference that variable. So it must run
 * first, or the variable must be filled some other way. SetAimingVector and SetStrafingVector each
 * write a horizontal direction into DestinationVector and succeed in a single tick.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("Basic Enemy/Seek")]
public class SetTurningSpeed : Action
{
    public SharedEnemyPath PathComponent;
    public SharedFloat Speed;

    public override TaskStatus OnUpdate()
    {
        PathComponent.Value.turningSpeed = Speed.Value;
        return TaskStatus.Success;
    }
}

[TaskCategory("Basic Enemy/Seek")]
public class GetTurningSpeed : Action
{
    public SharedEnemyPath PathComponent;
    public SharedFloat StoreValue;

    public override TaskStatus OnUpdate()
    {
        StoreValue.Value = PathComponent.Value.turningSpeed;
        return TaskStatus.Success;
    }
}

[TaskCategory("Basic Enemy/Seek")]
public class GetEnemyPathComponent : Action
{
    public SharedEnemyPath StorePathComponent;

    public override TaskStatus OnUpdate()
    {
        // Stores whatever GetComponent finds, null included, and still reports success.
        StorePathComponent.Value = GetComponent<Enemy_Path>();
        return TaskStatus.Success;
    }
}

// Puts a vector in the blackboard that the transform should aim towards.
[TaskCategory("Basic Enemy/Seek")]
public class SetAimingVector : Action
{
    public SharedTransform FromTransform;
    public SharedTransform ToTransform;
    public SharedVector3 DestinationVector;

    public override TaskStatus OnUpdate()
    {
        Vector3 directionVector = ToTransform.Value.position - FromTransform.Value.position;

        // Dropping height before normalizing keeps the result on the ground plane even when the
        // target stands above or below.
        directionVector.y = 0;
        // Vector3.Normalize leaves a near-zero vector as zero, so two transforms at the same
        // position yield no direction.
        directionVector.Normalize();
        DestinationVector.Value = directionVector;

        return TaskStatus.Success;
    }
}


[TaskCategory("Basic Enemy/Seek")]
public class SetStrafingVector : Action
{
    public enum StrafeDirection { Left, Right, Random };

    public SharedTransform FromTransform;
    public SharedTransform ToTransform;
    public StrafeDirection Direction;

    public SharedFloat RandomDirectionChance = 0.5f;
    public SharedVector3 DestinationVector;

    public SharedBool AwayToScaling = false;
    public SharedFloat TowardsMinDistance = 20.0f;
    public SharedFloat TowardsMaxDistance = 35.0f;
    public SharedFloat AwayMinDistance = 5.0f;
    public SharedFloat AwayMaxDistance = 15.0f;

    public override TaskStatus OnUpdate()
    {
        // By default, set a strafe magnitude that is directly related to ToTransform
        Transform from = FromTransform.Value == null ? gameObject.transform : FromTransform.Value;
        Transform to = ToTransform.Value;
        Vector3 directionVector = to.position - from.position;

        directionVector.y = 0;
        directionVector.Normalize();
        // Cross of up with the flat direction gives the horizontal perpendicular used for sideways
        // movement.
        Vector3 rightVector = Vector3.Cross(Vector3.up, directionVector).normalized;

        // If a random direction, calculate what to do
        StrafeDirection dir = Direction;
        if (dir == StrafeDirection.Random)
        {
            // A draw below the chance picks Right, so the default 0.5 splits evenly and a higher
            // chance favours Right.
            dir = (Random.value < RandomDirectionChance.Value) ? StrafeDirection.Right : StrafeDirection.Left;
        }

        Vector3 strafeVector = Vector3.zero;
        if (dir == StrafeDirection.Left)
        {
            strafeVector = -rightVector;
        }
        else if (dir == StrafeDirection.Right)
        {
            strafeVector = rightVector;
        }

        // Calculate being near/far from ToTransform
        if (AwayToScaling.Value)
        {
            float distance = Vector3.Distance(to.position, from.position);

            // Bands use strict comparisons, so a distance exactly on a band edge, below
            // AwayMinDistance or beyond TowardsMaxDistance matches no branch and keeps the plain
            // strafe.
            if (distance > AwayMaxDistance.Value && distance < TowardsMinDistance.Value)
            {
                // We're in the middle, don't do any strafing
            }
            else if (distance > TowardsMinDistance.Value && distance < TowardsMaxDistance.Value)
            {
                // We're in the outer circle, start moving towards
                float pct = (distance - TowardsMinDistance.Value) / (TowardsMaxDistance.Value - TowardsMinDistance.Value);
                // pct rises from 0 at the band's inner edge to 1 at its outer edge; at distance
                // 27.5 with the defaults, (27.5-20)/(35-20)=0.5 gives a vector halfway between
                // strafing and heading toward the target.
                strafeVector = Vector3.Slerp(strafeVector, directionVector, pct);
            }
            else if (distance > AwayMinDistance.Value && distance < AwayMaxDistance.Value)
            {
                // We're in the inner circle, start moving away
                float pct = (distance - AwayMinDistance.Value) / (AwayMaxDistance.Value - AwayMinDistance.Value);
                // Here pct 0 means pure retreat: at distance 10 with the defaults,
                // (10-5)/(15-5)=0.5 blends retreat and strafe equally, while near 15 it is almost
                // pure strafe.
                strafeVector = Vector3.Slerp(-directionVector, strafeVector, pct);
            }
        }

        DestinationVector.Value = strafeVector;

        return TaskStatus.Success;
    }
}
