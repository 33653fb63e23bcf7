/*
 * Drives a thrown acid projectile that is launched forward once, falls under its own gravity, and
 * bursts when it reaches the player, touches any collider or takes damage. Every burst goes
 * through ExplodeBullet, which spawns the death prefabs facing a given direction and destroys the
 * object. The player and collision paths also send Damage.
 */
using UnityEngine;

public class AcidBubbleBullet : MonoBehaviour, IBulletOwner
{
	Rigidbody RB;
	SphereCollider My_collider;
	public GameObject[] SpawnOnDeath;
	public int Damage = 10;
	public float Gravity = 1.0f;
	public float ForwardForce = 10.0f;
	HealthHandler healthHandler;

	// Use this for initialization
	void Start () 
	{
		RB = GetComponent<Rigidbody>();
		My_collider = GetComponent<SphereCollider>();
		healthHandler = GetComponent<HealthHandler>();
		RB.AddForce(transform.forward * ForwardForce, ForceMode.Impulse);
		healthHandler.DamageCallbacks += OnDamage;
	}

	void FixedUpdate()
	{
		// Custom gravity: Gravity is applied as a downward acceleration each physics step,
		// whatever the mass.
		RB.AddForce(0, -Gravity, 0, ForceMode.Acceleration);

		// The proximity check reaches 1.5 times the collider radius, so a radius of 0.2 triggers
		// within 0.3 of anything on the player layer.
		if (Physics.CheckSphere(transform.position, My_collider.radius * 1.5f, 1 << LayerNumber.Player))
		{
			ExplodeBullet(-RB.velocity.normalized);
            HealthHandler controller = HealthHandler.getHandler(StrafeMan_Controller.playerGameObject);
			if (controller != null)
			{
				controller.sendDamage(gameObject, controller, "Orange", Damage, false);
			}
		}
		
	}

	void OnCollisionEnter(Collision col)
	{

		Vector3 normal = Vector3.zero;
		for (int i = 0; i < col.contacts.Length; i++)
		{
			normal += col.contacts[i].normal;
		}
		// Averages the contact normals so the death effects face away from the surface that was
		// hit.
		normal /= col.contacts.Length;
		ExplodeBullet(normal);

		HealthHandler controller = HealthHandler.getHandler(col.gameObject);
		if (controller != null)
		{
			controller.sendDamage(gameObject, controller, "Orange", Damage, false);
		}
	}

	void ExplodeBullet (Vector3 normal)
	{
		Vector3 position = transform.position;
		Quaternion rotation = Quaternion.LookRotation(normal);
		
		for (int i = 0; i < SpawnOnDeath.Length; i++)
		{
			Instantiate(SpawnOnDeath[i], position, rotation);
		}

		Destroy(gameObject);
	}

	public GameObject owner { get; set; }

	void OnDamage(ref HealthHandler.DamageInfo info)
	{
		ExplodeBullet(RB.velocity.normalized);
	}
}
