/*
 * Runs a save tube's door and its two player sequences. When the player enters, the tube disables
 * the player's camera, input and controller, glides them to TubeCenter and turns the view to its
 * forward. An exit tube then quick-saves, shuts the door, closes the eyes and loads scene 0 five
 * seconds later, while an entrance tube waits two seconds, lifts the door and hands control back.
 * While the player is held, Update allows mouse look within YawPitchLimits. Once doneAnimating is
 * set and until a sequence sets Closing, Update slides the door by player distance.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public class SaveTubeController : MonoBehaviour
{
	public bool isEntrance;
	public bool isExit;
	public bool assumeLoadingTriggered = true;
	public TimedEvent StartTrigger;
	public GameObject Stage_4_3;
	public Collider[] ContingentColliders;

	public Transform Door;
	public float OpenDistance = 4f;
	public float OpenSpeed = 0.5f;

	protected bool doneAnimating;
	protected bool closingGame; 

	public GameObject TubeCenter;

	private bool mouseControl;
	public Vector2 YawPitchLimits = new Vector2(20, 20);

	private Vector3 facingDirection = Vector3.zero;
	private Vector2 currentYawPitch = Vector2.zero;


	public AudioClip OpenDoor;
	public AudioClip CloseDoor;
	public AudioClip DoorFinished;
	public AudioMixerGroup Mixer;
	protected bool Closing; 

	protected Tween OpenTween;
	protected Tween CloseTween;

	public bool DebugLoadIn;

	void Start()
	{
		// Exit tubes skip this setup; only entrance tubes disable ContingentColliders here.
		if(isEntrance == false) return;

		SetCollidersActive(false);
		if(LevelGenManager.CurrentZone == LevelGenManager.eCurrentZone.Complex 
			&& LevelGenManager.zoneLevel == 3)
			Stage_4_3.SetActive(true);

		if(DebugLoadIn)
		{
			SpawnAtPosition();
			StartCoroutine(PointPlayerBeforeRelease());
		}
	}

	public void SetCollidersActive(bool active){
		foreach(var col in ContingentColliders) {
			if(col != null)
				col.enabled = active;
		}
	}

	static vp_Timer.Callback avt;

	public void ActivateTubeAnim()
	{
		StartTrigger.on = true;
	}

	public void Update()
	{
		if(doneAnimating)
		{
			if(mouseControl)
			{
				var camera = StrafeMan_Controller.playerComponent.myCamera;
                Vector2 delta = new Vector2 ();
                // Scaling by Time.timeScale stops mouse look while timeScale is zero.
                delta.x = vp_Input.GetAxisRaw("Mouse X") * Time.timeScale;
                delta.y = vp_Input.GetAxisRaw("Mouse Y") * Time.timeScale;
                
                currentYawPitch.x += delta.x * camera.MouseSensitivity.x;
				currentYawPitch.y -= delta.y * camera.MouseSensitivity.y;

				// Yaw and pitch stay within plus or minus the limits, 20 degrees each by default,
				// measured from facingDirection.
				currentYawPitch.x = Mathf.Clamp (currentYawPitch.x, -YawPitchLimits.x, YawPitchLimits.x);
				currentYawPitch.y = Mathf.Clamp (currentYawPitch.y, -YawPitchLimits.y, YawPitchLimits.y);

				Quaternion xs = Quaternion.AngleAxis (currentYawPitch.x, Vector3.up);
				Quaternion ys = Quaternion.AngleAxis (-currentYawPitch.y, Vector3.left);
				camera.transform.rotation = Quaternion.LookRotation(facingDirection) * xs * ys;
			}

			if(Closing == false)
			{
				if(Vector3.Distance(StrafeMan_Controller.playerComponent.transform.position, transform.position) < OpenDistance)
				{
					// Killing the opposite tween lets the door reverse from wherever it stopped.
					if(CloseTween != null) {
						CloseTween.Pause();
						CloseTween.Kill();
						CloseTween = null;
					}
					// A finished tween stays assigned, so the door is not re-tweened and its sound
					// not replayed until the player crosses OpenDistance the other way.
					if(OpenTween == null) {
						// The duration scales with the distance left: with OpenSpeed 0.5 and the
						// door halfway at y -1.4, opening takes 0.25 seconds.
						OpenTween = Door.DOLocalMoveY(-2.8f, OpenSpeed * (1f - DoorOpenPercentage()));
						OpenTween.Play();
						Strafe_Utils.PlayAudioAt(OpenDoor, transform.position, 1f, 1f, 0, Mixer);
						OpenTween.OnComplete(() => {
							Strafe_Utils.PlayAudioAt(DoorFinished, transform.position, 1f, 1f, 0, Mixer);
						});
					}
				}
				else
				{
					if(OpenTween != null) {
						OpenTween.Pause();
						OpenTween.Kill();
						OpenTween = null;
					}
					if(CloseTween == null) {
						// Closing takes the open fraction of OpenSpeed, so a fully open door shuts
						// in OpenSpeed seconds and a shut one at once.
						CloseTween = Door.DOLocalMoveY(0, OpenSpeed * DoorOpenPercentage());
						CloseTween.Play();
						Strafe_Utils.PlayAudioAt(CloseDoor, transform.position, 1f, 1f, 0, Mixer);
						CloseTween.OnComplete(() => {
							Strafe_Utils.PlayAudioAt(DoorFinished, transform.position, 1f, 1f, 0, Mixer);
						});
					}
				}
			}
		}
	}

	public float DoorOpenPercentage()
	{
		// The fraction runs from 0 at y 0 to 1 at y -2.8; positions above 0, such as the 0.9 the
		// entrance sequence moves to, clamp to 0.
		float yPos = Mathf.Clamp(Door.transform.localPosition.y, -2.8f, 0);
		return yPos/-2.8f;
	}

	public void SpawnAtPosition()
	{
		StrafeMan_Controller.playerGameObject.transform.position = TubeCenter.transform.position;
		StrafeMan_Controller.playerComponent.myCamera.SetRotation(new Vector2(
			StrafeMan_Controller.playerComponent.myCamera.Angle.x, transform.rotation.eulerAngles.y - 90f), true);


	}

	public IEnumerator deleteCloseEnemies()
	{
		yield return new WaitForSeconds(.5f);
		Strafe_Utils.DeleteEnemiesInArea(new Bounds(TubeCenter.transform.position, Vector3.one*20.0f));	
	}

	public void PlayerEnter()
	{

		// Both sequences set Closing first, so a second entry while one runs is ignored.
		if(Closing == false && isExit == true)
		{
			StartCoroutine(PointPlayer());
		}
		if(Closing == false && isEntrance == true)
		{
			StartCoroutine(PointPlayerBeforeRelease());
		}
	}

	public void AnimComplete()
	{
		doneAnimating = true;
	}

	public void PlayerExit()
	{
		// On the first exit from an entrance tube, this starts the tube animation and marks it
		// done, which turns on the door's proximity handling in Update.
		if(isEntrance == true)
			if(doneAnimating == false)
			{
				ActivateTubeAnim();
				doneAnimating = true;
			}
	}

	IEnumerator PointPlayer()
	{

		// Setting Closing stops Update from moving the door, so this sequence controls it from
		// here.
		Closing = true;

		var strafeman = StrafeMan_Controller.playerComponent;
		strafeman.StopMotor();
		var playerCam = strafeman.myCamera;
		var currentMouseSensitivity = playerCam.MouseSensitivity;
		var playerInput = strafeman.myInput;

		playerCam.enabled = false;
		playerInput.enabled = false;
		StrafeMan_Controller.playerComponent.enabled = false;
		// Moves the player 1 unit per second and turns the camera 200 degrees per second until
		// forward differs by under 0.01 and position by under 0.1.
		while(Vector3.Distance(playerCam.transform.forward, TubeCenter.transform.forward) > 0.01f ||
			Vector3.Distance(strafeman.transform.position, TubeCenter.transform.position) > 0.1f) 
		{
			// Retries a switch to weapon 0 each frame until it is current.
			if(strafeman.myEventHandler.CurrentWeaponID.Get() != 0)
				strafeman.myEventHandler.SetWeapon.TryStart(0);

			Vector3 move = Vector3.MoveTowards(strafeman.transform.position, TubeCenter.transform.position, Time.deltaTime * 1.0f);
			strafeman.SetPosition(move);

			playerCam.transform.rotation = Quaternion.RotateTowards(playerCam.transform.rotation, 
				Quaternion.LookRotation(TubeCenter.transform.forward),
				Time.deltaTime * 200f);

			yield return new WaitForEndOfFrame();
		}
		// From here Update applies mouse look around the tube's forward.
		mouseControl = true;
		facingDirection = TubeCenter.transform.forward;
		StrafeMan_Controller.playerComponent.enabled = false;
		if(isExit == true)
		{
			// The controller is enabled only for the quick-save call and disabled again right
			// after.
			StrafeMan_Controller.playerComponent.enabled = true;

			STRAFESave.CreateQuickSave(assumeLoadingTriggered);
			StrafeMan_Controller.playerComponent.enabled = false;

			// The door is closed directly here because Closing keeps Update from doing it.
			CloseTween = Door.DOLocalMoveY(0, OpenSpeed * DoorOpenPercentage());
			CloseTween.Play();
			Strafe_Utils.PlayAudioAt(CloseDoor, transform.position, 1f, 1f, 0, Mixer);
			CloseTween.OnComplete(() => {
				Strafe_Utils.PlayAudioAt(DoorFinished, transform.position, 1f, 1f, 0, Mixer);
			});

			EyesController.Close();

			vp_Timer.In(5f, () => {
				SceneManager.LoadScene(0, LoadSceneMode.Single);
			});
		}
	}

	IEnumerator PointPlayerBeforeRelease()
	{
		Closing = true;

		// Waits until level generation and unloading finish before taking hold of the player.
		while(LevelGenManager.TheLevelGenManager.isGenerating || LevelGenManager.TheLevelGenManager.isUnloading)
		{
			yield return new WaitForEndOfFrame();
		}

		var strafeman = StrafeMan_Controller.playerComponent;
		strafeman.StopMotor();
		var playerCam = strafeman.myCamera;
		var currentMouseSensitivity = playerCam.MouseSensitivity;
		var playerInput = strafeman.myInput;

		playerCam.enabled = false;
		playerInput.enabled = false;
		StrafeMan_Controller.playerComponent.enabled = false;
		while(Vector3.Distance(playerCam.transform.forward, TubeCenter.transform.forward) > 0.01f ||
			Vector3.Distance(strafeman.transform.position, TubeCenter.transform.position) > 0.1f) 
		{
			if(strafeman.myEventHandler.CurrentWeaponID.Get() != 0)
				strafeman.myEventHandler.SetWeapon.TryStart(0);

			Vector3 move = Vector3.MoveTowards(strafeman.transform.position, TubeCenter.transform.position, Time.deltaTime * 1.0f);
			strafeman.SetPosition(move);

			playerCam.transform.rotation = Quaternion.RotateTowards(playerCam.transform.rotation, 
				Quaternion.LookRotation(TubeCenter.transform.forward),
				Time.deltaTime * 200f);

			yield return new WaitForEndOfFrame();
		}
		mouseControl = true;
		facingDirection = TubeCenter.transform.forward;
		StrafeMan_Controller.playerComponent.enabled = false;

		yield return new WaitForSeconds(2f);

		// Moves the door to 0.9, above its closed height, over one second; this tween is not
		// stored in OpenTween or CloseTween.
		Door.transform.DOLocalMoveY(0.9f, 1f);

		yield return new WaitForSeconds(0.5f);
		// Closing remains set after release, so Update's door handling stays off unless something
		// resets it.
		ReleasePlayer();
	}

	public void ReleasePlayer()
	{
		mouseControl = false;
		StrafeMan_Controller.playerGameObject.transform.parent = null;
		StrafeMan_Controller.playerComponent.myCamera.enabled = true;
		StrafeMan_Controller.playerComponent.myInput.enabled = true;
		StrafeMan_Controller.playerComponent.enabled = true;
		StrafeMan_Controller.playerComponent.StartMotor();
		// Keeps the player's horizontal position and snaps its height to TubeCenter's.
		var newPos = new Vector3(StrafeMan_Controller.playerGameObject.transform.position.x, 
			TubeCenter.transform.position.y, 
			StrafeMan_Controller.playerGameObject.transform.position.z);
		StrafeMan_Controller.playerComponent.SetPosition(newPos);
		// Equips the primary gun by name, or the next weapon if that fails.
		if(!StrafeMan_Controller.playerComponent.myEventHandler.SetWeaponByName.Try(StrafeMan_Controller.playerComponent.GetPrimaryGunName()))
		{
			StrafeMan_Controller.playerComponent.myEventHandler.SetNextWeapon.Try();
		}

		// After 0.4 seconds, refreshes the inventory, reapplies the upgrade weapon's current
		// primary and secondary fire, and toggles each enabled fire entry off and on again.
		vp_Timer.In (0.4f, () => {	
			var inv = StrafeMan_Controller.playerComponent.GetComponent<vp_SimpleInventory>();
			var upGunType = StrafeMan_Controller.playerComponent.UpgradeWeaponType;
			inv.RefreshWeaponStatus();
			if(upGunType != null)
			{
				upGunType.SetPrimary (upGunType.currentPrimaryFire);
				upGunType.SetSecondary (upGunType.currentSecondaryFire);
				foreach(var shot in upGunType.PrimaryFires)
				{
					if(shot.enabled == true)
					{
						shot.enabled = false;
						shot.enabled = true;
					}
				}
				foreach(var shot in upGunType.SecondaryFires)
				{
					if(shot.enabled == true)
					{
						shot.enabled = false;
						shot.enabled = true;
					}
				}
			}
		});
	}
}
