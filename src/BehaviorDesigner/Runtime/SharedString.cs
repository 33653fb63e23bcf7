/*
 * Shared variable holding a string; a string converts implicitly into a new instance, and ToString
 * returns an empty string for null or empty values.
 */
using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime {
    [System.Serializable]
    public class SharedString : SharedVariable<string>
    {
        public static implicit operator SharedString(string value) { return new SharedString { mValue = value }; }

        public override string ToString() { return string.IsNullOrEmpty(mValue) ? string.Empty : mValue.ToString(); }
    }
}
