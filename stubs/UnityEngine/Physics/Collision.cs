// Stand-in for UnityEngine.Collision and ContactPoint (Unity engine): what OnCollisionEnter/Stay/Exit receive.
namespace UnityEngine
{
    public class Collision
    {
        internal Collider m_Collider;
        internal Vector3 m_RelativeVelocity, m_Impulse;
        internal ContactPoint[] m_Contacts = new ContactPoint[0];

        public Collider collider { get { return m_Collider; } }
        public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
        public Transform transform { get { Rigidbody rb = rigidbody; return rb != null ? rb.transform : m_Collider != null ? m_Collider.transform : null; } }
        public GameObject gameObject { get { Transform t = transform; return t != null ? t.gameObject : null; } }
        public Vector3 relativeVelocity { get { return m_RelativeVelocity; } }
        public Vector3 impulse { get { return m_Impulse; } }
        public ContactPoint[] contacts { get { return (ContactPoint[])m_Contacts.Clone(); } }
    }

    /// <summary>
    /// Unlike Unity's ContactPoint, which also reports thisCollider and separation, this stub keeps
    /// only the other collider, the point and the normal.
    /// </summary>
    public struct ContactPoint
    {
        internal Collider m_Other;
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Collider otherCollider { get { return m_Other; } }
    }
}
