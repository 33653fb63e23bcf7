/*
 * Chases a moving transform with A-to-B paths that are refreshed on a timer while the target is
 * within PathUpdateDistance. The seek ends when the enemy is inside the stopping distance or when
 * an optional nested conditional succeeds. When UnreachableRandomPathing is on, a failed or empty
 * path to the target is replaced by a random path aimed at it. Reaching the end of such a random
 * path starts another, so the enemy keeps drifting toward a target it cannot reach by path. The
 * nested conditional is not part of the tree, so this task makes its awake, start, fixed-update,
 * update and end calls itself.
 */
using OTPhysics;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Pathfinding;

[TaskCategory("Basic Enemy/Seek")]
public class SeekTargetTransform : BaseEnemyAction
{
    public SharedTransform TargetTransform;
    
    public SharedFloat PathUpdateDistance;
    public SharedFloat StoppingPointFromTargetDistance;

    /// <summary>
    /// This conditional will check on every update of this task's update state to stop seeking if this conditional returns Success. 
    /// </summary>
    public Conditional StopOnConditional;

    public SeekType SeekType;

    public bool UnreachableRandomPathing = true;
    public float UnreachableTargetRadius = 50f;
    public float UnreachableTargetPathLength = 3f;


    protected float pathUpdateDistanceSqr;
    protected float stoppingPointFromTargetDistanceSqr;
    protected float timeUntilNextRepath;

    protected float unreachableTargetRadiusSq;
    protected NNConstraint _defaultPathingConstraint = null;

    /// <summary>
    /// Created on first access, once m_enemyPath is available, and reused afterwards with the
    /// path's graph mask.
    /// </summary>
    protected NNConstraint DefaultPathingConstraint
    {
        get 
        {
            if (_defaultPathingConstraint == null)
            {
                _defaultPathingConstraint = new NNConstraint();
                _defaultPathingConstraint.graphMask = m_enemyPath.GraphMask;
            }

            return _defaultPathingConstraint;
        }
    }    

    //whether to use async (controller update) seeking or not
    public SharedBool AsyncSeek = false;
    
    bool canSeek;
    bool pathFailed;
        
    public override void OnAwake()
    {
        base.OnAwake();
        
        // Copies this task's owner, GameObject and transform onto the nested conditional before
        // its OnAwake, because it needs them to run.
        if (StopOnConditional != null)
        {
            StopOnConditional.Owner = this.Owner;
            StopOnConditional.GameObject = this.gameObject;
            StopOnConditional.Transform = this.transform;
            StopOnConditional.OnAwake();
        }
    }

    public override void OnStart()
    {
        base.OnStart();

        pathUpdateDistanceSqr = PathUpdateDistance.Value * PathUpdateDistance.Value;
        stoppingPointFromTargetDistanceSqr = StoppingPointFromTargetDistance.Value * StoppingPointFromTargetDistance.Value;

        canSeek = m_enemyController.CanSeek();
        if (canSeek)
        {
            UpdatePath();
            m_enemyController.OnStartSeek(this.SeekType);
        }

        pathFailed = false;

        if (AsyncSeek.Value == true)
        {
            // In async mode the controller's fixed update drives repathing, and OnUpdate returns
            // Success at once; the hook stays until OnEndSeek clears it, so it is removed first
            // and a start before then does not add it twice.
            m_enemyController.OnAsyncSeekFixedUpdate -= this.OnFixedUpdate;
            m_enemyController.OnAsyncSeekFixedUpdate += this.OnFixedUpdate;
        }

        if (UnreachableRandomPathing)
        {
            // Subscribed for this run only; OnEnd removes the same handler.
            m_enemyController.Pathing.OnTargetReachedCallbacks += OnTargetReached;
            // UnreachableTargetRadius 50 gives 2500, the squared bound used to choose between a
            // long and a short random path.
            unreachableTargetRadiusSq = UnreachableTargetRadius * UnreachableTargetRadius;
        }

        if (StopOnConditional != null)
        {
            StopOnConditional.OnStart();
        }
    }
    
    public override void OnFixedUpdate()
    {
        if (StopOnConditional != null)
        {
            StopOnConditional.OnFixedUpdate();
        }

        // Without a target there is nothing to measure, so repathing waits until one is set.
        if (TargetTransform == null) return;
        if(TargetTransform.Value == null) return;

        Vector3 dir = (m_transform.position - TargetTransform.Value.position);
        
        //update timer
        if ( Time.time >= timeUntilNextRepath)
        {
            if (dir.sqrMagnitude < pathUpdateDistanceSqr)
            {
                UpdatePath();
            }            
        }
    }

