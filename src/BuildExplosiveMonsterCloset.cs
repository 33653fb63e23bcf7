using UnityEngine;
using System;
using System.Linq;
using Random = UnityEngine.Random;

[ExecuteInEditMode]

public class BuildExplosiveMonsterCloset : MonoBehaviour {

	public bool Perform, PerformAll;

	public void Update()
	{
		if (Perform)
		{
			Perform = false;
			BuildExplosiveMonsterClosetOnGO(gameObject);
		}

		if (PerformAll)
		{
			PerformAll = false;
			var allGameObjects = GameObject.FindObjectsOfType<GameObject>();
			foreach(var go in allGameObjects)
			{
				// Matches any object whose name contains "monster" in any case, and skips
				// objects that already have the component.
				if (go.name.ToLower().Contains("monster") && go.GetComponent<MonsterClosetCanyon>() == null)
				{
					BuildExplosiveMonsterClosetOnGO(go);
				}
			}
		}

	}

	public static void BuildExplosiveMonsterClosetOnGO(GameObject go)
	{
		go.AddComponent<MonsterClosetCanyon>();
	}
}
