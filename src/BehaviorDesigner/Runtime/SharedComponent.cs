/*
 * Shared variable holding a Component; conversion wraps it in a new instance, and ToString gives
 * its name or "null".
 */
using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    [Serializable]
    public class SharedComponent : SharedVariable<Component>
    {
        public static implicit operator SharedComponent(Component value) { return new SharedComponent { mValue = value }; }
        public override string ToString() { return mValue == null ? "null" : mValue.name; }
    }
}
