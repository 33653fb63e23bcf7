/*
 * Makes a floor drop away on TriggerFall: the ground object's renderer and collider are turned
 * off, a breaking sound plays, and all of its children are switched on.
 */
using UnityEngine;

public class CanyonTransistionFloorGag : MonoBehaviour
{
	public void TriggerFall()
	{
		this.GroundToDisable.GetComponent<Renderer>().enabled = false;
		this.GroundToDisable.GetComponent<Collider>().enabled = false;
		AudioSource audioSource = Strafe_Utils.PlayAudioAt(this.GroundBreaking, base.transform.position, 1f, 1f, 0f, StrafeMan_Controller.playerComponent.sounds.EnvironmentReactions, true, 1f, 1.01f, 0UL);
		// Zero spatial blend plays the sound fully 2D, so the player hears it at the same volume
		// wherever they stand.
		audioSource.spatialBlend = 0f;
		// GroundToDisable itself stays active, so children activated here are shown even though
		// its own renderer is off.
		for (int i = 0; i < this.GroundToDisable.transform.childCount; i++)
		{
			this.GroundToDisable.transform.GetChild(i).gameObject.SetActive(true);
		}
	}

	public GameObject GroundToDisable;

	public AudioClip GroundBreaking;
}
