/*
 * Shared variable holding a Quaternion; a Quaternion converts implicitly into a new instance, and
 * ToString prints its components.
 */
using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime {
    [System.Serializable]
    public class SharedQuaternion : SharedVariable<Quaternion>
    {
        public static implicit operator SharedQuaternion(Quaternion value) { return new SharedQuaternion { mValue = value }; }

        public override string ToString() { return mValue.ToString(); }
    }
}
