using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the level generator asks of anything it can place: which surfaces it accepts, where it fits when a
/// level is baked, whether it still fits at run time, and what it keeps of the baked spots.
/// </summary>
public interface ISpawnable
{
	GameObject SpawnableType { get; }
	string SpawnID { get; }
	bool AcceptableSpawntype(SpawnType type);
	ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 Node, Spawner1 Spawner);
	bool RuntimeSpawnTest(ValidSpawn Spawn, GameObject G);
	void StoreBakedData(List<ValidSpawn> spawns);
	void PlacedByGeneration(ValidSpawn VS);
	ValidSpawn SuggestSpawn(List<RoomWithRelevantSpawner> RoomsAndSpawners);
}
