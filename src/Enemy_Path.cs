/*
 * Extends AIPath for enemies: each Update steers toward the next path point and hands the velocity
 * to an RVO controller if there is one. SearchPath normally requests a direct path to the target.
 * When unreachable-target pathing is on and the last completed path failed, it instead requests a
 * RandomPath aimed toward the target, or away from a stored collision point. OnCompletedPath
 * records reachability for that choice. Seek start and end drive the controller's MoveVector, and
 * reaching a target starts a new wander and fires optional callbacks.
 */
using UnityEngine;
using Pathfinding;
using System.Collections.Generic;

public class Enemy_Path : AIPath
{

    /// <summary>
    /// Selects the feet position rather than the transform position as the origin for velocity and
    /// path requests.
    /// </summary>
    public bool UseFeetPosition = true;

    //Handling layers and tags
    public int GraphMask = 1;

    /// <summary>
    /// When on, SearchPath may replace a failed direct path with a RandomPath built by
    /// CreatePathForUnreachableTarget.
    /// </summary>
    [SerializeField]
    protected bool UnreachableTargetPathing;
    /// <summary>
    /// Beyond this distance from the target, the random path uses this value for its length and a
    /// stronger aim of 0.8.
    /// </summary>
    [SerializeField]
    protected float UnreachableTargetRadius = 20;
    /// <summary>
    /// Length used for random paths within the radius; it is doubled after a collision.
    /// </summary>
    [SerializeField]
    protected float UnreachableTargetPathLength = 10;

    /// <summary>
    /// Cached in Start so the distance test can compare squared magnitudes; later changes to the
    /// radius are not picked up.
    /// </summary>
    protected float m_UnreachableTargetRadiusSq;
    protected float currentSpeedMultiplier = 1f;
    protected bool currentlySeeking;

    [HideInInspector]
    public bool Rotate = true;
    [HideInInspector]
    public OnTargetReachedDelegate OnTargetReachedCallbacks;

    public delegate void OnTargetReachedDelegate();

    protected Enemy_EventHandler m_EventHandler;
    protected Enemy_Controller m_Controller;
    /// <summary>
    /// Starts true so the first search is direct; OnCompletedPath updates it after every path.
    /// </summary>
    protected bool m_TargetReachable = true;

    private float timeToCollisionRepath;
    /// <summary>
    /// When set, the next unreachable path heads away from this point, and the value is cleared
    /// once used.
    /// </summary>
    private Vector3? collisionHitPoint;

    public Vector3 TargetPoint
    {
        get
        {
            return targetPoint;
        }
    }

    public Vector3 TargetDirection
    {
        get
        {
            return targetDirection;
        }
    }

    public Path CurrentPath
    {
        get
        {
            return path;
        }
    }

    public bool isSeeking
    {
        get
        {
            return currentlySeeking;
        }
    }

    #region setup

    protected override void Start()
    {
        base.Start();
        m_EventHandler = GetComponentInChildren<Enemy_EventHandler>();
        m_Controller = GetComponentInChildren<Enemy_Controller>();
        m_UnreachableTargetRadiusSq = UnreachableTargetRadius * UnreachableTargetRadius;
    }

    public Seeker getSeeker()
    {
        return seeker;
    }

#endregion

    #region callbacks from subclass

    /// <summary>
    /// Re-runs AIPath's own Start only, so the component lookups and squared radius in this class's
    /// Start are not redone.
    /// </summary>
    public void restartSearchRoutine()
    {
        base.Start();
    }

    public void ClearTargetReached()
    {
        targetReached = false;
    }

    public virtual void OnRandomPathComplete(Path _p)
    {
        Debug.Log("sadness here ");
    }

    #region seek callbacks

    /// <summary>
    /// Marks seeking, clears targetReached and pushes the body forward; a multiplier of 1.5 gives
    /// MoveVector (0, 1.5).
    /// </summary>
    public virtual void OnStartSeek(float speedMultiplier = 1f)
    {
        currentlySeeking = true;
        currentSpeedMultiplier = speedMultiplier;
        targetReached = false;

        //Make the body move forward momentarily, this should be overridden
        //in child classes to implement whatever mechanism of motion is appropriate

        m_Controller.MoveVector = new Vector2(0, 1f) * speedMultiplier;
    }
    /// <summary>
    /// The success flag is ignored here; only the seeking flag and MoveVector are reset.
    /// </summary>
    public virtual void OnEndSeek(bool success)
    {
        currentlySeeking = false;

        //Cancel forward motion done in OnStartSeek 
        //this varies depending on the method of motion used

        m_Controller.MoveVector = Vector2.zero;
    }

