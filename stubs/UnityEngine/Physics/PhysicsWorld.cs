// Stand-in for Unity's physics scene (Unity engine): the collider registry, bounds-based queries and the fixed-step simulation with its trigger/collision messages.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class PhysicsWorld
    {
        internal static readonly HashSet<Collider> Colliders = new HashSet<Collider>();
        internal static readonly HashSet<Rigidbody> Bodies = new HashSet<Rigidbody>();
        internal static readonly HashSet<long> IgnoredPairs = new HashSet<long>();
        internal static readonly bool[,] IgnoredLayers = new bool[32, 32];
        static Dictionary<long, Contact> s_Touching = new Dictionary<long, Contact>();

        class Contact { public Collider a, b; public bool trigger; public Vector3 impulse; }

        [ModuleInitializer]
        internal static void Register()
        {
            Engine.FixedStepHooks += Step;
            Engine.ResetHooks += Reset;
            Engine.FixedStepHooks += Physics2DWorld.Step;
            Engine.ResetHooks += Physics2DWorld.Reset;
            Engine.PrimitiveCreated += AddPrimitiveCollider;
        }

        // Unity's primitives come with their collider: Plane and Quad get a thin box here, as their meshes are flat.
        static void AddPrimitiveCollider(GameObject go, PrimitiveType type)
        {
            switch (type)
            {
                case PrimitiveType.Sphere: go.AddComponent<SphereCollider>(); break;
                case PrimitiveType.Capsule: case PrimitiveType.Cylinder: go.AddComponent<CapsuleCollider>(); break;
                case PrimitiveType.Cube: go.AddComponent<BoxCollider>(); break;
                // Unity gives Plane and Quad a MeshCollider, but here they get a box with no
                // thickness: 10 by 0 by 10 for Plane, and 1 by 1 by 0 in the default case.
                case PrimitiveType.Plane: go.AddComponent<BoxCollider>().size = new Vector3(10f, 0f, 10f); break;
                default: go.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 0f); break;
            }
        }

        static void Reset()
        {
            Colliders.Clear(); Bodies.Clear(); IgnoredPairs.Clear(); s_Touching.Clear();
            Array.Clear(IgnoredLayers, 0, IgnoredLayers.Length);
            Physics.gravity = new Vector3(0f, -9.81f, 0f);
            Physics.queriesHitTriggers = true;
        }

        internal static long PairKey(Object a, Object b)
        {
            long x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? (x << 32) ^ (uint)y : (y << 32) ^ (uint)x;
        }

        // ---- geometry ----
        internal static float Axis(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }
        internal static Vector3 Unit(int i, float s) { return i == 0 ? new Vector3(s, 0, 0) : i == 1 ? new Vector3(0, s, 0) : new Vector3(0, 0, s); }

        // World bounds are kept per shape and reused while its local box and transform chain hold the same values.
        internal sealed class BoxCache { public Component owner; public Transform[] chain = new Transform[0]; public float[] values = new float[0]; public Bounds result; }

        static bool Same(float[] v, ref int k, float x) { bool same = v[k] == x; v[k++] = x; return same; }

        internal static Bounds WorldBox(Component owner, ref BoxCache cache, Vector3 c, Vector3 e)
        {
            if (cache == null || cache.owner != (object)owner) cache = new BoxCache { owner = owner };
            Transform t = owner.transform;
            int depth = 0;
            for (var p = t; p != null; p = p.m_Parent) depth++;
            bool same = cache.chain.Length == depth;
            if (!same) { cache.chain = new Transform[depth]; cache.values = new float[6 + depth * 10]; }
            float[] v = cache.values;
            int k = 0, i = 0;
            same &= Same(v, ref k, c.x) & Same(v, ref k, c.y) & Same(v, ref k, c.z) & Same(v, ref k, e.x) & Same(v, ref k, e.y) & Same(v, ref k, e.z);
            for (var p = t; p != null; p = p.m_Parent, i++)
            {
                if (cache.chain[i] != (object)p) { cache.chain[i] = p; same = false; }
                Vector3 a = p.m_LocalPosition, s = p.m_LocalScale; Quaternion q = p.m_LocalRotation;
                same &= Same(v, ref k, a.x) & Same(v, ref k, a.y) & Same(v, ref k, a.z) & Same(v, ref k, s.x) & Same(v, ref k, s.y) & Same(v, ref k, s.z)
                    & Same(v, ref k, q.x) & Same(v, ref k, q.y) & Same(v, ref k, q.z) & Same(v, ref k, q.w);
            }
            if (same) return cache.result;
            Matrix4x4 m = t.localToWorldMatrix;
            Vector3 we = new Vector3(
                Math.Abs(m.m00) * e.x + Math.Abs(m.m01) * e.y + Math.Abs(m.m02) * e.z,
                Math.Abs(m.m10) * e.x + Math.Abs(m.m11) * e.y + Math.Abs(m.m12) * e.z,
                Math.Abs(m.m20) * e.x + Math.Abs(m.m21) * e.y + Math.Abs(m.m22) * e.z);
            cache.result = new Bounds(m.MultiplyPoint3x4(c), we * 2f);
            return cache.result;
        }

        internal static Vector3 CapsuleExtents(float radius, float height, int direction)
        {
            float h = Math.Max(height * 0.5f, radius);
            return new Vector3(direction == 0 ? h : radius, direction == 1 ? h : radius, direction == 2 ? h : radius);
        }

        // Half-size of the axis-aligned box around a box of half-size h turned by q.
        internal static Vector3 RotatedExtents(Vector3 h, Quaternion q)
        {
            Vector3 a = q * new Vector3(h.x, 0, 0), b = q * new Vector3(0, h.y, 0), c = q * new Vector3(0, 0, h.z);
            return new Vector3(Math.Abs(a.x) + Math.Abs(b.x) + Math.Abs(c.x), Math.Abs(a.y) + Math.Abs(b.y) + Math.Abs(c.y), Math.Abs(a.z) + Math.Abs(b.z) + Math.Abs(c.z));
        }

        // Slab test of a ray (d normalized) against a box; t is where it enters (0 when it starts inside), n the face normal there.
        internal static bool RayBox(Vector3 o, Vector3 d, Vector3 min, Vector3 max, int axes, out float t, out Vector3 n, out bool inside)
        {
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = -1; float sign = 0f;
            t = 0f; n = Vector3.zero; inside = false;
            for (int i = 0; i < axes; i++)
            {
                float oi = Axis(o, i), di = Axis(d, i), lo = Axis(min, i), hi = Axis(max, i);
                if (Math.Abs(di) < 1e-9f) { if (oi < lo || oi > hi) return false; continue; }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di, s = -1f;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; s = 1f; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (tmax < 0f) return false;
            inside = tmin <= 0f;
            t = Math.Max(tmin, 0f);
            n = axis >= 0 && !inside ? Unit(axis, sign) : -d;
            return true;
        }

        internal static Bounds Grow(Bounds b, Vector3 ext) { return new Bounds(b.center, b.size + ext * 2f); }

        // ---- queries ----
        internal static bool Accepts(Collider c, int mask, QueryTriggerInteraction q)
        {
            if (!c.Usable || (mask & (1 << c.gameObject.layer)) == 0) return false;
            if (!c.isTrigger) return true;
            return q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && Physics.queriesHitTriggers);
        }

        // Read as the queries go (none of them adds or removes a collider on the way): no list of every collider per query.
        internal static IEnumerable<Collider> Candidates(int mask, QueryTriggerInteraction q)
        {
            foreach (var c in Colliders) if (Accepts(c, mask, q)) yield return c;
        }

        // Moves a box of half-size ext from o along dir; a plain ray when ext is zero. Shapes already overlapping at the
        // start are skipped, or kept at distance 0 when keepStartOverlaps (as the *All casts do).
        internal static List<RaycastHit> Sweep(Vector3 o, Vector3 dir, Vector3 ext, float maxDistance, int mask, QueryTriggerInteraction q, bool keepStartOverlaps)
        {
            var hits = new List<RaycastHit>();
            if (dir.sqrMagnitude < 1e-12f) return hits;
            Vector3 d = dir.normalized;
            bool ray = ext == Vector3.zero;
            foreach (var c in Candidates(mask, q))
            {
                Bounds b = c.bounds, g = ray ? b : Grow(b, ext);
                float t; Vector3 n; bool inside;
                if (!RayBox(o, d, g.min, g.max, 3, out t, out n, out inside) || t > maxDistance) continue;
                if (inside && (ray || !keepStartOverlaps)) continue;
                var mc = c as MeshCollider;
                // Only plain rays test the triangles here, while sphere, capsule and overlap
                // queries still meet a non-convex mesh collider's bounds box, unlike Unity.
                if (ray && mc != null && !mc.convex && mc.sharedMesh != null)
                {
                    RaycastHit th;
                    if (RayMesh(mc, o, d, maxDistance, out th)) hits.Add(th);
                    continue;
                }
                Vector3 p = ray ? o + d * t : b.ClosestPoint(inside ? o : o + d * t);
                hits.Add(new RaycastHit { m_Collider = c, point = p, normal = n, distance = t });
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits;
        }

        // A ray against a (non-convex) mesh collider's triangles, front faces only (as Unity's default): the nearest, with its index, barycentric and UVs.
        static bool RayMesh(MeshCollider mc, Vector3 o, Vector3 d, float maxDistance, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            Mesh m = mc.sharedMesh;
            Vector3[] v = m.vertices; int[] tri = m.triangles; Vector2[] uv = m.uv, uv2 = m.uv2;
            Transform tr = mc.transform;
            float best = maxDistance; bool found = false;
            Vector3 ls = tr.lossyScale;
            bool mirrored = ls.x * ls.y * ls.z < 0f;   // a mirrored mesh keeps its outward faces (its winding turns with it)
            for (int i = 0; i + 2 < tri.Length; i += 3)
            {
                Vector3 a = tr.TransformPoint(v[tri[i]]), e1 = tr.TransformPoint(v[tri[i + 1]]) - a, e2 = tr.TransformPoint(v[tri[i + 2]]) - a;
                Vector3 pv = Vector3.Cross(d, e2);
                float det = Vector3.Dot(e1, pv);
                if (Mathf.Abs(det) < 1e-9f) continue;
                Vector3 s = o - a;
                float u = Vector3.Dot(s, pv) / det;
                if (u < 0 || u > 1) continue;
                Vector3 q = Vector3.Cross(s, e1);
                float w = Vector3.Dot(d, q) / det, t = Vector3.Dot(e2, q) / det;
                if (w < 0 || u + w > 1 || t < 0 || t > best) continue;
                Vector3 n = Vector3.Cross(e1, e2).normalized;
                if (mirrored) n = -n;
                if (Vector3.Dot(n, d) > 0) continue;
                best = t; found = true;
                Vector3 bary = new Vector3(1 - u - w, u, w);
                hit = new RaycastHit { m_Collider = mc, point = o + d * t, normal = n, distance = t, barycentricCoordinate = bary, m_Face1 = i / 3 + 1 };
                if (uv.Length == v.Length) hit.m_UV = uv[tri[i]] * bary.x + uv[tri[i + 1]] * bary.y + uv[tri[i + 2]] * bary.z;
                if (uv2.Length == v.Length) hit.m_UV2 = uv2[tri[i]] * bary.x + uv2[tri[i + 1]] * bary.y + uv2[tri[i + 2]] * bary.z;
            }
            return found;
        }

        internal static bool First(List<RaycastHit> hits, out RaycastHit hit)
        {
            hit = hits.Count > 0 ? hits[0] : default(RaycastHit);
            return hits.Count > 0;
        }

        internal static int Fill<T>(List<T> found, T[] results)
        {
            int n = Math.Min(found.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = found[i];
            return n;
        }

        internal static List<Collider> OverlapSphere(Vector3 p, float r, int mask, QueryTriggerInteraction q)
        {
            var list = new List<Collider>();
            foreach (var c in Candidates(mask, q)) if (c.bounds.SqrDistance(p) <= r * r) list.Add(c);
            return list;
        }

        internal static List<Collider> OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion q, int mask, QueryTriggerInteraction qti)
        {
            var box = new Bounds(center, RotatedExtents(halfExtents, q) * 2f);
            var list = new List<Collider>();
            foreach (var c in Candidates(mask, qti)) if (c.bounds.Intersects(box)) list.Add(c);
            return list;
        }

        internal static List<Collider> OverlapCapsule(Vector3 p0, Vector3 p1, float r, int mask, QueryTriggerInteraction q)
        {
            var list = new List<Collider>();
            Vector3 seg = p1 - p0; float len = seg.magnitude;
            Vector3 d = len > 1e-6f ? seg / len : Vector3.up;
            foreach (var c in Candidates(mask, q))
            {
                Bounds b = c.bounds;
                if (b.SqrDistance(p0) <= r * r) { list.Add(c); continue; }
                Bounds g = Grow(b, Vector3.one * r);
                float t; Vector3 n; bool inside;
                if (len > 1e-6f && RayBox(p0, d, g.min, g.max, 3, out t, out n, out inside) && t <= len) list.Add(c);
            }
            return list;
        }

        // ---- simulation ----
        internal static bool Ignored(Collider a, Collider b)
        {
            return IgnoredPairs.Contains(PairKey(a, b)) || IgnoredLayers[a.gameObject.layer & 31, b.gameObject.layer & 31];
        }

        static bool Detects(Collider c)
        {
            if (!c.Usable) return false;
            var rb = c.attachedRigidbody;
            if (rb != null && !rb.detectCollisions) return false;
            var cc = c as CharacterController;
            return cc == null || cc.detectCollisions;
        }

        static bool Dynamic(Rigidbody rb) { return rb != null && !rb.isKinematic; }

        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            var colliders = new List<Collider>();
            foreach (var c in Colliders) if (Detects(c)) colliders.Add(c);
            var bodies = new List<Rigidbody>();
            foreach (var rb in Bodies) if (rb != null && rb.gameObject.activeInHierarchy) bodies.Add(rb);
            var before = new Dictionary<Rigidbody, Vector3>();
            var impulses = new Dictionary<long, Vector3>();

            foreach (var rb in bodies)
            {
                before[rb] = rb.velocity;
                if (rb.isKinematic || rb.m_Sleeping) continue;
                Vector3 from = rb.transform.position;
                Integrate(rb, dt);
                Resolve(rb, rb.transform.position - from, colliders, impulses);
            }

            // Who touches whom now: pairs where one side is a rigidbody's or a character controller's collider.
            var now = new Dictionary<long, Contact>();
            var touched = new HashSet<Rigidbody>();
            foreach (var a in colliders)
            {
                var ra = a.attachedRigidbody;
                if (ra == null && !(a is CharacterController)) continue;
                Bounds ba = Grow(a.bounds, Vector3.one * Physics.defaultContactOffset);
                foreach (var b in colliders)
                {
                    if (b == a) continue;
                    var rbb = b.attachedRigidbody;
                    if (ra != null && rbb == ra) continue;
                    long key = PairKey(a, b);
                    if (now.ContainsKey(key) || Ignored(a, b) || !ba.Intersects(b.bounds)) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger)
                    {
                        if (ra != null) touched.Add(ra);
                        if (rbb != null) touched.Add(rbb);
                        if (!Dynamic(ra) && !Dynamic(rbb)) continue;
                    }
                    Vector3 imp; impulses.TryGetValue(key, out imp);
                    now[key] = new Contact { a = a, b = b, trigger = trigger, impulse = imp };
                }
            }

            foreach (var rb in bodies) UpdateSleep(rb, touched.Contains(rb));

            var previous = s_Touching;
            s_Touching = now;
            foreach (var kv in now)
            {
                Contact old;
                bool stay = previous.TryGetValue(kv.Key, out old) && old.trigger == kv.Value.trigger;
                // Stay is sent every step here even for sleeping bodies, while Unity sends no
                // collision Stay event for a sleeping Rigidbody.
                Send(kv.Value, stay ? "Stay" : "Enter", before);
            }
            foreach (var kv in previous)
                if (!now.ContainsKey(kv.Key) && kv.Value.a != null && kv.Value.b != null) Send(kv.Value, "Exit", before);
        }

        static void Integrate(Rigidbody rb, float dt)
        {
            Vector3 v = rb.velocity, w = rb.angularVelocity;
            if (rb.useGravity) v += Physics.gravity * dt;
            v *= 1f / (1f + rb.drag * dt);
            w *= 1f / (1f + rb.angularDrag * dt);
            var k = rb.constraints;
            if ((k & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
            if ((k & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
            if ((k & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
            if ((k & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0f;
            if ((k & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0f;
            if ((k & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0f;
            if (w.magnitude > rb.maxAngularVelocity) w = w.normalized * rb.maxAngularVelocity;
            rb.SetVelocityRaw(v, w);
            Transform t = rb.transform;
            t.position += v * dt;
            float angle = w.magnitude * dt * Mathf.Rad2Deg;
            if (angle > 0f) t.rotation = Quaternion.AngleAxis(angle, w.normalized) * t.rotation;
        }

        // A dynamic body's solid colliders are pushed out of other solid colliders, back to the face they entered by in
        // this step's move (a move that crossed a collider whole counts too), else along the shallowest axis, and lose
        // the part of their velocity that goes into them.
        static void Resolve(Rigidbody rb, Vector3 moved, List<Collider> colliders, Dictionary<long, Vector3> impulses)
        {
            float step = moved.magnitude;
            foreach (var a in colliders)
            {
                if (a.isTrigger || a.attachedRigidbody != rb) continue;
                foreach (var b in colliders)
                {
                    if (b.isTrigger || b == a || b.attachedRigidbody == rb || Ignored(a, b)) continue;
                    Bounds ba = a.bounds, bb = b.bounds;
                    int axis = -1; float depth = float.MaxValue, sign = 0f;
                    Bounds g = Grow(bb, Vector3.Max(ba.extents - Vector3.one * Physics.defaultContactOffset, Vector3.zero));   // a touch at the start is no entry
                    float t; Vector3 n; bool inside;
                    if (step > 1e-6f && RayBox(ba.center - moved, moved / step, g.min, g.max, 3, out t, out n, out inside) && !inside && t <= step)
                    {
                        axis = Axis(n, 0) != 0f ? 0 : Axis(n, 1) != 0f ? 1 : 2;
                        sign = Axis(n, axis);
                        depth = sign > 0f ? Axis(bb.max, axis) - Axis(ba.min, axis) : Axis(ba.max, axis) - Axis(bb.min, axis);
                    }
                    else
                    {
                        if (!ba.Intersects(bb)) continue;
                        for (int i = 0; i < 3; i++)
                        {
                            float up = Axis(bb.max, i) - Axis(ba.min, i), down = Axis(ba.max, i) - Axis(bb.min, i);
                            if (up < depth) { depth = up; axis = i; sign = 1f; }
                            if (down < depth) { depth = down; axis = i; sign = -1f; }
                        }
                    }
                    if (depth <= 0f) continue;
                    Vector3 push = Unit(axis, sign);
                    rb.transform.position += push * depth;
                    // Only this body is moved and slowed: the other collider's rigidbody, even a
                    // dynamic one, keeps its position and velocity, so bodies do not push one
                    // another, and contact brings no friction, bounce or spin as it does in Unity.
                    Vector3 v = rb.velocity;
                    float into = Vector3.Dot(v, push);
                    if (into < 0f)
                    {
                        rb.SetVelocityRaw(v - push * into, rb.angularVelocity);
                        long key = PairKey(a, b);
                        Vector3 prev; impulses.TryGetValue(key, out prev);
                        impulses[key] = prev - push * (into * rb.mass);
                    }
                }
            }
        }

        static void UpdateSleep(Rigidbody rb, bool touching)
        {
            if (rb.isKinematic) return;
            if (rb.m_Sleeping) { if (!touching) { rb.m_Sleeping = false; rb.m_StillSteps = 0; } return; }
            // A body sleeps here only after 10 steps in a row of touching a solid with both speeds
            // under 0.1 per second, so a body with no contact never sleeps, while Unity puts a
            // body to sleep when its mass-normalized kinetic energy falls below sleepThreshold.
            bool still = touching && rb.velocity.sqrMagnitude < 0.01f && rb.angularVelocity.sqrMagnitude < 0.01f;
            rb.m_StillSteps = still ? rb.m_StillSteps + 1 : 0;
            if (rb.m_StillSteps >= 10) { rb.m_Sleeping = true; rb.SetVelocityRaw(Vector3.zero, Vector3.zero); }
        }

        static void Send(Contact c, string phase, Dictionary<Rigidbody, Vector3> before)
        {
            if (c.trigger) { Tell(c.a, c.b, "OnTrigger" + phase, c.b); Tell(c.b, c.a, "OnTrigger" + phase, c.a); return; }
            Tell(c.a, c.b, "OnCollision" + phase, MakeCollision(c.a, c.b, c.impulse, phase, before));
            Tell(c.b, c.a, "OnCollision" + phase, MakeCollision(c.b, c.a, c.impulse, phase, before));
        }

        // The message goes to the collider's object and, when it differs, to its rigidbody's object.
        static void Tell(Collider self, Collider other, string message, object arg)
        {
            if (self == null || self.gameObject == null) return;
            self.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            var rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        static Collision MakeCollision(Collider self, Collider other, Vector3 impulse, string phase, Dictionary<Rigidbody, Vector3> before)
        {
            Vector3 vs = Vector3.zero, vo = Vector3.zero;
            var rs = self.attachedRigidbody; var ro = other.attachedRigidbody;
            if (rs != null && !before.TryGetValue(rs, out vs)) vs = rs.velocity;
            if (ro != null && !before.TryGetValue(ro, out vo)) vo = ro.velocity;
            var col = new Collision { m_Collider = other, m_RelativeVelocity = vs - vo, m_Impulse = impulse };
            if (phase == "Exit") return col;
            Bounds a = self.bounds, b = other.bounds;
            Vector3 lo = Vector3.Max(a.min, b.min), hi = Vector3.Min(a.max, b.max);
            int axis = 0; float least = float.MaxValue;
            for (int i = 0; i < 3; i++) { float o = Axis(hi, i) - Axis(lo, i); if (o < least) { least = o; axis = i; } }
            float s = Axis(a.center, axis) >= Axis(b.center, axis) ? 1f : -1f;
            // A single contact is made up here: the middle of the overlap of both bounds, with a
            // normal along the axis of least overlap pointing toward self, while Unity reports the
            // real contact points of the shapes.
            col.m_Contacts = new[] { new ContactPoint { m_Other = other, point = (lo + hi) * 0.5f, normal = Unit(axis, s) } };
            return col;
        }
    }
}
