/*
 * Runs a pickup that, when any collider under the player's root enters it, plays a sound, sets the
 * powerups flag matching the integer powerup code and destroys itself.
 */
using UnityEngine;

public class temp_powerup : MonoBehaviour {

	private powerups p;
	public int powerup = 1;
    public AudioClip pickupSound;
	// Use this for initialization
	void Start () {
		p = FindObjectOfType<powerups>();
	}
	
	void OnTriggerEnter (Collider c) {
		if (c.gameObject.transform.root == StrafeMan_Controller.playerGameObject.transform) {
            Strafe_Utils.PlayAudioAt(pickupSound, transform.position);
			// Codes outside 1 to 4 match no case, so the pickup only plays its sound and
			// disappears.
			switch (powerup)
			{
			case 1:
			{
				p.JumpBoots = true;
				break;
			}
	
			case 2:
			{
				p.Steroids = true;
				p.s_Use = true;
				break;
			}

			case 3:
			{
				p.friendlyTurret = true;
				break;		
			}
            case 4:
                {
                    p.Poncho = true;
                    break;
                }
			}
			Destroy(gameObject);
		}
	}
}
