/*
 * Token pickup: after a short delay the coin is collected as soon as the player comes within 1.2
 * units. It sets the player's Token flag, plays a sound at the player, and destroys itself.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

public class CoinPickUp : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
		// With the default 1.5 the coin cannot be taken in its first 1.5 seconds, even if the
		// player stands on it.
		this.minAliveTime -= Time.deltaTime;
		if (this.minAliveTime < 0f && Vector3.Distance(StrafeMan_Controller.playerComponent.transform.position, base.transform.position) < 1.2f)
		{
			StrafeMan_Controller.playerComponent.Token = true;
			AudioSource audioSource = Strafe_Utils.PlayAudioAt(this.PickUp, StrafeMan_Controller.playerComponent.transform.position, 0.2f, 10f, 0f, this.group, true, 1f, 1.01f, 0UL);
			audioSource.dopplerLevel = 0f;
			audioSource.spread = 0f;
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	public AudioMixerGroup group;

	public AudioClip PickUp;

	public float minAliveTime = 1.5f;
}
