// Stand-in for Pathfinding.RVO (A* Pathfinding Project local avoidance): RVOController, IAgent, ObstacleVertex; agents move by their desired velocity (no avoidance solver).
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding.RVO
{
    /// <summary>
    /// Local avoidance is reduced to moving each enabled controller's agent by its desired
    /// velocity, capped at its max speed, once per frame hook. There are no neighbours, obstacles
    /// or collision solving as in the library's simulator. The controller then snaps the agent to
    /// the ground hit by a downward raycast and turns it towards its velocity.
    /// </summary>
    public class ObstacleVertex
    {
        public bool ignore;
        public Vector3 position;
        public Vector2 dir;
        public float height;
        public int layer = 1;
        public bool convex;
        public bool split;
        public ObstacleVertex next;
        public ObstacleVertex prev;
    }

    public interface IAgent
    {
        Vector3 InterpolatedPosition { get; }
        Vector3 Position { get; }
        Vector3 DesiredVelocity { get; set; }
        Vector3 Velocity { get; set; }
        bool Locked { get; set; }
        float Radius { get; set; }
        float Height { get; set; }
        float MaxSpeed { get; set; }
        int Layer { get; set; }
        List<ObstacleVertex> NeighbourObstacles { get; }
        void Teleport(Vector3 pos);
        void SetYPosition(float yCoordinate);
    }

    internal class Agent : IAgent
    {
        static readonly List<Agent> agents = new List<Agent>();
        static bool hooked;

        Vector3 position;
        public Vector3 InterpolatedPosition { get { return position; } }
        public Vector3 Position { get { return position; } }
        public Vector3 DesiredVelocity { get; set; }
        public Vector3 Velocity { get; set; }
        public bool Locked { get; set; }
        public float Radius { get; set; }
        public float Height { get; set; }
        public float MaxSpeed { get; set; }
        public int Layer { get; set; }
        public List<ObstacleVertex> NeighbourObstacles { get; private set; }

        public Agent(Vector3 pos) { position = pos; NeighbourObstacles = new List<ObstacleVertex>(); }
        public void Teleport(Vector3 pos) { position = pos; }
        public void SetYPosition(float y) { position.y = y; }

        internal static void Add(Agent a)
        {
            if (!hooked)
            {
                hooked = true;
                Engine.FrameHooks += StepAll;
                Engine.ResetHooks += () => agents.Clear();
            }
            if (!agents.Contains(a)) agents.Add(a);
        }

        internal static void Remove(Agent a) { agents.Remove(a); }

        static void StepAll()
        {
            float dt = Time.deltaTime;
            foreach (var a in agents)
            {
                Vector3 v = a.Locked ? Vector3.zero : a.DesiredVelocity;
                if (a.MaxSpeed > 0 && v.magnitude > a.MaxSpeed) v = v.normalized * a.MaxSpeed;
                a.Velocity = v;
                a.position += v * dt;
            }
        }
    }

    public class RVOController : MonoBehaviour
    {
        public float radius = 5;
        public float maxSpeed = 10;
        public float height = 1;
        public bool locked;
        public bool lockWhenNotMoving = true;
        /// <summary>
        /// agentTimeHorizon, obstacleTimeHorizon, neighbourDist, maxNeighbours, collidesWith,
        /// wallAvoidForce, wallAvoidFalloff, center and debug are never read in this stub, so
        /// changing them has no effect here.
        /// </summary>
        public float agentTimeHorizon = 2;
        public float obstacleTimeHorizon = 2;
        public float neighbourDist = 10;
        public int maxNeighbours = 10;
        public LayerMask mask = -1;
        public int layer = 1;
        public int collidesWith = -1;
        public float wallAvoidForce = 1;
        public float wallAvoidFalloff = 1;
        public Vector3 center;
        public bool enableRotation = true;
        public float rotationSpeed = 30;
        public bool debug;

        protected IAgent rvoAgent;
        protected Transform tr;
        protected Vector3 desiredVelocity;
        protected Vector3 lastPosition;
        protected float adjustedY = 0;

        public Vector3 position { get { return rvoAgent != null ? rvoAgent.InterpolatedPosition : transform.position; } }
        public Vector3 velocity { get { return rvoAgent != null ? rvoAgent.Velocity : Vector3.zero; } }

        public virtual void Awake() { tr = transform; }

        public void OnEnable()
        {
            if (tr == null) tr = transform;
            var agent = new Agent(tr.position);
            Agent.Add(agent);
            rvoAgent = agent;
            UpdateAgentProperties();
            lastPosition = tr.position;
            adjustedY = tr.position.y;
        }

        public void OnDisable()
        {
            var agent = rvoAgent as Agent;
            if (agent != null) Agent.Remove(agent);
            rvoAgent = null;
        }

        protected void UpdateAgentProperties()
        {
            rvoAgent.Radius = radius;
            rvoAgent.MaxSpeed = maxSpeed;
            rvoAgent.Height = height;
            rvoAgent.Locked = locked;
            rvoAgent.Layer = layer;
        }

        public void Move(Vector3 vel) { desiredVelocity = vel; }

        public void Teleport(Vector3 pos)
        {
            if (tr == null) tr = transform;
            tr.position = pos;
            lastPosition = pos;
            if (rvoAgent != null) rvoAgent.Teleport(pos);
        }

        public virtual void Update()
        {
            if (rvoAgent == null) return;
            if (lastPosition != tr.position) Teleport(tr.position);
            if (lockWhenNotMoving) locked = desiredVelocity == Vector3.zero;
            UpdateAgentProperties();
            Vector3 pos = rvoAgent.InterpolatedPosition;
            RaycastHit hit;
            if (mask != 0 && Physics.Raycast(pos + Vector3.up * height * 0.5f, Vector3.down, out hit, Mathf.Infinity, (int)mask))
            {
                adjustedY = hit.point.y;
                pos.y = adjustedY;
                rvoAgent.SetYPosition(adjustedY);
            }
            rvoAgent.DesiredVelocity = desiredVelocity;
            tr.position = pos;
            lastPosition = tr.position;
            Vector3 v = velocity;
            if (enableRotation && v != Vector3.zero)
                tr.rotation = Quaternion.Lerp(tr.rotation, Quaternion.LookRotation(v), Time.deltaTime * rotationSpeed * Mathf.Min(v.magnitude, 0.2f));
        }
    }
}
