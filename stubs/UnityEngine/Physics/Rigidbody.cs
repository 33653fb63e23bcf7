// Stand-in for UnityEngine.Rigidbody (Unity engine): a body moved by its velocity in the fixed step (see PhysicsWorld).
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        Vector3 m_Velocity, m_AngularVelocity;
        internal bool m_Sleeping;
        internal int m_StillSteps;

        public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; WakeIfMoving(); } }
        public Vector3 angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; WakeIfMoving(); } }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public bool detectCollisions { get; set; } = true;
        public float maxAngularVelocity { get; set; } = 7f;
        public RigidbodyConstraints constraints { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public Vector3 centerOfMass { get; set; }
        public Vector3 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }
        public bool freezeRotation
        {
            get { return (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation; }
            set { constraints = value ? constraints | RigidbodyConstraints.FreezeRotation : constraints & ~RigidbodyConstraints.FreezeRotation; }
        }
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        /// <summary>
        /// This moves the transform at once and only clears the sleep flag. In Unity, MovePosition
        /// moves the body during the next physics step instead.
        /// </summary>
        public void MovePosition(Vector3 position) { transform.position = position; m_Sleeping = false; }
        public void MoveRotation(Quaternion rot) { transform.rotation = rot; m_Sleeping = false; }
        public bool IsSleeping() { return m_Sleeping; }

        /// <summary>
        /// The volume used here is each collider's world bounds width times height times depth, so
        /// a sphere counts as its enclosing box. Unity uses the volume of the collider's actual
        /// shape.
        /// </summary>
        public void SetDensity(float density)
        {
            float volume = 0f;
            foreach (var c in GetComponentsInChildren<Collider>())
                if (c.attachedRigidbody == this && !c.isTrigger) { Vector3 s = c.bounds.size; volume += s.x * s.y * s.z; }
            if (volume > 0f) mass = density * volume;
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            float dt = Time.fixedDeltaTime;
            switch (mode)
            {
                case ForceMode.Force: m_Velocity += force * (dt / mass); break;
                case ForceMode.Acceleration: m_Velocity += force * dt; break;
                case ForceMode.Impulse: m_Velocity += force / mass; break;
                default: m_Velocity += force; break;
            }
            WakeIfMoving();
        }

        // Torque treats the body as a unit sphere of its mass (inertia = mass).
        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddForce(new Vector3(x, y, z), mode); }
        public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddTorque(new Vector3(x, y, z), mode); }
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            float dt = Time.fixedDeltaTime;
            switch (mode)
            {
                case ForceMode.Force: m_AngularVelocity += torque * (dt / mass); break;
                case ForceMode.Acceleration: m_AngularVelocity += torque * dt; break;
                case ForceMode.Impulse: m_AngularVelocity += torque / mass; break;
                default: m_AngularVelocity += torque; break;
            }
            WakeIfMoving();
        }
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { AddTorque(transform.TransformDirection(torque), mode); }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
        }

        // Force along the line from the explosion (moved down by upwardsModifier) to the body, fading linearly to nothing at radius.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 target = worldCenterOfMass;
            Vector3 from = explosionPosition - Vector3.up * upwardsModifier;
            float dist = Vector3.Distance(explosionPosition, target);
            if (explosionRadius > 0f && dist > explosionRadius) return;
            float scale = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
            Vector3 dir = target - from;
            dir = dir.sqrMagnitude < 1e-12f ? Vector3.up : dir.normalized;
            AddForce(dir * (explosionForce * scale), mode);
        }

        void WakeIfMoving() { if (m_Velocity.sqrMagnitude > 0f || m_AngularVelocity.sqrMagnitude > 0f) { m_Sleeping = false; m_StillSteps = 0; } }
        internal void SetVelocityRaw(Vector3 v, Vector3 w) { m_Velocity = v; m_AngularVelocity = w; }

        internal void Awake() { PhysicsWorld.Bodies.Add(this); }
        internal void OnDestroy() { PhysicsWorld.Bodies.Remove(this); }
    }
}
