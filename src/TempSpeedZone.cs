/*
 * Runs a timed, seeded speed-zone challenge around the player. On enable it shows only the current
 * zone's door, resets the player's ammo and hides the HUD, then each frame watches which weapon is
 * held until a known gun arms the teleporter. Entering the teleporter calls StartRun, which
 * reseeds the shared random generator, grants seeded stat upgrades, moves the player to the level
 * start and counts the enemies. Each enemy death updates a kill percentage that opens the zone
 * door at 90. Crossing the finish line calls EndRun, which restores the player, reports to the
 * leaderboard and regenerates the level through LoadSpeedzone before the teleporter is re-armed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using SharpNeat.Utility;

public class TempSpeedZone : MonoBehaviour
{
	/// <summary>
	/// Static handle to the instance, set each time a component is enabled.
	/// </summary>
	public static TempSpeedZone SpeedzoneControl;
	
	public GameObject StartingPositionPlaceholder;
	public int Gun = -1;//-1 = none | 0 = shotgun | 1 = machinegun |2 = railgun
	public string GunName = string.Empty;
	private vp_FPPlayerEventHandler player;
	public SpeedzoneLeaderboardController Leaderboard;
	public Camera LeaderboardCamera;
	/// <summary>
	/// Kills counted during the current run; reset to zero by StartRun and compared against
	/// EnemyCount.
	/// </summary>
	private Strafe_Utils.SemiProtectedValueSet deadEnemies;
	/// <summary>
	/// Total enemies found by the first FindEnemies call; later calls leave it unchanged.
	/// </summary>
	private Strafe_Utils.SemiProtectedValueSet EnemyCount;
	private int enemyDeathPercentage;
	
	public GameObject[] Doors;
	public DOTweenAnimation[] DoorMovements;
	public GameObject ForceField;
	private SpeedzoneHUD HUD;
	public int Zone;
	public bool InGame;
	
	private int MachinegunClipSize = 25;
	private int ShotgunClipSize = 6;
	private int RailgunClipSize = 5;
	
	public bool teleporterOn;
	public DOTweenAnimation Teleporter;
	public PlayerTrigger TriggerTeleporter;
	public PlayerTrigger FinishLine;
	/// <summary>
	/// Keeps the door animation from being restarted by every kill after the 90 percent threshold
	/// is crossed.
	/// </summary>
	bool doorOpen = false;
	/// <summary>
	/// True from the start of LoadSpeedzone until LevelComplete, so Update cannot re-arm the
	/// teleporter mid-rebuild.
	/// </summary>
	bool loadingLevel = false;
	/// <summary>
	/// Loaded ammo of the chosen gun, captured in Update before the run and written back when the
	/// run ends or the component is disabled.
	/// </summary>
	private int startingAmmo;
	public float AirTime;
	
	/// <summary>
	/// Elapsed run time, read from the HUD counter that Update advances.
	/// </summary>
	public float PlayTimer
	{
		get
		{
			return (float)this.HUD.timeInSeconds.Get();
		}
	}

	// Use this for initialization
	void OnEnable ()
	{
		// The kill counter must exist before StartRun calls Assign on it.
		this.deadEnemies = new Strafe_Utils.SemiProtectedValueSet(3, 0f);
		this.player = StrafeMan_Controller.playerComponent.myEventHandler;
		LevelGenManager.SpeedZoneRun = 1;
		SpeedzoneControl = this;
		Zone = StrafeMan_Controller.SpeedZone;
		MainMenuController.TheMainMenuController.TheSun.gameObject.SetActive(false);
		MainMenuController.TheMainMenuController.TheRealSun.gameObject.SetActive(false);
		HUD = StrafeMan_Controller.playerComponent.SpeedzoneUIElements;
		HUD.gameObject.SetActive(false);
		SpawnIn ();
		StrafeMan_Controller.playerComponent.myEventHandler.Register(this);
		var CurrentAmmoCount = StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send("Ammo");
		// Removing the current count and adding 25 leaves the player with exactly 25 ammo,
		// whatever they carried before.
		StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try(new object[] { "Ammo", CurrentAmmoCount }); //remove all ammo
		StrafeMan_Controller.playerComponent.myEventHandler.AddItem.Try(new object[] { "Ammo", 25 });
	}

	void OnDisable ()
	{
		if (StrafeMan_Controller.playerComponent == null) { LevelGenManager.SpeedZoneRun = 0; return; }   // the player goes first when the scene unloads
		StrafeMan_Controller.playerComponent.myEventHandler.Unregister(this);
		LevelGenManager.SpeedZoneRun = 0;
		// The player is restored only when a recognised gun was selected, since GunName stays
		// empty otherwise.
		if(GunName != string.Empty)
		{
			vp_FPPlayerEventHandler player = StrafeMan_Controller.playerComponent.myEventHandler;
			vp_SimpleInventory inv = StrafeMan_Controller.playerComponent.GetComponent<vp_SimpleInventory>();
			inv.ClearInventory(String.Empty);
			StrafeMan_Controller.playerComponent.hh.health = StrafeMan_Controller.playerComponent.hh.MaxHealth;
			player.Shield.Set(player.MaxShield.Get());
			player.AccuracyStat.Set(0);
			player.DamageStat.Set(0);
			player.FireRateStat.Set(0);
			player.CapacityStat.Set(0);
			StrafeMan_Controller.icons.CheckIcons();
			player.AddItem.Try(new object[] { "Ammo", 25 });
			player.SetLoadedAmmo.Try(new object[] { GunName, startingAmmo });
		}
	}
	// Update is called every frame, if the MonoBehaviour is enabled
	void Update ()
	{
		// During a run the timer uses unscaled time, so it keeps counting when the time scale
		// changes, while AirTime uses scaled time and grows only while the player is off the
		// ground.
		if(InGame)
		{
			HUD.timeInSeconds.Increment(Time.unscaledDeltaTime);
			if(!StrafeMan_Controller.playerComponent.Grounded)
			{
				AirTime += Time.deltaTime;
			}
		}
		else if(this.player.CurrentWeapon.Get() != null)
		{
			// Outside a run the held weapon is polled every frame; an unknown name resets Gun to
			// -1 and clears GunName, which keeps the teleporter off.
			GunName = this.player.CurrentWeaponName.Get();
			switch(GunName)
			{
				case "StrafeMachineGun":
					Gun = 1;
					break;
				case "StrafeShotgun":
					Gun = 0;
					break;
				case "StrafeRailgun":
					Gun = 2;
					break;
				default:
					Gun = -1;
					GunName = string.Empty;
					break;
			}
			if(Gun != -1)
				startingAmmo = player.GetLoadedAmmo.Send(GunName);
		}
		
		// The teleporter is armed once a gun is known, except while the level is rebuilding or a
		// run is active.
		if(!teleporterOn && Gun != -1 && ! loadingLevel && !InGame)
		{
			TurnOnTeleporter();
		}
		
		// Mathf.Abs maps Gun -1 to 1, the same value as the machine gun, so the leaderboard UI is
		// refreshed only when that mapped value changes.
		if(Leaderboard.GunUsedInRunData != Mathf.Abs(Gun))
		{
			Leaderboard.GunUsedInRunData = Mathf.Abs(Gun);
			Leaderboard.SetUIElements();
		}
	}
	
	private void SpawnIn()
	{
		// Only the door at index Zone is active; Doors must hold at least four entries.
		if(Zone == 0)
		{
			Doors[0].SetActive(true);
		}
		else
		{
			Doors[0].SetActive(false);
		}
		if(Zone == 1)
		{
			Doors[1].SetActive(true);
		}
		else
		{
			Doors[1].SetActive(false);
		}
		if(Zone == 2)
		{
			Doors[2].SetActive(true);
		}
		else
		{
			Doors[2].SetActive(false);
		}
		if(Zone == 3)
		{
			Doors[3].SetActive(true);
		}
		else
		{
			Doors[3].SetActive(false);
		}
		ForceField.SetActive(false);
		this.FinishLine.gameObject.SetActive(false);
		InGame = false;
	}
	private void TurnOnTeleporter()
	{
		if(Gun == -1)
		{
			return;
		}
		Teleporter.DORestart();
		teleporterOn = true;
		// Clearing the delegate first guarantees StartRun is subscribed exactly once, even if the
		// teleporter is armed again.
		TriggerTeleporter.triggerCallbacks = null;
		TriggerTeleporter.triggerCallbacks += StartRun;
	}
	
	private void TurnOffTeleporter()
	{
		Teleporter.DOPlayBackwards();
		teleporterOn = false;
		if(TriggerTeleporter.triggerCallbacks != null)
			TriggerTeleporter.triggerCallbacks -= StartRun;
	}
	
	public void StartRun()
	{
		// When the seed in use differs from the weekly seed, scene 0 is loaded.
		if (LevelGenManager.TheLevelGenManager.InUseSeed != int.Parse (OnlineData.data.WeeklySeed())) {
			SceneManager.LoadScene (0);
		}
		Leaderboard.ResetGameplayStats();
		PauseMenuController.AllowQuickRestart = true;
		AirTime = 0;
		// Reseeding here makes the upgrade rolls below and the enemy selection in FindEnemies
		// repeat for the same seed.
		LevelGenManager.Random = new FastRandom(LevelGenManager.TheLevelGenManager.InUseSeed);
		string UpgradeTypeName = StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeaponName.Get();
		int OffsetLevel = LevelGenManager.CurrentLevel - 13;
		
		// LoadSpeedzone sets CurrentLevel to 14 plus the zone, so zone 0 gives 7 + 1 × 5 = 12
		// random upgrades and zone 3 gives 7 + 4 × 5 = 27.
		int NumUpgrades = 7 + OffsetLevel*5;
		vp_FPPlayerEventHandler player = StrafeMan_Controller.playerComponent.myEventHandler;
		for(int i = 0; i < NumUpgrades; i++)
		{
			// Next(0, 4) returns 0 to 3, one value per stat case, so each roll raises exactly one
			// stat.
			int RNG = LevelGenManager.Random.Next(0, 4);
			switch(RNG)
			{
				case 0:
					player.AccuracyStat.Set(player.AccuracyStat.Get() + 1);
					break;
				case 1:
					player.CapacityStat.Set(player.CapacityStat.Get() + 1);
					break;
				case 2:
					player.DamageStat.Set(player.DamageStat.Get() + 1);
					break;
				case 3:
					player.FireRateStat.Set(player.FireRateStat.Get() + 1);
					break;
			}
		}
		// On top of the random rolls, every run adds five Capacity and five Damage levels.
		for(int j = 0; j < 5; j++)
		{
			player.CapacityStat.Set(player.CapacityStat.Get() + 1);
		}
		for(int k = 0; k < 5; k++)
		{
			player.DamageStat.Set(player.DamageStat.Get() + 1);
		}
		switch(UpgradeTypeName)
		{
			case "StrafeMachineGun":
				StrafeMan_Controller.playerComponent.PrimaryWeapon = StrafeMan_Controller.primaryGun.Machinegun;
				StrafeMan_Controller.playerComponent.UpgradeWeaponType = StrafeMan_Controller.playerComponent.GetComponentInChildren<UpgradeWeaponTypes>();
				break;
			case "StrafeShotgun":
				StrafeMan_Controller.playerComponent.PrimaryWeapon = StrafeMan_Controller.primaryGun.Shotgun;
				StrafeMan_Controller.playerComponent.UpgradeWeaponType = StrafeMan_Controller.playerComponent.GetComponentInChildren<UpgradeWeaponTypes>();
				break;
			case "StrafeRailgun":
				StrafeMan_Controller.playerComponent.PrimaryWeapon = StrafeMan_Controller.primaryGun.Railgun;
				StrafeMan_Controller.playerComponent.UpgradeWeaponType = StrafeMan_Controller.playerComponent.GetComponentInChildren<UpgradeWeaponTypes>();
				break;
		}
		GunName = StrafeMan_Controller.playerComponent.GetPrimaryGunName();
		
		StrafeMan_Controller.playerComponent.myEventHandler.SetWeaponByName.Try(GunName);
		vp_FPPlayerEventHandler P = StrafeMan_Controller.playerComponent.myEventHandler;
		// Loaded ammo is clamped between 0 and the base capacity of the upgrade weapon's current
		// primary fire mode.
		P.SetLoadedAmmo.Try(new object[]{StrafeMan_Controller.playerComponent.UpgradeWeaponType.transform.name, Mathf.Clamp(P.CurrentWeaponAmmoCount.Get(),0,StrafeMan_Controller.playerComponent.UpgradeWeaponType.PrimaryBaseAmmoCapacity[StrafeMan_Controller.playerComponent.UpgradeWeaponType.currentPrimaryFire])});
		// The kill count is reset before enemies are hooked up, so deaths from this run start from
		// zero.
		deadEnemies.Assign(0);
		FindEnemies();
		if(HUD.timeInSeconds == null)
		{
			HUD.timeInSeconds = new Strafe_Utils.SemiProtectedValueSet(3, 0f);
		}
		HUD.timeInSeconds.Assign(0f);
		HUD.percentage = 0;
		HUD.gameObject.SetActive(true);
		HUD.UpdateHUD();
		// Falls back to a second named object when no spawn marker exists; one of the two must be
		// present.
		GameObject StartingPosition = GameObject.Find("SpeedzoneSpawnPosition");
		if(StartingPosition == null)
		{
			StartingPosition = GameObject.Find("SpeedzoneLevelPosition");
		}
		// InGame is set before the player is moved, so Update starts the timer on the next frame.
		InGame = true;
		StrafeMan_Controller.playerComponent.transform.position = StartingPosition.transform.position;
		StrafeMan_Controller.playerComponent.myCamera.resetInitialRotation();
		// Only the yaw of the start marker is applied to the camera; pitch starts at zero.
		StrafeMan_Controller.playerComponent.myCamera.SetRotation(new UnityEngine.Vector2(0, StartingPosition.transform.rotation.eulerAngles.y), true, true);
		this.FinishLine.gameObject.SetActive(true);
		FinishLine.triggerCallbacks += EndRun;
		ForceField.SetActive(false);
		TurnOffTeleporter();
		LeaderboardCamera.gameObject.SetActive(true);
		switch(StrafeMan_Controller.SpeedZone)
		{
			case 0:
				LightingSceneAdjuster.TheLightingSceneAdjuster.StartSwitch(LightingSceneAdjuster.TheLightingSceneAdjuster.IcarusRenderSettings, 0);
				// Range(1, 4) with integers picks track 1, 2 or 3.
				MusicController.TheMusicController.setAndPlayTrackByLevel(MusicController.Zone.Icarus, UnityEngine.Random.Range (1, 4));
				break;
			case 1:
				LightingSceneAdjuster.TheLightingSceneAdjuster.StartSwitch(LightingSceneAdjuster.TheLightingSceneAdjuster.CanyonRenderSettings, 0);
				MusicController.TheMusicController.setAndPlayTrackByLevel(MusicController.Zone.Canyon, UnityEngine.Random.Range (1, 4));
				break;
			case 2:
				LightingSceneAdjuster.TheLightingSceneAdjuster.StartSwitch(LightingSceneAdjuster.TheLightingSceneAdjuster.CaveRenderSettings, 0);
				MusicController.TheMusicController.setAndPlayTrackByLevel(MusicController.Zone.Cave, UnityEngine.Random.Range (1, 4));
				MusicController.TheMusicController.PlayAmbience(MusicController.Zone.Cave, 0, true);
				break;
			case 3:
				LightingSceneAdjuster.TheLightingSceneAdjuster.StartSwitch(LightingSceneAdjuster.TheLightingSceneAdjuster.ComplexRenderSettings, 0);
				MusicController.TheMusicController.setAndPlayTrackByLevel(MusicController.Zone.Complex, UnityEngine.Random.Range (1, 4));
				MusicController.TheMusicController.PlayAmbience(MusicController.Zone.Complex, 0, true);
				break;
		}
	}
	
	public void EndRun()
	{
		// The finish sound is parented to the player so it follows them while it plays.
		AudioSource source = Strafe_Utils.PlayAudioAt(StrafeMan_Controller.playerComponent.sounds.FinishLine, StrafeMan_Controller.playerComponent.transform.position, 1f, 30f, 0f, StrafeMan_Controller.playerComponent.sounds.EnvironmentReactions, true, 1f, 1.01f, 0UL);
		source.transform.parent = StrafeMan_Controller.playerComponent.transform;
		EndRun(true);
		PauseMenuController.AllowQuickRestart = false;	
	}
	public void EndRun(bool didSucceed)
	{
		// A finish counts as a success only if at least 89 percent of the counted enemies were
		// killed.
		if(didSucceed && deadEnemies.Get()/EnemyCount.Get()*100 < 89)
		{
			didSucceed = false;
		}
		StrafeMan_Controller.playerComponent.PrimaryWeapon = StrafeMan_Controller.primaryGun.UnChoosen;
		vp_FPPlayerEventHandler player = StrafeMan_Controller.playerComponent.myEventHandler;
		vp_SimpleInventory inv = StrafeMan_Controller.playerComponent.GetComponent<vp_SimpleInventory>();
		// Clears the inventory except the chosen gun, then restores ammo, health, shield and
		// loaded ammo and zeroes the four upgrade stats granted in StartRun.
		inv.ClearInventory(GunName);
		StrafeMan_Controller.playerComponent.myEventHandler.AddItem.Try(new object[] { "Ammo", 25 });
		StrafeMan_Controller.playerComponent.hh.health = StrafeMan_Controller.playerComponent.hh.MaxHealth;
		player.Shield.Set(player.MaxShield.Get());
		player.SetLoadedAmmo.Try(new object[] { GunName, startingAmmo });
		player.SetWeaponByName.Try(GunName);
		player.AccuracyStat.Set(0);
		player.DamageStat.Set(0);
		player.FireRateStat.Set(0);
		player.CapacityStat.Set(0);
		StrafeMan_Controller.playerComponent.UpgradeWeaponType.SetPrimary(0);
		StrafeMan_Controller.playerComponent.UpgradeWeaponType.SetSecondary(0);
		StrafeMan_Controller.icons.CheckIcons();
		FinishLine.triggerCallbacks -= EndRun;
		// Reverses the door animation for this zone and re-enables the force field so the hub is
		// closed until the next run.
		DoorMovements[Zone].DOPlayBackwards();
		doorOpen = false;
		ForceField.SetActive(true);
		this.FinishLine.gameObject.SetActive(false);
		HUD.gameObject.SetActive(false);
		// The coroutine runs its first step up to its initial yield here, before the leaderboard
		// is told the result.
		StartCoroutine(LoadSpeedzone());
		Leaderboard.FinishRun(didSucceed);
		HUD.timeInSeconds.Assign(0f);
		MusicController.TheMusicController.setTrack (MusicController.Zone.Icarus, 8);
		InGame = false;	
	}
	
	private void FindEnemies()
	{
		// Spawners are sorted by position and then by name so their order does not depend on scene
		// order, letting the seeded pick below select the same spawners for the same seed.
		SectrSpawner[] spawners = FindObjectsOfType<SectrSpawner>();

		bool init = false;
		if (this.EnemyCount == null)
		{
			init = true;
			this.EnemyCount = new Strafe_Utils.SemiProtectedValueSet(3, 0f);
		}
		
		spawners = (from x in spawners orderby x.transform.position.x ascending, x.transform.position.y ascending, x.transform.position.z ascending, x.name ascending select x).ToArray();

		// Up to 2000 seeded picks are tried to mark two gluttons through SetRoyale, with count
		// passed as the index; fewer than two may be marked if the tries run out.
		for (int count = 0, tries = 0; tries < 2000 && count < 2; ++tries)
		{
			Glutton2_Controller glut = SeededRandom.GetSeededRandom(spawners, LevelGenManager.Random.NextDouble()).GetComponentInChildren<Glutton2_Controller>(true);


			if (glut != null && glut.SetRoyale(count))
			{
				++count;
			}
		}

		List<GameObject> trueEnemies = new List<GameObject>();
		foreach (SectrSpawner spawner in spawners)
		{
			if (spawner == null)
			{
				continue;
			}

			// The enemy controller is looked up on the spawner first, then on its children,
			// inactive ones included; disabled controllers are skipped and not counted.
			Enemy_Controller controller = spawner.GetComponent<Enemy_Controller>();

			if (controller == null)
			{
				controller = spawner.GetComponentInChildren<Enemy_Controller>(true);

			}

			if (controller != null)
			{
				if (!controller.enabled)
				{
					continue;
				}
				// Death callbacks are added on every call, but EnemyCount grows only on the first,
				// so the expected total stays fixed across runs.
				controller.DeathCallback += OnMobDeath;
				trueEnemies.Add(controller.gameObject);

				if (init)
				{
					EnemyCount.Increment(1f);
				}
			}
		}

		Hive1[] hives = FindObjectsOfType<Hive1>();

		foreach (Hive1 hive in hives)
		{
			if (hive == null)
			{
				continue;
			}

			// GetComponentInChildren searches the hive itself as well as its children, so a hive
			// normally finds itself here.
			Hive1 h = hive.GetComponentInChildren<Hive1>();

			if (h != null)
			{
				if (init)
				{
					EnemyCount.Increment(1f);
				}
				h.DeathCallback += OnMobDeath;
				trueEnemies.Add(h.gameObject);
			}
		}

		Debug.Log("Actual Enemies " + trueEnemies.Count);
		Debug.Log("Enemies Expected " + EnemyCount.Get());
	}

	public void OnMobDeath(Enemy_Controller mob)
	{
		// Deaths outside a run are logged and ignored, so they never change the kill count.
		if (!InGame)
		{
			Debug.LogError("Mob is dieing after or before a run was active?  why is this");
			return;
		}

		if (mob != null)
		{
			// Each mob unsubscribes on death, so it is counted once.
			mob.DeathCallback -= OnMobDeath;

		}
		deadEnemies.Increment(1f);
		Debug.Log(deadEnemies.Get() + "  dead enemies");
		Debug.Log(EnemyCount.Get() + " Exepected Amount ");
		// Floors the kill ratio to a whole percent; for example 9 of 10 gives 90, which opens the
		// door, while 8 of 9 gives 88.
		enemyDeathPercentage = Mathf.FloorToInt((float)(deadEnemies.Get() / EnemyCount.Get() * 100.0));
		HUD.percentage = enemyDeathPercentage;
		if (enemyDeathPercentage >= 90 && !doorOpen)
		{
			DoorMovements[Zone].DORestart();
			DoorMovements[Zone].DOPlay();
			doorOpen = true;
		}
	}
	
	protected IEnumerator LoadSpeedzone()
	{
		loadingLevel = true;
		LevelGenManager levelGen = LevelGenManager.TheLevelGenManager;
		// A generation still in progress is stopped before the level is unloaded.
		if (levelGen.isGenerating)
		{
			levelGen.ForceStopLevelGen();	
		}
		yield return new WaitForEndOfFrame();
		StrafeMan_Controller.playerComponent.transform.parent = transform;
		// The player is parented to this object, which is moved far below the level, and the
		// player's position is synced to that spot while the level is rebuilt.
		transform.position = new Vector3(-500f, -500f, -500f);
		StrafeMan_Controller.playerComponent.SetPosition(StrafeMan_Controller.playerComponent.transform.position);
		LevelGenManager.ForceStayWhenUnloadingBounds = GameObject.Find("Hub").transform.GetComponent<BoxCollider>().bounds;
		LevelGenManager.AddToWhiteList(StrafeMan_Controller.SpeedzoneRoom);
		LevelGenManager.TheLevelGenManager.LevelsUsed.Clear();
		levelGen.UnloadLevel();
		UpgradeSpawnable.ResetRNG();
		LevelGenManager.TheLevelGenManager.Seed = OnlineData.data.WeeklySeed();
		LevelGenManager.TheLevelGenManager.SetUpSeed();
		// The shared generator is advanced before and after CurrentLevel is set, so the rebuilt
		// level uses the same place in the weekly seed's sequence every time.
		LevelGenManager.Random.NextDouble();
		LevelGenManager.CurrentLevel = 14 + StrafeMan_Controller.SpeedZone;
		LevelGenManager.Random.NextDouble();
		levelGen.RebuildLevel();
		// LevelComplete is subscribed after RebuildLevel is called and runs when generation
		// reports it is done.
		LevelGenManager.TheLevelGenManager.DoneGenerating += LevelComplete;
	}
	private void LevelComplete()
	{
		// Unsubscribes itself so the teleporter is armed once per rebuild.
		LevelGenManager.TheLevelGenManager.DoneGenerating -= LevelComplete;
		loadingLevel = false;
		TurnOnTeleporter();
	}
	
	public void ExitSpeedzone()
	{
		SceneManager.LoadScene(0);
	}
}
