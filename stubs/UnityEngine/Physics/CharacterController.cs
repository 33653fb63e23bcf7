// Stand-in for UnityEngine.CharacterController and ControllerColliderHit (Unity engine): Move slides the upright capsule's box along other colliders' bounds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class CharacterController : Collider
    {
        Vector3 m_Velocity;
        float m_FallSpeed;
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public float slopeLimit { get; set; } = 45f;
        public float stepOffset { get; set; } = 0.3f;
        public float skinWidth { get; set; } = 0.08f;
        public bool detectCollisions { get; set; } = true;
        public bool enableOverlapRecovery { get; set; } = true;
        public bool isGrounded { get; private set; }
        public CollisionFlags collisionFlags { get; private set; }
        public Vector3 velocity { get { return m_Velocity; } }

        internal override void LocalBox(out Vector3 c, out Vector3 e) { c = center; e = PhysicsWorld.CapsuleExtents(radius, height, 1); }
        // The capsule stands upright along world Y however the object turns (its radius scaled by the wider of x and z,
        // its height by y), as Unity's controller does, so turning never grows its box.
        internal override Bounds WorldBounds()
        {
            Vector3 s = transform.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.z));
            return new Bounds(transform.TransformPoint(center), PhysicsWorld.CapsuleExtents(r, height * Mathf.Abs(s.y), 1) * 2f);
        }

        public bool SimpleMove(Vector3 speed)
        {
            float dt = Time.deltaTime;
            m_FallSpeed = isGrounded ? 0f : m_FallSpeed + Physics.gravity.y * dt;
            Move(new Vector3(speed.x, m_FallSpeed, speed.z) * dt);
            return isGrounded;
        }

        const float Eps = 1e-4f;

        // Moves along x, z, then y; each axis stops at the first solid collider in the way (climbing it when its
        // top is within stepOffset of the feet), and reports the blocked sides.
        public CollisionFlags Move(Vector3 motion)
        {
            Vector3 start = transform.position;
            var flags = CollisionFlags.None;
            var hits = new List<ControllerColliderHit>();
            var others = new List<Collider>();
            foreach (var c in PhysicsWorld.Colliders)
                if (c != this && c.Usable && !c.isTrigger && !c.transform.IsChildOf(transform) && !PhysicsWorld.Ignored(this, c)) others.Add(c);

            foreach (int axis in new[] { 0, 2, 1 })
            {
                float amount = PhysicsWorld.Axis(motion, axis);
                if (amount == 0f) continue;
                Bounds me = bounds;
                Collider blocker = null;
                float allowed = amount;
                foreach (var other in others)
                {
                    Bounds b = other.bounds;
                    if (Overlaps(me, b, -1)) continue;
                    if (!Overlaps(me, b, axis)) continue;
                    float gap = amount > 0f ? PhysicsWorld.Axis(b.min, axis) - PhysicsWorld.Axis(me.max, axis) : PhysicsWorld.Axis(b.max, axis) - PhysicsWorld.Axis(me.min, axis);
                    if (gap * Math.Sign(amount) < -Eps || Math.Abs(gap) > Math.Abs(allowed)) continue;
                    if (axis != 1 && isGrounded && b.max.y - me.min.y <= stepOffset)
                    {
                        transform.position += Vector3.up * (b.max.y - me.min.y + Eps);
                        continue;
                    }
                    // stops a hair short of the blocker (a contact offset), so a cast from the resting controller still finds it
                    allowed = gap - Math.Sign(amount) * Eps; blocker = other;
                }
                transform.position += PhysicsWorld.Unit(axis, allowed);
                if (blocker != null)
                {
                    flags |= axis != 1 ? CollisionFlags.Sides : amount < 0f ? CollisionFlags.Below : CollisionFlags.Above;
                    Vector3 n = PhysicsWorld.Unit(axis, -Math.Sign(amount));
                    Bounds now = bounds;
                    hits.Add(new ControllerColliderHit
                    {
                        controller = this, collider = blocker, normal = n,
                        point = blocker.bounds.ClosestPoint(now.center - n * PhysicsWorld.Axis(now.extents, axis)),
                        moveDirection = motion.normalized, moveLength = motion.magnitude
                    });
                }
            }

            collisionFlags = flags;
            isGrounded = (flags & CollisionFlags.Below) != 0;
            float dt = Time.deltaTime;
            m_Velocity = dt > 0f ? (transform.position - start) / dt : Vector3.zero;
            foreach (var h in hits) gameObject.SendMessage("OnControllerColliderHit", h, SendMessageOptions.DontRequireReceiver);
            return flags;
        }

        // Whether two boxes overlap (with a tolerance) on every axis but skip (-1: on all three).
        static bool Overlaps(Bounds a, Bounds b, int skip)
        {
            for (int i = 0; i < 3; i++)
            {
                if (i == skip) continue;
                if (PhysicsWorld.Axis(a.max, i) <= PhysicsWorld.Axis(b.min, i) + Eps || PhysicsWorld.Axis(b.max, i) <= PhysicsWorld.Axis(a.min, i) + Eps) return false;
            }
            return true;
        }
    }

    public class ControllerColliderHit
    {
        public CharacterController controller { get; internal set; }
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Vector3 moveDirection { get; internal set; }
        public float moveLength { get; internal set; }
    }
}
