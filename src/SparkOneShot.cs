/*
 * Plays a one-shot spark each time the linked PlayerTrigger fires: one particle burst plus an
 * optional positioned sound routed to an optional mixer group. The emitter is only fetched when
 * Trigger is set.
 */
using UnityEngine;
using UnityEngine.Audio;
public class SparkOneShot : MonoBehaviour
{
	public PlayerTrigger Trigger;

	public AudioClip SparkSound;

	public AudioMixerGroup sparkMixer;

	public float Volume;

	public float Spread;

	public float minDistance;

	private EllipsoidParticleEmitter emitter;

	private void Start()
	{
		if (Trigger != null)
		{
			Trigger.triggerCallbacks += Triggered;
			emitter = GetComponent<EllipsoidParticleEmitter>();
		}
	}

	public void Triggered()
	{
		emitter.Emit();
		if (SparkSound != null)
		{
			AudioSource audioSource = Strafe_Utils.PlayAudioAt(SparkSound, base.transform.position, Volume, minDistance, Spread, null, true);
			if (sparkMixer != null)
			{
				audioSource.outputAudioMixerGroup = sparkMixer;
			}
		}
	}
}
