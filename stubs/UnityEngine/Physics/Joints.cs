// Stand-in for UnityEngine.Joint and its kinds (Unity engine): SpringJoint, CharacterJoint, FixedJoint, HingeJoint keep their settings.
namespace UnityEngine
{
    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
        public bool enableCollision { get; set; }
    }

    public class SpringJoint : Joint { }

    public class CharacterJoint : Joint { }
    public class FixedJoint : Joint { }
    public class HingeJoint : Joint { }
}
