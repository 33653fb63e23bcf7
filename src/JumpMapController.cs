/*
 * Runs a self-contained jump challenge. It fades the player in, counts time and attempts, and
 * offers a three-option pause menu. Once the end trigger has been reached and all seven letter
 * items are held, it fades to a results screen. Awake publishes the instance in TheController.
 * OnEnable starts the entrance fade, and Start hooks the end trigger and prepares hidden copies of
 * respawnable items. Update then drives menu input, HUD refresh, shot refills and the end check
 * every frame. Pausing changes timeScale and the cursor, and pushes a controller-map restriction
 * that unpausing or ReturnToMainGame(false) pops, so pushes and pops stay paired.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Audio;
using UnityStandardAssets.ImageEffects;

public class JumpMapController : MonoBehaviour, IHandlesHealth
{
	public static JumpMapController TheController;

	public AudioClip CheckpointSFX;
	public AudioClip[] TeleportSFX;
	public AudioClip WinSFX;

	public AudioMixerGroup SFXMixer;

	public Image TransitionEffect;

	private bool HasReachedEnd;

	public Checkpoint[] AllCheckpoints;

	public GameObject[] ItemsToRespawn;
	/// <summary>
	/// Holds one hidden copy per ItemsToRespawn entry at the same index, so ItemsToRespawn can have
	/// at most 11 entries.
	/// </summary>
	public GameObject[] SpawnedItems = new GameObject[11];


	/// <summary>
	/// When set, the next TryToPause call toggles the pause state without any button press; menu
	/// actions use it to close the menu.
	/// </summary>
	private bool ExitMenu;

	[HideInInspector]
	public int CurrentAttempt, CurrentCheckpoint;

	public Text AttemptsText, TimerText;
	public RectTransform ProgressBar;

	public GameObject PauseScreen;

	public BlurOptimized Blur;

	private float CurrentTimer;
	private bool Paused;

	public Outline[] CenterOptions;		//"Return to last checkpoint", "Restart", "Give up"
	/// <summary>
	/// Index into CenterOptions, or -1 for no highlighted option.
	/// </summary>
	private int CurrentOption;

	/// <summary>
	/// Counted down in unscaled time so menu navigation keeps working while timeScale is 0.
	/// </summary>
	private float OptionCooldown;

	private void Awake()
	{
		TheController = this;
	}

	private void Start()
	{
		CurrentAttempt = 0;

		EndTrigger.triggerCallbacks += ReachedEnd;

		// Each respawnable item gets an inactive duplicate at the same pose, which RestartMap
		// later swaps in once the original is gone.
		for(int i = 0; i < ItemsToRespawn.Length; i++){
			GameObject newItem = Instantiate(ItemsToRespawn[i], ItemsToRespawn[i].transform.position, ItemsToRespawn[i].transform.rotation) as GameObject;
			SpawnedItems[i] = newItem;

			newItem.SetActive(false);
		}

		// Registers this controller with hh at priority 0; Update changes that priority to -100000
		// on its twenty-first frame.
		JumpMapStrafeman.hh.declareInterest(this, 0);
	}

	public StrafeMan_Controller JumpMapStrafeman;
	void OnEnable() {
		// Pausing stays off until EntranceSequence finishes its fade.
		AllowPausing = false;

		// Registration lets the player's event handler reach CanStart_Attack and
		// OnStop_SuccessFire; OnDisable undoes it.
		JumpMapStrafeman.myEventHandler.Register(this);

		StartCoroutine("EntranceSequence");
	}
	void OnDisable() {
		JumpMapStrafeman.myEventHandler.Unregister(this);
	}

	[HideInInspector]
	public int ShotsAvailable = 15;

	/// <summary>
	/// An attack may start only with shots left and once the AllowAttack delay has run out. For
	/// example, after a menu action AllowAttack is 1, so firing stays blocked for about one second
	/// of scaled time.
	/// </summary>
	public bool CanStart_Attack()
	{
		if(ShotsAvailable > 0 && AllowAttack <= 0)
		{
			return true;
		}

		return false;
	}

	public void OnStop_SuccessFire()
	{
		// Ends the attack at once, spends one shot and tops the weapon's ammo back up, so
		// ShotsAvailable is the real limit rather than ammo.
		JumpMapStrafeman.myEventHandler.Attack.Stop(0f);
		ShotsAvailable--;

		JumpMapStrafeman.myEventHandler.AddItem.Try("Ammo", 99);
		JumpMapStrafeman.myEventHandler.SetLoadedAmmo.Try(StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeaponName.Get(), 100);
	}

	private float AllowAttack;
	private bool CountTimer;
	private int UpdateTimer;

	/// <summary>
	/// Only flags the end; Update starts the ending once all letters are held. The trigger object
	/// is destroyed, but the flag stays set and is rechecked each frame.
	/// </summary>
	public void ReachedEnd()
	{
		HasReachedEnd = true;
		Destroy(EndTrigger.gameObject);
	}

	public void ReturnToLastCheckpoint()
	{
		//To stop shooting immediately after unpausing.
		AllowAttack = 1f;
		ExitMenu = true;

		// With ExitMenu set, this toggles Paused, so calling it from the open menu unpauses and
		// restores timeScale and the cursor.
		TryToPause();

		if(DecalsToDestroy != null)
		{
			if(DecalsToDestroy.Count > 0)
			{
				for(int i = 0; i < DecalsToDestroy.Count; i++)
				{
					Destroy(DecalsToDestroy[i]);
				}

				DecalsToDestroy.Clear ();
			}
		}

		ReturnToCheckpoint.FirstReturn.ForceTeleport(true);
	}

	public void ReturnToMainGame(bool winner = false)
	{
		//To stop shooting immediately after continuing
		AllowAttack = 1f;

		// The non-winning path comes from the paused menu, where timeScale is 0 and a restriction
		// was pushed. The winning path runs with pausing disabled, so it has nothing to undo.
		if(!winner)
		{
			Time.timeScale = 1f;
			ControllerMapManager.PopRestriction();
		}

		// Stops EntranceSequence or EndItAll before the objects they touch are destroyed.
		StopAllCoroutines();

		if(StrafeMan_Controller.playerComponent.HudCamera != null){ Destroy(StrafeMan_Controller.playerComponent.HudCamera); }

		Destroy(StrafeMan_Controller.playerGameObject);
		// The map root is looked up by the name "JumpMap", so the scene object must carry that
		// name.
		Destroy(GameObject.Find("JumpMap"));

		Enemy_Controller.UnFreeze();

		StrafeMan_Controller.OriginalStrafeman.ReEnablePlayerFromSecret(true);
		StrafeMan_Controller.OriginalStrafeman.ExitJumpZone();

		if(winner)
		{
			ArcadeSafeOpen.SecretWon();

			AchievementManager.UnlockAchievement(AchievementManager.AchievementId.HANGTIME);

			STRAFESave.GetCachedSave().jumpMapCompleted = true;
		}
	}

	public void RestartMap()
	{
		AllowAttack = 1f;

		// ExitMenu is set only when paused, because otherwise the toggle in TryToPause would open
		// the menu instead of closing it.
		if(Paused){ ExitMenu = true; }

		TryToPause();

		CurrentCheckpoint = 0;

		// Switches to weapon slot 0 and strips collected weapons, the jetpack and the letters, so
		// the run starts empty-handed.
		JumpMapStrafeman.myEventHandler.SetWeapon.TryStart(0);
		JumpMapStrafeman.myEventHandler.RemoveItem.Try("StrafeBazooka", 1);
		JumpMapStrafeman.myEventHandler.RemoveItem.Try("StrafePlasmaGun", 1);
		JumpMapStrafeman.myEventHandler.RemoveItem.Try("Jetpack", 1);
		JumpMapStrafeman.myEventHandler.RemoveItem.Try("LetterS", 1);
		JumpMapStrafeman.myEventHandler.RemoveItem.Try("LetterT", 1);
		JumpMapStrafeman.myEventHandler.RemoveItem.Try("LetterR", 1);
		JumpMapStrafeman.myEventHandler.RemoveItem.Try("LetterA", 1);
		JumpMapStrafeman.myEventHandler.RemoveItem.Try("LetterF", 1);
		JumpMapStrafeman.myEventHandler.RemoveItem.Try("LetterE", 1);
		JumpMapStrafeman.myEventHandler.RemoveItem.Try("LetterRegistered", 1);

		if(DecalsToDestroy != null)
		{
			if(DecalsToDestroy.Count > 0)
			{
				for(int i = 0; i < DecalsToDestroy.Count; i++)
				{
					Destroy(DecalsToDestroy[i]);
				}

				DecalsToDestroy.Clear ();
			}
		}

		// Points the return target back at the first checkpoint before teleporting there.
		ReturnToCheckpoint.Checkpoint = ReturnToCheckpoint.FirstCheckpoint;
		ReturnToCheckpoint.FirstReturn.ForceTeleport(false);

		StrafeLetters.Self.RemoveLetters();

		// Every checkpoint is marked unused again.
		for(int i = 0; i < AllCheckpoints.Length; i++)
		{
			AllCheckpoints[i].Used = false;
		}

		// After 5 seconds, each slot whose original item has been destroyed gets refilled. For
		// example, if item 3 was picked up, ItemsToRespawn[3] is null: SpawnedItems[3] is
		// activated and becomes the new original, and a fresh hidden copy takes its place. Slots
		// with surviving items are left alone.
		vp_Timer.In(5f,
			delegate ()
			{

				for(int i = 0; i < SpawnedItems.Length; i++)
				{
					if(ItemsToRespawn[i] == null)
					{
						SpawnedItems[i].SetActive(true);
						ItemsToRespawn[i] = SpawnedItems[i];

						GameObject newItem = Instantiate(ItemsToRespawn[i], ItemsToRespawn[i].transform.position, ItemsToRespawn[i].transform.rotation) as GameObject;
						SpawnedItems[i] = newItem;

						newItem.SetActive(false);
					}
				}
			});

		CurrentAttempt = 0;
		CurrentTimer = 0;
	}

	public GameObject[] EndEffects;
	public Text EndTimer;
	public Text AttemptsNumber;
	public Image MainTrophy;
	/// <summary>
	/// EndItAll picks index 2 for 120 s or less, 1 for up to 240 s and 0 for up to 420 s.
	/// </summary>
	public Sprite[] Trophies;
	public GameObject TimeTexts, AttemptsEndTexts, TimesEndTexts;

	private bool EndScreenOn = false;
	public PlayerTrigger EndTrigger;

	public AudioSource AmbienceSource, MusicSource;
	public AudioClip Loop;

	/// <summary>
	/// Update highlights CenterOptions[b] on every paused frame, so b must be -1 or a valid index.
	/// </summary>
	public void SetOption(int b)
	{
		CurrentOption = b;
	}

	private void Update()
	{
		// Scaled time, so the attack delay does not run down while paused.
		if(AllowAttack > 0){ AllowAttack -= Time.deltaTime; }

		OptionCooldown -= Time.unscaledDeltaTime;

		if(Paused)
		{
			if(OptionCooldown <= 0)
			{
				if(Input.GetAxis("UIVertical") != 0)
				{
					OptionCooldown = 0.33f;
					// A positive axis moves toward lower indices, and the result is clamped to
					// 0..2. From 1, pushing up gives 0; from -1, pushing up gives -2, which clamps
					// to 0.
					CurrentOption -= (int)Mathf.Sign(Input.GetAxis("UIVertical"));

					if(CurrentOption < 0){ CurrentOption = 0; }
					if(CurrentOption > 2){ CurrentOption = 2; }
				}
			}

			// All outlines are cleared before the chosen one is shown, so only one is ever
			// highlighted.
			for(int i = 0; i < CenterOptions.Length; i++)
			{
				CenterOptions[i].enabled = false;
			}

			if(CurrentOption != -1)
			{
				CenterOptions[CurrentOption].enabled = true;
			}

			// With CurrentOption at -1, Submit does nothing.
			if(Input.GetButtonDown("Submit"))
			{
				if(CurrentOption == 0)
				{
					ReturnToLastCheckpoint();
				}

				if(CurrentOption == 1)
				{
					RestartMap();
				}

				if(CurrentOption == 2)
				{
					ReturnToMainGame();
				}
			}
		}

		if(UpdateTimer <= 20)
		{
			if(UpdateTimer == 20)
			{
				JumpMapStrafeman.hh.ChangeInterestPriority(this, -100000);
			}

			UpdateTimer++;
		}

		// Once the current clip finishes, the source switches to Loop on repeat and from then on
		// keeps playing.
		if(!MusicSource.isPlaying)
		{
			MusicSource.clip = Loop;
			MusicSource.loop = true;
			MusicSource.Play();
		}

		if(StrafeMan_Controller.playerComponent.Grounded && ShotsAvailable < 15)
		{
			ShotsAvailable = 15;
		}

		if(Input.GetButtonDown("Reload"))
		{
			// Teleports back without the decal cleanup that ReturnToLastCheckpoint performs.
			ReturnToCheckpoint.FirstReturn.ForceTeleport(true);
		}

		if(!Paused && !EndScreenOn)
		{
			if(CountTimer)
			{
				CurrentTimer += Time.deltaTime;
				lastSecond += Time.deltaTime;

				// Refreshes the HUD once per accumulated second, and subtracting 1 keeps the
				// remainder. For example, 1.02 refreshes and leaves 0.02. The progress bar grows
				// 30 units per checkpoint, so 4 checkpoints make it 120 wide.
				if(lastSecond >= 1f/1f)
				{
					TimerText.text = CurrentTimer.GetMinutes(false, -1, true, true, true);
					AttemptsText.text = CurrentAttempt.ToString();

					ProgressBar.sizeDelta = new Vector2(30 * CurrentCheckpoint, 27f);

					lastSecond--;
				}
			}
		}

		// Called every frame, but it returns early until AllowPausing is set.
		TryToPause();

		if(HasReachedEnd)
		{
			// All seven letters are required; if any is missing, nothing happens and the check
			// repeats next frame.
			if(StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send("LetterS") > 0 &&
				StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send("LetterT") > 0 &&
				StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send("LetterR") > 0 &&
				StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send("LetterA") > 0 &&
				StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send("LetterF") > 0 &&
				StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send("LetterE") > 0 &&
				StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send("LetterRegistered") > 0 )
			{
				StartCoroutine("EndItAll");

				// Clearing the flag and setting EndScreenOn starts the coroutine only once and
				// freezes the timer.
				HasReachedEnd = false;

				EndScreenOn = true;
			}
		}
	}

	private bool AllowPausing;
	private void TryToPause()
	{
		if(!AllowPausing) return;

		if(Input.GetButtonDown("Pause") || Paused && Input.GetButtonDown("Cancel") || ExitMenu)
		{
			// Only controlSetting 1 starts with the first option highlighted; other settings start
			// with none.
			if(StrafeMan_Controller.playerComponent.controlSetting == 1)
			{
				CurrentOption = 0;
			}
			else
			{
				CurrentOption = -1;
			}

			ExitMenu = false;

			Paused = !Paused;

			Blur.enabled = Paused;

			PauseScreen.SetActive(Paused);

			StrafeMan_Controller.playerComponent.myInput.AllowGameplayInput = !Paused;

			if(Paused)
			{
				Time.timeScale = 0f;

				Cursor.lockState = CursorLockMode.None;
				Cursor.visible = true;

				StrafeMan_Controller.playerComponent.myInput.ForceCursor = true;

				// Pushed here and popped on unpause or on a non-winning exit.
				ControllerMapManager.PushRestriction("Default");
			}

			else
			{
				Time.timeScale = 1f;

				Cursor.lockState = CursorLockMode.Locked;
				Cursor.visible = false;

				StrafeMan_Controller.playerComponent.myInput.ForceCursor = false;

				ControllerMapManager.PopRestriction();
			}
		}
	}

	/// <summary>
	/// Fades the overlay's alpha from 1 to 0 while the player is locked. After WaitForFixedUpdate,
	/// Time.deltaTime is the fixed timestep, so at 0.02 s the fade takes 50 steps.
	/// </summary>
	private IEnumerator EntranceSequence()
	{
		JumpMapStrafeman.LockPlayer();

		float timer = 1f;

		while(true)
		{
			yield return new WaitForFixedUpdate();
			timer -= Time.deltaTime;

			TransitionEffect.color = new Color(255, 255, 255, timer);

			if(timer <= 0)
			{
				break;
			}
		}

		JumpMapStrafeman.UnlockPlayer();

		TransitionEffect.enabled = false;

		// The timer and pausing start only after the fade, so the entrance does not count toward
		// the run.
		CountTimer = true;
		AllowPausing = true;
	}

	/// <summary>
	/// Shows the results: it disables pausing, fills the result texts, fades the overlay in,
	/// reveals the text groups one by one, picks a trophy, waits for input and leaves as a winner.
	/// </summary>
	private IEnumerator EndItAll()
	{
		AllowPausing = false;
		JumpMapStrafeman.LockPlayer();

		TransitionEffect.color = new Color(1, 1, 1, 0);
		EndTimer.text = CurrentTimer.GetMinutes(false, -1, true, true, false, true);
		AttemptsNumber.text = CurrentAttempt.ToString();

		TransitionEffect.enabled = true;

		float timer = 0f;

		while(true)
		{
			yield return new WaitForFixedUpdate();
			// Doubling the step makes this fade take about half a second.
			timer += Time.deltaTime * 2;

			TransitionEffect.color = new Color(1, 1, 1, timer);

			if(timer >= 1)
			{
				break;
			}
		}

		yield return new WaitForSeconds(0.25f);

		TimeTexts.SetActive(true);

		yield return new WaitForSeconds(0.75f);

		AttemptsEndTexts.SetActive(true);

		yield return new WaitForSeconds(0.75f);

		TimesEndTexts.SetActive(true);

		yield return new WaitForSeconds(0.75f);

		// For example, a run of 200 s fails the first test and shows Trophies[1]; anything over
		// 420 s hides the trophy.
		if(CurrentTimer <= 120)
		{
			MainTrophy.sprite = Trophies[2];
		}
		else if(CurrentTimer <= 240)
		{
			MainTrophy.sprite = Trophies[1];
		}
		else if(CurrentTimer <= 420)
		{
			MainTrophy.sprite = Trophies[0];
		}

		MainTrophy.gameObject.SetActive(CurrentTimer <= 420);

		// Presses made before this wait ends are not checked, so the reveal cannot be skipped.
		yield return new WaitForSeconds(1f);

		while(true)
		{
			if(Input.anyKeyDown || Input.GetButtonDown("GamepadCheck") || Input.GetMouseButtonDown(0)){ break; }

			yield return new WaitForFixedUpdate();
		}

		ReturnToMainGame(true);
	}

	/// <summary>
	/// Destroyed and emptied by ReturnToLastCheckpoint and RestartMap.
	/// </summary>
	public List<GameObject> DecalsToDestroy = new List<GameObject>();

	/// <summary>
	/// Starts at 1 so the first counted frame refreshes the HUD straight away.
	/// </summary>
	private float lastSecond = 1f;

	/// <summary>
	/// As the health handler registered in Start, it sets the damage of every hit passed to it to
	/// zero.
	/// </summary>
	public void handleDamage(ref HealthHandler.DamageInfo damageInfo) {
		damageInfo.Damage = 0;
	}
}
