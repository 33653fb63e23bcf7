/*
 * Chases a fixed world position with a straight A-to-B path request. OnStart requests the first
 * path and tells the controller the seek began. OnFixedUpdate asks for a new path every repathRate
 * seconds, but only while the enemy is within PathUpdateDistance of the target. OnUpdate succeeds
 * once the enemy is inside the stopping distance or Enemy_Path reports the target reached.
 */
using OTPhysics;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Pathfinding;

[TaskCategory("Basic Enemy/Seek")]
public class SeekTargetPosition : BaseEnemyAction
{
    public SharedVector3 TargetPosition;
    
    public SharedFloat PathUpdateDistance;
    public SharedFloat StoppingPointFromTargetDistance;

    public SeekType SeekType;
    
    protected Enemy_Path enemyPathing;

    protected float pathUpdateDistanceSqr;
    protected float stoppingPointFromTargetDistanceSqr;

    protected float timeUntilNextRepath;

    bool canSeek;

    public override void OnStart()
    {
        base.OnStart();

        // Both distances are kept squared for comparison with sqrMagnitude: a PathUpdateDistance
        // of 20 becomes 400.
        pathUpdateDistanceSqr = PathUpdateDistance.Value * PathUpdateDistance.Value;
        stoppingPointFromTargetDistanceSqr = StoppingPointFromTargetDistance.Value * StoppingPointFromTargetDistance.Value;

        canSeek = m_enemyController.CanSeek();
        if (canSeek)
        {
            UpdatePath();
            m_enemyController.OnStartSeek(this.SeekType);
        }

        if (enemyPathing == null)
        {
            enemyPathing = m_enemyController.GetComponent<Enemy_Path>();
        }
    }
    
    public override void OnFixedUpdate()
    {
        Vector3 dir = (m_transform.position - TargetPosition.Value);
        
        //update timer
        if (Time.time >= timeUntilNextRepath)
        {
            // At 15 units away (225 < 400 with the example above) the path is refreshed; farther
            // out the existing path is kept.
            if (dir.sqrMagnitude < pathUpdateDistanceSqr)
            {
                UpdatePath();
            }            
        }
    }

    public override TaskStatus OnUpdate()
    {
        base.OnUpdate();
        
        if (canSeek == false)
        {
            return TaskStatus.Failure;
        }

        Vector3 dir = (m_transform.position - TargetPosition.Value);

        //stop seeking
        if (dir.sqrMagnitude < stoppingPointFromTargetDistanceSqr)
        {
            m_enemyController.OnEndSeek(SeekType, true);
            return TaskStatus.Success;
        }

        if (enemyPathing != null && enemyPathing.TargetReached)
        {
            m_enemyController.OnEndSeek(SeekType, true);
            return TaskStatus.Success;
        }

        return TaskStatus.Running;
    }

    protected void UpdatePath()
    {
        ABPath path = ABPath.Construct(m_transform.position, TargetPosition.Value, null);
        // No callback is passed, so nothing in this task inspects the result.
        m_seeker.StartPath(path, null, m_enemyPath.GraphMask);

        //update timer
        timeUntilNextRepath = Time.time + m_enemyPath.repathRate;
    }
}
