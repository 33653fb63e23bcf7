using System;

namespace BehaviorDesigner.Runtime
{
    /// <summary>
    /// An external behavior stores a byte[] that represents a serialized behavior tree.
    /// </summary>
    [Serializable]
    public class ExternalBehaviorTree : ExternalBehavior
    {
    }
}
