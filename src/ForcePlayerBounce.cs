/*
 * On every frame the player stands grounded on this transform, launches them with a silent double
 * jump and plays the optional sound at a pitch between 0.9 and 1.1.
 */
using UnityEngine;

public class ForcePlayerBounce : MonoBehaviour {
	AudioSource BouncingSFX;
	public float BounceHeight;

	// Use this for initialization
	void Start () {
		BouncingSFX = GetComponent<AudioSource> ();
	}
	
	// Update is called once per frame
	void Update () {
		if (StrafeMan_Controller.playerComponent.GroundTransform == transform && StrafeMan_Controller.playerComponent.Grounded) {
			StrafeMan_Controller.playerComponent.doubleJumpSilent(BounceHeight);
			if (BouncingSFX != null) {
				BouncingSFX.pitch = Random.Range (0.9f, 1.1f);
				BouncingSFX.Play ();
			}
		}
	}
}
