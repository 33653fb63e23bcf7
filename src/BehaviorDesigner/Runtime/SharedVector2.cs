/*
 * Shared variable holding a Vector2; a Vector2 converts implicitly into a new instance, and
 * ToString prints it.
 */
using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime {
    [System.Serializable]
    public class SharedVector2 : SharedVariable<Vector2>
    {
        public static implicit operator SharedVector2(Vector2 value) { return new SharedVector2 { mValue = value }; }

        public override string ToString() { return mValue.ToString(); }
    }
}
