// Stand-in for UnityEngine.RaycastHit (Unity engine): what a physics query found.
namespace UnityEngine
{
    public struct RaycastHit
    {
        internal Collider m_Collider;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Vector3 barycentricCoordinate { get; set; }
        public Collider collider { get { return m_Collider; } }
        public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
        public Transform transform
        {
            get
            {
                Rigidbody rb = rigidbody;
                return rb != null ? rb.transform : m_Collider != null ? m_Collider.transform : null;
            }
        }
        // Queries test bounds, never a mesh's triangles: Unity answers -1 and zero coordinates then.
        public int triangleIndex { get { return -1; } }
        public Vector2 textureCoord2 { get { return Vector2.zero; } }
    }
}
