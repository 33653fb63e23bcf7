using UnityEngine;
using System.Collections.Generic;


public class Smoke : MonoBehaviour, ISpawnable {
	public GameObject WallBurn;
	#region Spawnable Interface
	public GameObject SpawnableType{
		get{
			return gameObject;
		}
	}
	
	public string SpawnID{
		get{
			return gameObject.name;
		}
	}
	
	public bool AcceptableSpawntype(SpawnType type){
		// Only walls and ground accept smoke.
		if(SpawnType.Wall == type || SpawnType.Ground == type)
			return true;
		return false;
	}
	
	public ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 Node, Spawner1 Spawner){
		Vector3 HitDir = (Hit.point - Position).normalized;
		SpawnType hitType = Spawner1.ConvertToSpawnType(HitDir);
	
		// Rejected where the surface is too uneven within a 1 unit tolerance.
		if(Spawner1.DoesSurfaceBreakHeightVariance(Hit, Position, 1f))
		{
			return null;
		}

		// Needs a clear 1 unit sphere just off the surface.
		if (Physics.CheckSphere (Hit.point + (Hit.normal * 1.01f), 1f)) 
		{
			return null;
		}
		if(SpawnType.Wall == hitType)
		{
			Ray r = new Ray(Hit.point + (Hit.normal * .1f), Vector3.down);
			RaycastHit rh;
			// Wall spots need ground between 1 and 30 below and a ceiling between 5 and 30 above;
			// no hit either way rejects the spot.
			if(Physics.Raycast(r, out rh, 30f))
			{
				if (rh.distance < 1)
					return null;
			}
			else 
				return null;

			r = new Ray(Hit.point + (Hit.normal * .1f), Vector3.up);
			if(Physics.Raycast(r, out rh, 30f))
			{
				if (rh.distance < 5)
					return null;
			}
			else
				return null;




		}else{
			// Ground spots are rejected when a PainTouch trigger sits there, checked from 2 units
			// up over 10 units down.
			Ray r = new Ray(Hit.point + Hit.normal + (Vector3.up*2f), Vector3.down);
			RaycastHit rh;
			if(Physics.Raycast(r, out rh, 10f, Strafe_Utils.AllLayersExcept(), QueryTriggerInteraction.Collide) && rh.collider.isTrigger && rh.collider.GetComponent<PainTouch>() != null){
				return null;
			}
		}
		Quaternion rotationQuaternion = Quaternion.LookRotation(Hit.normal);

		return new ValidSpawn(gameObject, rotationQuaternion, Hit.point, Node, Spawner);
}
	
	/***
	 * 
	 * 
	 * If there are additional Tests that need to be run at runtime to ensure that the spawn has the right positioning use "RuntimeSpawnTest"
	 * This assumes that both (box) collier checks and the baked raycasts are successfull
	 * and passes only the obj instance and the valid spawn to also be used for additional checks
	 * Returns True if it is valid, false if not
	 * 
	 */
	
	public bool RuntimeSpawnTest(ValidSpawn Spawn, GameObject G){
		// Casts back into the surface from 0.1 out; a hit within 0.5, skipping hostiles, parents
		// the smoke to that collider so it moves with it.
		Vector3 dir = Spawn.GetRotationInRoom()*Vector3.forward;
		Vector3 pos = Spawn.GetPositionInRoom(G);
		Ray r = new Ray(pos + (dir * .1f), -dir);
		RaycastHit rh;
		if (Physics.Raycast(r, out rh, 0.5f, Strafe_Utils.AllLayersExcept(StrafeLayerMask.Hostile, StrafeLayerMask.HostileFlying)))
		{
			G.transform.parent = rh.collider.transform;
			return true;
		}
		else
		{
			return false;
		}
	}
	
	/***
	 * 
	 * If additional baked data needs to be stored (like specific LOS or Normal spots) use "StoreBakedData".
	 * This will send along all of the successfull ValidSpawns to be stored and used by the level
	 * based on the information from the Node.
	 * 
	 */
	public void StoreBakedData(List<ValidSpawn> spawns){}
	
	/***
	 * The Following method is called when the Item is placed by the system
	 * This method is called every time any instance of this object is created by generation
	 * Use this to set values needed from LevelGen() here
	 * This is the recommended way of setting other compponents and gameObjects that need to be set.
	 * 
	 * "VS" is the ValidSpawn based on the matching criteria
	 * 
	 */
	
	public void PlacedByGeneration(ValidSpawn VS)
	{
		// Tilts 90 degrees so up is along the placed normal, for the surface ray below.
		transform.rotation = transform.rotation * Quaternion.AngleAxis(90f, Vector3.right);
		Ray r = new Ray(transform.position + transform.up*.2f, -transform.up);
		RaycastHit rh;
		if (Physics.Raycast(r, out rh, 0.7f, Strafe_Utils.OnlyTheseLayers(StrafeLayerMask.FullEnvironment))){
			// Smoke is removed when no environment surface lies within 0.7 or it is too uneven
			// (1.3 tolerance).
			if(Spawner1.DoesSurfaceBreakHeightVariance(rh, r.origin, 1.3f)){
				Destroy(gameObject);
				return;
			}
			Quaternion rotationQuaternion = Quaternion.LookRotation(rh.normal);
			// Random spin about the normal varies the burn mark.
			rotationQuaternion *= Quaternion.AngleAxis(Random.value * 360f, Vector3.forward);

			// Lifted 0.05 off the surface and parented to it, keeping world pose.
			GameObject burnWall = (GameObject)Instantiate(WallBurn, rh.point + (rh.normal*.05f), rotationQuaternion);
			burnWall.transform.localScale = Vector3.one * 5;
			burnWall.transform.SetParent(rh.transform, true);
		}else{
			Destroy(gameObject);
		}
	}
	
	//If this spawnable type has a way to suggest a specfic spot within a room that should have priority over random spawning, assuming all baked/runtime
	//spawn tests , use the following.
	//
	//Spawner (Rooms) are listed in this list
	//
	
	public ValidSpawn SuggestSpawn(List<RoomWithRelevantSpawner> RoomsAndSpawners){
		// No preferred spot; random spawning always applies.
		return null;
	}
	#endregion

}
