/*
 * Dims the attached Light by fadeSpeed intensity units per second.
 */
using UnityEngine;


public class FadeLightWithParticleEffect : MonoBehaviour {
	public float fadeSpeed = 1f;
	void Update () {
		GetComponent<Light>().intensity -= fadeSpeed * Time.deltaTime;
	}
}
