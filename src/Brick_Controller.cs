/*
 * Runs Brick, a ground enemy. Its behavior tree starts animator states through the Try methods,
 * and animation events (the AE_ methods) apply melee and area damage, play sounds and burst the
 * camouflage rocks. handleDamage filters hits on Brick's own health: only sources prefixed
 * "tummy-" get through, and they are scaled down until the tree's Reckless variable is set.
 * Spawning uses two checks: a baked placement test for the surface and a runtime test for pain
 * triggers and spacing. On death Brick swaps to a corpse mesh and flings arm gibs and chest and
 * gut pieces.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;

/// <summary>
/// Handles Brick-specific enemy logic.
/// </summary>
public class Brick_Controller : Enemy_Controller, IHandlesHealth, ISpawnable
{
	public BodyPartHealth Head;
	public GameObject AoEffectPrefab;
	public SkinnedMeshRenderer BrickRenderer;
	
	public Mesh CorpseModel;
	public Material CorpseMaterial;
	public Transform ChestPiecesRoot;
	public Transform GutPiecesRoot;
	public Transform LowestBodyPart;
	public Transform[] KnockbackBodyPartsOnDeath;
	public Transform[] ArmGibs;
	
	public AudioClip WakeUpGroan;
	public AudioClip FaceHitGroan;
	public AudioClip AOEHit;
	public AudioClip DeathGroan;
	public AudioClip ChestBust;
	
	public AudioMixerGroup BrickMixer;
	public ExplodeCamoflauge HideyRocks;
	
	// Melee attack
	public float MeleeFOV = 35f;
	/// <summary>
	/// AE_ApplyMeleeDamage compares the squared target distance with the square of this range, and
	/// compares the angle from forward with half of MeleeFOV.
	/// </summary>
	public float MeleeRange = 3f;
	public int MeleeDamage = 25;
	public float MeleeKnockbackForce = 1f;
	public float MeleeKnockbackAngle = 45f;

	// AoE attack
	public float AoEMinRadius = 3f;
	/// <summary>
	/// Area damage falls from its maximum at AoEMinRadius to its minimum here, so this value must
	/// be greater than AoEMinRadius because the falloff divides by their difference.
	/// </summary>
	public float AoERadius = 10f;
	public int AoEMinDamage = 10;
	public int AoEMaxDamage = 45;
	public float AoEMinKnockbackForce = 0.3f;
	public float AoEMaxKnockbackForce = 1.5f;
	public float AoEMinKnockbackAngle = 25f;
	public float AoEMaxKnockbackAngle = 50f;

	// Safe mode
	[Range(0f, 1f)]
	public float SafeModeDamageMultiplier = 0.2f;

	/// <summary>
	/// Impulse given to each chest and gut piece when Brick dies.
	/// </summary>
	public float ChestBurstForce = 10f;
	/// <summary>
	/// Backward impulse given to each KnockbackBodyPartsOnDeath rigidbody when Brick dies.
	/// </summary>
	public float MaxKnockbackForce = 2.5f;

	public GameObject ChestBurstFXPrefab;


	/// <summary>
	/// Makes Update register with myHealth once, on the first frame rather than in Start.
	/// </summary>
	protected bool FirstUpdate = true;
	
	public Material[] MatsICanSpawnOn;


	/// <summary>
	/// Cached from the tree variable "Reckless" in Start. IsReckless reads it, so IsReckless only
	/// works after Start has run.
	/// </summary>
	protected SharedBool Reckless;
	protected bool meleeAttacking;
	protected bool dealtAoEDamage;
	protected bool dealtMeleeDamage;
	protected BehaviorTree myTree;
	/// <summary>
	/// Set by each AE_ApplyMeleeDamage call. TryMeleeAttack clears a stuck meleeAttacking flag once
	/// more than 2 seconds have passed since this time.
	/// </summary>
	protected float lastMeleeAttack;
	private float prevHealth;
	
	
	
	///ISPAWNABLE STUFF
	public GameObject SpawnableType
	{
		get
		{
			return this.gameObject;
		}
	}
	
	//This exists for debugging purposes, mostly.
	public string SpawnID
	{
		get
		{
			return this.gameObject.name;
		}
	}
	
	public bool AcceptableSpawntype(SpawnType type)
	{
		// Brick can only be placed on ground spawns.
		if (type == SpawnType.Ground) return true;
		return false;
	}
	
	/// <summary>
	/// Returns null to reject a spot. The checks run in this order: pain triggers or water below,
	/// uneven surface, disallowed material, then blocked headroom.
	/// </summary>
	public ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit,LevelNode1 Node, Spawner1 Spawner)
	{
		//This is initial validation.  Less expensive so it's done before the octree check.
		
		Ray checkRay = new Ray(Hit.point + (Vector3.up * 2f),Vector3.down);
		RaycastHit checkHit;
		// Casts down from 2 units above the hit and includes triggers, so a PainTouch trigger
		// volume or dynamic water at the spot rejects it.
		if (Physics.Raycast (checkRay, out checkHit, 10f, Strafe_Utils.AllLayersExcept (), QueryTriggerInteraction.Collide ))
		{
			if (checkHit.collider.isTrigger && checkHit.collider.GetComponent<PainTouch>() != null) return null;
			if (checkHit.collider.GetComponent<IxdaRen.DynamicWaterSystem.DynamicWater>() != null) return null;
		}
		
		// Uses a random yaw between 0 and 360 degrees and raises the point 0.3 above the hit. The
		// spawn is built here but only returned if every later check passes.
		ValidSpawn Attempt = new ValidSpawn(this.gameObject, Quaternion.Euler(0,360 * UnityEngine.Random.value,0), Hit.point + new Vector3(0, 0.3f, 0), Node, Spawner);
		
		if (Spawner1.DoesSurfaceBreakHeightVariance(Hit, Position, 3f, 0.75f)) return null;
		
		if (!CanyonSpawnHelper.DoesRayHitUseMaterial(Hit, MatsICanSpawnOn)) return null;
		
		// Any collider overlapping a 1.5-radius sphere centred 1.7 above the point rejects the
		// spot, such as a low overhang.
		bool FloatyBoaty = Physics.CheckSphere(Hit.point + new Vector3(0, 1.7f, 0f), 1.5f);
		
		if (FloatyBoaty ) return null;
		
		return Attempt;
	}
	
	/// <summary>
	/// Returns false for nodes of class B, for spots inside a pain trigger, and for spots without
	/// enough space.
	/// </summary>
	public bool RuntimeSpawnTest(ValidSpawn Spawn, GameObject G )
	{
		//Do a raycast from up high against the ground, so you can get the PainTouch trigger.
		
		if (Spawn.Owner.nodeClass == LevelNode1.NodeClass.B) return false;
		
		//This is fine because of the actual check.
		PointOctree<GameObject> Octree = Spawn.Owner.myOctree;
		
		Vector3 WorldSpawnPoint = Spawn.GetPositionInRoom(G);
		
		Ray checkRay = new Ray(WorldSpawnPoint + (Vector3.up * 2f),Vector3.down);
		RaycastHit checkHit;
		// The World layer is left out of the mask, so the ray does not stop on the ground and can
		// reach trigger volumes.
		if (Physics.Raycast (checkRay, out checkHit, 5f, Strafe_Utils.AllLayersExcept (LayerNumber.World), QueryTriggerInteraction.Collide ) )
		{
			if (checkHit.collider.GetComponent<PainTouch>() != null) return false;  ///In a pain touch...
		}
		// The types and radii are matched by index, so Brick_Controller pairs with 40 and
		// RockSpawnable with 20. Keep both arrays in step when adding an entry.
		if (Octree != null)
			if (!Spawn.Owner.HasSufficientSpace(WorldSpawnPoint, new System.Type[] { typeof(Glutton2_Controller), typeof(Turret_Controller), typeof (Hive1), typeof(BigFire),typeof(Brick_Controller), typeof (RockSpawnable) }, new float[] {10f,  10f, 6f, 4f, 40f, 20f }) ) return false; ///Doesn't fit!
		
		return true;
	}
	
	public override void setMotorThrottle (Vector3 v)
	{
		/// stubbed out for this enemy
	}

	public void StoreBakedData(List<ValidSpawn> Spawns)
	{
		
	}
	public void PlacedByGeneration(ValidSpawn VS)
	{
	
	}
	
	public ValidSpawn SuggestSpawn(List<RoomWithRelevantSpawner> RoomsAndSpawners)
	{
		// Brick never suggests a spawn on its own.
		return null;
	}
	
	
	protected override void Start ()
    {
		base.Start ();	// we have to call this because we're overriding an inherited function

		myTree = GetComponent<BehaviorTree>();

		// The tree must define "Reckless" as a SharedBool; otherwise this is null and IsReckless
		// throws.
		Reckless = myTree.GetVariable ("Reckless") as SharedBool;
		
		prevHealth = myHealth.health;
    }

	protected override void Update()
	{
		if (FirstUpdate)
		{
			// From this point on, every hit on myHealth passes through handleDamage below.
			myHealth.declareInterest(this);
			FirstUpdate = false;
		}

		// Reads dead before base.Update, so the groan plays only on the frame where dead turns
		// from false to true.
		bool wasDead = dead;
		base.Update();

		if (!wasDead && dead)
		{
			Strafe_Utils.PlayAudioAt (DeathGroan, transform.position, 0.9f, 7f, 3f, BrickMixer);
		}
	}

	public void AE_MeleeSound()
	{
		if (SwingSounds != null && SwingSounds.Length > 0)
		{
			// Random.Range with ints excludes the upper bound, so any index in the array can be
			// picked.
			Strafe_Utils.PlayAudioAt (SwingSounds[Random.Range (0, SwingSounds.Length)], transform.position, 1f, 4f, 0f, SwingMixer);
		}
	}

	protected override void FixedUpdate ()
	{
		removeRBForces();
		
		base.FixedUpdate ();	// we have to call this because we're overriding an inherited function
	}

	/// <summary>
	/// Returns true only when the stumble was triggered. A reckless Brick never stumbles.
	/// </summary>
	public bool TryStumble()
	{
		AnimatorStateInfo stateInfo = mechanim.GetCurrentAnimatorStateInfo(0);
		
		if (IsReckless)
		{
			return false;
		}
		
		else if (stateInfo.IsTag("Run") || stateInfo.IsTag("Attack") || stateInfo.IsTag("Idle") || stateInfo.IsName("Run Stop"))
		{
			mechanim.SetTrigger("Stumble");
			Strafe_Utils.PlayAudioAt (FaceHitGroan, transform.position, 0.9f, 7f, 3f, BrickMixer);

			return true;
		}
		
		return false;
	}

	public bool TryAoEAttack()
	{
		AnimatorStateInfo stateInfo = mechanim.GetCurrentAnimatorStateInfo(0);
		
		// The area attack is allowed from Crouch, while Brick is still hidden, or while he is
		// running or idle once reckless.
		if (stateInfo.IsTag("Crouch") || (IsReckless && (stateInfo.IsTag("Run")||stateInfo.IsTag("Idle"))))
		{
			// DealtAoEDamage stays false until AE_ApplyAoEDamage runs for this attack.
			dealtAoEDamage = false;
			mechanim.SetTrigger("PerformAoEAttack");
			
			// A non-null parent means TryWakeUp has not detached the rocks. Attacking straight
			// from Crouch skips the wake-up events that burst each arm, so both stages burst here
			// at once.
			if (HideyRocks.transform.parent != null)
			{	
				HideyRocks.transform.parent = null;
				HideyRocks.ExplodeStageOne();
				HideyRocks.ExplodeStageTwo();
			}
			
			return true;
		}
		
		return false;
	}

	public bool TryMeleeAttack(bool performSkid)
	{
		// hasn't melee attacked in a while, force stop it from melee attacking
		if (meleeAttacking && Time.time > lastMeleeAttack + 2)
		{
			meleeAttacking = false;
		}
		
		if (!meleeAttacking)
		{
			AnimatorStateInfo stateInfo = mechanim.GetCurrentAnimatorStateInfo(0);
			
			if (stateInfo.IsTag("Run") || stateInfo.IsTag("Idle"))
			{
				mechanim.SetTrigger("PerformMeleeAttack");
				mechanim.SetBool("PerformSkid", performSkid);
				// Blocks new melee attacks until AE_EndMeleeAttack or the 2-second timeout.
				meleeAttacking = true;
				dealtMeleeDamage = false;
				return true;
			}
		}
		return false;
	}
	
	public bool TryWakeUp ()
	{
		AnimatorStateInfo stateInfo = mechanim.GetCurrentAnimatorStateInfo(0);
		
		if (stateInfo.IsTag("Crouch"))
		{
			mechanim.SetTrigger("WakeUp");
			Strafe_Utils.PlayAudioAt (WakeUpGroan, transform.position, 0.65f, 7f, 4f, BrickMixer);
			// Detaching here stops TryAoEAttack from bursting the rocks again. AE_WakeRightArm and
			// AE_WakeLeftArm burst them stage by stage during the animation.
			HideyRocks.transform.parent = null;
			return true;
		}
		
		return false;
	}
	
	private void AE_WakeRightArm()
	{
		HideyRocks.ExplodeStageOne();
	}
	
	private void AE_WakeLeftArm()
	{
		HideyRocks.ExplodeStageTwo();
	}

	public void AE_ApplyAoEDamage()
	{
		Vector3 vectorToPlayer = StrafeMan_Controller.playerComponent.Transform.position - Transform.position;

		// The player is hit by this distance check rather than by the overlap below, comparing
		// squared lengths to avoid a square root.
		if (vectorToPlayer.sqrMagnitude <= AoERadius*AoERadius)
		{
			// figure out ratio (1 to 0) to the max radius. (1 = min radius, 0 = max radius)
			float ratio = (Mathf.Clamp (vectorToPlayer.magnitude, AoEMinRadius, AoERadius) - AoEMinRadius) / (AoERadius - AoEMinRadius);
			// Example with the defaults: at 4.4 units the ratio is (4.4-3)/7 = 0.2, which flips to
			// 0.8. That gives damage 10+35*0.8 = 38, force 1.26 and angle 45. Anything closer than
			// 3 takes the full 45.
			ratio = 1.0f - ratio;
			
			// get damage, force and angle from ratio
			int damage = Mathf.RoundToInt(Mathf.Lerp(AoEMinDamage, AoEMaxDamage, ratio));
			float force = Mathf.Lerp(AoEMinKnockbackForce, AoEMaxKnockbackForce, ratio);
			float angle = Mathf.Lerp(AoEMinKnockbackAngle, AoEMaxKnockbackAngle, ratio);
			
			// The direction is flattened and then rotated by angle about a horizontal axis at
			// right angles to it, which tilts the knockback out of the ground plane.
			vectorToPlayer.y = 0;
			vectorToPlayer.Normalize ();
	
			Vector3 axis = Vector3.Cross (vectorToPlayer, Vector3.up);
			Vector3 drag = Quaternion.AngleAxis (angle, axis) * vectorToPlayer * force;
			
			StrafeMan_Controller.playerComponent.Knockback (drag);
			HealthHandler.getHandler (StrafeMan_Controller.playerGameObject).sendDamage (gameObject, HealthHandler.getHandler (StrafeMan_Controller.playerGameObject), "Brick AoE", damage);
		}

		// This hits everything else in range once per HealthHandler; the player is handled by the
		// distance check above. Colliders on the same Brick are skipped by comparing its root
		// HealthHandler.
		Collider[] cols = Physics.OverlapSphere(Transform.position, AoERadius);
			
			HealthHandler selfHealth = GetComponent<HealthHandler>();
			HashSet<HealthHandler> hitHandlers = new HashSet<HealthHandler>();
			// The player's handler is added first, so the overlap loop cannot damage the player a
			// second time.
			hitHandlers.Add(HealthHandler.getHandler(StrafeMan_Controller.playerGameObject));
			for (int i = 0; i < cols.Length; i++)
			{
				Collider col = cols[i];
				
				HealthHandler otherHealth = HealthHandler.getHandler(col.gameObject);
				// HashSet.Add returns false for a handler already hit, so a target with several
				// colliders is damaged only once.
				if (otherHealth == null || !hitHandlers.Add(otherHealth))
				{
					continue;
				}

				Brick_Controller otherBrick = otherHealth.GetComponentInParent<Brick_Controller>();
				HealthHandler brickHealth = otherBrick != null ? otherBrick.GetComponent<HealthHandler>() : null;

				if (brickHealth != selfHealth)
				{
					// Other targets take a flat 20, not the distance-scaled damage the player
					// gets. The explosion impulse applies only to colliders with a rigidbody.
					otherHealth.sendDamage(this.gameObject, otherHealth, "Brick", 20f);
					AttemptAddForce(Vector3.up * 2000f, this.transform.position, col.transform, col);
				
					Rigidbody body = col.attachedRigidbody;
					if (body != null)
					{
						body.AddExplosionForce(3000f, Transform.position, AoERadius, 2f, ForceMode.Impulse);
						
					}
				}
				
			}
			// Set even when nothing was in range.
			dealtAoEDamage = true;
	}

	public void AE_SpawnAoEffect()
	{
		// Cross(right, GroundNormal) points along Brick's forward laid onto the ground, so the
		// effect follows the slope.
		Object.Instantiate(AoEffectPrefab, Transform.position, Quaternion.LookRotation(Vector3.Cross(Transform.right, GroundNormal)));
		Strafe_Utils.PlayAudioAt(AOEHit, Transform.position, 1.0f, 10.0f, 0.5f, BrickMixer);
	}

	public void AE_ApplyMeleeDamage()
	{
		// The tree must hold a SharedTransform "Target" with a value, or this throws.
		Transform target = (myBehaviorTree.GetVariable("Target") as SharedTransform).Value;
		
		Vector3 vectorToTarget = target.position - Transform.position;
		// Example: with MeleeFOV 35, the target must be within 3 units and within 17.5 degrees of
		// forward on either side.
		if (vectorToTarget.sqrMagnitude <= MeleeRange*MeleeRange && Vector3.Angle (transform.forward, vectorToTarget) <= MeleeFOV*0.5f)
		{
			vectorToTarget.y = 0;
			vectorToTarget.Normalize ();

			Vector3 axis = Vector3.Cross (vectorToTarget, Vector3.up);
			Vector3 drag = Quaternion.AngleAxis (MeleeKnockbackAngle, axis) * vectorToTarget * MeleeKnockbackForce;

			// The player gets knockback. Any other target gets the drag scaled by 20000 as a force
			// on its first BoxCollider in children, if it has one.
			if (target == StrafeMan_Controller.playerGameObject.transform)
			{
				StrafeMan_Controller.playerComponent.Knockback (drag);
			}
			else
			{
				Collider targetCollider = target.GetComponentInChildren<BoxCollider>();

				if (targetCollider != null)
				{
					AttemptAddForce (drag * 20000f, targetCollider.transform.position, targetCollider.transform, targetCollider);
				}
			}
			
			HealthHandler.getHandler (target.gameObject).sendDamage (gameObject, HealthHandler.getHandler(target.gameObject), "Brick Melee", MeleeDamage);
		}
		
		// Both values are set even on a miss, so the melee timeout counts from this swing.
		dealtMeleeDamage = true;
		lastMeleeAttack = Time.time;
	}

	public void AE_EndMeleeAttack()
	{
		meleeAttacking = false;
	}

	protected override void die()
	{	
		base.die();
		
		Strafe_Utils.PlayAudioAt (ChestBust, transform.position, 1f, 4f, 0f, BrickMixer);
		
		// Velocities are cleared so the death impulses start from rest.
		for (int i = 0; i < myRBs.Length; i++)
		{
			Rigidbody rb = myRBs[i];
			
			rb.velocity = Vector3.zero;
			rb.angularVelocity = Vector3.zero;
		}
		
		
		Vector3 lowestBodyPartCenter = LowestBodyPart.position;
		Vector3 frontward = -Transform.forward;
		
		
		for (int i = 0; i < KnockbackBodyPartsOnDeath.Length; i++)
		{
			Transform bodyPart = KnockbackBodyPartsOnDeath[i];

			Rigidbody rb = bodyPart.GetComponent<Rigidbody>();
			
			if (rb == null)
			{
				continue;
			}
			
			float height = rb.position.y - lowestBodyPartCenter.y;
			
			// Every listed part that has a rigidbody gets the same backward impulse.
			rb.AddForce(frontward * MaxKnockbackForce, ForceMode.Impulse);
		}
		
		BrickRenderer.sharedMesh = CorpseModel;
		BrickRenderer.sharedMaterial = CorpseMaterial;

		for (int i = 0; i < ArmGibs.Length; i++)
		{
			Transform gib = ArmGibs[i];
			GameObject gibGO = gib.gameObject;
			
			Rigidbody gibRB = gibGO.GetComponent<Rigidbody>();
			// Gibs with a rigidbody become dynamic and are unparented. Gibs without one stay
			// attached but are still shown.
			if (gibRB)
			{
				gibRB.isKinematic = false;
				gib.parent = null;
			}
			gibGO.SetActive (true);

			for (int j = 0; j < gib.childCount; ++j)
			{
				Transform child = gib.GetChild (j);
				GameObject childGO = child.gameObject;

				childGO.SetActive (true);
			}
		}

		// Spawn fx for bursting chest cavity
		Object.Instantiate(ChestBurstFXPrefab, GutPiecesRoot.position, Quaternion.identity);

		ChestPiecesRoot.gameObject.SetActive (true);
		Vector3 frontDir = Transform.forward;
		// Always takes child 0. Unparenting removes it from the root, so the loop ends when the
		// root is empty, even through the continue.
		while (ChestPiecesRoot.childCount > 0)
		{
			Transform piece = ChestPiecesRoot.GetChild (0);
			piece.parent = null;
			Rigidbody pieceRB = piece.GetComponent<Rigidbody>();
			if (pieceRB == null)
			{
				continue;
			}
			
			Renderer pieceRenderer = piece.GetComponent<Renderer>();
			// Pushes each piece along the flat direction from the root to its bounds centre, moved
			// one unit forward, so pieces fly outward with a forward bias.
			Vector3 center = pieceRenderer.bounds.center+frontDir-ChestPiecesRoot.position;
			center.y = 0;
			
			pieceRB.AddForce((center).normalized * ChestBurstForce, ForceMode.Impulse);
		}
		GutPiecesRoot.gameObject.SetActive (true);
		while (GutPiecesRoot.childCount > 0)
		{
			Transform piece = GutPiecesRoot.GetChild (0);
			piece.parent = null;
			Rigidbody pieceRB = piece.GetComponent<Rigidbody>();
			if (pieceRB == null)
			{
				continue;
			}
			
			Renderer pieceRenderer = piece.GetComponent<Renderer>();
			Vector3 center = pieceRenderer.bounds.center+frontDir-GutPiecesRoot.position;
			center.y = 0;
			
			pieceRB.AddForce((center).normalized * ChestBurstForce, ForceMode.Impulse);
		}
	}
	
	public void handleDamage (ref HealthHandler.DamageInfo info )
	{
		// Only damage forwarded by TummyBodyPart, which adds the "tummy-" prefix, can hurt Brick.
		if (!info.Source.StartsWith("tummy-"))
		{
			info.Damage = 0;
		}
		else if (myAnimator != null)
		{
			AnimatorStateInfo stateInfo = myAnimator.GetCurrentAnimatorStateInfo(0);
			
			bool wakingUp = stateInfo.IsTag("Crouch");
			bool standingUp = stateInfo.IsTag("StandUp");
			
			if (wakingUp || standingUp)
			{
				info.Damage = 0;
			}
			else if (!IsReckless)
			{
				// Example: 50 tummy damage before Brick is reckless becomes 50*0.2 = 10.
				info.Damage *= SafeModeDamageMultiplier;
			}
		}
	}
	
	public bool IsReckless
	{
		get
		{
			return Reckless.Value;
		}
	}
	
	public Animator myAnimator
	{
		get
		{
			return mechanim;
		}
	}

	public bool IsMeleeAttacking
	{
		get
		{
			return meleeAttacking;
		}
	}

	public bool DealtAoEDamage
	{
		get
		{
			return dealtAoEDamage;
		}
	}

	public bool DealtMeleeDamage
	{
		get
		{
			return dealtMeleeDamage;
		}
	}

	public bool IsAttacking
	{
		get
		{
			// Checks only animator layer 0.
			return mechanim.GetCurrentAnimatorStateInfo(0).IsTag("Attack");
		}
	}
	
	public bool IsIdling
	{
		get
		{
			return mechanim.GetCurrentAnimatorStateInfo(0).IsTag("Idle");
		}
	}
	
	//Stuff below here not ported to BT
	public void SetAwakeState(SharedBool awakeState, float time)
	{
		awake = awakeState;
		Invoke ("SetAwakeState_Impl", time);
	}
	
	private void SetAwakeState_Impl()
	{
		awake.Value = true;
	}
	
	private SharedBool awake;
	
}
