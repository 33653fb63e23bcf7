/*
 * Shared variable holding a list of Transforms; a list converts implicitly into a new instance
 * referencing it, and ToString reports the count, e.g. "4 Transforms", or "null".
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BehaviorDesigner.Runtime {
    [System.Serializable]
    public class SharedTransformList : SharedVariable<List<Transform> >
    {
        public static implicit operator SharedTransformList(List<Transform> value) { return new SharedTransformList { mValue = value }; }

        public override string ToString() { return mValue == null ? "null" : mValue.Count + " Transforms"; }
    }
}
