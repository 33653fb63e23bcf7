/*
 * Shared variable holding a Vector3; a Vector3 converts implicitly into a new instance, and
 * ToString prints it.
 */
using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime {
    [System.Serializable]
    public class SharedVector3 : SharedVariable<Vector3>
    {
        public static implicit operator SharedVector3(Vector3 value) { return new SharedVector3 { mValue = value }; }

        public override string ToString() { return mValue.ToString(); }
    }
}
