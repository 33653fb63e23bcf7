// Stand-in for RootMotion.FinalIK (RootMotion's Final IK): src only imports the namespace; this marker type gives it a member.
namespace RootMotion.FinalIK
{
    public abstract class IK : UnityEngine.MonoBehaviour { }
}
