/*
 * At Start, collects the objects of every active ParticleSystem and legacy ParticleEmitter in the
 * scene. Each frame it enables those within 70 units of Camera.allCameras[0] and disables those
 * farther away.
 */
using UnityEngine;
using CinemaDirector;

public class ParticleBoss : MonoBehaviour {
	System.Collections.Generic.List<GameObject> particles = new System.Collections.Generic.List<GameObject>();

	// Use this for initialization
	void Start()
	{
		ParticleSystem[] SceneParticleSystems = GameObject.FindObjectsOfType<ParticleSystem>();
		ParticleEmitter[] SceneParticles = GameObject.FindObjectsOfType<ParticleEmitter>();
		for(int i = 0; i < SceneParticleSystems.Length; i++) {
			particles.Add(SceneParticleSystems[i].gameObject);
		}
		for(int i = 0; i < SceneParticles.Length; i++) {
			particles.Add(SceneParticles[i].gameObject);
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		for(int i = 0; i < particles.Count; i++) {
			// A destroyed object compares equal to null in Unity and is skipped. The list is never
			// pruned, and objects created after Start are never added.
			if (particles[i] == null) {
				continue;
			}
			bool act = particles[i].activeSelf;
			if (act && Vector3.Distance(Camera.allCameras[0].transform.position, particles[i].transform.position) > 70) {
				particles[i].SetActive(false);
			}
			if (!act && Vector3.Distance(Camera.allCameras[0].transform.position, particles[i].transform.position) <= 70) {
				particles[i].SetActive(true);
			}
		}

	}
}
