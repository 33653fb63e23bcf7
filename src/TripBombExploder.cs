/*
 * Makes an explosion that sweeps a sphere along the object's local left axis for Length. Each
 * collider hit takes damage and push that fall off with squared distance. Optional sets make sure
 * each health handler is damaged only once and each controller is pushed only once. Every
 * rigidbody hit is pushed, and so is anything that Enemy_Controller.AttemptAddForce accepts.
 * Explode acts only on its first call and then destroys the object, unless DestroyOnExplosion is
 * off.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System;

public class TripBombExploder : MonoBehaviour 
{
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

	public float Length;

	public float MaxDamage;
	public float MinDamage;

	public float MaxForce;
	public float MinForce;

	public string DamageID;
	public bool TriggerAudioTransition;

	public float AggroTravelDistance = 40f;
	public float AggroVolume = 3f;

	public bool DestroyOnExplosion = true;

	public float enemyControllerForceModifier = 0.001f;
	public float PlayerControllerForceModifier = 0.002f;
	
	public bool CanApplyDamageOnlyOncePerHeathHandler = true;
	public bool CanApplyForceOnlyOnceonControllers = true;
	
	public int[] LayersToNotCollideWith;
	protected int ColMask;
    public bool ShowHandle;
	public bool hasExploded = false;

	public Vector3 ExplosionPosOffset = Vector3.zero;

	public void Start()
	{
		// An empty exclusion list leaves every layer in the mask.
		if(LayersToNotCollideWith.Length > 0)
		{
			ColMask = Strafe_Utils.AllLayersExcept(LayersToNotCollideWith);
		}
		else
		{
			ColMask = Physics.AllLayers;
		}
	}
	
	public void Explode()
    {
		if(hasExploded == true)
		{
			return;
		}
		hasExploded = true;

		Vector3 explosionPos = Vector3.zero;
		explosionPos = transform.TransformPoint(ExplosionPosOffset);
        if (ExplosionPrefab != null)
        {
			// The effect is pulled 0.2 units toward the camera and faces along the object's right
			// axis.
			GameObject smoke = vp_Utility.Instantiate(ExplosionPrefab, explosionPos - StrafeMan_Controller.playerComponent.CameraForward * .2f, Quaternion.LookRotation(transform.right)) as GameObject;
        }
        Strafe_Utils.applyAudioAggro(explosionPos, AggroTravelDistance, AggroVolume);

        //Multimode Explosion

        //Prod the world and stuff
        var maxForceDistance = Mathf.Max(ExplosionMaxDamageRadius, ExplosionMaxForceRadius);

        RaycastHit[] overlappedColliders = Physics.SphereCastAll(explosionPos, maxForceDistance, -transform.right, Length,ColMask);
		Vector3 closestPoint = explosionPos;
		vp_FPController playerController = null;

        HashSet<HealthHandler> HitHandlers = new HashSet<HealthHandler>();
		HashSet<vp_FPController> HitControllers = new HashSet<vp_FPController>();

		foreach (var c in overlappedColliders)
        {
			HealthHandler hitDamage = HealthHandler.getHandler(c.collider.gameObject);



			Vector3 deltaPoly = c.collider.gameObject.transform.position - explosionPos;
			float deltaPolyDist = Vector3.Distance(c.collider.gameObject.transform.position, explosionPos);

			float deltaSquared = deltaPoly.sqrMagnitude;

			var damageMaxDist = ExplosionMaxDamageRadius * ExplosionMaxDamageRadius;
			var damageMinDist = ExplosionMinDamageRadius * ExplosionMinDamageRadius;

			// Falloff uses squared distances to the hit object's origin: percent = 1 - clamp(d²,
			// min², max²) / max². For example, with max 10, min 2 and an object at 5, the result
			// is 1 - 25/100 = 0.75. Anything within 2 gets 0.96, and anything beyond 10 gets 0.
			var damageDistClamped = Mathf.Clamp(deltaSquared, damageMinDist, damageMaxDist);
			var damagePercent = 1f - (damageDistClamped / damageMaxDist);

			var forceMaxDist = ExplosionMaxForceRadius * ExplosionMaxForceRadius;
			var forceMinDist = ExplosionMinForceRadius * ExplosionMinForceRadius;
			var forceDistClamped = Mathf.Clamp(deltaSquared, forceMinDist,forceMaxDist);
			var forcePercent = 1f- (forceDistClamped / forceMaxDist);

			if (hitDamage != null)
            {
				

				// The damage is truncated to a whole number and then clamped, so beyond the damage
				// radius a target still takes MinDamage. For example, 0.75 with MaxDamage 100
				// deals 75.
				float modDamage = (int)(damagePercent * MaxDamage);
				modDamage = Mathf.Clamp(modDamage, MinDamage, MaxDamage);
				if(HitHandlers.Contains(hitDamage) == false)
				{
					hitDamage.sendDamage(base.gameObject, hitDamage, DamageID, modDamage, true);

					// The first damaging hit in a level, with TriggerAudioTransition set, raises
					// the level's hit count from 0 to 1.
					if (TriggerAudioTransition && StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel.Get() == 0)
					{
						StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel.Set(StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel.Get() + 1);
					}
					if (CanApplyDamageOnlyOncePerHeathHandler == true)
					{
						HitHandlers.Add(hitDamage);
					}
				}
				

				if(Enemy_Controller.GetEnemyController(c.collider.gameObject) != null)
				{
					var controller = Enemy_Controller.GetEnemyController(c.collider.gameObject);
					if (HitControllers.Contains(controller) == false)
					{
						controller.setMotorThrottle(((controller.transform.position - closestPoint).normalized) * forcePercent * MaxForce* enemyControllerForceModifier);
						if (CanApplyForceOnlyOnceonControllers == true)
						{
							HitControllers.Add(controller);
						}
					}
				}

				//controller for bomb jumping
				if (playerController == null && c.transform.root == StrafeMan_Controller.playerGameObject.transform)
				{
					playerController = c.transform.root.GetComponent<vp_FPController>();
					if (HitControllers.Contains(playerController) == false)
					{
						playerController.AddForce((playerController.transform.position - closestPoint).normalized * forcePercent * MaxForce * PlayerControllerForceModifier);
						if (CanApplyForceOnlyOnceonControllers == true)
						{
							HitControllers.Add(playerController);
						}
					}
				}
			}

            // Rigidbody and enemy pushes apply to every hit collider, with or without a health
            // handler, and the enemy push is scaled by 0.7.
            if(c.collider.attachedRigidbody != null)
                c.collider.attachedRigidbody.AddForce((c.collider.gameObject.transform.position - closestPoint).normalized * (MaxForce * forcePercent));

            Enemy_Controller.AttemptAddForce((c.collider.gameObject.transform.position - closestPoint).normalized * (MaxForce * forcePercent) * .7f, c.transform.position, c.transform, c.collider);
        }
		//end multimode
		if(DestroyOnExplosion)
		{
			Destroy(gameObject);
		}
	}

}
