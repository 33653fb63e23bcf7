/*
 * Lets Unity save a generic dictionary. Before serialization its entries are copied into two
 * parallel lists, and after deserialization the dictionary is rebuilt from those lists, so key i
 * always pairs with value i.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Serializable
{
    [System.Serializable]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
    {
        [SerializeField]
        private List<TKey> keys = new List<TKey>();

        [SerializeField]
        private List<TValue> values = new List<TValue>();

        public int keysCount { get { return keys.Count; } }

        public int valuesCount { get { return values.Count; } }

        public void OnBeforeSerialize()
        {
            keys.Clear();
            values.Clear();

            foreach (var Element in this)
            {
                keys.Add(Element.Key);
                values.Add(Element.Value);
            }
        }

        public void OnAfterDeserialize()
        {
            Clear();

            // The rebuild loops over keys, so values must hold at least as many entries, and a
            // repeated key makes Add throw.
            for (int ECounter = 0; ECounter < keys.Count; ++ECounter)
            {
                Add(keys[ECounter], values[ECounter]);
            }
        }
    }

    [System.Serializable]
    public class SerializableDictionaryLevelSectionSpawns : SerializableDictionary<LevelSection, SerializableList>
    {
    }

    [System.Serializable]
    public class SerializableList
    {
        public List<ValidSpawn> myList = new List<ValidSpawn>();
    }
}
