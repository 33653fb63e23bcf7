/*
 * Decides where a floor fire can be placed during level generation. It accepts only wall spawn
 * points and puts the fire on the floor at the foot of the wall, facing away from it. The other
 * ISpawnable members return fixed answers or do nothing.
 */
using UnityEngine;

public class FloorFire : MonoBehaviour, ISpawnable {
	#region ISpawnable implementation
	public GameObject SpawnableType {
		get {
			return this.gameObject;
		}
	}
	public bool AcceptableSpawntype (SpawnType type)
	{
		if (type == SpawnType.Wall) return true;
		return false;
	}
	void OnDrawGizmos() {
	}

	public ValidSpawn BakedPlacementTest (Vector3 Position, RaycastHit Hit, LevelNode1 Node, Spawner1 Spawner)
	{
		Vector3 position = Vector3.zero;
		// Looks for floor within 2 units below a point half a unit out from the wall hit; the fire
		// goes 0.2 back toward the wall from that floor point.
		Ray RelevantTest = new Ray(Hit.point + Hit.normal*0.5f, Vector3.down);
		RaycastHit relevanthit;
		if (Physics.Raycast(RelevantTest, out relevanthit, 2))
		{
			Vector3 temp = relevanthit.point;
			relevanthit.point = relevanthit.point + Hit.normal*2.4f;
			relevanthit.point = temp;
			
			position = relevanthit.point - Hit.normal*0.2f;
			
		}
		else return null;
		// From 2.5 above that spot and 0.3 out, a 1-unit ray toward the wall (from Position to the
		// hit) must reach a wall that passes the height variance test.
		Ray moveTest = new Ray(position + Vector3.up*2.5f + Hit.normal*0.3f, (Hit.point - Position).normalized);
		RaycastHit hit;
		if (Physics.Raycast(moveTest, out hit, 1))
		{
			if (Spawner1.DoesSurfaceBreakHeightVariance(hit, moveTest.origin, 2.3f, 0.3f)) return null;
			// Rejects the spot when a capsule of radius 0.5, 0.65 out and 1.1 up and running 3
			// units to each side along the wall, touches anything.
			if (Physics.CheckCapsule(position
				+ hit.normal*0.65f
				+ Vector3.up*1.1f
				+ Quaternion.AngleAxis(90, Vector3.up)*hit.normal*3,
				position
				+ hit.normal*0.65f
				+ Vector3.up*1.1f
				+ Quaternion.AngleAxis(-90, Vector3.up)*hit.normal*3,
				0.5f))
			{
				return null;
			}
			// A downward probe that includes triggers rejects the spot when the first thing below
			// is a trigger carrying PainTouch.
			Ray voidTest = new Ray(position + hit.normal*0.65f + Vector3.up*3, Vector3.down);
			RaycastHit tester;
			if (Physics.Raycast(voidTest, out tester, 10, Strafe_Utils.AllLayersExcept(), QueryTriggerInteraction.Collide))
			{
				if (tester.collider.isTrigger){
					if (tester.collider.GetComponent<PainTouch>() != null) return null;
				}
			}
			// Faces along the wall normal, with world up as up.
			return new ValidSpawn(gameObject, Quaternion.LookRotation(hit.normal, Vector3.up), position, Node, Spawner);
		}
		
		return null;
	}

	public bool RuntimeSpawnTest (ValidSpawn Spawn, GameObject G)
	{
		return true;
	}
	
	public void StoreBakedData (System.Collections.Generic.List<ValidSpawn> spawns)
	{
	}
	
	public void PlacedByGeneration (ValidSpawn VS)
	{
	}

	public ValidSpawn SuggestSpawn (System.Collections.Generic.List<RoomWithRelevantSpawner> RoomsAndSpawners)
	{
		return null;
	}

	public string SpawnID {
		get {
			return this.gameObject.name;
		}
	}
	#endregion
}
