using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// The baking half of Spawner1: sweeps the room's bounds on a grid and keeps every spot the
// spawnable accepts.
public partial class Spawner1
{
	/// <summary>
	/// Walks the room's bounds box in steps of Spacing (shifted by OffSet), fires each probe the
	/// spawnable accepts a surface for, and keeps the spots that pass its BakedPlacementTest, a
	/// spot at least StorageThreshold from the kept ones. Yields once per slice along x; the kept
	/// spots go to AllSpawns, the first sector list and the spawnable's StoreBakedData.
	/// </summary>
	protected IEnumerator BakingSpawns(bool ShowMyProgress)
	{
		ISpawnable spawnable = ObjectToSpawn == null ? null : ObjectToSpawn.GetComponent(typeof(ISpawnable)) as ISpawnable;
		BoxCollider box = MyNode == null ? null : MyNode.GetComponent<BoxCollider>();
		if (spawnable == null || box == null || Spacing <= 0)
			yield break;
		AllSpawns = new List<ValidSpawn>();
		// The spots keep their world rotation of the bake; GetRotationInRoom turns them on from this.
		MyNode.myInitialRot = MyNode.transform.rotation;
		List<SpawnProbe> probes = buildProbes();
		ProgressReporter progress = new ProgressReporter(this);
		Bounds bounds = box.bounds;
		for (float x = bounds.min.x + OffSet.x; x <= bounds.max.x; x += Spacing)
		{
			for (float y = bounds.min.y + OffSet.y; y <= bounds.max.y; y += Spacing)
			{
				for (float z = bounds.min.z + OffSet.z; z <= bounds.max.z; z += Spacing)
				{
					Vector3 point = new Vector3(x, y, z);
					foreach (SpawnProbe probe in probes)
					{
						RaycastHit hit;
						if (!probe.Fire(point, out hit, Spacing))
							continue;
						ValidSpawn spot = spawnable.BakedPlacementTest(point, hit, MyNode, this);
						if (spot != null && !AllSpawns.Exists(s => Vector3.Distance(s.GetPositionInRoom(), spot.GetPositionInRoom()) < StorageThreshold))
							AllSpawns.Add(spot);
					}
				}
			}
			progress.steps++;
			if (ShowMyProgress)
				Debug.Log(name + " baking " + Mathf.RoundToInt(progress.getProgress() * 100) + "%");
			yield return null;
		}
		spawnsBySector = new List<Serializable.SerializableList>();
		Serializable.SerializableList all = new Serializable.SerializableList();
		all.myList.AddRange(AllSpawns);
		spawnsBySector.Add(all);
		spawnable.StoreBakedData(AllSpawns);
	}
}
