/*
 * Shared variable holding a Transform; conversion wraps it in a new instance, and ToString gives
 * its name, or "null" when unset or destroyed.
 */
using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime {
    [System.Serializable]
    public class SharedTransform : SharedVariable<Transform>
    {
        public static implicit operator SharedTransform(Transform value) { return new SharedTransform { mValue = value }; }

        public override string ToString() { return mValue == null ? "null" : mValue.name; }
    }
}
