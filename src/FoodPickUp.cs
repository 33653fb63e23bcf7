/*
 * Heals the first player-layer collider within PickUpRadius once pickupDelay has run out, plays a
 * pickup sound at its position, fires OnPickUp and destroys itself.
 */
using UnityEngine;
using UnityEngine.Audio;
using System;

public class FoodPickUp : MonoBehaviour {

	public bool overHeal;
	public int HealAmount = 1;
	public float PickUpRadius = 1f;
	public float pickupDelay;
	public AudioSource AudioToTrigger;
	public AudioClip sound;
	public AudioMixerGroup group;
	
	/// <summary>
	/// Destroy takes effect at frame end, so this flag stops a second collider in the same overlap
	/// from healing again.
	/// </summary>
	protected bool HasHealed = false;
	
	public Action OnPickUp;

	// Update is called once per frame
	void Update () {
	
		if (pickupDelay <= 0){
			Collider[] cols = Physics.OverlapSphere(transform.position, PickUpRadius);
			foreach (Collider col in cols){
				if (col.gameObject.layer == LayerNumber.Player){
					HealthHandler hh = HealthHandler.getHandler(col.gameObject);
					if (hh != null && hh.canheal && !HasHealed){
						HasHealed = true;
						if (hh == StrafeMan_Controller.playerComponent.hh){
					        StrafeMan_Controller.HealedOrShielded();
						}
						hh.sendHealth(HealAmount, overHeal);
						AudioToTrigger = Strafe_Utils.PlayAudioAt(sound, transform.position, 1f, 3f, 0f, group, true, 1f, 1.01f, 0);	
						AudioToTrigger.dopplerLevel = 0;
						if (OnPickUp != null)
							OnPickUp();
						Destroy(this.gameObject);
					}
				}
			
			}
		}
		else{
			pickupDelay -= Time.deltaTime;
		}
	}
}
