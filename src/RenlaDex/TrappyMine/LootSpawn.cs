/*
 * Drops a random number of pooled loot objects at this object's position and puts each under the
 * game's container.
 */
using UnityEngine;

namespace RenlaDex.TrappyMine
{
	public class LootSpawn : MonoBehaviour
	{
		[SerializeField]
		private GameObject lootPrefab;
		[SerializeField]
		private int minSpawnCount = 1;
		[SerializeField]
		private int maxSpawnCount = 4;
	
	
		public void Spawn()
		{
			// Int Random.Range excludes its upper bound, so the defaults give 1 to 3 items and
			// maxSpawnCount itself is never drawn.
			int count = Random.Range(minSpawnCount, maxSpawnCount);
		
			for(int i = 0; i < count; ++i)
			{
				GameObject loot = ObjectPoolController.Instantiate(lootPrefab, transform.position, Quaternion.identity);
				GameController.AddToContainer(loot.transform);
			}
		}
	}
}
