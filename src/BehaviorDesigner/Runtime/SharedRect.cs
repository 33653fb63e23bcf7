/*
 * Shared variable holding a Rect; a Rect converts implicitly into a new instance, and ToString
 * prints it.
 */
using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime {
    [System.Serializable]
    public class SharedRect : SharedVariable<Rect>
    {
        public static implicit operator SharedRect(Rect value) { return new SharedRect { mValue = value }; }

        public override string ToString() { return mValue.ToString(); }
    }
}
