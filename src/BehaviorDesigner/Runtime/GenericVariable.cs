using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime {
    [System.Serializable]
    public class GenericVariable
    {
        // The type of shared variable object.
        [SerializeField]
        public string type = "SharedString";
        // The shared variable object wrapper.
        [SerializeField]
        public SharedVariable value;
    }
}
