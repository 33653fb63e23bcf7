/*
 * Places this scientist variant in room corners when spawns are baked. At runtime it rejects a
 * spawn when the owning node reports too little space near listed enemy types. GetCorner moves a
 * point to one unit from walls on one side along X and one side along Z. It then filters that
 * point by free space, ground below and any PainTouch trigger above.
 */
using UnityEngine;

public class ScientistCoward_Controller : Scientist_Controller {

	public override string SpawnID {
		get {
			return "Barrel Spawn Toxic";
		}
	}

	public override ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 owner, Spawner1 Spawner)
	{
		return GetCorner (Position, Hit, owner, Spawner);
	}

	public override bool RuntimeSpawnTest(ValidSpawn Spawn, GameObject G)
	{
		var tree = Spawn.Owner.myOctree;

		var origPos = G.transform.position;
		var Pos = Spawn.GetPositionInRoom (G);
		// Each type pairs with the radius at the same index, e.g. Glutton_Controller with 3 and
		// BioZombie_Controller with 7; without an octree the test passes.
		if(tree != null && !Spawn.Owner.HasSufficientSpace (Pos, 
			new System.Type[] {
				typeof(Glutton_Controller),
				typeof(Turret_Controller),
				typeof(Hive1),
				typeof(BigFire),
				typeof(Stalker2_Controller),
				typeof(SurvivorAcid_Controller),
				typeof(SurvivorRanged_Controller),
				typeof(SoldierRifle_Controller),
				typeof(Mitch_Controller),
				typeof(BioZombie_Controller)
			}, new float[] {
				3,
				3,
				3,
				4,
				5,
				7,
				10,
				7,
				7,
				7
			}))
			return false;
		return true;
	}

	public ValidSpawn GetCorner(Vector3 Position, RaycastHit Hit, LevelNode1 Node, Spawner1 spawner)
	{
		Vector3 originalEdge = Hit.point + Vector3.up * 1.1f;
		Vector3 movedEdge = originalEdge;

		BarrelSpawn.RayCastHelper[] helpers = new BarrelSpawn.RayCastHelper[4];
		helpers [0] = new BarrelSpawn.RayCastHelper(new Ray(originalEdge, Vector3.left));
		helpers [1] = new BarrelSpawn.RayCastHelper(new Ray(originalEdge, Vector3.right));
		helpers [2] = new BarrelSpawn.RayCastHelper(new Ray(originalEdge, Vector3.forward));
		helpers [3] = new BarrelSpawn.RayCastHelper(new Ray(originalEdge, Vector3.back));
		for(int i = 0; i < helpers.Length; i++) {
			BarrelSpawn.RayCastHelper helper = helpers [i];
			// Only non-mesh colliders and non-convex mesh colliders count as walls; convex mesh
			// colliders are ignored.
			if(Physics.Raycast(helper.myRay, out helper.myHit, 1.5f, Strafe_Utils.OnlyTheseLayers(LayerNumber.World))) {
				MeshCollider hitCollider = helper.myHit.collider as MeshCollider;
				if(hitCollider != null) {
					if(hitCollider.convex == false)
						helper.didHit = true;
				} else
					helper.didHit = true;
				
				if(helper.didHit) {
					// Shifts the point so the wall ends up 1 unit away: a hit at 0.4 moves it 0.6
					// away, and a hit at 1.3 moves it 0.3 closer.
					float realDist = helper.myHit.distance - 1f;
					movedEdge += realDist * helper.myRay.direction;
				}
				// Cleared so the second pass records hits only from the moved point.
				helper.didHit = false;
			}
		}
		for(int j = 0; j < helpers.Length; j++) {
			BarrelSpawn.RayCastHelper helper = helpers [j];
			helper.myRay.origin = movedEdge;
			if(Physics.Raycast(helper.myRay, out helper.myHit, 1.5f, Strafe_Utils.OnlyTheseLayers(LayerNumber.World))) {
				MeshCollider hitCollider = helper.myHit.collider as MeshCollider;
				if(hitCollider != null) {
					if(hitCollider.convex == false)
						helper.didHit = true;
				} else
					helper.didHit = true;
			}
		}
		// Exactly one side must have a wall along X and exactly one along Z, which marks a corner;
		// open space or walls on both sides reject the point.
		if((helpers [0].didHit ^ helpers [1].didHit) && (helpers [2].didHit ^ helpers [3].didHit)) {

			// The capsule spans 0.6 to 1.5 units above the hit point on all layers, so any
			// collider there rejects the spot.
			if(Physics.CheckCapsule(movedEdge + Vector3.up * 0.1f, movedEdge + Vector3.down * 0.2f,0.3f))
				return null;

			// World geometry must lie within 1.4 units below, no lower than 0.3 under the original
			// hit height.
			if(Physics.Raycast(
				new Ray(movedEdge, Vector3.down),
				1.4f,
				Strafe_Utils.OnlyTheseLayers(LayerNumber.World)) == false)
				return null;

			// Check space above for killer area
			Ray ray = new Ray(movedEdge + Hit.normal + Vector3.up * 3f, Vector3.down);
			RaycastHit baseHit;
			if(Physics.Raycast(ray, out baseHit, 10f, Strafe_Utils.AllLayersExcept(), QueryTriggerInteraction.Collide) && baseHit.collider.isTrigger &&
				baseHit.collider.GetComponent<PainTouch>() != null)
				return null;
			
			var vspawn = new ValidSpawn(SpawnableType, Quaternion.identity, movedEdge, Node, spawner);
			vspawn.savedParams = new float[]{1};
			return vspawn;
		}
		return null;
		
	}
}
