/*
 * Scripts for the merchant area: a one-shot terminal that forces the merchant exit open, a spawn
 * guard that decides whether its object survives Start, a computer that starts a ScriptedMovement
 * when used, and MerchantEntrance, which drives the entry and exit gates. The terminal and the
 * computer both detect use with a short raycast from a camera that must hit the object's own
 * collider. MerchantEntrance instances work in pairs: the entrance holds its exit door in ExitDoor
 * and sets that door's Open, unlocked and movement state directly. Player trigger callbacks
 * registered in Start drive opening, locking and the switch between Icarus music and shop music.
 */
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Works once: when the player looks at this object from within 2.5 units and presses Interact, it
/// flashes the exit screen and forces the exit door open, and allowUse then stays false.
/// </summary>
public class CanyonMerchantUnlockExit : MonoBehaviour
{
	public MerchantTriggers exitDoor;
	public MeshRenderer exitScreen;
	bool allowUse = true;

	private void Update()
	{

		if (allowUse && Input.GetButtonDown("Interact"))
		{
			var cam = Camera.main;
			Ray ray = new Ray(cam.transform.position, cam.transform.forward);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, 2.5f))
			{
				// Only a hit on this object's own collider counts, so anything between the camera
				// and the object blocks the interaction.
				if (hit.collider == gameObject.GetComponent<Collider>())
				{
					base.StartCoroutine(this.Blink());
					allowUse = false;
					exitDoor.MerchantHappy = true;
					exitDoor.SuccessfullyRobbed = true;
					exitDoor.ForceOpen();

				}
			}
		}

	}

	/// <summary>
	/// Tints the screen green, then toggles its renderer every six physics steps (off, on, off, on,
	/// off), so the screen ends hidden after 30 fixed updates.
	/// </summary>
	public System.Collections.IEnumerator Blink()
	{
		exitScreen.materials[0].SetColor("_TintColor", Color.green);
		for (int i = 0; i < 6; i++)
		{
			yield return new WaitForFixedUpdate();
		}
		exitScreen.enabled = false;
		for (int i = 0; i < 6; i++)
		{
			yield return new WaitForFixedUpdate();
		}
		exitScreen.enabled = true;

		for (int i = 0; i < 6; i++)
		{
			yield return new WaitForFixedUpdate();
		}
		exitScreen.enabled = false;
		for (int i = 0; i < 6; i++)
		{
			yield return new WaitForFixedUpdate();
		}
		exitScreen.enabled = true;

		for (int i = 0; i < 6; i++)
		{
			yield return new WaitForFixedUpdate();
		}
		exitScreen.enabled = false;
	}
}

/// <summary>
/// Keeps this object on Icarus level 2, or when there is no LevelGenManager; anywhere else it
/// destroys itself in Start.
/// </summary>
public class FirstMerchantSpawn : MonoBehaviour
{
	void Start()
	{
		if (LevelGenManager.CurrentZone == LevelGenManager.eCurrentZone.Icarus && LevelGenManager.CurrentLevel == 2)
		{
			return;
		}
		else if (LevelGenManager.TheLevelGenManager == null)
		{
			return;
		}
		Destroy(gameObject);
		return;
	}
}

/// <summary>
/// Uses the second camera in Camera.allCameras rather than Camera.main, with a 2-unit reach; a hit
/// on this collider plays the attached ScriptedMovement and a confirm sound at this position.
/// </summary>
public class MerchantComputer : MonoBehaviour
{
	public ScriptedMovement iControl;
	public AudioClip confirm;

	private void Update()
	{

		if (Input.GetButtonDown("Interact"))
		{
			var cam = Camera.allCameras[1];
			Ray ray = new Ray(cam.transform.position, cam.transform.forward);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, 2f))
			{
				if (hit.collider == base.GetComponent<Collider>())
				{
					iControl.play();
					Strafe_Utils.PlayAudioAt(confirm, transform.position, 1f, 4f, 0f, null, true, 1f);
				}
			}
		}

	}
}

/// <summary>
/// One component per gate. The entrance instance (exit false) owns the trigger subscriptions, while
/// the exit instance (exit true) registers none in Start and is driven through the entrance's
/// ExitDoor calls.
/// </summary>
public class MerchantEntrance : MonoBehaviour
{
	public Light DoorLight;

	public Renderer LightRenderer;

	public PlayerTrigger WalkUp;

	public PlayerTrigger WalkOut;

	public PlayerTrigger GoDownLadder;

	public PlayerTrigger Exit1, Exit2;

	public PlayerTrigger MerchantMusicExit;

	private int prevWeapon;

	public Color LightRed;

