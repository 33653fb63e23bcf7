// Stand-in for PathologicalGames PoolManager (Path-o-logical Games): named SpawnPools that hand out and take back instances.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    /// <summary>
    /// Instances are made on demand and reused per prefab after Despawn, without the preloading,
    /// limits and culling of PoolManager's PrefabPools. Despawn destroys any instance this pool did
    /// not spawn.
    /// </summary>
    public static class PoolManager
    {
        public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();
    }

    public class SpawnPool : MonoBehaviour
    {
        public string poolName = "";
        readonly Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();
        readonly List<Transform> despawned = new List<Transform>();

        void Awake()
        {
            if (poolName == "") poolName = name.Replace("Pool", "");
            PoolManager.Pools[poolName] = this;
        }

        void OnDestroy() { if (PoolManager.Pools.TryGetValue(poolName, out var p) && p == this) PoolManager.Pools.Remove(poolName); }

        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
        {
            Transform inst = despawned.Find(t => t != null && prefabOf[t] == prefab);
            if (inst != null)
            {
                despawned.Remove(inst);
                inst.position = pos;
                inst.rotation = rot;
                inst.gameObject.SetActive(true);
            }
            else
            {
                inst = Instantiate(prefab, pos, rot);
                inst.parent = transform;
                prefabOf[inst] = prefab;
            }
            inst.gameObject.BroadcastMessage("OnSpawned", this, SendMessageOptions.DontRequireReceiver);
            return inst;
        }

        public Transform Spawn(Transform prefab) { return Spawn(prefab, Vector3.zero, Quaternion.identity); }

        public void Despawn(Transform instance)
        {
            if (!prefabOf.ContainsKey(instance)) { Destroy(instance.gameObject); return; }
            instance.gameObject.BroadcastMessage("OnDespawned", this, SendMessageOptions.DontRequireReceiver);
            instance.gameObject.SetActive(false);
            instance.parent = transform;
            despawned.Add(instance);
        }

        public bool IsSpawned(Transform instance) { return prefabOf.ContainsKey(instance) && !despawned.Contains(instance); }
    }
}
