/*
 * Tells the spawner where a fire may go. It accepts only ground spawns that pass the height
 * variance test and have clear space above. At run time it needs a room whose nodeClass is
 * NodeClass.C, and, when the room has an octree, the owner's HasSufficientSpace check for
 * ComplexFire with 10 must also pass. The baked data, placement and suggestion hooks do nothing.
 */
using UnityEngine;

public class ComplexFire : MonoBehaviour , ISpawnable {

	public GameObject SpawnableType {
		get {return gameObject;}
	}
	public string SpawnID {
		get{return "Standard-Biped";}
	}
	
	public bool AcceptableSpawntype (SpawnType type) {
		if(type != SpawnType.Ground)
			return false;
		return true;
	}
	
	public ValidSpawn BakedPlacementTest (Vector3 Position, RaycastHit Hit, LevelNode1 owner, Spawner1 Spawner) {
		if (Spawner1.DoesSurfaceBreakHeightVariance(Hit, Position, 1, 0.5f))
			return null;
		// Any collider inside a 1.5 radius sphere centred 1.7 above the hit rejects the spot. An
		// accepted fire sits 0.3 above the hit with a random yaw.
		bool result = Physics.CheckSphere (Hit.point + new Vector3(0, 1.7f, 0), 1.5f);
		if (result)
			return null;
		return new ValidSpawn (this.gameObject, Quaternion.Euler (0, 360*Random.value, 0), Hit.point + new Vector3(0, 0.3f, 0), owner, Spawner);
	}
	
	public bool RuntimeSpawnTest (ValidSpawn Spawn, GameObject G) {
		if (Spawn.Owner.nodeClass != LevelNode1.NodeClass.C)
		    return false;
		PointOctree<GameObject> myPoints = Spawn.Owner.myOctree;
		Vector3 Pos = Spawn.GetPositionInRoom(G);
		// The space check is skipped when the room has no octree.
		if (myPoints != null && !Spawn.Owner.HasSufficientSpace(Pos, new System.Type[]{typeof(ComplexFire)}, new float[]{10}))
			return false;
		return true;
	}
	
	public void StoreBakedData (System.Collections.Generic.List<ValidSpawn> spawns) {
		return;
	}
	
	public void PlacedByGeneration (ValidSpawn VS) {
		return;
	}
	
	public ValidSpawn SuggestSpawn (System.Collections.Generic.List<RoomWithRelevantSpawner> RoomsAndSpawners) {
		return null;
	}
}
