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
        // Set when a ray hits a mesh collider's triangle; other hits answer -1 and zero coordinates, as Unity does.
        internal int m_Face1;
        internal Vector2 m_UV, m_UV2;
        public int triangleIndex { get { return m_Face1 - 1; } }
        public Vector2 textureCoord { get { return m_UV; } }
        public Vector2 textureCoord2 { get { return m_UV2; } }
    }
}
