// Stand-in for ClockStone ObjectPoolController: hands out plain instances (no pooling, so every object gets a fresh Awake/Start) and destroys what is given back.
using UnityEngine;

public static class ObjectPoolController
{
	public static Transform ObjectPoolContainer;

	public static GameObject Instantiate(GameObject prefab)
	{
		return InstantiateWithoutPool(prefab);
	}

	public static GameObject Instantiate(GameObject prefab, Vector3 position, Quaternion quaternion)
	{
		return InstantiateWithoutPool(prefab, position, quaternion);
	}

	public static GameObject InstantiateWithoutPool(GameObject prefab)
	{
		return Object.Instantiate(prefab);
	}

	public static GameObject InstantiateWithoutPool(GameObject prefab, Vector3 position, Quaternion quaternion)
	{
		return Object.Instantiate(prefab, position, quaternion);
	}

	public static void Destroy(GameObject obj)
	{
		Object.Destroy(obj);
	}
}