    #endregion

    #endregion

    public override void Update()
    {
        // Replaces AIPath's Update without calling it, so only steering and RVO movement happen
        // per frame.
        pointTowardsNextPointOnPath();
    }

    public virtual void pointTowardsNextPointOnPath()
    {
        // With Rotate off, no velocity is computed and the RVO controller gets no move this frame.
        if (!Rotate) { return; }

        Vector3 dir = CalculatePathingVelocity(UseFeetPosition ? GetFeetPosition() : transform.position);
        // Rotation uses the targetDirection field, not the returned velocity.
        RotateTowards(targetDirection);

        if (rvoController != null)
            rvoController.Move(dir);
    }

    /// <summary>
    /// Virtual hook so subclasses can change the velocity used for steering.
    /// </summary>
    protected virtual Vector3 CalculatePathingVelocity(Vector3 currentPosition)
    {
        return CalculateVelocity(currentPosition);
    }

    /// <summary>
    /// With no argument, the target becomes the player's transform.
    /// </summary>
    public virtual void setTargetToPlayer(Transform forcedTarget = null)
    {
        if (forcedTarget == null)
        {
            target = StrafeMan_Controller.playerGameObject.transform;
        }
        else
        {
            target = forcedTarget;
        }
    }

    /// <summary>
    /// Inclusive distance test: exactly r away counts as in range.
    /// </summary>
    public virtual bool BasicCheckAggro(Vector3 pos, float r)
    {	
		if (Vector3.Distance (pos, gameObject.transform.position) <= r) {
	
			return true;
		}
	
		return false;
	}

    /// <summary>
    /// Starts a new wander if that activity is active, then invokes any registered callbacks.
    /// </summary>
    public override void OnTargetReached()
    {
        if (m_EventHandler.Wander.Active)
        {
            m_Controller.NewWander();
        }

        if (OnTargetReachedCallbacks != null)
        {
            OnTargetReachedCallbacks();
        }
    }

    /// <summary>
    /// SphereCastAll returns every hit along the cast, so this is true even when other colliders
    /// lie in front of the target. Only a collider on GOTarget itself matches.
    /// </summary>
    public virtual bool checkAggroSphereCast(GameObject GOTarget, Vector3 direction, float length, float thickness)
    {
        Ray ray = new Ray(transform.position, direction);

        RaycastHit[] bulletHits = Physics.SphereCastAll(ray, thickness, length);

        foreach (RaycastHit bulletHit in bulletHits)
        {
            if (GOTarget == bulletHit.collider.gameObject)
            {
                // player is visible to enemy 
                return true;
            }

        }
        return false;
    }

    public void resetPath()
    {
        if (path != null)
            path.Reset();
    }

    /// <summary>
    /// Builds a RandomPath from the transform position with gScore as its length and passes del
    /// both to the path and to the seeker.
    /// </summary>
    public virtual void newRandomPath(int gScore, OnPathDelegate del)
    {
        int randomScore = gScore;

        path = RandomPath.Construct(transform.position, randomScore, del);

        seeker.StartPath(path, del, GraphMask);


    }

    /// <summary>
    /// Same as newRandomPath but centred on FixedPos instead of the current position.
    /// </summary>
    public virtual void FixedZoneRandomPath(int gScore, OnPathDelegate del, Vector3 FixedPos)
    {
        int randomScore = gScore;

        path = RandomPath.Construct(FixedPos, randomScore, del);

        seeker.StartPath(path, del, GraphMask);

    }

    #region pathing with unreachable capablilities

