/*
 * Drives a spinning projectile that homes on enemies for a limited time. Update counts time, turns
 * on the flames and seeking once WarmUp passes and, after LifeTime, shuts the flames, plays the
 * deactivate clip and removes this component. FixedUpdate damps velocity, picks an enemy in range
 * that a ray reaches and pushes toward it. Collisions damage anything with a health handler except
 * the player.
 */
using UnityEngine;

public class KillPursue : MonoBehaviour
{
	public float LifeTime = 5f;

	public float HomingRadius = 25f;
	public float force = 100f; public float maxVelocity = 10f;

	private Enemy_Controller currentTarget;
	private Rigidbody myRb;

	public GameObject[] Flames;

	public float velocityDamp;

	public float WarmUp;
	public float timer;

	protected bool Seeking;

	public AudioClip MalfunctionDeactivate;
	private AudioSource Source;
	
	private Vector3 RandomRotation;

	void Start ()
	{
		myRb = GetComponent<Rigidbody> ();
		myRb.angularVelocity = Random.onUnitSphere * 4;
		Source = GetComponent<AudioSource>();
	}

	void Update ()
	{
		timer += Time.deltaTime;

		if (timer > WarmUp)
		{
			foreach (GameObject flame in Flames)
			{
				flame.SetActive (true);
			}

			Seeking = true;

			// Rerolled every frame after warm-up, so the spin axis changes each frame.
			RandomRotation = Random.onUnitSphere * 40;
		}

		if (timer > LifeTime)
		{
			foreach (GameObject flame in Flames)
			{
				flame.SetActive (false);
			}

			Source.clip = MalfunctionDeactivate;
			Source.loop = false;
			Source.Play ();

			Destroy (this);
		}
	}

	void FixedUpdate ()
	{
		if (!Seeking)
			return;

		transform.Rotate (RandomRotation);

		if (currentTarget != null && !currentTarget.enabled)
		{
			currentTarget = null;
		}

		// Damping is a fraction per physics step: a velocityDamp of 0.1 keeps 90% of the speed.
		myRb.velocity *= (1 - velocityDamp);

		if (currentTarget == null)
		{
			Collider[] cols = Physics.OverlapSphere (transform.position, HomingRadius, Strafe_Utils.OnlyTheseLayers (LayerNumber.Enemies));

			for (int i = 0; i < cols.Length; i++)
			{
				if (Physics.Raycast (new Ray (transform.position, cols [i].transform.position - transform.position)))
				{
					Enemy_Controller ec = cols [i].GetComponent<Enemy_Controller> ();
					if (ec != null && ec.enabled)
					{
						currentTarget = ec;
						// Returning here skips the push for the step in which a target is found.
						return;
					}
				}
			}
		}
		




		// Force is applied only below maxVelocity. The target point is 2 units above the enemy;
		// without a target, the push goes forward and upward with slight jitter.
		if (myRb.velocity.magnitude < maxVelocity && currentTarget != null)
		{
			myRb.AddForce ((currentTarget.transform.position + Vector3.up * 2 - transform.position).normalized * force, ForceMode.VelocityChange);
		}
		else if (myRb.velocity.magnitude < maxVelocity && currentTarget == null)
		{
			myRb.AddForce ((transform.position + transform.forward*2 + Vector3.up + (Random.insideUnitSphere * 0.25f) - transform.position).normalized * force, ForceMode.VelocityChange);
		}

	}

	public void OnCollisionEnter (Collision collision)
	{
		if (collision.transform.root.gameObject.name == "StrafeMan")
		{
			return;
		}

		HealthHandler h = HealthHandler.getHandler(collision.gameObject);
		
		if (h != null)
		{
			h.sendDamage (this.gameObject, h, "FlyingShotgun", 10f, false);
		}
	}
}
