using UnityEngine;
/// <summary>
/// Never proposed by the baked or suggest passes: both return null and no spawn type is accepted.
/// Placement only adjusts an object that is already spawned.
/// </summary>
public class SpawnableCBarrel : MonoBehaviour, ISpawnable
{
		public GameObject SpawnableType
	{get{return this.gameObject;}}
	public string SpawnID
	{get{return "Barrel Spawn";}}//i.e. id for normal spawns in level
	public bool AcceptableSpawntype (SpawnType type)
	{
		return false;
	}

	 
	/// <summary>
	/// Test the color at the Looper tool's baked ray.  True if match.
	/// </summary>
	public ValidSpawn BakedPlacementTest (Vector3 Position, RaycastHit Hit, LevelNode1 Node, Spawner1 spawn)
	{
		return null;
	}
	/// <summary>
	/// Called when the object is spawned successfully by geometry generation. Use PlacedByGeneration(VS) to customize the spawned object accordingly with scripting.
	/// </summary>
	public void PlacedByGeneration(ValidSpawn VS)
	{
		
		// Snaps to a floor within 2 units below the stored position, sits 2 units above the hit
		// and is parented to the hit object. Without a hit it stays put.
		Ray Floor = new Ray(VS.GetPositionInRoom(), Vector3.down);
		RaycastHit Hit;
		if(Physics.Raycast(Floor, out Hit, 2f, Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
		{
			transform.position = Hit.point + Vector3.up * 2;
            transform.SetParent(Hit.transform);
        }
	}
	/// <summary>
	/// Spawnables with this interface are spawned at runtime. This test happens to see 
	/// if we can still place the object where it was spawned in geometry gen last load.
	/// 
	/// THIS IS FALSE IF THE PLACEMENT TEST FORBIDS THIS CONTENT TO BE IN THIS ROOM.
	/// 
	/// IN SAID CASE, IT ABORTS/DESTROYS THE GAMEOBJECT.
	/// </summary>
	public bool RuntimeSpawnTest(ValidSpawn Spawn, GameObject G)
	{
		PointOctree<GameObject> BarrelRoomOctree = Spawn.Owner.myOctree;
		Vector3 Pos = Spawn.GetPositionInRoom();
		// Without a room octree the space check is skipped and the spawn is always kept.
		if(BarrelRoomOctree != null)
		{
			if(!Spawn.Owner.HasSufficientSpace(Pos, new System.Type[1]{typeof(SpawnableOre)}, new float[1]{10f}))
			{
				return false;
			}

		}
		return true;
	}
	public void StoreBakedData (System.Collections.Generic.List<ValidSpawn> Spawns)
	{
	}
	public ValidSpawn SuggestSpawn (System.Collections.Generic.List<RoomWithRelevantSpawner> RoomsAndSpawners)
	{
		return null;
	}
	
}
