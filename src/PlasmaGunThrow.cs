/*
 * A thrown explosive. Start nudges it forward and up, adds spin, and launches it along its own
 * forward or the player camera's. The fuse counts down only once RequireContact is false, which
 * happens on the first collision. A nonzero LockPosition freezes the body and pulls it to that
 * point while a beep plays. Explode spawns the impact prefab, raises audio aggro, damages and
 * pushes nearby objects, then destroys this object.
 */
using UnityEngine;

public class PlasmaGunThrow : MonoBehaviour {
	public float throwForce = 2;
	public Vector3 StartingAngularVelocity = new Vector3(0f,5f,0f);
	public GameObject ImpactPrefab;
	private Rigidbody myRB;
	public float addDownForce = 0f;
	public bool RequireContact = true;
	public float fuse = 2f;
	public float explosionForceRadius = 3;
	public float explosionDamageRadius = 3;
	public float maxDamage = 250;
	public float Force = 0;
	public AudioClip FuseSound;
	private AudioSource fuseSource;
	public bool AddPlayerForwardVelocty = false;
	public bool useCameraForward = false;
	private float LockLerp = 0;
	[HideInInspector]
	public Vector3 LockPosition = Vector3.zero;
	private AudioSource Beeping;

	// Use this for initialization
	void Start () {
		transform.position = transform.position + transform.forward*0.5f;
		transform.position = transform.position + transform.up * 0.3f;
		myRB = GetComponent<Rigidbody>();
		myRB.AddRelativeTorque(StartingAngularVelocity);

		if(!useCameraForward) {
			myRB.velocity = transform.forward * throwForce;
		} else {
			myRB.velocity = StrafeMan_Controller.playerComponent.myCamera.Forward * throwForce;
			myRB.velocity += Vector3.down*addDownForce;
		}
		if(AddPlayerForwardVelocty) {
			myRB.velocity += StrafeMan_Controller.playerComponent.myCamera.Forward*StrafeMan_Controller.playerComponent.Velocity.magnitude;
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Vector3.zero serves as the unlocked value.
		if (LockPosition != Vector3.zero) {
				myRB.velocity = new Vector3 (0, 0, 0);
				myRB.useGravity = false;
				myRB.constraints = RigidbodyConstraints.FreezeAll;
				// LockLerp grows by 5 per second and is never reset, so t reaches 1 after about
				// 0.2 seconds and the object then sits exactly on LockPosition.
				LockLerp += Time.deltaTime * 5.0f;
				transform.position = Vector3.Lerp (transform.position, LockPosition, LockLerp);

			// Beeping doubles as a flag: only the first locked frame fetches the AudioSource and
			// starts it.
			if(Beeping == null) {
				Beeping = GetComponent<AudioSource>();
				Beeping.Play();
			}
		}


		if (!RequireContact) {
			// The fuse sound is created once and parented to this object, so it follows the object
			// and is destroyed with it.
			if (fuseSource == null && FuseSound!=null) {
				fuseSource = Strafe_Utils.PlayAudioAt (FuseSound, this.transform.position, 1, 1, 0, null, true, 1, 1.01f);
				fuseSource.transform.parent = transform;
			}
			fuse -= Time.deltaTime;
		}
		if (fuse < 0) {
			Explode();

		}
	}

	public virtual void Explode(){
		if (ImpactPrefab != null) {
			GameObject impact =  (vp_Utility.Instantiate(ImpactPrefab, transform.position- StrafeMan_Controller.playerComponent.CameraForward*0.2f, Quaternion.identity)) as GameObject; 
		}
		Strafe_Utils.applyAudioAggro(this.transform.position, 40, 3, null);
		Collider[] hits = Physics.OverlapSphere(this.transform.position, explosionForceRadius);
		Vector3 explosionPos = transform.position;
		// Pushes are measured from 1.5 below the centre, which tilts them upward.
		explosionPos.y -= 1.5f;

		vp_FPController fpControl = null;
		// Ensures a handler reached through several colliders is damaged only once.
		System.Collections.Generic.HashSet<HealthHandler> damagedHandlers = new System.Collections.Generic.HashSet<HealthHandler>();
		foreach (Collider col in hits) {
			HealthHandler hh = HealthHandler.getHandler (col.gameObject);
			Vector3 distance = col.gameObject.transform.position-this.transform.position;
			float sqrDist = distance.sqrMagnitude;
			float sqrdamageRadius = explosionDamageRadius*explosionDamageRadius;
			// Falloff uses squared distance. At radius 3 and distance 1.5 the multiplier is 1 -
			// 2.25/9 = 0.75. Beyond the radius it is zero.
			float damageMult = Mathf.Max(0f, 1f-sqrDist/sqrdamageRadius);

			float sqrRange = explosionForceRadius*explosionForceRadius;
			// Force falls off the same squared way. Colliders are gathered with
			// explosionForceRadius, so a larger damage radius reaches no farther.
			float forceMult = Mathf.Max(0f, 1-sqrDist/sqrRange);
			if (hh!=null){
				if (damagedHandlers.Add(hh))
					hh.sendDamage(this.gameObject, hh, "RailgunShot", (int)(damageMult* maxDamage),false);
				if (Enemy_Controller.GetEnemyController (col.gameObject) != null) {
					Enemy_Controller ec = (Enemy_Controller.GetEnemyController (col.gameObject));
					// Enemies get a motor throttle along the outward direction, scaled by 0.001 of
					// Force. The player below gets 0.002 of Force.
					ec.setMotorThrottle (((ec.transform.position-explosionPos).normalized)*forceMult*Force*.001f);
				}
				// fpControl doubles as a once-only flag, so the player is pushed at most once even
				// if several of its colliders are hit.
				if(fpControl==null&&col.transform.root == StrafeMan_Controller.playerGameObject.transform){
					fpControl = col.transform.root.GetComponent<vp_FPController>();
					fpControl.AddForce(((fpControl.transform.position-explosionPos).normalized)*forceMult*Force*.002f);
				}
			}
			if (col.attachedRigidbody != null) {
				col.attachedRigidbody.AddForce(vp_Utility.NaNSafeVector3((((col.gameObject.transform.position-explosionPos).normalized)*(Force * forceMult))));

			}

		}


		Destroy (this.gameObject);
	}
	void OnCollisionEnter(Collision Col){
		// Any contact arms the fuse countdown in Update.
		RequireContact = false;	
	}
}