	public Color LightGreen;

	public Color LightOrange;

	public Color MaterialRed;

	public Color MaterialGreen;

	public Color MaterialOrange;

	public AudioClip SFX_Scanning;

	public AudioClip SFX_gateOpen;

	public AudioClip SFX_gateClose;

	public AudioClip SFX_gateImpact;

	public AudioMixerGroup group;

	/// <summary>
	/// These flags stop the scan and open sounds from replaying while a gate is cycling; Lock
	/// clears playingScan and playingOpen so the next opening plays them again.
	/// </summary>
	public bool playingScan;

	public bool playingOpen;

	public bool playingClose;

	protected ScriptedMovement myMovement;

	protected int PausedTrackPosition;

	protected bool Open;

	protected bool InMerchant;

	/// <summary>
	/// Holds the Icarus track index and sample position saved in Exit, so ResetIcarusMusic can
	/// resume the song where it stopped.
	/// </summary>
	protected int SongTime;

	protected int track;

	/// <summary>
	/// Unlock sets this on the exit door; once it is true, that door's Lock returns early and the
	/// door stays open.
	/// </summary>
	protected bool unlocked;

	public GameObject UnlockTerminalScreen;

	public AudioClip MerchantSuccess;

	public MerchantEntrance ExitDoor;

	public bool exit;

	public bool MerchantHappy = true;

	/// <summary>
	/// Stays true while the zone song is treated as playing, so Exit saves the song position and
	/// fades out only once.
	/// </summary>
	protected bool IcarusSongPlaying = true;

	public enum Colors
	{
		Red,
		Orange,
		Green
	}

	/// <summary>
	/// Both roles start red. GoDownLadder fires EnteringShop before Lock because delegates run in
	/// subscription order, so EnteringShop still sees Open as true before Lock clears it.
	/// </summary>
	public void Start()
	{
		myMovement = GetComponent<ScriptedMovement>();
		myMovement.requireSpecialScripting = true;
		this.SetColor(Colors.Red);
		if (exit)
		{
			return;
		}
		WalkUp.triggerCallbacks += Enter;
		WalkOut.triggerCallbacks += Exit;
		GoDownLadder.triggerCallbacks += EnteringShop;
		GoDownLadder.triggerCallbacks += Lock;
		Exit1.triggerCallbacks += Lock;
		Exit1.triggerCallbacks += ResetIcarusMusic;
		Exit2.triggerCallbacks += Lock;
		Exit2.triggerCallbacks += ResetIcarusMusic;
		MerchantMusicExit.triggerCallbacks += EndMerchantMusic;
	}

	public void Enter()
	{
		if (!exit)
		{
			// Looks for colliders in a 15-unit sphere centred 16 units along the door's negative
			// forward axis, testing only root objects; any living enemy that has been
			// audio-aggroed there prevents the gate from opening. Exit doors skip this check.
			Collider[] nearby = Physics.OverlapSphere(transform.position - transform.forward * 16f, 15f);
			for (int i = 0; i < nearby.Length; i++)
			{
				if (!(nearby[i].transform.parent != null))
				{
					Enemy_Controller enemy = nearby[i].GetComponent<Enemy_Controller>();
					if (enemy != null && enemy.myHealth.health > 0f && enemy.HasBeenAudioAggrod)
					{
						return;
					}
				}
			}
		}
		// Open prevents a second open routine from starting while the gate is already open.
		if (!Open)
		{
			StartCoroutine(Open_Routine());
		}
	}

	/// <summary>
	/// Opens the paired exit door on play head 1 when the merchant is happy, then saves the Icarus
	/// song position and fades it out, but only if this gate had been opened.
	/// </summary>
	public void Exit()
	{
		if (MerchantHappy && !ExitDoor.Open)
		{
			ExitDoor.SetColor(Colors.Green);
			ExitDoor.Open = true;
			ExitDoor.myMovement.myPlayHead = 1;
			ExitDoor.myMovement.play();
		}
		InMerchant = false;
		if (Open && IcarusSongPlaying)
		{
			track = MusicController.TheMusicController.CurrentTrack;
			SongTime = MusicController.TheMusicController.CurrentSamples;
			IcarusSongPlaying = false;
			MusicController.TheMusicController.FadeOut(1f);
		}
	}

