/*
 * Sends the enemy along a random path, optionally biased toward PathAim, and succeeds once it is
 * near the path's last point or Enemy_Path reports its target reached. When the character
 * controller bumps into a wall above foot level, a new random path is requested that leans away
 * from the wall. That happens at most once per MinTimeElapsedForNewPath seconds and only after the
 * previous request has returned.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using OTPhysics;
using Pathfinding;

[TaskCategory("Basic Enemy/Seek")]
public class SeekRandomPath : BaseEnemyAction
{
    public SharedFloat MinTimeElapsedForNewPath = 2.0f;
    public SharedFloat RandomPathLength;
    
    public SharedVector3 PathAim = Vector3.zero;
    public SharedFloat AimStrength = 0.65f;

    public SeekType SeekType;
	
	//whether to use async (controller update) seeking or not
	public SharedBool AsyncSeek = false;
    
    protected Enemy_Path enemyPathing;

    protected Vector3 pathEnd;

    private float timeToNewPath;

    bool canSeek;
    bool seekEnded;
	bool pathCalculated;

    public override void OnStart()
    {
        base.OnStart();

        canSeek = m_enemyController.CanSeek();
		pathCalculated = false;

		if (canSeek)
		{
			UpdatePath(PathAim.Value, AimStrength.Value);
			m_enemyController.OnStartSeek(this.SeekType);

			// Placeholder far point: its squared distance from the enemy overflows to infinity, so
			// the nearness check in OnUpdate cannot pass before a real end point is stored.
			pathEnd = Vector3.one * float.MaxValue;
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
        
        if ((pathEnd - m_transform.position).sqrMagnitude < 2f)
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
    
    public override void OnControllerColliderHit(ControllerColliderHit hit)
    {
        base.OnControllerColliderHit(hit);

        // Approximate foot level, taken as the transform height plus the controller radius; only
        // contacts above it count as wall hits.
        float enemyFootPos = transform.position.y + m_enemyController.CharacterController.radius;

		if(pathCalculated)
		{
			if (Time.time >= timeToNewPath && enemyFootPos < hit.point.y && BloodMapUtil.DidHitWall(hit.normal))
			{
				Vector3 enemyPosTemp = transform.position;
				enemyPosTemp.y = 0;

				Vector3 hitPosTemp = hit.point;
				hitPosTemp.y = 0;

				// Horizontal vector from the contact point to the enemy; used as the aim, it
				// biases the new path away from the wall.
				Vector3 diff = enemyPosTemp - hitPosTemp;

				UpdatePath(diff);
			}
		}
    }

    protected void UpdatePath(Vector3? aimVector = null, float aimStrength = 0.65f)
    {
        int randomPathLengthMm = (int)(RandomPathLength.Value * 1000f);

        RandomPath path = RandomPath.Construct(m_transform.position, randomPathLengthMm);
		// Search length and spread both take the same value in thousandths of a unit:
		// RandomPathLength 4 gives 4000.
		path.searchLength = randomPathLengthMm;
		path.spread = randomPathLengthMm;

        // A zero aim, which is PathAim's default, leaves the path unbiased.
        if (aimVector.HasValue && aimVector.Value != Vector3.zero)
        {
            path.aim = aimVector.Value;
            path.aimStrength = aimStrength;
        }

		m_seeker.StartPath(path, OnPathCalculated, m_enemyPath.GraphMask);

		pathCalculated = false;
        // Starts the cooldown that OnControllerColliderHit checks before it asks for another path.
        timeToNewPath = Time.time + MinTimeElapsedForNewPath.Value;
    }

    protected void OnPathCalculated(Pathfinding.Path p)
    {
        if (p.vectorPath == null || p.vectorPath.Count < 1) return;
		pathEnd = p.vectorPath[p.vectorPath.Count - 1];
		pathCalculated = true;
	}

    public override void OnEnd()
    {
        if (seekEnded == false)
        {
            seekEnded = true;
            m_enemyController.OnEndSeek(SeekType, false);
        }
    }
}
