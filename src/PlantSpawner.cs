/*
 * A spawnable plant that accepts only ground spawn types. The baked test rejects hits where the
 * height-variance check fails, where a 1.5-radius sphere 1.7 above the hit overlaps any collider,
 * or where the hit material is not in MatsICanSpawnOn. Otherwise it yields a spawn 0.3 above the
 * hit with random yaw. At runtime, a spot needs World-layer geometry within 0.6 below it and
 * enough space from rocks and plants. Once placed, it activates an object picked by its
 * WeightedRandom, then sinks 0.42 and turns to a random yaw using the level generator's random
 * stream.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlantSpawner : MonoBehaviour, ISpawnable {

	public Material[] MatsICanSpawnOn;

	public GameObject SpawnableType {
		get {
			return gameObject;
		}
	}
	
	public string SpawnID {
		get {
			return gameObject.name;
		}
	}

	
	public bool AcceptableSpawntype(SpawnType type)
	{
		if(type == SpawnType.Ground)
			return true;
		
		return false;
	}
	
	public ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 Node, Spawner1 spawner)
	{
		var VS = new ValidSpawn(gameObject, Quaternion.Euler(0, 360 * Random.value, 0), Hit.point + new Vector3(0, 0.3f, 0), Node, spawner);
		if (Spawner1.DoesSurfaceBreakHeightVariance(Hit, Position, 1, 0.5f))
		{
			return null;
		}
		bool blocked = Physics.CheckSphere (Hit.point + new Vector3 (0f, 1.7f, 0), 1.5f);

		if (blocked)
			return null;

		if(!CanyonSpawnHelper.DoesRayHitUseMaterial(Hit, MatsICanSpawnOn))
			return null;

		return VS;
	}

	public void PlacedByGeneration(ValidSpawn VS)
	{
			GameObject G = (GameObject)GetComponent<WeightedRandom>().RandomObject(LevelGenManager.Random.NextDouble());
			G.SetActive(true);
		     transform.position += Vector3.down * 0.42f;
			transform.Rotate (new Vector3 (0, (float)(LevelGenManager.Random.NextDouble () * 360), 0));
	}
	
	public bool RuntimeSpawnTest(ValidSpawn Spawn, GameObject G)
	{
		PointOctree<GameObject> OT = Spawn.Owner.myOctree;
		Vector3 Pos = Spawn.GetPositionInRoom(G);
		Ray R = new Ray(Pos, Vector3.down);
		

		if(!Physics.Raycast(R, 0.6f, Strafe_Utils.OnlyTheseLayers(new int[]{ LayerNumber.World })))
		{
			return false;
		}
		
		// The type and distance arrays pair by index: RockSpawnable with 3, PlantSpawner with 5.
		// The check is skipped when the room has no octree.
		if(OT != null && !Spawn.Owner.HasSufficientSpace(Pos, new System.Type[]{ typeof(RockSpawnable), typeof(PlantSpawner) }, new float[]{ 3, 5 }))
		{
			return false;
		}
		return true;
	}
	
	public void StoreBakedData(List<ValidSpawn> Spawns)
	{
		
	}
	
	public ValidSpawn SuggestSpawn(List<RoomWithRelevantSpawner> RoomsAndSpawners)
	{
		return null;
	}
}
