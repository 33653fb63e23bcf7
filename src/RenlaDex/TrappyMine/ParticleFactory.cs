/*
 * Spawns pooled explosion effects from a static call: the first use finds and caches the scene's
 * factory, and each explosion takes a random prefab and a random whole-degree z rotation and is
 * put under the factory. With no factory in the scene nothing happens.
 */
using UnityEngine;
using UnityEngine.Events;

namespace RenlaDex.TrappyMine
{
	public class ParticleFactory : MonoBehaviour
	{
		private static ParticleFactory instance;
		private static Vector3 randomRotation = Vector3.zero;

		[SerializeField]
		private GameObject[] explosionPrefabs;

		public static ParticleFactory Instance
		{
			get
			{
				if(instance == null)
					instance = FindObjectOfType<ParticleFactory>();
			
				return instance;
			}
		}

	
		public static void Explosion(Vector3 position)
		{
			if(Instance != null)
			{
				randomRotation.z = Random.Range(0, 360);
				GameObject obj = ObjectPoolController.Instantiate(instance.explosionPrefabs[Random.Range(0,instance.explosionPrefabs.Length)], position, Quaternion.Euler(randomRotation));
				obj.transform.SetParent(instance.transform);
			}
		}
	}
}
