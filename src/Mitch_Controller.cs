/*
 * Runs an enemy that also fills the spawn interface: it checks and scores placement spots, seeds
 * its behavior tree's HasBullets value, and plays sounds from random clips. Bullet hits are sorted
 * by the body part's ID. If that part's armor entry is still set, the armor sparks play instead of
 * the given impact prefab. FixedUpdate clears rigidbody forces before the base update runs.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using Strafe.AI;

public class Mitch_Controller : Enemy_Controller, ISpawnable
{
	/// <summary>
	/// Indices map to body parts: 0 head, 1 chest (Core and Core2), 2 Arm1, 3 Arm2, 4 LegR, 5 LegL.
	/// A null entry means that part shows no armor. A hit on a listed part reads its index, so the
	/// array needs six entries.
	/// </summary>
	public GameObject[] ArmorPieces;
	public GameObject sparksForArmor;

	// Sound sets
	public AudioClip[] StepSounds;
	public AudioClip[] ShotSounds;
	public AudioClip[] MeleeSounds;

	/// <summary>
	/// Audio Mixers
	/// </summary>
	public UnityEngine.Audio.AudioMixerGroup SFXMixer;
	
	public bool DebugRunMode;
	
	protected override void Start () {
	
		// HasBullets is forced false, and the tree is restarted so it runs with that value from
		// the start.
		if(DebugRunMode)
		{
			BehaviorTree BT = GetComponent<BehaviorTree>();
			BT.SetVariable("HasBullets",(SharedBool)false);
			BehaviorManager.instance.RestartBehavior(BT);
		}
		
		base.Start();
	
	}

	protected override void FixedUpdate()
	{
		// Forces are removed before the base update, so the body does not drift from leftover
		// physics.
		removeRBForces();

		base.FixedUpdate();
	}
	
	
	#region ISpawnable 
	
	public GameObject SpawnableType
	{
		get
		{
			return gameObject;
		}
	}
	
	public string SpawnID
	{
		get
		{
			return "Standard-Biped";
		}
	}
	
	public bool AcceptableSpawntype(SpawnType type)
	{
		// Only ground spawns are accepted; every other type is refused.
		if(type == SpawnType.Ground)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
	public void PlayStepSound()
	{
		if(StepSounds != null && StepSounds.Length > 0)
		{
			// Random.Range with ints excludes the upper bound, so any clip index from 0 to
			// Length-1 can be picked. Steps sound one unit below the body.
			Strafe_Utils.PlayAudioAt(StepSounds[UnityEngine.Random.Range(0,StepSounds.Length)],transform.position + Vector3.down,1f,2.5f,0f,SFXMixer,true);
		}
	}
	
	public void PlayShootSound()
	{
		if(ShotSounds != null && ShotSounds.Length > 0)
		{
			Strafe_Utils.PlayAudioAt(ShotSounds[UnityEngine.Random.Range(0,ShotSounds.Length)],transform.position,1f,4f,0f,SFXMixer,true);
		}
	}
	
	public void PlayMeleeSound()
	{
		if(MeleeSounds != null && MeleeSounds.Length > 0)
		{
			Strafe_Utils.PlayAudioAt(MeleeSounds[UnityEngine.Random.Range(0,MeleeSounds.Length)],transform.position,1f,4f,0f,SFXMixer,true);
		}
	}
	
	public ValidSpawn BakedPlacementTest(Vector3 Position,RaycastHit Hit, LevelNode1 owner,Spawner1 Spawner)
	{
		// Surfaces whose height varies too much are rejected, using 1 and 0.5 as the test's
		// limits.
		if(Spawner1.DoesSurfaceBreakHeightVariance(Hit,Position,1f,.5f))
		{
			return null;
		}
		// Any collider in a 1.5-radius sphere centred 1.7 above the hit point rejects the spot.
		if(Physics.CheckSphere(Hit.point + new Vector3(0,1.7F,0),1.5F))
		{
			return null;
		}

		// The spawn faces a random yaw from 0 to 360 degrees and sits 0.3 above the surface.
		return new ValidSpawn(gameObject, Quaternion.Euler(0,360 * UnityEngine.Random.value,0),Hit.point + new Vector3(0,.3F,0), owner, Spawner);
	}
	
	public bool RuntimeSpawnTest(ValidSpawn Spawn,GameObject G)
	{
		PointOctree<GameObject> theOctree = Spawn.Owner.myOctree;
		
		Vector3 RealPosition = G.transform.position;
		Vector3 TheProposedPosition = Spawn.GetPositionInRoom(G);

		if(theOctree != null)
		{
			// Each type pairs with the float at the same index. For example,
			// SurvivorRanged_Controller needs 10 units and Hive1 needs 3. Both arrays hold ten
			// entries. Without an octree the test passes.
			if(!Spawn.Owner.HasSufficientSpace(
				TheProposedPosition,
				//returning true when theres space
				new Type[] {typeof(Glutton_Controller),	typeof(Turret_Controller),	typeof(Hive1),typeof(BigFire),typeof(Stalker2_Controller),	typeof(SurvivorAcid_Controller),typeof(SurvivorRanged_Controller),	typeof(SoldierRifle_Controller),	typeof(Mitch_Controller),typeof(BioZombie_Controller)},
				new float[] {3,			3,			3,									4,				5,				7,										10,						7,											7,									7}
			))
			{
				return false;
			}
		}
		
		return true;
	}
	
	public void StoreBakedData(List<ValidSpawn> spawns)
	{
	}
	
	public void PlacedByGeneration(ValidSpawn VS)
	{
		//Set the BT var HasBullets
		BehaviorTree BT = GetComponent<BehaviorTree>();
		// About 70% of placed enemies carry bullets.
		BT.SetVariable("HasBullets",(SharedBool)(LevelGenManager.Random.NextDouble() > .3f));
		// The restart makes the tree pick up the newly set variable.
		BehaviorManager.instance.RestartBehavior(BT);
		
	}
	
	public ValidSpawn SuggestSpawn(List<RoomWithRelevantSpawner> RoomsAndSpawners)
	{
		// Returns null, so this enemy never proposes a spawn itself.
		return null;
	}
	
	#endregion
	
	protected override void PlayBulletHit(RaycastHit hit, GameObject prefab, Transform toBeParent = null)
	{
		
		HealthHandler handlerComponent = HealthHandler.getHandler(hit.collider.gameObject);
		if (handlerComponent != null)
		{
			BodyPartHealth bodyPart = handlerComponent as BodyPartHealth;
			if(bodyPart != null)
			{
				bool resistDamageParticle = false;
				if(bodyPart.bodyPartID == "Head")
				{
					//If the Head has armor
					if(ArmorPieces[0] != null)
					{
						//if Armorchunks is assigned, bounce a bullet
						base.PlayBulletHit(hit,sparksForArmor);
						
						// The flag suppresses the normal impact below, so an armored hit shows
						// only sparks.
						resistDamageParticle = true;
					}
				}
				
				if(bodyPart.bodyPartID == "Core" || bodyPart.bodyPartID == "Core2")
				{
					//If the Chest has armor
					if(ArmorPieces[1] != null)
					{
						//if the bullet hit the armor portion is the front of the chest
						if(!(new Plane(-bodyPart.transform.forward, bodyPart.transform.position - (transform.forward * .3f)).GetSide(hit.point)))
						{  
							// The plane's normal points backward, through a point 0.3 behind the
							// part along the enemy's facing. Hits on its back side fall through to
							// the normal impact.
							base.PlayBulletHit(hit,sparksForArmor);
							
							resistDamageParticle = true;
						}
					}
				}
				if(bodyPart.bodyPartID == "Arm1")
				{
					//If the Arm has armor
					if(ArmorPieces[2] != null)
					{
						base.PlayBulletHit(hit,sparksForArmor);
						
						resistDamageParticle = true;
					}
				}
				if(bodyPart.bodyPartID == "Arm2")
				{
					//If the Arm has armor
					if(ArmorPieces[3] != null)
					{
						base.PlayBulletHit(hit,sparksForArmor);
						
						resistDamageParticle = true;
					}
				}
				if(bodyPart.bodyPartID == "LegR")
				{
					//If the Leg has armor
					if(ArmorPieces[4] != null)
					{
						base.PlayBulletHit(hit,sparksForArmor);
						
						resistDamageParticle = true;
					}
				}
				if(bodyPart.bodyPartID == "LegL")
				{
					//If the Leg has armor
					if(ArmorPieces[5] != null)
					{
						base.PlayBulletHit(hit,sparksForArmor);
						resistDamageParticle = true;
					}
				}
				
				// Parts without armour show the normal impact once, here.
				if(!resistDamageParticle)
				{
					base.PlayBulletHit(hit,prefab);
				}

			} else {
				// A handler that is not a body part gets the normal impact, with no armor check.
				base.PlayBulletHit(hit,prefab);
			}
		}else{
			base.PlayBulletHit(hit,prefab);
		}
	}
}
