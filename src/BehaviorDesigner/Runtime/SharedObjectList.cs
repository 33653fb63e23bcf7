/*
 * Shared variable holding a list of Unity Objects; a list converts implicitly into a new instance
 * referencing it, and ToString reports the count, e.g. "2 Objects", or "null" when unset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BehaviorDesigner.Runtime {
    [System.Serializable]
    public class SharedObjectList : SharedVariable<List<UnityEngine.Object> >
    {
        public static implicit operator SharedObjectList(List<UnityEngine.Object> value) { return new SharedObjectList { mValue = value }; }

        public override string ToString() { return mValue == null ? "null" : mValue.Count.ToString() + " Objects"; }
    }
}
