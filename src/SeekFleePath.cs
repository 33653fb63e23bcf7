/*
 * Moves the enemy away from a point by asking the Seeker for a flee path and then watching for an
 * end condition: far enough from the danger, close to the computed path end, or Enemy_Path
 * reporting its target reached. The flee point is the transform when one is assigned, otherwise
 * the fixed position. Each successful end is reported to the controller through OnEndSeek, and
 * OnEnd reports an unsuccessful end when the task stops before that.
 */
using OTPhysics;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Pathfinding;

[TaskCategory("Basic Enemy/Seek")]
public class SeekFleePath : BaseEnemyAction
{
    //flee from target transform if valid else use the position
    public SharedTransform FleeFromTransform;
    public SharedVector3 FleeFromPosition;

    public SharedFloat FleePathStrength = 1.0f;
    public SharedFloat FleePathLength;

    public SeekType SeekType;

    public SharedFloat MinDistanceToStopFleeing;
    
    protected Enemy_Path enemyPathing;
    protected float minDistanceToStopFleeingSqr;

    protected Vector3 pathEnd;

	//whether to use async (controller update) seeking or not
	public SharedBool AsyncSeek = false;
	
	bool canSeek;
    bool seekEnded;
    bool pathCalculated;

    public override void OnStart()
    {
        base.OnStart();

        canSeek = m_enemyController.CanSeek();
        if (canSeek)
        {
            // Cleared before the request is made, so a result that OnPathCalculated delivers at
            // any time after StartPath is kept.
            pathCalculated = false;
            UpdatePath();
            m_enemyController.OnStartSeek(this.SeekType);

            minDistanceToStopFleeingSqr = MinDistanceToStopFleeing.Value * MinDistanceToStopFleeing.Value;
            seekEnded = false;   
        }

        if (enemyPathing == null)
        {
            enemyPathing = m_enemyController.GetComponent<Enemy_Path>();
        }
    }

    public override TaskStatus OnUpdate()
    {
        base.OnUpdate();

        if (canSeek == false)
        {
            return TaskStatus.Failure;
        }

        //skip everything else if the boolean is set to true; 
        if ( AsyncSeek.Value == true )
        {
            return TaskStatus.Success;
        }

        if (seekEnded == true)
        {
            m_enemyController.OnEndSeek(SeekType, true);
            return TaskStatus.Success;
        }

        Vector3 fleeFromPos = FleeFromTransform.Value != null ? FleeFromTransform.Value.position : FleeFromPosition.Value;
        // Compared squared: with MinDistanceToStopFleeing 10 the bound is 100, so at 12 units away
        // (144) fleeing is done.
        if ((fleeFromPos - m_transform.position).sqrMagnitude > minDistanceToStopFleeingSqr)
        {
            seekEnded = true;
            m_enemyController.OnEndSeek(SeekType, true);
            return TaskStatus.Success;
        }

        // A squared distance below 2 means within about 1.41 units of the last path point; the
        // check waits until a usable path has arrived.
        if (pathCalculated && (pathEnd - m_transform.position).sqrMagnitude < 2f)
        {
            seekEnded = true;
            m_enemyController.OnEndSeek(SeekType, true);
            return TaskStatus.Success;
        }

        if (enemyPathing != null && enemyPathing.TargetReached)
        {
            seekEnded = true;
            m_enemyController.OnEndSeek(SeekType, true);
            return TaskStatus.Success;
        }

        return TaskStatus.Running;
    }

    public override void OnEnd()
    {
        // seekEnded tells whether OnUpdate already reported the end, so this reports an
        // unsuccessful end only when none was reported before.
        if (seekEnded == false)
        {
            seekEnded = true;
            m_enemyController.OnEndSeek(SeekType, false);
        }
    }

    public override void OnControllerColliderHit(ControllerColliderHit hit)
    {
        base.OnControllerColliderHit(hit);
    }

    protected void UpdatePath()
    {
        // Length in thousandths of a world unit, the integer scale passed to FleePath.Construct:
        // 2.5 becomes 2500.
        int pathLengthMm = (int)(FleePathLength.Value * 1000f);

        FleePath path = FleePath.Construct(m_transform.position,
            FleeFromTransform.Value != null ? FleeFromTransform.Value.position : FleeFromPosition.Value,
            pathLengthMm, null);

        path.aimStrength = FleePathStrength.Value;
        m_seeker.StartPath(path, OnPathCalculated, m_enemyPath.GraphMask);
    }

    protected void OnPathCalculated(Pathfinding.Path p)
    {
        // Empty or missing results are ignored, which leaves pathCalculated false.
        if (p.vectorPath == null || p.vectorPath.Count < 1) return;
        pathEnd = p.vectorPath[p.vectorPath.Count - 1];
        pathCalculated = true;
    }
}
