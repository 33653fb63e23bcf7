/*
 * Shared variable holding a list of GameObjects; a list converts implicitly into a new instance
 * referencing that same list, and ToString reports its count, e.g. "3 GameObjects", or "null".
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BehaviorDesigner.Runtime {
    [System.Serializable]
    public class SharedGameObjectList : SharedVariable<List<GameObject> >
    {
        public static implicit operator SharedGameObjectList(List<GameObject> value) { return new SharedGameObjectList { mValue = value }; }

        public override string ToString() { return mValue == null ? "null" : mValue.Count + " GameObjects"; }
    }
}
