// Stand-in for UnityEngine.Collider, BoxCollider, SphereCollider, CapsuleCollider and MeshCollider (Unity engine): world bounds from their shape and transform.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody { get { return gameObject == null ? null : GetComponentInParent<Rigidbody>(); } }
        // This collider alone against a ray (ignores layers and triggers, as Unity's Collider.Raycast).
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            Bounds b = bounds;
            float t; Vector3 n; bool inside;
            if (!enabled || !PhysicsWorld.RayBox(ray.origin, ray.direction.normalized, b.min, b.max, 3, out t, out n, out inside) || inside || t > maxDistance) return false;
            hitInfo = new RaycastHit { m_Collider = this, point = ray.origin + ray.direction.normalized * t, normal = n, distance = t };
            return true;
        }
        public Bounds bounds { get { return WorldBounds(); } }
        // World bounds of the shape: its local box carried by the transform (a sphere or an upright capsule overrides it).
        internal virtual Bounds WorldBounds() { Vector3 c, e; LocalBox(out c, out e); return PhysicsWorld.WorldBox(this, ref m_Box, c, e); }
        PhysicsWorld.BoxCache m_Box;
        public Vector3 ClosestPoint(Vector3 position) { return bounds.ClosestPoint(position); }
        public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }

        // Box in the transform's local space (centre and half-size) that this shape occupies.
        internal virtual void LocalBox(out Vector3 center, out Vector3 extents) { center = Vector3.zero; extents = Vector3.one * 0.5f; }
        internal bool Usable { get { return this != null && enabled && gameObject != null && gameObject.activeInHierarchy; } }

        internal void Awake() { PhysicsWorld.Colliders.Add(this); }
        internal void OnDestroy() { PhysicsWorld.Colliders.Remove(this); }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        // A negative size works as its absolute value, as in Unity (which warns and forces the box positive).
        internal override void LocalBox(out Vector3 c, out Vector3 e) { c = center; e = new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z)) * 0.5f; }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override void LocalBox(out Vector3 c, out Vector3 e) { c = center; e = Vector3.one * radius; }
        // A sphere's bounds stay its radius however it is turned (scaled by the largest axis of its scale), as in Unity.
        internal override Bounds WorldBounds() { Vector3 s = transform.lossyScale; float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); return new Bounds(transform.TransformPoint(center), Vector3.one * 2f * r); }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
        internal override void LocalBox(out Vector3 c, out Vector3 e) { c = center; e = PhysicsWorld.CapsuleExtents(radius, height, direction); }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }
        internal override void LocalBox(out Vector3 c, out Vector3 e)
        {
            if (sharedMesh == null) { base.LocalBox(out c, out e); return; }
            Bounds b = sharedMesh.bounds;
            c = b.center; e = b.extents;
        }
    }
}
