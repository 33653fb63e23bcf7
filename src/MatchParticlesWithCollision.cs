/*
 * Gives particles shootable hitboxes and makes them damage the player. A pool of 25 inactive
 * sphere colliders, each with a HealthHandler at 1 health, is moved onto the live particles every
 * frame. A collider whose health reaches 0 kills its particle and leaves the pool for good.
 */
using UnityEngine;
using System.Collections.Generic;

public class MatchParticlesWithCollision : MonoBehaviour {

	ParticleSystem PSystem;

	ParticleSystem.Particle[] particles = new ParticleSystem.Particle[25];
	List<ParticleCollisionEvent> Events = new List<ParticleCollisionEvent>();
	List<GameObject> RecievingColliders = new List<GameObject>();
	List<HealthHandler> HealthHandlers = new List<HealthHandler>();

	void Start () {
		PSystem = GetComponent <ParticleSystem>();
		for (int x = 0; x < 25; x++)
		{
			GameObject Go = new GameObject ();
			Go.layer = LayerNumber.Static;
			SphereCollider sb = Go.AddComponent<SphereCollider> ();
			HealthHandler h = Go.AddComponent<HealthHandler> ();
			h.health = 1;
			sb.radius = 0.4f;
			Go.SetActive (false);
			RecievingColliders.Add (Go);
			HealthHandlers.Add (h);
		}

		PSystem.GetParticles (particles); 
	}

	List<int> ints = new List<int>();

	void Update () {
		if (particles.Length < PSystem.particleCount)
			particles = new ParticleSystem.Particle[PSystem.particleCount];
		PSystem.GetParticles (particles);

		bool NotEqual = false;
		// Collider x follows particle x, so particles beyond the pool size get no hitbox.
		for (int x = 0; x < PSystem.particleCount && x < RecievingColliders.Count && x < particles.Length; x++) 
		{
			RecievingColliders [x].SetActive (true);
			RecievingColliders[x].transform.position = particles[x].position;

			if (HealthHandlers [x].health == 0f) 
			{
				// A negative lifetime removes the particle once the edited array is written back
				// below.
				particles [x].lifetime = -1;
				ints.Add(x);
				NotEqual = true;
			}
		}

		for (int x = PSystem.particleCount; x < RecievingColliders.Count; x++)
		{
			RecievingColliders [x].SetActive (false);
		}

		// Indices are recorded in ascending order and removed in reverse, so earlier indices stay
		// valid. The remaining colliders shift down and pair with different particles on the next
		// frame.
		for (int x = ints.Count; x > 0; x --) 
		{
			Destroy (RecievingColliders [ints [x-1]]);
			HealthHandlers.RemoveAt (ints [x - 1]);
			RecievingColliders.RemoveAt (ints [x - 1]);
		}
		ints.Clear ();

		if (NotEqual) 
		{
			PSystem.SetParticles (particles, PSystem.particleCount);
		}
	}

	void OnDisable () {
		for (int x = 0; x < RecievingColliders.Count; x++)
		{
			if (RecievingColliders [x] != null)
				RecievingColliders [x].SetActive (false);
		}
	}

	void OnDestroy () {
		for (int x = 0; x < RecievingColliders.Count; x++)
		{
			if (RecievingColliders [x] != null)
				Destroy (RecievingColliders [x]);
		}
		RecievingColliders.Clear ();
		HealthHandlers.Clear ();
	}

	public void OnParticleCollision(GameObject other) {

		// Each collision with a Player-tagged collider sends one hit of 10 damage tagged Orange.
		ParticlePhysicsExtensions.GetCollisionEvents (PSystem, other, Events);
		for (int i = 0; i < Events.Count; i++) 
		{
			ParticleCollisionEvent ev = Events [i];

			if (ev.colliderComponent.tag == "Player") 
			{
				HealthHandler HealthComponent = HealthHandler.getHandler (ev.colliderComponent.gameObject);
				HealthComponent.sendDamage (this.gameObject, HealthComponent, "Orange", 10, false);
			}
		}
	}
}
