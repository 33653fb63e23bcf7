/*
 * Shared variable holding a Vector4; a Vector4 converts implicitly into a new instance, and
 * ToString prints it.
 */
using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime {
    [System.Serializable]
    public class SharedVector4 : SharedVariable<Vector4>
    {
        public static implicit operator SharedVector4(Vector4 value) { return new SharedVector4 { mValue = value }; }

        public override string ToString() { return mValue.ToString(); }
    }
}