    public override TaskStatus OnUpdate()
    {
        base.OnUpdate();

        // Unlike the other seek tasks, this one reports a refused start to the controller as an
        // unsuccessful end before it fails.
        if (canSeek == false)
        {
            m_enemyController.OnEndSeek(SeekType, false);
            return TaskStatus.Failure;
        }

        if (pathFailed == true)
        {
            m_enemyController.OnEndSeek(SeekType, false);
            return TaskStatus.Failure;
        }

        //skip everything else if the boolean is set to true; 
        if (AsyncSeek.Value == true)
        {
            return TaskStatus.Success;
        }

        // The conditional is checked before the distance test, so it can end the chase early with
        // a successful end.
        if (StopOnConditional != null)
        {
            if (StopOnConditional.OnUpdate() == TaskStatus.Success)
            {
                m_enemyController.OnEndSeek(SeekType, true);
                return TaskStatus.Success;
            }
        }
        
        if (TargetTransform == null) return TaskStatus.Failure;
        if (TargetTransform.Value == null) return TaskStatus.Failure;
        
        Vector3 dir = (m_transform.position - TargetTransform.Value.position);

        //stop seeking
        if (dir.sqrMagnitude < stoppingPointFromTargetDistanceSqr)
        {
            // With StoppingPointFromTargetDistance 3 the bound is 9, so the chase ends anywhere
            // within 3 units.
            m_enemyController.OnEndSeek(SeekType, true);
            return TaskStatus.Success;
        }

        return TaskStatus.Running;
    }

    public override void OnEnd()
    {
        base.OnEnd();

        if (UnreachableRandomPathing)
        {
            m_enemyController.Pathing.OnTargetReachedCallbacks -= OnTargetReached;
        }

        if (StopOnConditional != null)
        {
            StopOnConditional.OnEnd();
        }
    }

    public override void OnReset()
    {
        StopOnConditional = null;
    }

    protected void UpdatePath()
    {
        // Returning early also leaves the repath timer as it was, so a request is tried on the
        // next eligible fixed update once a target appears.
        if (TargetTransform == null || TargetTransform.Value == null) return;

    	ABPath path = ABPath.Construct(m_transform.position, TargetTransform.Value.position, null);
        // The error flag is read straight after construction; if it is set and fallback is on, the
        // A-to-B path is dropped and a random path takes its place.
        if (UnreachableRandomPathing == true && path.error == true)
        {
            // Starts a random path unless one is already being followed, so a wander already under
            // way is not restarted on every repath.
            if ((m_enemyPath.CurrentPath != null && ((m_enemyPath.CurrentPath is RandomPath) == false)) || (m_enemyPath.CurrentPath == null))
            {
                Pathfinding.Path pathCast = CreateRandomPathForUnreachableTarget();
                m_seeker.StartPath(pathCast, null, m_enemyPath.GraphMask);
            }

            //update timer
            timeUntilNextRepath = Time.time + m_enemyPath.repathRate;
        }
        else
        {
            m_seeker.StartPath(path, OnPathCalculated, m_enemyPath.GraphMask);

            //update timer
            timeUntilNextRepath = Time.time + m_enemyPath.repathRate;
        }
    }

    private Pathfinding.Path CreateRandomPathForUnreachableTarget()
    {
        Vector3 enemyPos = m_transform.position;
        RandomPath pathCast = null;

        Vector3 toTarget = TargetTransform.Value.position - enemyPos;
        // Worked case with radius 50: a target 60 units away (3600 > 2500) gets a 50-unit random
        // path strongly aimed at it (0.80), while a target 20 units away gets a 3-unit path with a
        // weak aim (0.25).
        if (toTarget.sqrMagnitude > unreachableTargetRadiusSq)
        {
            pathCast = RandomPath.Construct(enemyPos, Mathf.RoundToInt(UnreachableTargetRadius * 1000f));
            pathCast.aim = toTarget.normalized;
            pathCast.aimStrength = 0.80f;
        }
        else
        {
            pathCast = RandomPath.Construct(enemyPos, Mathf.RoundToInt(UnreachableTargetPathLength * 1000f));
            pathCast.aim = toTarget.normalized;
            pathCast.aimStrength = 0.25f;
        }

        return pathCast;
    }

    private void OnPathCalculated(Pathfinding.Path p)
    {
        // Only A-to-B results are examined here; random paths are started without this callback.
        if (UnreachableRandomPathing == true && (p is RandomPath) == false) // was not random path
        {
			if ((m_enemyPath.CurrentPath == null) || ((m_enemyPath.CurrentPath is RandomPath) == false) || m_enemyPath.TargetReached)
			{
                // When the current path is missing, is not a random path, or is already finished,
                // a failed or empty result starts a fallback random path.
                if (p.error || p.path == null || p.path.Count == 0) // there was an error, current path is irrelevant -> Create random path for unreachable target
                {
                    Pathfinding.Path pathCast = CreateRandomPathForUnreachableTarget();
                    m_seeker.StartPath(pathCast, null, m_enemyPath.GraphMask);
                }
			}
        }
    }

    //for the RandomPath use case only
    private void OnTargetReached()
    {
        // Arrival at the end of an A-to-B path is ignored; only a finished random path chains
        // another one.
        if (m_enemyPath.CurrentPath != null && (m_enemyPath.CurrentPath is RandomPath) == true)
        {
            Pathfinding.Path pathCast = CreateRandomPathForUnreachableTarget();
            m_seeker.StartPath(pathCast, null, m_enemyPath.GraphMask);
        }
    }
}