    public override void SearchPath()
    {
        if (target == null) { throw new System.InvalidOperationException("Target is null"); }

        // Stamped before the early return, so the repath timer also restarts while an unreachable
        // path is still running.
        lastRepath = Time.time;

        if (CurrentlyUsingUnreachablePath()) { return; }

        Vector3 targetPosition = target.position;

        canSearchAgain = false;

        // A random path whose end is reached is followed by a direct path again.
        if (UnreachableTargetPathing && !m_TargetReachable && !targetReached)
        {
            path = CreatePathForUnreachableTarget();
            seeker.StartPath(path, OnCompletedPath, GraphMask);
        }
        else
        {
            seeker.StartPath(UseFeetPosition ? GetFeetPosition() : transform.position, targetPosition, OnCompletedPath, GraphMask);
        }
    }

    public void OnCompletedPath(Path p)
    {
        // Only a non-random, error-free, non-empty path counts as reachable. A finished RandomPath
        // keeps the flag false, so the random route continues until its end is reached.
        if (!(p is RandomPath) && !p.error && p.path != null && p.path.Count != 0)
        {
            m_TargetReachable = true;
        }
        else
        {
            m_TargetReachable = false;
        }
        
    }

    /// <summary>
    /// Three cases, with radius 20 and length 10. After a collision it builds length 20000 aimed
    /// away from the hit at full strength. If the target is 30 away (900 &gt; 400) it builds length
    /// 20000 with aim 0.8. Otherwise it builds length 10000 with aim 0.25.
    /// </summary>
    protected virtual Path CreatePathForUnreachableTarget()
    {
        Vector3 currentPosition = UseFeetPosition ? GetFeetPosition() : transform.position;
        RandomPath p = null;

        Vector3 dir = target.position - currentPosition;

        if (collisionHitPoint != null)
        {
            dir = currentPosition - collisionHitPoint.Value;
            p = RandomPath.Construct(currentPosition, Mathf.RoundToInt(UnreachableTargetPathLength * 2000), null);
            p.aim = dir.normalized;
            p.aimStrength = 1f;
            collisionHitPoint = null;

        }
        else
        {
            if (dir.sqrMagnitude > m_UnreachableTargetRadiusSq)
            {
                p = RandomPath.Construct(currentPosition, Mathf.RoundToInt(UnreachableTargetRadius * 1000), null);
                p.aim = dir.normalized;
                p.aimStrength = 0.8f;
            }
            else
            {
                p = RandomPath.Construct(currentPosition, Mathf.RoundToInt(UnreachableTargetPathLength * 1000), null);
                p.aim = dir.normalized;
                p.aimStrength = 0.25f;
            }
        }

        return p;
    }

    protected virtual bool CurrentlyUsingUnreachablePath()
    {
        // Only counts as running an unreachable path when no collision repath is waiting and its end has not been reached.
        return UnreachableTargetPathing && path != null && path is RandomPath && collisionHitPoint == null && !targetReached;
    }

    #endregion

    /// <summary>
    /// Gets the direction of the current segment of the current path
    /// </summary>
    public Vector3 GetCurrentDirection()
    {

        // Needs a path and a currentWaypointIndex of at least 1, since the previous waypoint is
        // read.
        List<Vector3> vPath = path.vectorPath;
        Vector3 direction = vPath[currentWaypointIndex] - vPath[currentWaypointIndex - 1];
        return direction;
    }

    /// <summary>
    /// Gets the position of the current waypoint on the current path
    /// </summary>
    public Vector3 GetCurrentPathPoint()
    {
        // Needs a path and an index within its vectorPath.
        return path.vectorPath[currentWaypointIndex];
    }

    /// <summary>
    /// Returns the first index matched by reference, or -1 when there is no path, no node list or
    /// no match.
    /// </summary>
    public int GetIndexOfNodeInCurrentPath(GraphNode node)
    {
        if (path == null) { return -1; }
        List<GraphNode> nodes = path.path;
        if (nodes == null) { return -1; }
      
        for (int i = 0; i < nodes.Count; i++)
        {
            GraphNode graphNode = nodes[i];

            if (node == graphNode)
            {
                return i;
            }
        }

        return -1;

    }

    public bool IsNodeIncludedInCurrentPath(GraphNode node)
    {
        return GetIndexOfNodeInCurrentPath(node) != -1;
    }

}
