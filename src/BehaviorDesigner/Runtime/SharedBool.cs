/*
 * Shared variable holding a bool; any bool converts implicitly into a new instance, and ToString
 * prints it.
 */
using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime {
    [System.Serializable]
    public class SharedBool : SharedVariable<bool>
    {
        public static implicit operator SharedBool(bool value) { return new SharedBool { mValue = value }; }

        public override string ToString() { return mValue.ToString(); }
    }
}
