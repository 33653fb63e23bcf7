/*
 * Breakable crate that the level generator places in wall corners and that scatters peanuts,
 * random junk and one bonus loot object when its health runs out. During generation, GetCorner
 * snaps the spawn point into a corner, RuntimeSpawnTest checks spacing to other crates and
 * barrels, and PlacedByGeneration picks the bonus loot and stores random rolls for later. Start
 * hooks Died into the HealthHandler, and Died swaps in the broken-crate child, launches the debris
 * and spawns the stored loot. The static SpawnedTeleporter flag is shared by every crate, so the
 * forced drop of loot entry 9 is chosen by one crate at a time until any crate is destroyed and
 * clears it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.Audio;

public class WoodenCrate : MonoBehaviour, ISpawnable {
	
	HealthHandler Health;
	
	public GameObject Peanut;
	public GameObject AmmoShotgun;
	public GameObject AmmoRailgun;
	public GameObject AmmoMachinegun;
	
	public int PeanutCount = 15;
	public int MiscStuffSpawning = 4;
	public float popForce = 10f;
	
	public float uselessPopForce = 10f;
	public float peanutPopForce = 10f;
	
	/// <summary>
	/// Roll stored at placement; Died uses it for the narrowed re-pick when the player holds fists
	/// or a wrench.
	/// </summary>
	double thatsAPowerup;
	
	public WeightedRandom RandomUseless;
	public WeightedRandom RandomLoot;
	/// <summary>
	/// Chosen at placement and spawned in Died; null means the crate drops no bonus object.
	/// </summary>
	protected GameObject BonusLoot;
	protected double creditValueRnd;
	
	/// <summary>
	/// Static, so it is shared by all crates; set when one crate takes the forced entry-9 drop.
	/// </summary>
	public static bool SpawnedTeleporter = false;
	
	public AudioClip[] BreakingSFX;
	public AudioMixerGroup Mixer;
	
	public bool isCanyon = false;
	
	void Start()
	{
		Health = GetComponent<HealthHandler>();
		// Died runs through the handler's DiedCallbacks, not through Unity messages.
		Health.DiedCallbacks += Died;
	}
	
	void OnDestroy()
	{
		// Runs for every crate destroyed, so any broken crate allows the forced drop to be chosen
		// again.
		SpawnedTeleporter = false;
	}
	
	void Died()
	{
		AudioSource crateDestroyAumio = Strafe_Utils.PlayAudioAt(BreakingSFX[UnityEngine.Random.Range(0,BreakingSFX.Length)],transform.position,0.8f,3,0f,Mixer,true,1f,1.01f);
		crateDestroyAumio.maxDistance = 70;
		
		// Per-crate jitter of plus or minus 20 percent, e.g. 10 becomes somewhere between 8 and
		// 12.
		uselessPopForce *= UnityEngine.Random.Range(0.8f,1.2f);
		peanutPopForce *= UnityEngine.Random.Range(0.8f,1.2f);
		
		Transform breakingCrate = transform.GetChild(0);
		// The broken-crate child is detached first so it survives when the crate itself is
		// destroyed.
		breakingCrate.transform.parent = null;
		breakingCrate.gameObject.SetActive(true);
		Destroy(gameObject);
		// Destroy is deferred to the end of the frame, so transform and the BoxCollider are still
		// readable here.
		Vector3 center = transform.TransformPoint(GetComponent<BoxCollider>().center);
		
		for (int i = 0; i < PeanutCount; i++)
		{
			GameObject peanut = Instantiate(Peanut, center + Vector3.up + (UnityEngine.Random.insideUnitSphere), UnityEngine.Random.rotation) as GameObject;
			
			Rigidbody peanutrb = peanut.GetComponent<Rigidbody>();
			// Direction is up plus a random 0 to 0.5 on x and z, and the strength is scaled by 0.3
			// to 1.3; with a jittered force of 10 the upward push ranges from 3 to 13.
			peanutrb.AddForce((Vector3.up + new Vector3(UnityEngine.Random.Range(0f,0.5f),0,UnityEngine.Random.Range(0f,0.5f))) * peanutPopForce * (UnityEngine.Random.value + 0.3f),ForceMode.Impulse);
			peanutrb.angularVelocity = UnityEngine.Random.insideUnitSphere * 4;
			
			if (LevelGenManager.lowPerf)
			{
				// The integer overload of Random.Range excludes the maximum, so debris lasts 5 to
				// 9 whole seconds.
				Destroy(peanutrb.gameObject,UnityEngine.Random.Range(5,10));
			}
		}
		
		for (int i = 0; i < MiscStuffSpawning; i++)
		{
			GameObject uselessCrap = Instantiate(RandomUseless.RandomObject(UnityEngine.Random.value), center + Vector3.up + UnityEngine.Random.insideUnitSphere, UnityEngine.Random.rotation) as GameObject;
			Rigidbody uselessCrapRB = uselessCrap.GetComponent<Rigidbody>();
			uselessCrapRB.AddForce((Vector3.up + new Vector3(UnityEngine.Random.Range(0f,0.5f),0,UnityEngine.Random.Range(0f,0.5f))) * uselessPopForce * (UnityEngine.Random.value + 0.3f),ForceMode.Impulse);
			uselessCrapRB.angularVelocity = UnityEngine.Random.insideUnitSphere * 4;
			
			if (LevelGenManager.lowPerf)
			{
				Destroy(uselessCrapRB.gameObject,UnityEngine.Random.Range(5,10));
			}
		}
		
		if (BonusLoot != null)
		{
			if (BonusLoot.GetComponent<StatUpgrade>() != null)
			{
				// With fists or a wrench equipped, a stat upgrade is re-picked from only the first
				// five loot entries; PossibleObjects must hold at least five.
				if (StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.Fists ||
					StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.Wrench)
				{
					//Let's weed out the choices
					WeightedRandom.WeightedObject[] weighted = new WeightedRandom.WeightedObject[5];
					for (int i = 0; i < 5; i++)
					{
						weighted[i] = RandomLoot.PossibleObjects[i];
					}
					// This replaces the array on RandomLoot itself, so later picks through the
					// same RandomLoot also see only five entries.
					RandomLoot.PossibleObjects = weighted;
					UnityEngine.Object LootChoice = RandomLoot.RandomObject(thatsAPowerup);
					
					if (LootChoice != null)
					{
						BonusLoot = LootChoice as GameObject;
					}
				}
			}
			
			if (BonusLoot != null)
			{
				GameObject bonus;
				// Turrets spawn upright at the centre with no push; everything else gets a random
				// rotation, the Static layer and an upward velocity change of popForce.
				if(BonusLoot.GetComponent<Turret_Controller>() != null || BonusLoot.GetComponent<TurretNew_Controller>() != null)
				{
					bonus = Instantiate(BonusLoot,center,Quaternion.identity) as GameObject;
				}else{
					bonus = Instantiate(BonusLoot,center,UnityEngine.Random.rotation) as GameObject;
					bonus.layer = LayerNumber.Static;
					Rigidbody bonusRB = bonus.GetComponentInChildren<Rigidbody>();
					bonusRB.AddForce(Vector3.up * popForce, ForceMode.VelocityChange);
				}
				
				Credits credit = bonus.GetComponent<Credits>();
				if (credit != null)
				{
					int[] creditValueSet = new int[]{0,1,2};
					// The credit value is one of 0, 1 or 2, picked with the roll stored at
					// placement.
					int creditValue = SeededRandom.GetSeededRandom(creditValueSet, creditValueRnd);
					credit.SetValue(creditValue);
				}
			}
		}
	}
	
										//ISPAWNABLE INTERFACE
	public GameObject SpawnableType
	{
		get
		{
			return gameObject;
		}
	}
	
	public virtual string SpawnID
	{
		get
		{
			// Canyon crates report a fixed ID instead of the object name.
			if(isCanyon)
			{
				return "crate_openable";
			} else 
			{
				return gameObject.name;
			}
		}
	}
	
	public bool AcceptableSpawntype (SpawnType type)
	{
		// Only ground spawn points are accepted.
		if (type == SpawnType.Ground)
		{
			return true;
		}
		return false;
	}

	public ValidSpawn BakedPlacementTest (Vector3 Position, RaycastHit Hit, LevelNode1 Node, Spawner1 Spawner)
	{
		
		return GetCorner(Position,Hit,Node,Spawner);
		
	}

	public bool RuntimeSpawnTest (ValidSpawn Spawn, GameObject G)
	{
		//Check room space
		Vector3 rootPos = G.transform.position;
		Vector3 pos = Spawn.GetPositionInRoom(G);
		// Rejects the spot only when the owner room has an octree and reports too little space
		// from other crates or barrels, each type paired with a spacing of 5.
		if (Spawn.Owner.myOctree != null && !Spawn.Owner.HasSufficientSpace(pos,new Type[]{typeof(WoodenCrate),typeof(BarrelSpawn)},new float[]{5,5}))
		{
			return false;
		}
		
		return true;
	}

	public void StoreBakedData (List<ValidSpawn> Spawns)
	{
	}
	
	public void PlacedByGeneration (ValidSpawn VS)
	{
		STRAFESave save = STRAFESave.GetCachedSave();
		StrafeMan_Controller strafeManController = StrafeMan_Controller.playerComponent;
		StrafeMan_Controller.Zone currentZone = StrafeMan_Controller.CurrentZone;
		
		//The crate is now pretty ubiquitous, giving the ability to forcefully spawn as special loot.
		#region RPG_ADJUSTMENTS
		if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.RPG)
		{
			// In RPG runs the weight of entry 9 grows with Luck, e.g. a Luck of 1 gives 8.
			RandomLoot.PossibleObjects[9].Weight = 1 + 7 * StrafeMan_Controller.playerComponent.Luck;
		}
		#endregion
		#region TELEPORTER_GENERATION
		if (!SpawnedTeleporter)
		{
			// The forced entry-9 drop happens on zone level 3 in normal runs and on zone level 2
			// in short games.
			if (LevelGenManager.CurrentMod != LevelGenManager.RunMod.ShortGame)
			{
				//QUICK FIX FOR THE BATTERY THING
				if (!save.teleporterParts[3] && save.teleporterParts[1] && !strafeManController.batteriesSpawned[0] && LevelGenManager.zoneLevel == 3)
				{
					this.BonusLoot = (GameObject)RandomLoot.PossibleObjects[9].Obj;
					SpawnedTeleporter = true;
					// Returning here skips the rolls below, so creditValueRnd and thatsAPowerup
					// keep their default of 0.
					return;
				}
				
				if (!save.teleporterParts[7] && save.teleporterParts[5] && !strafeManController.batteriesSpawned[1] && LevelGenManager.zoneLevel == 3)
				{
					this.BonusLoot = (GameObject)RandomLoot.PossibleObjects[9].Obj;
					SpawnedTeleporter = true;
					return;
				}
				
				if (!save.teleporterParts[11] && save.teleporterParts[9] && !strafeManController.batteriesSpawned[2] && LevelGenManager.zoneLevel == 3)
				{
					this.BonusLoot = (GameObject)RandomLoot.PossibleObjects[9].Obj;
					SpawnedTeleporter = true;
					return;
				}
			} else
			{
				if (!save.teleporterParts[3] && save.teleporterParts[1] && !strafeManController.batteriesSpawned[0] && LevelGenManager.zoneLevel == 2)
				{
					this.BonusLoot = (GameObject)RandomLoot.PossibleObjects[9].Obj;
					SpawnedTeleporter = true;
					return;
				}
				
				if (!save.teleporterParts[7] && save.teleporterParts[5] && !strafeManController.batteriesSpawned[1] && LevelGenManager.zoneLevel == 2)
				{
					this.BonusLoot = (GameObject)RandomLoot.PossibleObjects[9].Obj;
					SpawnedTeleporter = true;
					return;
				}
				
				if (!save.teleporterParts[11] && save.teleporterParts[9] && !strafeManController.batteriesSpawned[2] && LevelGenManager.zoneLevel == 2)
				{
					this.BonusLoot = (GameObject)RandomLoot.PossibleObjects[9].Obj;
					SpawnedTeleporter = true;
					return;
				}
			}
		}
		#endregion
		
		// Three draws from the level generator's Random in a fixed order: loot, credit roll,
		// powerup roll. Reordering them changes which value each one gets.
		UnityEngine.Object LootChoice = RandomLoot.RandomObject(LevelGenManager.Random.NextDouble());
		if (LootChoice != null)
		{
			BonusLoot = LootChoice as GameObject;
		}
		
		creditValueRnd = LevelGenManager.Random.NextDouble();
		
		thatsAPowerup = LevelGenManager.Random.NextDouble();
	}
	
		public void TestPlaced(){
			// Same rolls as PlacedByGeneration, but drawn from UnityEngine.Random and without the
			// RPG and forced-drop steps.
			UnityEngine.Object LootChoice = RandomLoot.RandomObject(UnityEngine.Random.value);
			if (LootChoice != null)
			{
				BonusLoot = LootChoice as GameObject;
			}
			
			creditValueRnd = UnityEngine.Random.value;
			
			thatsAPowerup = UnityEngine.Random.value;
		}

	public ValidSpawn SuggestSpawn (List<RoomWithRelevantSpawner> RoomsAndSpawners)
	{
		return null;
	}
	#region STUFF
	
	public ValidSpawn GetCorner(Vector3 Position, RaycastHit Hit, LevelNode1 Node, Spawner1 Spawner)
	{
			// The probe point is 1.1 above the hit point, and the horizontal rays start from
			// there.
			Vector3 ONTHEWALL = Hit.point + Vector3.up * 1.1f;
			Vector3 cornerPoint = ONTHEWALL;
			
			BarrelSpawn.RayCastHelper[] rayHelperArray = new BarrelSpawn.RayCastHelper[]
			{
				new BarrelSpawn.RayCastHelper(new Ray(ONTHEWALL,Vector3.left)),
				new BarrelSpawn.RayCastHelper(new Ray(ONTHEWALL,Vector3.right)),
				new BarrelSpawn.RayCastHelper(new Ray(ONTHEWALL,Vector3.forward)),
				new BarrelSpawn.RayCastHelper(new Ray(ONTHEWALL,Vector3.back))
			};

			for (int i = 0; i < rayHelperArray.Length; i++)
			{
				BarrelSpawn.RayCastHelper ray1 = rayHelperArray[i];
				// Four 1.5-long rays against the World layer; a hit counts unless its collider is
				// a convex MeshCollider.
				if (Physics.Raycast(ray1.myRay, out ray1.myHit, 1.5f, Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
				{
					MeshCollider asMesh = ray1.myHit.collider as MeshCollider;
					if (asMesh != null)
					{
						if (!asMesh.convex)
						{
							ray1.didHit = true;
						}
					} else
					{
						ray1.didHit = true;
					}

					if (ray1.didHit)
					{
						// Shifted toward each wall by the wall hit's distance minus 1, e.g.
						// 1.4 gives 0.4.
						float MoveBackDist = ray1.myHit.distance - 1;
						cornerPoint += MoveBackDist * ray1.myRay.direction;
					}
					ray1.didHit = false;
				}
			}

			
			for (int i = 0; i < rayHelperArray.Length; i++)
			{
				BarrelSpawn.RayCastHelper ray1 = rayHelperArray[i];
				// The second pass casts from the shifted point to see which walls are still within
				// 1.5.
				ray1.myRay.origin = cornerPoint;
				if (Physics.Raycast(ray1.myRay, out ray1.myHit, 1.5f, Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
				{
					MeshCollider asMesh = ray1.myHit.collider as MeshCollider;
					if (asMesh != null)
					{
						if (!asMesh.convex)
						{
							ray1.didHit = true;
						}
					} else
					{
						ray1.didHit = true;
					}
				}
			}
			
			// Exactly one of left/right and exactly one of forward/back must hit. Open floor, or a
			// gap with walls on both sides, returns null.
			if (rayHelperArray[0].didHit ^ rayHelperArray[1].didHit)
			{
				if (rayHelperArray[2].didHit ^ rayHelperArray[3].didHit)
				{
					//THIS MEANS THE WALL IS A CORNER
					if (Physics.CheckCapsule(cornerPoint + Vector3.up*0.1f,cornerPoint + Vector3.down*0.2f,0.3f))
					{
						return null;
					}
					// Needs World floor within 1.4 below the corner point.
					if (!Physics.Raycast(new Ray(cornerPoint,Vector3.down), 1.4f, Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
					{
						return null;
					}
					//MIGHTY IMPORTANT.. Just spawning out of water is breaking SQUAT
					RaycastHit whatWater;
					Ray waterlessRay = new Ray(cornerPoint + Vector3.up * 2f, Vector3.down);
					// A downward ray from 2 above that also hits triggers; if it hits nothing, or
					// the first hit is a PainTouch or DynamicWater trigger, the result is null.
					if (Physics.Raycast(waterlessRay,out whatWater,10,Strafe_Utils.AllLayersExcept(),QueryTriggerInteraction.Collide))
					{
						if (whatWater.collider.isTrigger)
						{
							if (whatWater.collider.GetComponent<PainTouch>() != null)
							{
								return null;
							}
							
							if (whatWater.collider.GetComponent<IxdaRen.DynamicWaterSystem.DynamicWater>() != null)
							{
								return null;
							}
						}
						// The spawn rotation is tipped -90 degrees about x, and the spawn carries
						// a single saved parameter of 1.
						return new ValidSpawn(SpawnableType,Quaternion.identity * Quaternion.AngleAxis(-90,Vector3.right),cornerPoint,Node,Spawner){savedParams = new float[]{1}};
					}
				}
				return null;
			}
			return null;
	}


#endregion
}
