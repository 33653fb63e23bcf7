/*
 * Shared variable holding a Unity Color; a Color converts implicitly into a new instance, and
 * ToString prints it.
 */
using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime {
    [System.Serializable]
    public class SharedColor : SharedVariable<Color>
    {
        public static implicit operator SharedColor(Color value) { return new SharedColor { mValue = value }; }

        public override string ToString() { return mValue.ToString(); }
    }
}
