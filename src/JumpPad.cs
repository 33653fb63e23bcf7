/*
 * Launch pad: a player touching it is thrown upward, an enemy touching it is handed to a spline
 * rider, and any touch plays the jump animation, effect and a random jump sound. It also loops an
 * ambience sound from Start.
 */
using UnityEngine;

public class JumpPad : MonoBehaviour
{
	private void Start()
	{
		this.anim = this.JumpPadModel.GetComponent<Animator>();
		AudioSource audioSource = Strafe_Utils.PlayAudioAt("JumpPad_Ambience_Loopable", base.transform.position, 0.75f, 1f, 0f, StrafeMan_Controller.playerComponent.sounds.AmbienceMixer, false, 1f, 1.01f, 0UL);
		audioSource.loop = true;
	}

	private void OnTriggerEnter(Collider collision)
	{
		// Comparing the root transform lets any child collider of the player count.
		if (collision.transform.root == StrafeMan_Controller.playerGameObject.transform)
		{
			vp_FPController vp_FPController = StrafeMan_Controller.playerComponent;
			if (vp_FPController != null)
			{
				vp_FPController.setMotorThrottleY(this.UpForce);
				// Fall speed is reset so the launch isn't cancelled by downward speed the player
				// already had.
				vp_FPController.setFallSpeed(0f);
			}
		}
		if (collision.gameObject.layer == LayerNumber.Enemies)
		{
			Enemy_Controller enemyController = Enemy_Controller.GetEnemyController(collision.gameObject);
			if (enemyController != null)
			{
				this.rider.StartRide(enemyController);
			}
		}
		// These effects play for any collider that enters, whether player, enemy or something
		// else.
		if (this.anim != null)
		{
			this.anim.SetTrigger("DoJump");
		}
		if (this.FxObject != null)
		{
			this.FxObject.SetActive(true);
		}
		if (this.JumpPadSound != null)
		{
			// Random.Range with integers excludes the upper bound, so indices run from 0 to 2.
			AudioSource audioSource = Strafe_Utils.PlayAudioAt(this.JumpPadSound[Random.Range(0, this.JumpPadSound.Length)], base.transform.position, 0.9f, 1f, 0f, StrafeMan_Controller.playerComponent.sounds.AmbienceMixer, true, 1f, 1.01f, 0UL);
			audioSource.spatialBlend = 0.5f;
		}
	}

	public GameObject JumpPadModel;

	public GameObject FxObject;

	public float UpForce = 1f;

	private string[] JumpPadSound = new string[]
	{
		"JumpPad_01",
		"JumpPad_02",
		"JumpPad_03"
	};

	public SplineRider rider;

	protected Animator anim;
}
