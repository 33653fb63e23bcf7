/*
 * Plays a random clip from soundList through the attached AudioSource whenever Unity reports a
 * particle collision.
 */
using UnityEngine;

public class ParticleSound : MonoBehaviour
{
	public AudioClip[] soundList;
	
	protected AudioSource source;
	
	private void OnEnable()
	{
		if (source == null)
			source = GetComponent<AudioSource>();
	}
	
	void OnParticleCollision(GameObject other)
	{
		if (soundList.Length == 0)
			return;
		
		int clip = Random.Range(0, soundList.Length);
		source.clip = soundList[clip];
		source.Play();
	}
}
