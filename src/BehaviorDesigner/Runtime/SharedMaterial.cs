/*
 * Shared variable holding a Material; conversion wraps it in a new instance, and ToString uses the
 * material's own ToString, or "null" when unset.
 */
using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime {
    [System.Serializable]
    public class SharedMaterial : SharedVariable<Material>
    {
        public static implicit operator SharedMaterial(Material value) { return new SharedMaterial { mValue = value }; }
        public override string ToString() { return mValue == null ? "null" : mValue.ToString(); }
    }
}
