// Stand-in for UnityEngine.Joint and its kinds (Unity engine): SpringJoint, CharacterJoint, FixedJoint, HingeJoint keep their settings.
namespace UnityEngine
{
    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
        public float breakForce { get; set; } = float.PositiveInfinity;
        public float breakTorque { get; set; } = float.PositiveInfinity;
        public bool enableCollision { get; set; }
        public Vector3 anchor { get; set; }
        public Vector3 connectedAnchor { get; set; }
        public Vector3 axis { get; set; } = Vector3.right;
    }

    public class SpringJoint : Joint
    {
        public float spring { get; set; } = 10f;
        public float damper { get; set; } = 0.2f;
        public float minDistance { get; set; }
        public float maxDistance { get; set; }
    }

    public class CharacterJoint : Joint { }
    public class FixedJoint : Joint { }
    public class HingeJoint : Joint { }
}