	public void Unlock()
	{
		// Runs when the exit is not yet unlocked or the merchant is unhappy. It marks the merchant
		// happy, plays the success sound, tints the terminal green after 0.1 s and destroys it
		// after 0.25 s, then opens the exit door and marks it unlocked.
		if (!ExitDoor.unlocked || (!MerchantHappy))
		{
			MerchantHappy = true;
			Strafe_Utils.PlayAudioAt(MerchantSuccess, UnlockTerminalScreen.transform.position, 1f, 1f, 0f, group, true, 1f);
			vp_Timer.In(0.1f, delegate
			{
				UnlockTerminalScreen.GetComponentInChildren<NickAnimator>().GetComponent<MeshRenderer>().material.SetColor("_TintColor", Color.green);
			});
			vp_Timer.In(0.25f, delegate
			{
				Destroy(UnlockTerminalScreen);
			});
			ExitDoor.unlocked = true;
			ExitDoor.SetColor(Colors.Green);
			ExitDoor.Open = true;
			ExitDoor.myMovement.myPlayHead = 1;
			ExitDoor.myMovement.play();
		}

	}

	public void Lock()
	{
		if (unlocked)
		{
			return;
		}
		if (Open)
		{
			StopAllCoroutines();
			SetColor(MerchantEntrance.Colors.Red);
			playingScan = false;
			playingOpen = false;
			// Reverses a gate that is open or opening by using play head 2. The step is mirrored
			// so closing starts where opening stopped: an opening at step 30 starts closing at 100
			// - 30 = 70, and a finished opening (not playing) starts closing at 0.
			int openStep = 0;
			if (myMovement.isPlaying)
			{
				openStep = Mathf.FloorToInt(myMovement.playStep);
			}
			myMovement.myPlayHead = 2;
			if (myMovement.isPlaying)
			{
				myMovement.playStep = (float)(100 - openStep);
			}
			else
			{
				myMovement.playStep = 0f;
			}
			myMovement.play();
			Open = false;
		}
		if (!Open)
		{
			StopAllCoroutines();
			SetColor(MerchantEntrance.Colors.Red);
		}
	}

	/// <summary>
	/// Locks the exit door, then returns to the saved Icarus track at its saved sample position if
	/// the player was in the shop or the song had been faded out.
	/// </summary>
	public void ResetIcarusMusic()
	{
		ExitDoor.Lock();
		if (InMerchant || !IcarusSongPlaying)
		{
			MusicController.TheMusicController.FadeTo(MusicController.Zone.Icarus, track, 1f, true, SongTime);
			IcarusSongPlaying = true;
			InMerchant = false;
		}
	}

	public void EnteringShop()
	{
		// Switches to shop music only when this gate was opened.
		if (Open)
		{
			MusicController.TheMusicController.FadeTo(MusicController.Zone.Shop, 0, 1f, true, 0);
			InMerchant = true;
		}
	}

	protected void SetColor(Colors color)
	{
		if (color == Colors.Green)
		{
			DoorLight.color = LightGreen;
			LightRenderer.material.color = MaterialGreen;	
		}
		if (color == Colors.Red)
		{
			DoorLight.color = LightRed;
			LightRenderer.material.color = MaterialRed;
		}
		if (color == Colors.Orange)
		{
			DoorLight.color = LightOrange;
			LightRenderer.material.color = MaterialOrange;
		} 
	}

	/// <summary>
	/// Reads the colour back from the light; any colour that matches neither green nor red is
	/// reported as Orange.
	/// </summary>
	public Colors GetCurrentColor()
	{
		if (DoorLight.color == LightGreen)
		{
			return Colors.Green;
		}
		if (DoorLight.color == LightRed)
		{
			return Colors.Red;
		}
		return Colors.Orange;
	}

	/// <summary>
	/// Shows orange for half a second while the scan sound plays, then turns green and starts the
	/// gate on play head 1. The impact sound plays only if the movement already reads step 100
	/// right after play() is called.
	/// </summary>
	protected System.Collections.IEnumerator Open_Routine()
	{
		SetColor(Colors.Orange);
		if (!playingScan)
		{
			Strafe_Utils.PlayAudioAt(SFX_Scanning, transform.position + Vector3.up * 2f, 0.3f, 3f, 0f, group, true, 1f);
			playingScan = true;
		}
		yield return new WaitForSeconds(0.5f);
		SetColor(Colors.Green);
		if (!playingOpen)
		{
			Strafe_Utils.PlayAudioAt(SFX_gateOpen, transform.position, 1f, 2f, 0f, group, true, 1f);
			playingOpen = true;
		}
		myMovement.myPlayHead = 1;
		myMovement.play();
		Open = true;
		if (myMovement.playStep == 100f)
		{
			Strafe_Utils.PlayAudioAt(SFX_gateImpact, transform.position, 0.6f, 1f, 0f, group, true, 1f);
		}
	}

	public void EndMerchantMusic()
	{
	}
}
