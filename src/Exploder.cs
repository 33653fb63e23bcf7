/*
 * Deals distance-scaled damage and pushes everything inside a sphere when it explodes, either
 * after a fuse or on a direct Explode call. StartFuse runs a coroutine that waits FuseTime and
 * then explodes, unless Explode already ran. OnEnable resets both flags, so a pooled instance can
 * be reused. Explode gathers colliders into a shared static buffer, damages each collider's
 * HealthHandler, and shoves enemies, the player controller and rigidbodies. It then destroys the
 * object or returns it to the pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Exploder : MonoBehaviour, ISecondaryDamageUpgrades {
	[Tooltip("Explosion Prefab is spawned on explosion")]
	public GameObject ExplosionPrefab;
	[Tooltip("This is the furthest the force will travel")]
	public float ExplosionMaxForceRadius;
	[Tooltip("Distances below the minimum will be clamped to this")]
	public float ExplosionMinForceRadius;
	[Tooltip("This is the furthest the Damage will travel")]
	public float ExplosionMaxDamageRadius;
	[Tooltip("Distances below the minimum will be clamped to this")]
	public float ExplosionMinDamageRadius;
	[Tooltip("We will artificially lower the explosion point by this amount\nPositive numbers will result in a lower position")]
	public float ExplosionUpModifer;
	public float MaxDamage;
	public float MinDamage;
	public float MaxForce;
	public float MinForce;
	public string DamageID;
	public float FuseTime;
	public bool TriggerAudioTransition;
	public float AggroTravelDistance = 40;
	public float AggroVolume = 3;
	public bool DestroyOnExplosion = true;
	public float TorqueMultiplier = 1;
	public float enemyControllerForceModifier = 0.001f;
	public float PlayerControllerForceModifier = 0.002f;

	public Vector3 ExplosionPosOffset = Vector3.zero;

	protected bool fuseStarted;

	public bool isFuseStarted{
		get{
			return fuseStarted;
		}
	}
	protected bool exploded;
	public int[] LayersToNotCollideWith;
	protected int ColMask;

	public bool AddRandomTorque = false;

	public bool CanBlastAliveEnemiesAround = false;
	public bool CanRocketJump = false;
	public float RocketJumpModifier;

	public bool CanApplyDamageOnlyOncePerHeathHandler;
	public bool CanApplyForceOnlyOnceonControllers;

	public bool ShowHandle;
	public bool forcedNoPooling = false;

	// Use this for initialization
	public void Start () {
		// With no excluded layers the mask is Physics.AllLayers, every layer.
		if(LayersToNotCollideWith.Length > 0){
			// The mask is built once in Start, so later changes to LayersToNotCollideWith are not
			// picked up.
			ColMask = Strafe_Utils.AllLayersExcept(LayersToNotCollideWith);
		}else{
			ColMask = Physics.AllLayers;
		}
	}

	/// <summary>
	/// Runs on every enable, including reuse from the pool. It turns rocket jumping back on,
	/// replaces a zero modifier with 1, and clears the fuse and exploded flags.
	/// </summary>
	void OnEnable(){
		CanRocketJump = true;
		if (RocketJumpModifier == 0) {
			RocketJumpModifier = 1;
		}
		fuseStarted = false;
		exploded = false;
	}

	public void StartFuse(){
		fuseStarted = true;
		// On an inactive component the flag is still set, but no coroutine starts and no explosion
		// follows.
		if(isActiveAndEnabled)
			StartCoroutine (DelayExplosion (FuseTime));
	}

	IEnumerator DelayExplosion(float delayTime){
		yield return new WaitForSeconds(delayTime);
		// Skips a second explosion when Explode was already called directly while the fuse was
		// running.
		if (!exploded) {
			Explode ();
		}
	}
	
	/// <summary>
	/// Shared by every Exploder and holds 100 colliders, so OverlapSphereNonAlloc ignores any
	/// further colliders in a single blast.
	/// </summary>
	protected static Collider[] _CollisionBuffer = new Collider[100];
	public virtual void Explode(){
		

		Vector3 ExplosionPos = Vector3.zero;
		// The offset is local, so it follows the object's rotation and scale.
		ExplosionPos = transform.TransformPoint (ExplosionPosOffset);
		exploded = true;
		if (ExplosionPrefab != null) {
			GameObject Ex;
			if(forcedNoPooling){
				Ex = Instantiate(ExplosionPrefab, 
				                                ExplosionPos - StrafeMan_Controller.playerComponent.CameraForward * .2f, Quaternion.identity) as GameObject;
			} else {
				// The effect is placed 0.2 units from the blast point, back toward the camera
				// along the player's camera forward.
				Ex = vp_Utility.Instantiate(ExplosionPrefab, 
				                                ExplosionPos - StrafeMan_Controller.playerComponent.CameraForward * .2f, Quaternion.identity) as GameObject;
			}
		}
		Strafe_Utils.applyAudioAggro(ExplosionPos, AggroTravelDistance, AggroVolume);

		// Querying with the larger radius lets one pass cover both damage and force. Colliders
		// outside both radii are skipped in the loop.
		float fartherRadius = Mathf.Max (ExplosionMaxDamageRadius, ExplosionMaxForceRadius);
		
		int ColCount = Physics.OverlapSphereNonAlloc(ExplosionPos, fartherRadius, _CollisionBuffer, ColMask);
		Vector3 ExPos = ExplosionPos;
		// The lowered point ExPos sets push directions, while ExplosionPos is used for distances.
		ExPos.y -= ExplosionUpModifer;

		vp_FPController ControllerPushed = null;

		// These sets fill only when the matching once-only flags are on. Otherwise a handler
		// reached through several colliders is hit once per collider.
		HashSet<HealthHandler> PushedHandlers = new HashSet<HealthHandler>();
		HashSet<vp_FPController> PushedControllers = new HashSet<vp_FPController>();

		for(int i = 0; i <ColCount; ++i){
			bool isColARootPlayer = false;

			Collider col = _CollisionBuffer[i];
			HealthHandler HH = HealthHandler.getHandler(col.gameObject);

			// A HealthHandler directly on the collider's object takes priority over the one
			// getHandler returns.
			HealthHandler HH2 = col.gameObject.GetComponent<HealthHandler>();
			if(HH2 != null){
				if(HH != null){
					if(HH != HH2){
						HH = HH2;
					}
				} else {
					HH = HH2;
				}
			}

			// Distance is measured to the nearest point of the collider's bounds, so a large
			// object is hit hard when the blast is near its surface.
			Vector3 ToColliderBoundsVector = (col.ClosestPointOnBounds(ExplosionPos) - ExplosionPos);
			float DistancetoImpactSurface = Vector3.Distance(col.ClosestPointOnBounds(ExplosionPos), ExplosionPos);
			if (col.transform.root == StrafeMan_Controller.playerGameObject.transform) {
				isColARootPlayer = true;
			}


			if(DistancetoImpactSurface > ExplosionMaxDamageRadius &&
			   DistancetoImpactSurface > ExplosionMaxForceRadius){
				continue;
			}

			float SqrMagnitude = ToColliderBoundsVector.sqrMagnitude;
			// For the player the damage radius is halved: a MaxDamageRadius of 10 becomes 5,
			// giving RadiusSqrd 25.
			float RadiusSqrd = (ExplosionMaxDamageRadius / (isColARootPlayer ? 2 : 1)) * (ExplosionMaxDamageRadius / (isColARootPlayer ? 2 : 1));

			float MinRadSqrd = ExplosionMinDamageRadius * ExplosionMinDamageRadius;


			float SqrMagClamp = Mathf.Clamp(SqrMagnitude, MinRadSqrd, RadiusSqrd);
			// Falloff is linear in squared distance. With radius 10 and minimum 2, a collider 5
			// away scales by 1 - 25/100 = 0.75. At 2 or closer it scales by 0.96, and at 10 or
			// beyond by 0.
			float ModifierScaleValueForDamage = (1f - (SqrMagClamp / RadiusSqrd));


			float RadiusSqrdForce = ExplosionMaxForceRadius * ExplosionMaxForceRadius;
			float MinRadSqrdForce = ExplosionMinForceRadius * ExplosionMinForceRadius;

			float SqrMagClampForce = Mathf.Clamp (SqrMagnitude, MinRadSqrdForce, RadiusSqrdForce);
			float ModifierScaleValueForForce = (1f - (SqrMagClampForce / RadiusSqrdForce));

			if(HH != null){
				
				// The scaled damage is truncated to a whole number, then clamped to [MinDamage,
				// MaxDamage]. For example, 0.75 × 40 gives 30, and any handler reached takes at
				// least MinDamage.
				float DamageAmount = (int)(ModifierScaleValueForDamage * MaxDamage);
				DamageAmount = Mathf.Clamp(DamageAmount, MinDamage, MaxDamage);
				if(!PushedHandlers.Contains(HH)){
					// The player takes no damage beyond half the damage radius, but the pushes
					// below still apply.
					if(isColARootPlayer == true && ExplosionMaxDamageRadius / 2f < DistancetoImpactSurface){
					} else {
						
						
						
						HH.sendDamage(gameObject, HH, DamageID, DamageAmount, true);
					}
					// Only raises the counter from 0 to 1, marking the first hit of the level.
					if(TriggerAudioTransition && StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel.Get() == 0){
						StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel.Set(StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel.Get()+1);
					}

					if(CanApplyDamageOnlyOncePerHeathHandler){
						PushedHandlers.Add(HH);
					}
				}


				if(CanBlastAliveEnemiesAround && Enemy_Controller.GetEnemyController(col.gameObject) != null){
					Enemy_Controller EC = Enemy_Controller.GetEnemyController(col.gameObject);

					if(!PushedControllers.Contains(EC)){
						// Enemies are pushed through their motor throttle, away from ExPos, scaled
						// down by enemyControllerForceModifier.
						EC.setMotorThrottle((EC.transform.position - ExPos).normalized * ModifierScaleValueForForce * MaxForce * enemyControllerForceModifier  );
						if(CanApplyForceOnlyOnceonControllers){
							PushedControllers.Add(EC);
						}
					}
				}

				// Only the first collider in the player's hierarchy pushes the controller, because
				// ControllerPushed stays set for the rest of the loop.
				if(ControllerPushed == null && isColARootPlayer){
					ControllerPushed = col.transform.root.GetComponent<vp_FPController>();
					if(!PushedControllers.Contains(ControllerPushed)){
						// The horizontal push runs at half strength and is halved again when
						// grounded. Its vertical part is zeroed, so any lift comes from the rocket
						// jump below.
						Vector3 ExplosionForceVector = (ControllerPushed.transform.position - ExPos).normalized * 
							ModifierScaleValueForForce * MaxForce * PlayerControllerForceModifier * .5f;
						if(ControllerPushed.Grounded){
							ExplosionForceVector *= .5f;
						}
						ExplosionForceVector.y = 0;
						ControllerPushed.AddForce(ExplosionForceVector);
						if(CanApplyForceOnlyOnceonControllers){
							PushedControllers.Add(ControllerPushed);
						}
						if(CanRocketJump){
							if(ControllerPushed.Grounded){
								ControllerPushed.setMotorThrottleY(0.01f); // For potentially pushing off a ledge
							}
							// Adding 0.1 gives some lift even at the edge of the force radius. For
							// a blast straight below with force scale 0.4 and modifier 1,
							// FallSpeed becomes 1 × 0.5 × 1 × 0.1 = 0.05 plus the current throttle
							// Y.
							float modNum = (ModifierScaleValueForForce + .1f);
							modNum = modNum = Mathf.Clamp01(modNum);
							ControllerPushed.FallSpeed = (ControllerPushed.transform.position - ExPos).normalized.y * modNum * RocketJumpModifier * .1f + ControllerPushed.getMotorThrottleY();
						}
					}
				}
			}
			if(col.attachedRigidbody != null)
			{

				// Rigidbodies are pushed away from ExPos with Unity's default continuous force
				// mode.
				col.attachedRigidbody.AddForce((col.gameObject.transform.position - ExPos).normalized * (MaxForce * ModifierScaleValueForForce));
				if(AddRandomTorque){
					col.attachedRigidbody.AddTorque(Random.insideUnitSphere * TorqueMultiplier);
				}

			}
			/* Distinct callback */
			Enemy_Controller.AttemptAddForce ((col.gameObject.transform.position - ExPos).normalized * (MaxForce * ModifierScaleValueForForce) * .3f, col.transform.position, col.transform, col);
		}


		// Pooled explosions go back through vp_Utility, and unpooled ones are destroyed outright.
		if(DestroyOnExplosion){
			if (forcedNoPooling) {
				Destroy(gameObject);
			} else {
				vp_Utility.Destroy (gameObject);
			}
		}
			
	}

	/// <summary>
	/// Applies Explode's force falloff to one rigidbody as an impulse. It returns early when the
	/// point at centerOfMass plus position lies beyond ExplosionMaxForceRadius.
	/// </summary>
	public static void QuickExplosionForce(Rigidbody rb, float MaxForce, float ExplosionMinForceRadius, float ExplosionMaxForceRadius, Vector3 ExplosionPos){
		Vector3 ToColliderBoundsVector = rb.gameObject.transform.position - ExplosionPos;
		float DistancetoImpactSurface = Vector3.Distance(rb.centerOfMass + rb.transform.position, ExplosionPos);

		if(DistancetoImpactSurface > ExplosionMaxForceRadius){
			return;
		}
		
		float SqrMagnitude = ToColliderBoundsVector.sqrMagnitude;
		float RadiusSqrdForce = ExplosionMaxForceRadius * ExplosionMaxForceRadius;
		float MinRadSqrdForce = ExplosionMinForceRadius * ExplosionMinForceRadius;
		
		float SqrMagClampForce = Mathf.Clamp (SqrMagnitude, MinRadSqrdForce, RadiusSqrdForce);
		float ModifierScaleValueForForce = (1f - (SqrMagClampForce / RadiusSqrdForce));
		
		if(rb != null)
		{
			
			rb.AddForce((rb.centerOfMass + rb.transform.position - ExplosionPos).normalized * (MaxForce * ModifierScaleValueForForce), ForceMode.Impulse);

		}
	}

	/// <summary>
	/// Both bounds are scaled, so repeated calls compound while SecondaryDamageMultiplier keeps
	/// only the latest value. For example, two calls with 2 make MaxDamage four times larger, but
	/// the multiplier reads 2.
	/// </summary>
	public void MultiplyDamage(float Multiplier){
		MaxDamage *= Multiplier;
		MinDamage *= Multiplier;
		SecondaryDamageMultiplier = Multiplier;
	}

	public void MultiplyDuration(float Multiplier){
		SecondaryDurationMultiplier = Multiplier;
	}

	public float DamageMultiplier{
		get{
			return SecondaryDamageMultiplier;
		}
	}

	public float DurationMultiplier{
		get{
			return SecondaryDurationMultiplier;
		}
	}

	public float SecondaryDamageMultiplier = 1;
	public float SecondaryDurationMultiplier = 1;
}
