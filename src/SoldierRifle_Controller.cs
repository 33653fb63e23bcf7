/*
 * Runs a rifle soldier enemy on top of Enemy_Controller, adding step sounds, a muzzle flash on
 * successful ranged attacks and armor sparks instead of the normal hit effect on armored parts.
 * Its ISpawnable members apply the same ground-only placement tests as the scientist: height
 * variance, a clearance sphere and per-type spacing from other enemies.
 */
using UnityEngine;
using UnityEngine.Audio;
public class SoldierRifle_Controller: Enemy_Controller, ISpawnable 
{

	/// <summary>
	/// Index 0 guards the head and index 1 the torso; a missing or destroyed piece compares equal
	/// to null and no longer deflects hits.
	/// </summary>
	public GameObject[] ArmorPieces;
	public GameObject sparksForArmor;
	public AudioClip[] StepSounds;
	public AudioMixerGroup SFXMixer;
	public GameObject MuzzleFlash;

	public GameObject SpawnableType{
		get
		{
			return this.gameObject;
		}
	}
	public string SpawnID{
		get{return "Standard-Biped";}
	}
	public bool AcceptableSpawntype(SpawnType type)
	{
		return type == SpawnType.Ground;
	}


	public void PlayStepSound() {
		if(StepSounds.Length > 0) {
			// Plays a random clip one unit below the soldier's position; nothing plays when the
			// array is empty.
			Strafe_Utils.PlayAudioAt(StepSounds[UnityEngine.Random.Range(0,StepSounds.Length)], transform.position + Vector3.down,1f,1f,0f,SFXMixer);
		}
	}

	public ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 owner, Spawner1 Spawner)
	{
		if(Spawner1.DoesSurfaceBreakHeightVariance(Hit,Position,1f,0.5f)){
			return null;
		}
		bool Occupied = Physics.CheckSphere(Hit.point + new Vector3(0,1.7f,0),1.5f);
		if(Occupied) {
			return null;
		}
		return new ValidSpawn(gameObject,Quaternion.Euler(0,360*UnityEngine.Random.value,0),Hit.point + new Vector3(0,.3f,0),owner,Spawner);
	}
	public bool RuntimeSpawnTest(ValidSpawn Spawn, GameObject G)
	{
		PointOctree<GameObject> allRoomObjects = Spawn.Owner.myOctree;
		Vector3 WorldPosition = G.transform.position;
		Vector3 WorldPositionInSpotRef = Spawn.GetPositionInRoom(G);
		// Radii pair with types by index, so this soldier keeps 7 units from others of its own
		// type.
		if(allRoomObjects != null && !Spawn.Owner.HasSufficientSpace(WorldPositionInSpotRef,
																	 new System.Type[] {typeof(Glutton_Controller),
																		typeof(Turret_Controller),typeof(Hive1),
																		typeof(BigFire),typeof(Stalker2_Controller),
																		typeof(SurvivorAcid_Controller),typeof(SurvivorRanged_Controller),
																		typeof(SoldierRifle_Controller),typeof(Mitch_Controller),
																		typeof(BioZombie_Controller)},
																	new float[] {3f,3f,3,4f,5f,7f,10f,7f,7,7}))
		{
			return false;
		}
		else
		{
			return true;
		}
	}

	public void StoreBakedData(System.Collections.Generic.List<ValidSpawn> spawns)
	{

	}
	public void PlacedByGeneration(ValidSpawn VS)
	{
		// RESTART BEHAVIOR TREE!
		BehaviorDesigner.Runtime.BehaviorTree restart = GetComponent<BehaviorDesigner.Runtime.BehaviorTree>();
		BehaviorDesigner.Runtime.BehaviorManager.instance.RestartBehavior(restart);
	}

	public ValidSpawn SuggestSpawn(System.Collections.Generic.List<RoomWithRelevantSpawner> RoomsAndSpawners)
	{
		return null;
	}

     protected override void FixedUpdate()
     {
          removeRBForces();
          base.FixedUpdate();
     }


     protected override void LateUpdate()
     {
          base.LateUpdate();
     }

	public override bool AE_OnRangedAttack(int attackType)
	{
		// The flash is shown only when the base attack reports success.
		bool result = base.AE_OnRangedAttack(attackType);
		if(!result)
		{
			return false;
		}
		MuzzleFlash.SetActive(true);
		return true;
	}

	protected override void PlayBulletHit(RaycastHit hit, GameObject prefab, Transform toBeParent = null)
	{
		HealthHandler resultHandler = HealthHandler.getHandler(hit.collider.gameObject);
		if(resultHandler != null)
		{
			BodyPartHealth B  = resultHandler as BodyPartHealth;
			if(B != null) {
				bool Interrupted = false;
				// A head hit with the helmet present produces armor sparks instead of the given
				// prefab.
				if(B.bodyPartID == "Head") {
					if(ArmorPieces[0] != null)
					{
						base.PlayBulletHit(hit,sparksForArmor);
						Interrupted = true;
					}
				}
				if(B.bodyPartID == "Core") {
					if(ArmorPieces[1] != null)
					{
						// The plane faces the torso's forward direction, so GetSide is true only
						// for hits on the front half, which are the ones the chest armor covers.
						Plane plane = new Plane(B.transform.forward,B.transform.position);
						if(plane.GetSide(hit.point))
						{
							base.PlayBulletHit(hit,sparksForArmor);
							Interrupted = true;
						}
					}
				}
				// Hits on unarmored parts, or on the back of the torso, fall through to the normal
				// effect.
				if(!Interrupted)
				{
					base.PlayBulletHit(hit,prefab);
				}
			} else {
				base.PlayBulletHit(hit,prefab);
			}
		}else{
			base.PlayBulletHit(hit,prefab);
		}
	}
}
