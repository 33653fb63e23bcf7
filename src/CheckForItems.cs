/*
 * Runs an interactable console. When the player has it selected, is within 2 units of the camera
 * with no World-layer geometry in between, presses Interact and holds a GungeonCart,
 * GungeonSequence starts. That sequence freezes enemies, plays looping music, gives and equips a
 * GungeonController, saves the previous weapon, additively loads a scene and disables further use.
 * Once the static EndGame flag is true, Update restores everything: it releases the camera lock,
 * removes the controller, re-equips the saved weapon, fades the music and unfreezes enemies.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CheckForItems : MonoBehaviour
{
	public GameObject CartIcon;
	public GameObject ControllerIcon;
	public GameObject CartridgeInConsole;
	/// <summary>
	/// This field is static, so every instance shares it, and this class only reads it.
	/// </summary>
	public static bool EndGame = false;
	private AudioSource GungeonMusic;
	private CinematicCameraMovement CamMovement;
	private bool CartIn = false;
	private bool ControllerOn = false;
	private int PreviousWep = 0;
	private bool Usable = true;

	void Start()
	{
		CartIcon.SetActive(true);
		CartridgeInConsole.SetActive(false);
		CamMovement = GetComponent<CinematicCameraMovement>();
		LevelGenManager.TheLevelGenManager.SecretsInThisLevel++;
	}

	void OnEnable()
	{
		StrafeMan_Controller.playerComponent.myEventHandler.Register(this);
	}

	void OnDisable()
	{
		if (StrafeMan_Controller.playerComponent != null)   // the player goes first when the scene unloads
			StrafeMan_Controller.playerComponent.myEventHandler.Unregister(this);
	}

	/// <summary>
	/// Returns false only after the console has been used and before EndGame is true.
	/// </summary>
	protected bool CanStart_SetWeapon()
	{
		if (Usable || EndGame) return true;
		return false;
	}

	void Update()
	{
		if (EndGame)
		{
			// Clearing KeepPlayerLocked first means the restore steps below run once for each time
			// the lock is found set, not on every frame.
			if (CamMovement.KeepPlayerLocked)
			{
				CamMovement.KeepPlayerLocked = false;
				StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try("GungeonController", 1);
				StrafeMan_Controller.playerComponent.myEventHandler.SetWeapon.TryStart(PreviousWep);
				StartCoroutine(FadeOutMusic());
				Enemy_Controller.UnFreeze();
			}

		}
		if (Usable)
		{
			if (StrafeMan_Controller.playerComponent.selectedButton == gameObject)
			{
				if (Input.GetButtonDown("Interact"))
				{
					// If either check fails, Update returns without handling the press this frame.
					if (Vector3.Distance(transform.position, StrafeMan_Controller.playerComponent.myCamera.transform.position) > 2f) return;
					if (Physics.Linecast(transform.position, StrafeMan_Controller.playerComponent.myCamera.transform.position, Strafe_Utils.OnlyTheseLayers(new int[] { LayerNumber.World }))) return;
					if (!CartIn)
					{
						// Holding at least one cartridge is enough, and this code does not remove
						// it from the inventory.
						if (StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send("GungeonCart") >= 1)
						{
							CartIn = true;
							CartIcon.SetActive(false);
							CartridgeInConsole.SetActive(true);
							ControllerOn = true;
							StartCoroutine(GungeonSequence());
						}
					}
				}
			}
		}
	}

	System.Collections.IEnumerator FadeOutMusic()
	{
		float timer = 1f;
		while (true)
		{
			// timer falls from 1 at half a unit per second, so the fade takes about 2 seconds
			// while the main music rises by the same amount.
			timer -= Time.deltaTime / 2f;
			GungeonMusic.volume = timer;
			if (MusicController.TheMusicController.PrimarySource != null)
			{
				MusicController.TheMusicController.PrimarySource.volume += Time.deltaTime / 2f;
			}
			yield return new WaitForFixedUpdate();
			if (timer <= 0)
			{
				Destroy(GungeonMusic);
				break;
			}
		}
	}

	System.Collections.IEnumerator GungeonSequence()
	{
		Enemy_Controller.Freeze();
		// FadeOutMusic works on this source, so the EndGame restore depends on this sequence
		// having run.
		GungeonMusic = Strafe_Utils.PlayAudioAt("bgm", transform.position, 1f, 1f, 0f, StrafeMan_Controller.playerComponent.sounds.MusicMixer, false);
		if (MusicController.TheMusicController.PrimarySource != null)
		{
			MusicController.TheMusicController.PrimarySource.volume = 0f;
		}
		GungeonMusic.loop = true;
		GungeonMusic.spatialBlend = 0f;
		StrafeMan_Controller.playerComponent.myEventHandler.AddItem.Try("GungeonController", 1);
		// This is read before SetWeaponByName, so the stored ID is the weapon the player held
		// before using the console.
		PreviousWep = StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeaponID.Get();
		StrafeMan_Controller.playerComponent.myEventHandler.SetWeaponByName.Try("GungeonController");
		CamMovement.ForceTrigger();
		SceneManager.LoadSceneAsync("tt5", LoadSceneMode.Additive);
		// With Usable false, Interact is no longer handled, and until EndGame CanStart_SetWeapon
		// returns false.
		Usable = false;
		yield return new WaitForFixedUpdate();
	}
}
