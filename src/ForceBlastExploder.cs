using UnityEngine;
using System.Collections.Generic;
using vp_FPSExamples;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using System;

public class ForceBlastExploder : Exploder {
	public override void Explode () {
		Vector3 middlePosition = Vector3.zero;
		middlePosition = transform.TransformPoint(ExplosionPosOffset);

		exploded = true;
		if(ExplosionPrefab != null){
			GameObject temp = vp_Utility.Instantiate (ExplosionPrefab, middlePosition - StrafeMan_Controller.playerComponent.CameraForward*0.2f, Quaternion.identity) as GameObject;
		}

		Strafe_Utils.applyAudioAggro (middlePosition, 40f, 3f,null,"Default",-1);

		// The overlap uses the larger of the two radii so one query covers both damage and force.
		float MaxRadius = Mathf.Max(ExplosionMaxDamageRadius, ExplosionMaxForceRadius);
		Collider[] hitColliders = Physics.OverlapSphere(middlePosition, MaxRadius,ColMask);



		Vector3 upMiddle = middlePosition;
		upMiddle.y -= ExplosionUpModifer;

		vp_FPController vp_FPC = null;
		//keep track of gameObjects we have already damaged to prevent killing things with multi colliders
		HashSet<HealthHandler> healthhandlers = new HashSet<HealthHandler>();
		//also keep track of the root transform of Controllers we've found, because there can be multiple colliders in some controllers (Wardog etc.)
		HashSet<vp_FPController> enemycontrolerscollidedwith = new HashSet<vp_FPController>();
		foreach (Collider hit in hitColliders) {
			HealthHandler enemy = HealthHandler.getHandler (hit.gameObject);
			// Measured from the hit object's transform, not the collider surface, so large
			// colliders can be skipped even when touched.
			Vector3 offsetPos = hit.gameObject.transform.position - middlePosition; //offset that we'll use to launch the enemy with
			float distance = Vector3.Distance(hit.gameObject.transform.position, middlePosition);
			if (distance > ExplosionMaxDamageRadius && distance > ExplosionMaxForceRadius) {continue;}

			float sqrDistance = offsetPos.sqrMagnitude;
			float maxSqrExplosionRadius = ExplosionMaxDamageRadius * ExplosionMaxDamageRadius;
			float minSqrExplosionRadius = ExplosionMinDamageRadius * ExplosionMinDamageRadius;
			float clampedSqrDistance = Mathf.Clamp(sqrDistance, minSqrExplosionRadius, maxSqrExplosionRadius);
			// Falloff is on squared distance: with max 10 and min 2, a target at 5 gives 1 -
			// 25/100 = 0.75.
			float dealtDamagePercentage = 1-(clampedSqrDistance / maxSqrExplosionRadius); //the higher the percentage the more damage we do


			float maxSqrForceRadius = ExplosionMaxForceRadius * ExplosionMaxForceRadius;
			float minSqrForceRadius = ExplosionMinForceRadius * ExplosionMinForceRadius;
			float clampForce = Mathf.Clamp (sqrDistance, minSqrForceRadius, maxSqrForceRadius);
			// The force falloff mirrors the damage falloff, but with the force radii.
			float distanceForcePercent = 1f - (clampForce / maxSqrForceRadius);
			if (enemy != null) {
				// Truncated to a whole number first, then clamped, so MinDamage applies even at
				// the edge of the radius.
				float dealtDamage = (int)(dealtDamagePercentage * MaxDamage);
				//NEW now the closer the enemy is, the more damage they recieve. 
				dealtDamage = Mathf.Clamp (dealtDamage, MinDamage, MaxDamage);
				if (!healthhandlers.Contains (enemy)) {
					// Bumps HitsThisLevel only from 0 to 1, and only when TriggerAudioTransition
					// is set.
					if(TriggerAudioTransition && StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel.Get() == 0) StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel.Set(StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel.Get()+1);
					if (CanApplyDamageOnlyOncePerHeathHandler) {
						healthhandlers.Add (enemy);
					}
				}
				if (Enemy_Controller.GetEnemyController (hit.gameObject) != null) {
					//I don't like how units with a lot of colliders (like the wardog or shieldbot) are more susceptible to the explosion. Because one blow adds lots of forces.
					//Therefore we should keep track of which enemycontrollers are affected.
					//However empty shells are specific with this so we use a hashset of vp_fpc instead of Enemy_Controller (they're almost the same thing anyway

					Enemy_Controller ec = Enemy_Controller.GetEnemyController (hit.gameObject);
					// This skips a controller already pushed, but only when
					// CanApplyForceOnlyOnceonControllers added it to the set below.
					if (!enemycontrolerscollidedwith.Contains (ec)) {
						

						//now check to see if we handle animations manually
						if (ec != null) {
							
							if (ec.RagdollTransforms != null && ec.RagdollTransforms.Count > 0) {
							
								//This makes enemy die as a result of the thing hitting them
								enemy = ec.GetComponent<HealthHandler>();
								// The "Push" damage of 200 runs before the forces and before the
								// Animator is removed.
								enemy.sendDamage (base.gameObject, enemy, "Push", 200f, false);

								foreach(Transform  t in ec.OriginalTransforms)
								{
									if(t ==null)continue;
									Collider col = t.GetComponent<Collider>();
									if(col ==null)continue;


									Vector3 dif = t.position - upMiddle;
									// Forces point away from upMiddle, which sits
									// ExplosionUpModifer below the centre, so a positive modifier
									// tips the launch upward.
									Enemy_Controller.AttemptAddForce (dif.normalized * MaxForce,transform.position,t,col,ForceMode.Acceleration);
									// Throws if OriginalToRagDollTransform has no entry for a
									// collider-bearing original transform.
									Transform ragdollTransform = ec.OriginalToRagDollTransform[t];

									//add a listener that will apply splash charges if the thing hits a wall in the ragdoll
									CollisionListener listener = ragdollTransform.gameObject.AddComponent<CollisionListener>();
									// The wall-hit callback is attached after 0.1 s, so contacts
									// made right at launch don't count.
									vp_Timer.In(0.1f,delegate {listener.OnEnterCallBacks += PushBullet.HitWall;});

								}
								// Removing the Animator and disabling the behaviour tree leaves
								// the limbs to physics alone.
								Destroy (ec.GetComponent<Animator>());
								BehaviorTree bt = ec.GetComponent<BehaviorTree> ();
								if (bt != null) {
									bt.enabled = false;
								}
							} else { //vanya or other battery pack dude

								if (ec.GetComponent<WarMachine_Controller>() == null) //Warmachine controller has its own custom method of using this script
									ec.AddForce ((((ec.transform.position - upMiddle).normalized + Vector3.up * 0.4f) + UnityEngine.Random.insideUnitSphere * 0.3f) * (MaxForce / 1000));
								
								// Only direct children are visited; deeper colliders get no
								// listener and stay kinematic.
								foreach (Transform t in ec.transform) {

									if (t.GetComponent<Collider> () != null) {
										Rigidbody rb = t.GetComponent<Rigidbody> ();

										if (rb != null) {
											rb.isKinematic = false;
										}
										CollisionListener listener = t.gameObject.AddComponent<CollisionListener> ();
										vp_Timer.In (0.1f, delegate {
											listener.OnEnterCallBacks += PushBullet.HitWall;
										});
									}
								}
							}
						}

						if (CanApplyForceOnlyOnceonControllers) {
							enemycontrolerscollidedwith.Add (ec);
						}
					}
				}
			}
		}

		//Destroy the Trigger Collider and jettison
		if(DestroyOnExplosion)Destroy (transform.parent.gameObject);
	}

}
