// Stand-in for AIPath (A* Pathfinding Project 3.x, global namespace): repaths towards a target with its Seeker and steers along the path.
using System.Collections;
using System.Collections.Generic;
using Pathfinding;
using Pathfinding.RVO;
using UnityEngine;

    [RequireComponent(typeof(Seeker))]
    public class AIPath : MonoBehaviour
    {
        public float repathRate = 0.5f;
        public Transform target;
        public bool canSearch = true;
        public bool canMove = true;
        public float speed = 3;
        public float turningSpeed = 5;
        public float slowdownDistance = 0.6F;
        public float pickNextWaypointDist = 2;
        public float forwardLook = 1;
        public float endReachedDistance = 0.2F;
        public bool closestOnPathCheck = true;

        protected float minMoveScale = 0.05F;
        protected Seeker seeker;
        protected Transform tr;
        protected float lastRepath = -9999;
        protected Path path;
        protected CharacterController controller;
        protected RVOController rvoController;
        protected Rigidbody rigid;
        protected int currentWaypointIndex = 0;
        protected bool targetReached = false;
        protected bool canSearchAgain = true;
        protected Vector3 lastFoundWaypointPosition;
        protected float lastFoundWaypointTime = -9999;
        protected Vector3 targetPoint;
        protected Vector3 targetDirection;
        private bool startHasRun = false;
        private Coroutine repathRoutine;

        public bool TargetReached { get { return targetReached; } }

        protected virtual void Awake()
        {
            seeker = GetComponent<Seeker>();
            tr = transform;
            controller = GetComponent<CharacterController>();
            rvoController = GetComponent<RVOController>();
            if (rvoController != null) rvoController.enableRotation = false;
            rigid = GetComponent<Rigidbody>();
        }

        protected virtual void Start()
        {
            startHasRun = true;
            OnEnable();
        }

        protected virtual void OnEnable()
        {
            lastRepath = -9999;
            canSearchAgain = true;
            lastFoundWaypointPosition = GetFeetPosition();
            if (startHasRun)
            {
                seeker.pathCallback -= OnPathComplete;
                seeker.pathCallback += OnPathComplete;
                if (repathRoutine != null) StopCoroutine(repathRoutine);
                repathRoutine = StartCoroutine(RepeatTrySearchPath());
            }
        }

        public void OnDisable()
        {
            if (seeker != null && !seeker.IsDone()) seeker.GetCurrentPath().Error();
            if (path != null) path.Release(this);
            path = null;
            if (seeker != null) seeker.pathCallback -= OnPathComplete;
            repathRoutine = null;
        }

        protected IEnumerator RepeatTrySearchPath()
        {
            while (true)
            {
                float wait = TrySearchPath();
                yield return new WaitForSeconds(wait);
            }
        }

        public float TrySearchPath()
        {
            if (Time.time - lastRepath >= repathRate && canSearchAgain && canSearch && target != null)
            {
                SearchPath();
                return repathRate;
            }
            float remaining = repathRate - (Time.time - lastRepath);
            return remaining < 0 ? 0 : remaining;
        }

        public virtual void SearchPath()
        {
            if (target == null) throw new System.InvalidOperationException("Target is null");
            lastRepath = Time.time;
            Vector3 targetPosition = target.position;
            canSearchAgain = false;
            seeker.StartPath(GetFeetPosition(), targetPosition);
        }

        public virtual void OnTargetReached() { }

        public virtual void OnPathComplete(Path _p)
        {
            ABPath p = _p as ABPath;
            if (p == null) throw new System.Exception("This function only handles ABPaths, do not use special path types");
            canSearchAgain = true;
            p.Claim(this);
            if (p.error) { p.Release(this); return; }
            if (path != null) path.Release(this);
            path = p;
            currentWaypointIndex = 0;
            targetReached = false;
            // The vectorPath.Count above 1 test and the zero-length guard on dir are extra in this
            // stub. The library's AIPath runs this walk whenever closestOnPathCheck is set and
            // divides dir by its length unguarded, so a zero distance there gives NaN components,
            // while here dir stays zero.
            if (closestOnPathCheck && path.vectorPath.Count > 1)
            {
                // skip the first point when we are already past it towards the next
                Vector3 p1 = Time.time - lastFoundWaypointTime < 0.3f ? lastFoundWaypointPosition : p.originalStartPoint;
                Vector3 p2 = GetFeetPosition();
                Vector3 dir = p2 - p1;
                float magn = dir.magnitude;
                dir /= magn > 0 ? magn : 1;
                int steps = (int)(magn / pickNextWaypointDist);
                for (int i = 0; i <= steps; i++)
                {
                    CalculateVelocity(p1);
                    p1 += dir;
                }
            }
        }

        public virtual Vector3 GetFeetPosition()
        {
            if (rvoController != null) return tr.position - Vector3.up * rvoController.height * 0.5f;
            if (controller != null) return tr.TransformPoint(controller.center) - Vector3.up * controller.height * 0.5F;
            return tr.position;
        }

        public virtual void Update()
        {
            if (!canMove) return;
            Vector3 dir = CalculateVelocity(GetFeetPosition());
            RotateTowards(targetDirection);
            if (rvoController != null) rvoController.Move(dir);
            else if (controller != null) controller.SimpleMove(dir);
            else if (rigid != null) rigid.AddForce(dir);
            else tr.Translate(dir * Time.deltaTime, Space.World);
        }

        protected float XZSqrMagnitude(Vector3 a, Vector3 b)
        {
            float dx = b.x - a.x, dz = b.z - a.z;
            return dx * dx + dz * dz;
        }

        protected Vector3 CalculateVelocity(Vector3 currentPosition)
        {
            if (path == null || path.vectorPath == null || path.vectorPath.Count == 0) return Vector3.zero;
            List<Vector3> vPath = path.vectorPath;
            if (vPath.Count == 1) vPath.Insert(0, currentPosition);
            if (currentWaypointIndex >= vPath.Count) currentWaypointIndex = vPath.Count - 1;
            if (currentWaypointIndex <= 1) currentWaypointIndex = 1;
            while (currentWaypointIndex < vPath.Count - 1
                   && XZSqrMagnitude(vPath[currentWaypointIndex], currentPosition) < pickNextWaypointDist * pickNextWaypointDist)
            {
                lastFoundWaypointPosition = currentPosition;
                lastFoundWaypointTime = Time.time;
                currentWaypointIndex++;
            }
            Vector3 point = CalculateTargetPoint(currentPosition, vPath[currentWaypointIndex - 1], vPath[currentWaypointIndex]);
            Vector3 dir = point - currentPosition;
            dir.y = 0;
            float targetDist = dir.magnitude;
            // The library computes Mathf.Clamp01(targetDist / slowdownDistance) without this test.
            // Here a slowdownDistance of zero or less turns the slowdown off (factor 1).
            float slowdown = slowdownDistance > 0 ? Mathf.Clamp01(targetDist / slowdownDistance) : 1;
            targetDirection = dir;
            targetPoint = point;
            if (currentWaypointIndex == vPath.Count - 1 && targetDist <= endReachedDistance)
            {
                if (!targetReached) { targetReached = true; OnTargetReached(); }
                return Vector3.zero;
            }
            Vector3 forward = tr.forward;
            float dot = targetDist > 0 ? Vector3.Dot(dir / targetDist, forward) : 1;
            float sp = speed * Mathf.Max(dot, minMoveScale) * slowdown;
            if (Time.deltaTime > 0) sp = Mathf.Clamp(sp, 0, targetDist / (Time.deltaTime * 2));
            return forward * sp;
        }

        protected virtual void RotateTowards(Vector3 dir)
        {
            if (dir == Vector3.zero) return;
            Quaternion rot = tr.rotation;
            Quaternion toTarget = Quaternion.LookRotation(dir);
            rot = Quaternion.Slerp(rot, toTarget, turningSpeed * Time.deltaTime);
            Vector3 euler = rot.eulerAngles;
            euler.z = 0;
            euler.x = 0;
            tr.rotation = Quaternion.Euler(euler);
        }

        protected virtual Vector3 CalculateTargetPoint(Vector3 p, Vector3 a, Vector3 b)
        {
            a.y = p.y;
            b.y = p.y;
            float magn = (a - b).magnitude;
            if (magn == 0) return a;
            float closest = Mathf.Clamp01(VectorMath.ClosestPointOnLineFactor(a, b, p));
            Vector3 point = (b - a) * closest + a;
            float distance = (point - p).magnitude;
            float lookAhead = Mathf.Clamp(forwardLook - distance, 0.0F, forwardLook);
            float offset = Mathf.Clamp(lookAhead / magn + closest, 0.0F, 1.0F);
            return (b - a) * offset + a;
        }
    }
