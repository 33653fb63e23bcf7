using UnityEngine;
using DG.Tweening;
using Rewired;
using RenlaDex.TrappyMine;

/// <summary>
/// Runs a handheld minigame: counts down to power on, freezes the player, mirrors inputs on the
/// hand animators, drains a battery, then restores the player.
/// </summary>
public class GameboyController : MonoBehaviour {

	public float powerupDelay = 5;
	public float batteryLife = 120;					// How long the battery lasts
	public float delayAfterDeath = 2.5f;			// How long gameboy hangs around after loss

	public MeshRenderer screenRenderer;				// Our gameboy screen 
	public GameObject gameScreen;					// The object that holds our gameboy display
	public Material rendererTextureMat;				// Gameboy mat
	public Material blankScreenMat;					// When we turn off the gameboy

	public textureAnimator power;					// Battery icon script
	public float batteryBlinkFrequency = 1;			// Default to 1

	public GameObject dudGameboy;					// Ye ol' broken gameboy
	public Vector3 dudGameboyDropSpot;				// Where do we drop the gameboy?

	public Animator leftHand;						// Letters get pressed by animation
	public Transform fakeLeftHand;					// And a hand to obscure view

	public Transform fakeRightHand;					// And hand to obscure view

	public Animator rightHand;						// Right hand also animates

	private bool on = false;
	private bool off = false;
	private int batteryFrame = 0;

	public float batteryCurrentLife = 0;		
	private float batteryBlinkTimer = 0;

	private int blink;

	protected bool CountedAsSecret, CountedAsFround;	// Have we handled secret/found counters yet?

	/// <summary>
	/// Runs after Update every frame, so the fake hands stay shrunk to near zero whatever animation
	/// or other script scaled them this frame.
	/// </summary>
	void LateUpdate(){
		fakeLeftHand.localScale = Vector3.one * 0.001f;
		fakeRightHand.localScale = Vector3.one * 0.001f;
	}

