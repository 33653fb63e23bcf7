/*
 * Shared variable holding a GameObject; conversion wraps it in a new instance, and ToString gives
 * its name, or "null" when unset or destroyed.
 */
using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime {
    [System.Serializable]
    public class SharedGameObject : SharedVariable<GameObject>
    {
        public static implicit operator SharedGameObject(GameObject value) { return new SharedGameObject { mValue = value }; }

        public override string ToString() { return mValue == null ? "null" : mValue.name; }
    }
}
