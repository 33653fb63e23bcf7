/*
 * Moves a bullet that can be reused. Awake scales its start speed for Easy and HardCore modes and
 * records which children it began with. Start resets speed, lifetime and lerp state, removes
 * children added since Awake, optionally pitches turret shots toward the player, and lays out a
 * straight path of length Range. StandardLerping does the per-step work: a one-time check for
 * walls between the owner and the muzzle, the lifetime countdown, a raycast hit test and the
 * auto-aim sphere. It then places the bullet along the path. HasHit deals damage and force and can
 * retarget the hit enemy's behaviour tree onto the owner.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using UnityEngine;

public class PlasmaBullet : ReliableBullet {
	public bool turretShot;
    public bool effectAggro;
    public bool CantDamageEnemies;

	public bool RemoveUnwantedChildrenOnEnable;
	public bool EffectedByEasyMode;

    /// <summary>
    /// This is reset from _InitialLifeTime on every Start.
    /// </summary>
    private float lifeTime = 5f;

    /// <summary>
    /// The -1 sentinel marks that the first lifeTime value has not been captured yet.
    /// </summary>
    protected float _InitialLifeTime = -1;

	/// <summary>
	/// Children present at Awake; any child not in this set is destroyed on Start.
	/// </summary>
	protected HashSet<Transform> VerifiedChildren = new HashSet<Transform> ();
	private List<Transform> toDelete = new List<Transform> ();

	/// <summary>
	/// Set on Start so that the first StandardLerping step runs TestIfShootingThroughSomething
	/// once.
	/// </summary>
	protected bool WaitForOwner = true;

	protected override void Awake() {
		base.Awake ();

		// The multipliers stack: Easy with EffectedByEasyMode plus HardCore gives 0.8 × 2 = 1.6
		// times the speed.
		if (LevelGenManager.Easy && EffectedByEasyMode) {
			StartBulletSpeed *= 0.8f;
		}

		if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.HardCore) {
			StartBulletSpeed *= 2;
		}

		if (RemoveUnwantedChildrenOnEnable) {
			for (int i = 0; i < transform.childCount; i++) {
				Transform child = transform.GetChild (i);
				if (child != null) {
					VerifiedChildren.Add (child);
				}
			}
		}
	}

	#region implemented abstract members of ReliableBullet

    protected override void Start() {
		WaitForOwner = true;

		// Children attached since Awake, such as objects parented to the bullet later, are
		// collected first and destroyed afterwards, so the child indexes stay valid during the
		// scan.
		if (RemoveUnwantedChildrenOnEnable && VerifiedChildren.Count > 0) {

			if (toDelete.Count > 0) {
				toDelete.Clear ();
			}

			for (int i = 0; i < transform.childCount; i++) {
				Transform child = transform.GetChild (i);
				if (child != null) {
					if (!VerifiedChildren.Contains (child)) {
						toDelete.Add (child);
					}
				}
			}

			for (int i = 0; i < toDelete.Count; i++) {
				Destroy (toDelete [i].gameObject);
			}
		}

		currentT = 0;
		shouldLerp = _initialShouldLerp;
		firstDoHit = false;
		bulletspeed = StartBulletSpeed;
        // The first Start stores the configured lifetime, and later Starts restore it.
        if(_InitialLifeTime ==-1) _InitialLifeTime = lifeTime;
        lifeTime = _InitialLifeTime;

        // For turret shots only the pitch from looking at a point 1.5 above the player's root is
        // kept; yaw and roll stay as spawned.
        if (turretShot) {
			GameObject target = StrafeMan_Controller.playerGameObject;
			Quaternion initRot = transform.rotation;
			Vector3 chest = target.transform.position; chest.y += 1.5f;
			
			transform.LookAt(chest);
			Vector3 initRotEulers = new Vector3(transform.eulerAngles.x,0,0);
			transform.rotation = initRot;
			Vector3 newRotation = new Vector3(initRotEulers.x, initRot.eulerAngles.y, initRot.eulerAngles.z);
			transform.rotation = Quaternion.Euler(newRotation);

        }

        StrafeLayerMask = Strafe_Utils.AllLayersExcept(ignoreCollisionsOnTheseLayers);
		pickRandomImpact();
		m_Initialized = true;
		trueStartLocation = transform.position;
		artificialStartLocation = trueStartLocation;
		finalDestination = trueStartLocation + transform.forward * Range;
		totalDistance = Vector3.Distance(artificialStartLocation, finalDestination);
	}

	public void TestIfShootingThroughSomething() {
		if (owner == null) {
			return;
		}

		// This ray starts 1 unit behind the bullet and is 1 unit long, so it checks the span up to
		// the current position. Enemy and Bullets layers are ignored.
		Ray r = new Ray (transform.position - transform.forward, transform.forward);


		RaycastHit h;
		if (Physics.Raycast (r, out h, 1.0f, Strafe_Utils.AllLayersExcept(new int[] {LayerNumber.Enemies, LayerNumber.EnemiesFlying, LayerNumber.Bullets}))) {
			if (this.owner != h.transform.root.gameObject) {
				HasHit (r, h);
				return;
			}
		}

		// This ray starts 1 unit from the bullet toward the owner, at the bullet's height, and
		// points from the owner toward a spot 1 unit ahead of the bullet. It catches geometry
		// between the owner and the muzzle.
		Ray r2 = new Ray(transform.position + (new Vector3(owner.transform.position.x, transform.position.y, owner.transform.position.z) - transform.position).normalized, (transform.position + transform.forward - new Vector3(owner.transform.position.x, transform.position.y, owner.transform.position.z)).normalized);

		RaycastHit h2;
		if (Physics.Raycast(r2, out h2, 1.3f, Strafe_Utils.AllLayersExcept(new int[] { LayerNumber.Enemies, LayerNumber.EnemiesFlying, LayerNumber.Bullets }))) {
			if (this.owner != h2.transform.root.gameObject) {
				HasHit (r2, h2);
				return;
			}
		}

	}

	public override void CustomMovement() {
        vp_Utility.Destroy(gameObject);
    }

    public override void HasHit(Ray ray, RaycastHit hitInfo) {

		shouldLerp = false;
        transform.position = hitInfo.point;
        if (hitInfo.collider.gameObject.layer == LayerNumber.EnemiesFlying || hitInfo.collider.gameObject.layer == LayerNumber.Enemies) {
            Enemy_Controller c = Enemy_Controller.GetEnemyController(hitInfo.collider.gameObject);
            if (c != null)
            {
                c.bulletHit(hitInfo);
                // An aggro shot sets the enemy tree's Target to the owner's transform.
                if (effectAggro && c.getTree != null)
                {
                    c.getTree.SetVariable("Target", (SharedTransform)owner.transform);
                }
            }
        }

		List<int> unwantedLayers = new List<int> ( NoDecalOnTheseLayers );

		if (!unwantedLayers.Contains (hitInfo.collider.gameObject.layer) && m_ImpactPrefab != null) {
			GameObject impact = vp_Utility.Instantiate(m_ImpactPrefab, hitInfo.point, Quaternion.LookRotation(-hitInfo.normal)) as GameObject;
			impact.transform.Translate(Vector3.back * 0.01f);
			impact.transform.parent = hitInfo.collider.gameObject.transform;
		}

        // also apply damage to anything we hit
        HealthHandler myHealth = HealthHandler.getHandler(hitInfo.collider.gameObject);
        float rand = Random.value * 2;

        if (myHealth != null) {
           
            // With CantDamageEnemies set, hits on enemy layers deal no damage but still apply
            // force below.
            if (CantDamageEnemies)
			{
				// ignore dealing damage if it is an enemy && we can't damage enemies
                if (hitInfo.collider.gameObject.layer == LayerNumber.Enemies || hitInfo.collider.gameObject.layer == LayerNumber.EnemiesFlying)
                {
                    
                }
                else
                {
                    myHealth.sendDamage(gameObject, myHealth, DamageMethodName, (int)this.Damage);
                }// deal damage with the part that was hit.				
			}
			else
			{				
                myHealth.sendDamage(gameObject, myHealth, DamageMethodName, (int)this.Damage);
            }			
            
        }

		if (hitInfo.collider.attachedRigidbody != null) {
			hitInfo.collider.attachedRigidbody.AddForceAtPosition(transform.forward * Force, hitInfo.point);
		}

		Enemy_Controller.AttemptAddForce (transform.forward * Force, hitInfo.point, hitInfo.transform, hitInfo.collider);
		
		vp_Utility.Destroy(gameObject);
	}

	public override void StandardLerping() {
		if (WaitForOwner) {
			WaitForOwner = false;
			TestIfShootingThroughSomething ();
		}

        lifeTime -= Time.fixedDeltaTime;
        if (lifeTime < 0)  vp_Utility.Destroy(gameObject);

		float movement = Time.fixedDeltaTime * bulletspeed;
		// The next position is reached by moving along forward by speed × fixedDeltaTime, e.g. 40
		// × 0.02 = 0.8 units.
		Vector3 nextPos = transform.position + transform.forward * movement;

		Ray ray = new Ray(transform.position, transform.forward);
		RaycastHit raycastHit;
		// Both branches cast the same ray; the second runs only when the bullet's root is not the
		// owner.
		if (BulletDiameter == 0) {
			if (Physics.Raycast(ray, out raycastHit, movement, StrafeLayerMask)) {
				if (owner != raycastHit.transform.root.gameObject) {
					HasHit(ray, raycastHit);
					return;
				}
			}
		} else if (BulletDiameter != 0) {

			if (owner != transform.root.gameObject) {
				if (Physics.Raycast (ray, out raycastHit, movement, StrafeLayerMask)) {
					if (owner != raycastHit.transform.root.gameObject) {
						HasHit (ray, raycastHit);
						return;
					}
				}
			}
		}

		// Auto-aim damages the first non-owner HealthHandler within AutoAimDiameter and stops the
		// lerp below.
		if (AutoAimDiameter != 0) {
			Collider[] cols = Physics.OverlapSphere(transform.position, AutoAimDiameter, StrafeLayerMask);
			HealthHandler h;
			foreach (Collider col in cols) {
				h = HealthHandler.getHandler(col.gameObject);
				if (h != null) {
                    if (owner != col.transform.root.gameObject)
                    {
                        h.sendDamage(gameObject, h, DamageMethodName, (int)this.Damage);
                        shouldLerp = false;
                        playImpact();

                        TryDestroy();
                        break;
                    }
				}
			}
		}

		// Progress is the fraction of the path reached, e.g. 10 units along a 50-unit path gives
		// 0.2. The lerp then places the bullet at that point on the straight line.
		currentT = Vector3.Distance(artificialStartLocation, nextPos) / totalDistance;

		// Once a hit or auto-aim has cleared shouldLerp, the bullet stops moving.
		if (shouldLerp) {
			transform.position = Vector3.Lerp(artificialStartLocation, finalDestination, currentT);
		}
	}

	#endregion
}