	void Update () {

		// CountedAsSecret keeps the secret from being counted more than once per instance, and
		// only when zoneLevel is 1.
		if (!CountedAsSecret && LevelGenManager.zoneLevel == 1){								// If it's red level and we haven't counted, count
			CountedAsSecret = true;
			LevelGenManager.TheLevelGenManager.SecretsInThisLevel++;
		}

		// Turn the gameboy on after a time and set up the controls

		if (on && !off) {
			
			// Called every frame while playing, so anything that restarts the motor is stopped
			// again.
			StrafeMan_Controller.playerComponent.StopMotor();										// Freeze the player	

			// Test for inputs to animate hands

			if (Input.GetButton ("Left")) {
				leftHand.SetBool ("buttonDown", false);
				leftHand.SetBool ("buttonRight", false);
				leftHand.SetBool ("buttonUp", false);
				leftHand.SetBool ("buttonLeft", true);
			} else {
				leftHand.SetBool ("buttonLeft", false);
			}

			if (Input.GetButton ("Right")) {
				leftHand.SetBool ("buttonDown", false);
				leftHand.SetBool ("buttonUp", false);
				leftHand.SetBool ("buttonLeft", false);
				leftHand.SetBool ("buttonRight", true);
			} else {
				leftHand.SetBool ("buttonRight", false);
			}

			if (Input.GetButton ("Forward/Up")) {
				leftHand.SetBool ("buttonDown", false);
				leftHand.SetBool ("buttonRight", false);
				leftHand.SetBool ("buttonLeft", false);
				leftHand.SetBool ("buttonUp", true);
			} else {
				leftHand.SetBool ("buttonUp", false);
			}

			if (Input.GetButton ("Backward/Down")) {
				leftHand.SetBool ("buttonRight", false);
				leftHand.SetBool ("buttonUp", false);
				leftHand.SetBool ("buttonLeft", false);
				leftHand.SetBool ("buttonDown", true);
			} else {
				leftHand.SetBool ("buttonDown", false);
			}

			// Jump and Shoot both map to the A pose; the B check comes after, so holding both
			// leaves B shown.
			if (Input.GetButton ("Jump") || Input.GetButton ("Shoot")) {
				rightHand.SetBool ("buttonB", false);
				rightHand.SetBool ("buttonA", true);
			} else {
				rightHand.SetBool ("buttonA", false);
			}

			if (Input.GetButton ("Secondary")) {
				rightHand.SetBool ("buttonA", false);
				rightHand.SetBool ("buttonB", true);
			} else {
				rightHand.SetBool ("buttonB", false);
			}

			// Make the battery blink when it gets low

			batteryBlinkTimer += Time.deltaTime;
			// Toggles blink between 0 and 1 every batteryBlinkFrequency seconds; at 1 and 120 life
			// the icon flips once a second.
			if (batteryBlinkTimer >= batteryBlinkFrequency) {
				batteryBlinkTimer = 0;

				if (blink == 0) {
					blink = 1;
				} else {
					blink = 0;
				}
			}

			// Use up some battery

			batteryCurrentLife += Time.deltaTime;

			// If life is below blink state don't blink

			if (blink == 1 && Mathf.FloorToInt (batteryCurrentLife / (batteryLife / 5)) < 4) {
				blink = 0;
			}

			// Calculate battery level by time remaining

			batteryFrame = Mathf.FloorToInt (batteryCurrentLife / (batteryLife / 5)) + blink;
			power.setFrame (batteryFrame);

			// When battery runs out, it's over

			if (batteryCurrentLife >= batteryLife) {
				off = true;
				TMAudioController.EndAudio();
				screenRenderer.material = blankScreenMat;
				gameScreen.SetActive (false);

				StrafeMan_Controller.playerComponent.MyDescriptionText.StopShowingMyText(controlsDescription);
				StrafeMan_Controller.playerComponent.myInput.enabled = true;
				StrafeMan_Controller.playerComponent.myInput.AllowGameplayInput = true;
				StrafeMan_Controller.playerComponent.myInput.AllowInteract = true;
				StrafeMan_Controller.playerComponent.myInput.AllowJump = true;
				StrafeMan_Controller.playerComponent.StartMotor ();
			}
			
		} 
		
		// It's off. Start a countdown to turn on

        else if (!on) {
			
			// Counts down from powerupDelay; the power on block runs only once because on stays
			// true afterwards.
			powerupDelay -= Time.deltaTime;				// Start a countdown to turn gameboy on after delay
			
			if (powerupDelay <= 0) {

				on = true;
				gameScreen.SetActive (true);
				screenRenderer.material = rendererTextureMat;

				StrafeMan_Controller.playerComponent.myInput.AllowGameplayInput = false;
				StrafeMan_Controller.playerComponent.myInput.AllowInteract = false;
				StrafeMan_Controller.playerComponent.myInput.AllowJump = false;

				StrafeMan_Controller.playerComponent.StopMotor ();
				// Input is turned off after the motor stops; the battery branch turns it back on.
				StrafeMan_Controller.playerComponent.myInput.enabled = false;

                StrafeMan_Controller.playerComponent.MyDescriptionText.ShowText(controlsDescription, false);

				// Removes enemies within 30 units on layer 14 that have an Enemy_Controller, so
				// nothing attacks the frozen player.
				Collider[] hits = Physics.OverlapSphere (StrafeMan_Controller.playerComponent.transform.position, 30, Strafe_Utils.OnlyTheseLayers (LayerNumber.Enemies));	// Kill nearby enemies
				for (int i = 0; i < hits.Length; i++) {
					if (hits [i] != null && hits [i].GetComponent<Enemy_Controller> () != null) {
						Destroy (hits [i].gameObject);
					}
				}
			}
		} 
		
		// Battery is dead, wait then destroy the gameboy and clean up

        else if (off) {

			// Found is counted once, on the first frame after the battery dies.
			if (!CountedAsFround) {													// Handle count of secrets found
				LevelGenManager.TheLevelGenManager.SecretsFoundThisLevel++;
				CountedAsFround = true;
			}

			delayAfterDeath -= Time.deltaTime;
			if (delayAfterDeath <= 0) {

				// A large value keeps the timer from reaching zero again, so the drop, weapon swap
				// and item removal run once.
				delayAfterDeath = 10000;											// Sidestep multiple calls...

				Destroy (gameScreen);
				ArcadeSafeOpen.SecretWon ();

				// Drop spot is offset by the player's right and forward; the y of
				// dudGameboyDropSpot is not used.
				Instantiate (dudGameboy, StrafeMan_Controller.playerComponent.transform.position + 		// Generate a broken gameboy for flavor  		

				StrafeMan_Controller.playerComponent.transform.right * dudGameboyDropSpot.x +		// With an vector offset calculated in inspector for placement
				StrafeMan_Controller.playerComponent.transform.forward * dudGameboyDropSpot.z,

				Quaternion.identity);

				StrafeMan_Controller.playerComponent.myEventHandler.SetWeapon.TryStart (StrafeMan_Controller.playerComponent.previousWeapon);					// Give player back previous weapon
				StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try("Gameboy", 1);								// Remove him the gameboy item

			}
		}
		
	}

	/// <summary>
	/// Same ID is shown at power on and hidden at power off, so both must match.
	/// </summary>
	private string controlsDescription = "0001";									// Description text ID
}
