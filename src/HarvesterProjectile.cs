/*
 * Lobbed projectile for a ranged enemy. InitProjectile is called once after spawning and sets the
 * launch speed and spin. Update then moves the object by its own velocity and gravity and spins
 * the model, while FixedUpdate sphere-casts from the previous physics-step position to catch hits.
 * A hit on anything but the owner damages a HealthHandler on a damageable layer, spawns
 * DestructionFX and snaps the object to the hit point. The object is destroyed a frame later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;

public class HarvesterProjectile : MonoBehaviour, IRangedEnemyProjectile {
	[SerializeField]
	private Transform ModelTransformToSpin;
	[SerializeField]
	private LayerMask LayersToHit = 1;
	[SerializeField]
	private LayerMask LayersToDamage = 0;
	[SerializeField]
	private float Damage = 20;
	[SerializeField]
	private float FiringAngle = 45;
	[SerializeField]
	private float CustomGravity = 9.8f;
	[SerializeField]
	private float MinSpinSpeed = 10;
	[SerializeField]
	private float MaxSpinSpeed = 25;

	[SerializeField]
	private GameObject DestructionFX;

	protected Vector3 angleSpinSpeeds;
	protected Vector3 currentVelocity;
	protected Vector3 prevFixedPosition;
	protected Vector3 gravity;
	protected Enemy_Controller projectileOwner;
	protected bool destroyed;
	void Start() {
		prevFixedPosition = transform.position;

	}

	public void InitProjectile(Enemy_Controller owner, Transform target) {
		float travelDistance = Vector3.Distance(transform.position, target.position);
		// Solves the range formula R = v² sin 2θ / g for v = √(R g / sin 2θ). For example, 10
		// units at 45° with gravity 9.8 gives v = √98 ≈ 9.9. The straight-line distance stands in
		// for a flat range.
		float iterSpeed = Mathf.Sqrt(travelDistance / ( Mathf.Sin(2 * FiringAngle * Mathf.Deg2Rad) / CustomGravity));
		// The target only sets the distance; the aim is the current forward pitched up by
		// FiringAngle about the local right axis.
		currentVelocity = Quaternion.AngleAxis(-FiringAngle, transform.right) * transform.forward * iterSpeed;
		gravity = Vector3.up * -CustomGravity;
		projectileOwner = owner;
		angleSpinSpeeds = new Vector3 (UnityEngine.Random.Range(MinSpinSpeed, MaxSpinSpeed), UnityEngine.Random.Range(MinSpinSpeed, MaxSpinSpeed), UnityEngine.Random.Range(MinSpinSpeed, MaxSpinSpeed));
	}
	
	void Update() {
		if (destroyed) {
			return;
		}
		Vector3 currentPosition = transform.position;
		// Position moves with the old velocity before gravity is added.
		currentPosition += currentVelocity * Time.deltaTime;
		currentVelocity += gravity * Time.deltaTime;

		transform.position = currentPosition;

		Vector3 currentAngles = ModelTransformToSpin.eulerAngles;
		currentAngles += angleSpinSpeeds * Time.deltaTime;
		ModelTransformToSpin.eulerAngles = currentAngles;
	}

	void FixedUpdate () {
		if (destroyed) {
			return;
		}
		Vector3 currentPosition = transform.position;
		Ray checkingRaycast = new Ray (prevFixedPosition, currentPosition - prevFixedPosition);
		RaycastHit outInfo = new RaycastHit();
		// The sphere's radius is the x scale, and the cast reaches 2 units along this step's
		// direction of travel.
		if (Physics.SphereCast (checkingRaycast, transform.localScale.x, out outInfo, 2, LayersToHit.value)) {
			Enemy_Controller checkingController = outInfo.transform.GetComponentInParent<Enemy_Controller>();	// wont allow self damage hits
			if (checkingController == null || (checkingController != null && checkingController != projectileOwner)) {
				Debug.Log("Hit " + outInfo.transform, outInfo.transform);
				Debug.Log (outInfo.transform.gameObject.layer + " " + (outInfo.transform.gameObject.layer & LayersToDamage.value));
				// Tests the hit layer's bit against LayersToDamage, which by default contains no
				// layers.
				if ((((1 << outInfo.transform.gameObject.layer) & LayersToDamage.value) )!= 0) {
					HealthHandler hh = outInfo.transform.GetComponent<HealthHandler>();
					if (hh) {
						hh.sendDamage(gameObject, hh, "Harvester Lob Projectile", Damage);
					} 
				}

				if (DestructionFX != null) {
					Instantiate (DestructionFX, outInfo.point, Quaternion.LookRotation (outInfo.normal));
				}
				StartCoroutine (DeferredDestruction ());
				transform.position = outInfo.point;
			}
		}
		prevFixedPosition = currentPosition;
	}

	IEnumerator DeferredDestruction () {
		// Setting the flag first stops movement and hit checks at once, one frame before the
		// object is destroyed.
		destroyed = true;
		int deferredFrames = 1;
		while (deferredFrames-- > 0){
			yield return null;
		}
		Destroy (gameObject);
	}
}
