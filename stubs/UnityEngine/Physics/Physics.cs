// Stand-in for UnityEngine.Physics (Unity engine): queries tested against the enabled colliders' world bounds.
namespace UnityEngine
{
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;
        const float Inf = float.PositiveInfinity;
        const QueryTriggerInteraction Global = QueryTriggerInteraction.UseGlobal;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        public static float defaultContactOffset { get; set; } = 0.01f;
        public static bool queriesHitTriggers { get; set; } = true;

        /// <summary>
        /// Rays here hit each collider's axis-aligned world bounds, not its shape, so a sphere, a
        /// capsule or a turned box is hit at the box around it, while Unity tests the real shapes;
        /// only a ray against a non-convex MeshCollider that has a mesh tests its triangles.
        /// </summary>
        static System.Collections.Generic.List<RaycastHit> RayHits(Vector3 o, Vector3 d, float max, int mask, QueryTriggerInteraction q) { return PhysicsWorld.Sweep(o, d, Vector3.zero, max, mask, q, false); }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        { RaycastHit h; return Raycast(origin, direction, out h, maxDistance, layerMask, queryTriggerInteraction); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        { return PhysicsWorld.First(RayHits(origin, direction, maxDistance, layerMask, queryTriggerInteraction), out hitInfo); }
        public static bool Raycast(Ray ray, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        { RaycastHit h; return Raycast(ray.origin, ray.direction, out h, maxDistance, layerMask, queryTriggerInteraction); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        { return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction); }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        { return RayHits(origin, direction, maxDistance, layerMask, queryTriggerInteraction).ToArray(); }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        { return RaycastAll(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction); }
        /// <summary>
        /// The filled hits come nearest first here, while Unity's RaycastNonAlloc promises no
        /// order.
        /// </summary>
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        { return PhysicsWorld.Fill(RayHits(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction), results); }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        { RaycastHit h; return Linecast(start, end, out h, layerMask, queryTriggerInteraction); }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        { return Raycast(start, end - start, out hitInfo, Vector3.Distance(start, end), layerMask, queryTriggerInteraction); }

        /// <summary>
        /// A sphere cast here sweeps a box of half-size r on every axis, so it finds things that
        /// only the corners of that box reach, while Unity sweeps a true sphere.
        /// </summary>
        static System.Collections.Generic.List<RaycastHit> Sphere(Vector3 o, float r, Vector3 d, float max, int mask, QueryTriggerInteraction q, bool all)
        { return PhysicsWorld.Sweep(o, d, Vector3.one * r, max, mask, q, all); }
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        { return PhysicsWorld.First(Sphere(origin, radius, direction, maxDistance, layerMask, queryTriggerInteraction, false), out hitInfo); }
        public static bool SphereCast(Ray ray, float radius, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        { RaycastHit h; return SphereCast(ray.origin, radius, ray.direction, out h, maxDistance, layerMask, queryTriggerInteraction); }
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        { return SphereCast(ray.origin, radius, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction); }
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        { return Sphere(origin, radius, direction, maxDistance, layerMask, queryTriggerInteraction, true).ToArray(); }
        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        { return SphereCastAll(ray.origin, radius, ray.direction, maxDistance, layerMask, queryTriggerInteraction); }

        // A capsule sweeps as the box around it.
        static System.Collections.Generic.List<RaycastHit> Capsule(Vector3 p1, Vector3 p2, float r, Vector3 d, float max, int mask, QueryTriggerInteraction q, bool all)
        {
            Vector3 half = new Vector3(System.Math.Abs(p2.x - p1.x), System.Math.Abs(p2.y - p1.y), System.Math.Abs(p2.z - p1.z)) * 0.5f + Vector3.one * r;
            return PhysicsWorld.Sweep((p1 + p2) * 0.5f, d, half, max, mask, q, all);
        }
        public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        { RaycastHit h; return CapsuleCast(point1, point2, radius, direction, out h, maxDistance, layerMask, queryTriggerInteraction); }
        public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        { return PhysicsWorld.First(Capsule(point1, point2, radius, direction, maxDistance, layerMask, queryTriggerInteraction, false), out hitInfo); }
        public static RaycastHit[] CapsuleCastAll(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        { return Capsule(point1, point2, radius, direction, maxDistance, layerMask, queryTriggerInteraction, true).ToArray(); }

        /// <summary>
        /// The sphere is compared with each collider's world bounds, so a collider counts when its
        /// box reaches the sphere even if its shape does not, unlike Unity.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        { return PhysicsWorld.OverlapSphere(position, radius, layerMask, queryTriggerInteraction).ToArray(); }
        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        { return PhysicsWorld.Fill(PhysicsWorld.OverlapSphere(position, radius, layerMask, queryTriggerInteraction), results); }
        public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results)
        { return OverlapBoxNonAlloc(center, halfExtents, results, Quaternion.identity); }
        /// <summary>
        /// A turned query box is replaced here by the axis-aligned box around it, while Unity tests
        /// the turned box itself.
        /// </summary>
        public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results, Quaternion orientation, int mask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        { return PhysicsWorld.Fill(PhysicsWorld.OverlapBox(center, halfExtents, orientation, mask, queryTriggerInteraction), results); }
        public static int OverlapCapsuleNonAlloc(Vector3 point0, Vector3 point1, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        { return PhysicsWorld.Fill(PhysicsWorld.OverlapCapsule(point0, point1, radius, layerMask, queryTriggerInteraction), results); }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        { return PhysicsWorld.OverlapSphere(position, radius, layerMask, queryTriggerInteraction).Count > 0; }
        public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global)
        { return PhysicsWorld.OverlapCapsule(start, end, radius, layerMask, queryTriggerInteraction).Count > 0; }

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (collider1 == null || collider2 == null) return;
            long key = PhysicsWorld.PairKey(collider1, collider2);
            if (ignore) PhysicsWorld.IgnoredPairs.Add(key); else PhysicsWorld.IgnoredPairs.Remove(key);
        }
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            PhysicsWorld.IgnoredLayers[layer1 & 31, layer2 & 31] = ignore;
            PhysicsWorld.IgnoredLayers[layer2 & 31, layer1 & 31] = ignore;
        }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return PhysicsWorld.IgnoredLayers[layer1 & 31, layer2 & 31]; }
    }
}
