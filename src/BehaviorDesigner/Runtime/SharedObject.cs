using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime {
    [System.Serializable]
    public class SharedObject : SharedVariable<UnityEngine.Object>
    {
        // Allow for explicit Unity Object conversions
        // ReSharper disable once SuspiciousTypeConversion.Global
        public static explicit operator SharedObject(UnityEngine.Object value) { return new SharedObject { mValue = value }; }

        public override string ToString() { return mValue == null ? "null" : mValue.name; }
    }
}
