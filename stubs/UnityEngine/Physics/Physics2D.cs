// Stand-in for the UnityEngine 2D physics (Unity engine): Physics2D queries, Rigidbody2D, Collider2D, BoxCollider2D, RaycastHit2D, Collision2D, tested on the x/y bounds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;
        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = Physics2DWorld.Cast(origin, Vector2.zero, direction, distance, layerMask);
            return hits.Count > 0 ? hits[0] : default(RaycastHit2D);
        }
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        { return Physics2DWorld.Cast(origin, Vector2.zero, direction, distance, layerMask).ToArray(); }
        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        { return PhysicsWorld.Fill(Physics2DWorld.Cast(origin, Vector2.zero, direction, distance, layerMask), results); }
        public static int BoxCastNonAlloc(Vector2 origin, Vector2 size, float angle, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            // The turned box is cast as the axis-aligned box around it, and each target is only
            // its x/y bounds, while Unity casts the turned box against the true shapes.
            Vector3 e = PhysicsWorld.RotatedExtents(new Vector3(size.x, size.y, 0f) * 0.5f, Quaternion.Euler(0f, 0f, angle));
            return PhysicsWorld.Fill(Physics2DWorld.Cast(origin, new Vector2(e.x, e.y), direction, distance, layerMask), results);
        }
        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers)
        {
            var found = new List<Collider2D>();
            foreach (var c in Physics2DWorld.Candidates(layerMask))
            {
                Bounds b = c.bounds;
                // This is the distance in x and y from the circle's centre to the nearest point of
                // the collider's bounds, so the circle is tested against that box and not against
                // the shape as in Unity.
                float dx = Math.Max(0f, Math.Max(b.min.x - point.x, point.x - b.max.x)), dy = Math.Max(0f, Math.Max(b.min.y - point.y, point.y - b.max.y));
                if (dx * dx + dy * dy <= radius * radius) found.Add(c);
            }
            return PhysicsWorld.Fill(found, results);
        }
    }

    public struct RaycastHit2D
    {
        internal Collider2D m_Collider;
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }
        public Collider2D collider { get { return m_Collider; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.m_Collider != null; }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float mass { get; set; } = 1f;
        public float gravityScale { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (isKinematic) return;
            // In Force mode the velocity changes at once by force times fixedDeltaTime divided by
            // mass, so the change can be read before any physics step, unlike Unity, which applies
            // the force in the next step.
            velocity += mode == ForceMode2D.Impulse ? force / mass : force * (Time.fixedDeltaTime / mass);
        }
        internal void Awake() { Physics2DWorld.Bodies.Add(this); }
        internal void OnDestroy() { Physics2DWorld.Bodies.Remove(this); }
    }

    public class Collider2D : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public Rigidbody2D attachedRigidbody { get { return gameObject == null ? null : GetComponentInParent<Rigidbody2D>(); } }
        public Bounds bounds { get { Vector2 e = LocalExtents(); return PhysicsWorld.WorldBox(this, ref m_Box, offset, new Vector3(e.x, e.y, 0f)); } }
        PhysicsWorld.BoxCache m_Box;
        internal virtual Vector2 LocalExtents() { return new Vector2(0.5f, 0.5f); }
        internal bool Usable { get { return this != null && enabled && gameObject != null && gameObject.activeInHierarchy; } }
        internal void Awake() { Physics2DWorld.Colliders.Add(this); }
        internal void OnDestroy() { Physics2DWorld.Colliders.Remove(this); }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal override Vector2 LocalExtents() { return size * 0.5f; }
    }

    public class Collision2D
    {
        internal Collider2D m_Collider;
        internal Vector2 m_RelativeVelocity;
        public Collider2D collider { get { return m_Collider; } }
        public GameObject gameObject { get { return m_Collider != null ? m_Collider.gameObject : null; } }
        public Vector2 relativeVelocity { get { return m_RelativeVelocity; } }
    }

    internal static class Physics2DWorld
    {
        internal static readonly HashSet<Collider2D> Colliders = new HashSet<Collider2D>();
        internal static readonly HashSet<Rigidbody2D> Bodies = new HashSet<Rigidbody2D>();
        static Dictionary<long, bool> s_Touching = new Dictionary<long, bool>();
        static Dictionary<long, Collider2D[]> s_Pairs = new Dictionary<long, Collider2D[]>();

        internal static void Reset() { Colliders.Clear(); Bodies.Clear(); s_Touching.Clear(); s_Pairs.Clear(); Physics2D.gravity = new Vector2(0f, -9.81f); }

        internal static List<Collider2D> Candidates(int mask)
        {
            var list = new List<Collider2D>();
            foreach (var c in Colliders) if (c.Usable && (mask & (1 << c.gameObject.layer)) != 0) list.Add(c);
            return list;
        }

        static bool Overlap(Bounds a, Bounds b, float slack)
        {
            return a.min.x < b.max.x + slack && b.min.x < a.max.x + slack && a.min.y < b.max.y + slack && b.min.y < a.max.y + slack;
        }

        // 2D casts also report the shapes they start in, at distance 0 (Unity's default queriesStartInColliders).
        internal static List<RaycastHit2D> Cast(Vector2 origin, Vector2 ext, Vector2 direction, float distance, int mask)
        {
            var hits = new List<RaycastHit2D>();
            if (direction.sqrMagnitude < 1e-12f) return hits;
            Vector2 d = direction.normalized;
            foreach (var c in Candidates(mask))
            {
                Bounds b = c.bounds;
                Vector3 g = new Vector3(ext.x, ext.y, 0f);
                float t; Vector3 n; bool inside;
                if (!PhysicsWorld.RayBox(origin, d, b.min - g, b.max + g, 2, out t, out n, out inside) || t > distance) continue;
                Vector3 p = b.ClosestPoint(origin + d * t);
                hits.Add(new RaycastHit2D { m_Collider = c, point = p, normal = n, distance = t });
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits;
        }

        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            var colliders = Candidates(-1);
            var before = new Dictionary<Rigidbody2D, Vector2>();
            foreach (var rb in new List<Rigidbody2D>(Bodies))
            {
                if (rb == null || !rb.gameObject.activeInHierarchy) continue;
                before[rb] = rb.velocity;
                // A kinematic body stops here and is not moved by its velocity, while in Unity a
                // kinematic Rigidbody2D does move by the velocity set on it.
                if (rb.isKinematic) continue;
                // No drag, rotation, friction or bounce is simulated here, unlike Unity: gravity
                // and velocity move the body, and each solid overlap is removed along the
                // shallowest of four directions.
                rb.velocity += Physics2D.gravity * (rb.gravityScale * dt);
                rb.transform.position += (Vector3)(rb.velocity * dt);
                foreach (var a in colliders)
                {
                    if (a.isTrigger || a.attachedRigidbody != rb) continue;
                    foreach (var b in colliders)
                    {
                        if (b.isTrigger || b.attachedRigidbody == rb) continue;
                        Bounds ba = a.bounds, bb = b.bounds;
                        if (!Overlap(ba, bb, 0f)) continue;
                        float right = bb.max.x - ba.min.x, left = ba.max.x - bb.min.x, up = bb.max.y - ba.min.y, down = ba.max.y - bb.min.y;
                        float m = Math.Min(Math.Min(right, left), Math.Min(up, down));
                        Vector2 n = m == up ? Vector2.up : m == down ? Vector2.down : m == right ? Vector2.right : Vector2.left;
                        rb.transform.position += (Vector3)(n * m);
                        float into = Vector2.Dot(rb.velocity, n);
                        if (into < 0f) rb.velocity -= n * into;
                    }
                }
            }

            var now = new Dictionary<long, bool>();
            var pairs = new Dictionary<long, Collider2D[]>();
            foreach (var a in colliders)
            {
                var ra = a.attachedRigidbody;
                if (ra == null) continue;
                foreach (var b in colliders)
                {
                    if (b == a || b.attachedRigidbody == ra) continue;
                    long key = PhysicsWorld.PairKey(a, b);
                    if (now.ContainsKey(key) || !Overlap(a.bounds, b.bounds, 0.01f)) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    var rb = b.attachedRigidbody;
                    if (!trigger && ra.isKinematic && (rb == null || rb.isKinematic)) continue;
                    now[key] = trigger; pairs[key] = new[] { a, b };
                }
            }
            var prevTouch = s_Touching; var prevPairs = s_Pairs;
            s_Touching = now; s_Pairs = pairs;
            foreach (var kv in now)
            {
                bool old;
                Send(pairs[kv.Key], kv.Value, prevTouch.TryGetValue(kv.Key, out old) && old == kv.Value ? "Stay" : "Enter", before);
            }
            foreach (var kv in prevTouch)
                if (!now.ContainsKey(kv.Key) && prevPairs[kv.Key][0] != null && prevPairs[kv.Key][1] != null) Send(prevPairs[kv.Key], kv.Value, "Exit", before);
        }

        static void Send(Collider2D[] p, bool trigger, string phase, Dictionary<Rigidbody2D, Vector2> before)
        {
            for (int i = 0; i < 2; i++)
            {
                Collider2D self = p[i], other = p[1 - i];
                if (self == null || self.gameObject == null) continue;
                object arg = other;
                if (!trigger)
                {
                    Vector2 vs = Vector2.zero, vo = Vector2.zero;
                    var rs = self.attachedRigidbody; var ro = other.attachedRigidbody;
                    if (rs != null && !before.TryGetValue(rs, out vs)) vs = rs.velocity;
                    if (ro != null && !before.TryGetValue(ro, out vo)) vo = ro.velocity;
                    arg = new Collision2D { m_Collider = other, m_RelativeVelocity = vs - vo };
                }
                string msg = (trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
                self.gameObject.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
                var rb = self.attachedRigidbody;
                if (rb != null && rb.gameObject != self.gameObject) rb.gameObject.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
