/*
 * On Start, plays one random clip from explosions through the attached AudioSource at a pitch
 * between 0.88 and 1.12.
 */
using UnityEngine;

public class NeedleSoundRandomizer : MonoBehaviour {

    public AudioClip[] explosions;

    AudioSource exp;

	// Use this for initialization
	void Start ()
    {
        exp = GetComponent<AudioSource>();
        exp.clip = explosions[Random.Range(0, explosions.Length)];
        exp.pitch = Random.Range(0.88f, 1.12f);
        exp.Play();
    }
	
}
