/*
 * Moves the player into a generated level when a collider on the player's layer enters this
 * trigger, at most once per instance. OnTriggerEnter starts WaitForLevelGenIfNeeded, which applies
 * the mod chosen on ModMachine, regenerates the level for some mods, and holds the player behind a
 * warp effect while LevelGenManager is generating or unloading. It then calls teleport, which
 * places the player at the first spawn marker it finds and sets primary weapon, upgrade type,
 * lighting and music for that zone. SetPlayerPosFromSave does the same weapon and scene setup for
 * a loaded save, spawning at the level's entrance save tube instead. playLoop and fadeIn fade a
 * looping AudioSource up to its set volume.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using UnityEngine.Audio;

public class teleportActions : MonoBehaviour 
{

    public float musicStartDelay;
    private GameObject startlevel;

    /// <summary>
    /// Volume the gameLoop source had when playLoop started; fadeIn ramps up to it and stops there.
    /// </summary>
    private float targetVolume;
    public AudioSource gameLoop;
    public AudioMixerGroup group;
    public AudioClip TeleportSFX;
    public Light OptionalDirectionalLight;
    public GameObject sunWithHalo;

    private Transform dest;
    /// <summary>
    /// Set on the first qualifying trigger entry and never cleared in this class, so each instance
    /// teleports at most once.
    /// </summary>
    public bool teleported = false;

    public JukeboxControl jukeBox;

    /// <summary>
    /// Static, so every teleportActions instance shares one reference; Start fills it from any
    /// beenInRoom in the scene, and teleport falls back to the player's child if it is still null.
    /// </summary>
    private static beenInRoom BeenInRoom = null;

    void OnDisable()
    {

    }

    // Use this for initialization
    void Start () 
    {
        BeenInRoom = FindObjectOfType<beenInRoom>();
    }
	
    public void OnTriggerEnter ( Collider collision )
    {
        // Only colliders on the player's layer count; anything else entering the trigger is
        // ignored.
        if (collision.gameObject.layer != LayerNumber.Player)
            return;

        if (teleported == true)
            return;

        teleported = true;

        // The jukebox is powered off only when it is assigned and active, before the level wait
        // begins.
        if ((jukeBox != null) && (jukeBox.isActiveAndEnabled))
            jukeBox.PowerOff();

        StartCoroutine( WaitForLevelGenIfNeeded());
    }

    public IEnumerator WaitForLevelGenIfNeeded()
    {
        bool ArtificialWait = false;
        // The mod picked on ModMachine becomes the run's mod before any of the mod-specific setup
        // below reads it.
        LevelGenManager.CurrentMod = ModMachine.ModToSet;

        if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.LockAndLoad) { LockAndLoadController.Instance.LoadAllData(); }

        // StandardFPS runs start with three lives.
        if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.StandardFPS) { LivesCounter.Lives = 3; }

		// These mods throw away the current level and generate a new one from level 1; other mods
		// keep the existing level and only wait if generation is already in progress.
		if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.ScrambledEnemies ||
			LevelGenManager.CurrentMod == LevelGenManager.RunMod.Copter || 
            LevelGenManager.CurrentMod == LevelGenManager.RunMod.Seed)
		{ 
			//ChangeMods to generate in new mod type
            if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.Seed)
            {

                string hexString = String.Empty;
                var Machine = FindObjectOfType<ModMachine>();
                var mods = Machine.GetComponentsInChildren<ModType>(true);
                // Only ModType children from index 25 onward contribute digits, concatenated in
                // hierarchy order; child 3 of each holds the Text whose converted value is
                // appended.
                for (int i = 25; i < mods.Length; i++)
                {
                    var go = mods[i];
                    string hexDigits = go.transform.GetChild(3).GetComponentInChildren<Text>().text.ConvertFromPKHex();
                    
                    hexString += hexDigits;
                }
                // The concatenated digits are parsed as hexadecimal and stored as a decimal
                // string, e.g. "FF" becomes "255" and "FFFFFFFF" becomes "-1"; an empty string
                // throws FormatException and a value wider than 32 bits throws OverflowException.
                LevelGenManager.TheLevelGenManager.Seed = int.Parse(hexString, System.Globalization.NumberStyles.HexNumber).ToString();
                // SetUpSeed runs only after Seed has been assigned.
                LevelGenManager.TheLevelGenManager.SetUpSeed();
            }
			// The Hub's BoxCollider bounds are stored on LevelGenManager before the unload call;
			// GameObject.Find returns null when no active object is named Hub, which would throw
			// here.
			LevelGenManager.ForceStayWhenUnloadingBounds = GameObject.Find("Hub").transform.GetComponent<BoxCollider>().bounds;
            LevelGenManager.TheLevelGenManager.UnloadLevelForTeleport(false);
			// Resetting the used-level list and setting CurrentLevel to 1 before RebuildLevel
			// starts a fresh run, and makes teleport take its level-1 branch afterwards.
			LevelGenManager.TheLevelGenManager.LevelsUsed = new List<LevelUse>();
			LevelGenManager.CurrentLevel = 1;
			LevelGenManager.TheLevelGenManager.RebuildLevel();

			// Runs alongside this coroutine, pinning the player's fall speed and fall timer each
			// frame until generation finishes.
			StartCoroutine (HoldPlayerTillLoad());
            ArtificialWait = true;
            // The lambda captures the local ArtificialWait, so clearing it after one second ends
            // the wait loop below; these mods therefore always show at least about one second of
            // warp.
            vp_Timer.In(1f, ()=> { ArtificialWait = false; } );
			// The hit count for the new level starts at zero.
			StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel.Set(0);
		}

        if (!LevelGenManager.isStrafeZone && LevelGenManager.CurrentZone != LevelGenManager.eCurrentZone.SpeedZone)
        {
            // The seed in use is saved in converted form as lastSeed, except in strafe zones and
            // the speed zone.
            LevelGenManager.lastSeed = LevelGenManager.TheLevelGenManager.InUseSeed.ConvertToPKHex();
        }

		// The warp effect and movement lock are applied only when there is something to wait for;
		// below, both are cleared unconditionally before teleporting.
		if (LevelGenManager.TheLevelGenManager.isGenerating || LevelGenManager.TheLevelGenManager.isUnloading || ArtificialWait)
        {
            StrafeMan_Controller.playerComponent.warpEffect.enabled = true;
            ShortCutTeleporter.WarpSpeed.color = Color.white;
            StrafeMan_Controller.playerComponent.allowMovement = false;
        }

        // Polls once per frame until generation, unloading and the one-second hold have all ended.
        while (LevelGenManager.TheLevelGenManager.isGenerating || LevelGenManager.TheLevelGenManager.isUnloading || ArtificialWait)
        {
            yield return new WaitForEndOfFrame();
        }

        StrafeMan_Controller.playerComponent.warpEffect.enabled = false;
        StrafeMan_Controller.playerComponent.allowMovement = true;
        // teleport runs only after the wait, when LevelGenManager is neither generating nor
        // unloading.
        teleport();
        
        // SendMessage calls OnTeleport on every component of the player object that defines it.
        StrafeMan_Controller.playerGameObject.SendMessage("OnTeleport");
        
        
        yield return new WaitForEndOfFrame();
    }

	public IEnumerator HoldPlayerTillLoad()
	{
		// WaitUntil evaluates holdingPlayer every frame, so its side effects repeat until it
		// returns true.
		yield return new WaitUntil (holdingPlayer);
	}

	/// <summary>
	/// Used as a WaitUntil predicate: zeroes the player's fall speed and fall timer each time it is
	/// checked, and returns true once generation is no longer running.
	/// </summary>
	public bool holdingPlayer()
	{
		StrafeMan_Controller.playerComponent.FallSpeed = 0; 
		StrafeMan_Controller.playerComponent._FallTimer = 0;
		return LevelGenManager.TheLevelGenManager.isGenerating == false;
	}

	/// <summary>
	/// Places the player and sets up weapons, audio and lighting once the level is ready; it needs
	/// StrafeMan_Controller's player references to be set.
	/// </summary>
	public void teleport()
	{
        // The mod is read from ModMachine here and once more at the end, right before SetMod
        // applies it.
        LevelGenManager.CurrentMod = ModMachine.ModToSet;

        // If the player holds PizzaHands, weapon 0 is selected first and then one PizzaHands item
        // is removed.
        if (StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeaponName.Get() == "PizzaHands")
        {
            StrafeMan_Controller.playerComponent.myEventHandler.SetWeapon.TryStart(0);
            StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try("PizzaHands", 1);
        }

        PauseMenuController.AllowQuickRestart = true;

		// Level 1 restarts the Icarus ambience and moves the player to the teleportExit marker,
		// facing its yaw with pitch 0.
		if (LevelGenManager.CurrentLevel == 1)
		{
			//restart everything!
			MusicController.TheMusicController.PlayAmbience (MusicController.Zone.Icarus, 0, true);

			var check = GameObject.Find ("teleportExit");
			if (check != null) {
				StrafeMan_Controller.playerComponent.myCamera.SetRotation(new Vector2(0f, check.transform.rotation.eulerAngles.y), true, true);
				StrafeMan_Controller.playerComponent.transform.position = check.transform.position;
				StrafeMan_Controller.playerComponent.myCamera.resetInitialRotation();
				if (LevelGenManager.CurrentLevel < 5) {
					MusicController.TheMusicController.Stop ();
					MusicController.TheMusicController.ArmForBeatTransition (null);
				} 
				else {
					MusicController.TheMusicController.setAndPlayTrackByLevel (MusicController.Zone.Canyon, 1);
				}
			}
		}
			
		// The null checks let the optional light and the sun object be unassigned or already
		// destroyed.
		if (OptionalDirectionalLight != null)
			Destroy (OptionalDirectionalLight.gameObject);

		if (sunWithHalo != null)
			Destroy (sunWithHalo);

		// No teleport sound plays during a quick restart; spatialBlend 0 makes the returned source
		// fully 2D, so its volume does not depend on distance.
		if ((TeleportSFX != null) && (LevelGenManager.QuickRestart == false))
		{
			AudioSource Z = Strafe_Utils.PlayAudioAt(TeleportSFX, StrafeMan_Controller.playerGameObject.transform.position, 1f, 1f, 1f, group, true, 1f, 1.01f);
			if (Z != null)
			{
				Z.spatialBlend = 0;
			}
		}
		//determine primary gun on load
        var player = StrafeMan_Controller.playerComponent;
        var events = player.myEventHandler;
		// Item counts come from the player's event handler; any count above zero means the gun is
		// owned.
		bool hasMachinegun = events.GetItemCount.Send ("StrafeMachineGun") > 0;
		bool hasShotgun = events.GetItemCount.Send ("StrafeShotgun") > 0;
		bool hasRailgun = events.GetItemCount.Send ("StrafeRailgun") > 0;
        bool hasWin = events.GetItemCount.Send("StrafeWinGun") > 0;
        
        // Priority is WinGun, then Shotgun, Machinegun, Railgun, with Fists when none is owned;
        // e.g. owning a shotgun and a railgun gives Shotgun.
        if (hasWin)
            player.PrimaryWeapon = StrafeMan_Controller.primaryGun.WinGun;
        else if (hasShotgun)
            player.PrimaryWeapon = StrafeMan_Controller.primaryGun.Shotgun;
        else if (hasMachinegun)
            player.PrimaryWeapon = StrafeMan_Controller.primaryGun.Machinegun;
        else if (hasRailgun)
            player.PrimaryWeapon = StrafeMan_Controller.primaryGun.Railgun;
        else
            player.PrimaryWeapon = StrafeMan_Controller.primaryGun.Fists;

		// Picks the upgrade type whose name matches the owned gun, with the same priority minus
		// WinGun; if the preferred gun has no matching component, no lower gun is tried, and
		// UpgradeWeaponType keeps its previous value, as it does when only WinGun is owned.
		Component[] upweptype = player.GetComponentsInChildren<UpgradeWeaponTypes> (true);
		for (int i = 0; i < upweptype.Length; i++) {
			if(hasShotgun) {
                if (upweptype[i].name.Contains("Shot")) {
                    player.UpgradeWeaponType = upweptype[i] as UpgradeWeaponTypes;
                    break;
                }
			} 
            else if(hasMachinegun) {
				if (upweptype[i].name.Contains("Mach")) {
                    player.UpgradeWeaponType = upweptype[i] as UpgradeWeaponTypes;
					break;
				}
			}
			else if (hasRailgun) {
				if (upweptype[i].name.Contains("Rail")) {
                    player.UpgradeWeaponType = upweptype[i] as UpgradeWeaponTypes;
					break;
				}
			}
		}

		// Outside RocketArena, QuarterBack and AllPrimariesNothingElse, a Fists primary gets a
		// MeleeFists item added and equipped.
		if (LevelGenManager.CurrentMod != LevelGenManager.RunMod.RocketArena &&
			LevelGenManager.CurrentMod != LevelGenManager.RunMod.QuarterBack &&
				LevelGenManager.CurrentMod != LevelGenManager.RunMod.AllPrimariesNothingElse &&
				StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.Fists)
		{
			StrafeMan_Controller.playerComponent.myEventHandler.AddItem.Try ("MeleeFists", 1);
			StrafeMan_Controller.playerComponent.myEventHandler.SetWeaponByName.Try ("MeleeFists");
		}
		// Reports the chosen primary weapon's name as an analytics event.
		Analytics.CustomEvent("Weapon Choosen", new Dictionary<string, object>
		{
            { "Picked Weapon", StrafeMan_Controller.playerComponent.GetPrimaryGunName() }
			});
        if (BeenInRoom == null)
        {
            BeenInRoom = StrafeMan_Controller.playerComponent.GetComponentInChildren<beenInRoom>();
        }
        // The zoom plays only when this is not a quick restart.
        if (!LevelGenManager.QuickRestart)
        {
            BeenInRoom.zoom();
        }

        LevelGenManager.TheLevelGenManager.StartLevelTimer ();
		LevelGroans Temp = StrafeMan_Controller.playerGameObject.GetComponentInChildren<LevelGroans>();
		Temp.EnableGroans (true);
		// Spawn markers are searched by name in a fixed order, tube2, tube3, tube1-4, 21Spawn,
		// 3-1, 4-1, and only the first one found is used; the tube markers move the player without
		// changing lighting or music.
		if (GameObject.Find ("tube2") != null) {
			StrafeMan_Controller.playerGameObject.transform.position = GameObject.Find ("tube2").transform.position;
		} else if (GameObject.Find ("tube3") != null) {
			StrafeMan_Controller.playerGameObject.transform.position = GameObject.Find ("tube3").transform.position;
		} else if (GameObject.Find ("tube1-4") != null){
			StrafeMan_Controller.playerGameObject.transform.position = GameObject.Find ("tube1-4").transform.position;
		}
		else if (GameObject.Find ("21Spawn") != null) {
			StrafeMan_Controller.playerGameObject.transform.position = GameObject.Find ("21Spawn").transform.position;
            // The camera keeps its current pitch (Angle.x) but takes the marker's yaw.
            StrafeMan_Controller.playerComponent.myCamera.SetRotation(new Vector2(StrafeMan_Controller.playerComponent.myCamera.Angle.x, GameObject.Find ("21Spawn").transform.rotation.eulerAngles.y), true, true);
			// Canyon lighting is applied and the canyon track restarts from its first entry, armed
			// for a beat transition.
			LightingSceneAdjuster.TheLightingSceneAdjuster.StartSwitch(LightingSceneAdjuster.TheLightingSceneAdjuster.CanyonRenderSettings, 0);
			MusicController.TheMusicController.Stop ();
			MusicController.TheMusicController.setTrack (MusicController.Zone.Canyon, 0);
			MusicController.TheMusicController.Play (true);
			MusicController.TheMusicController.ArmForBeatTransition (null);
		}
		else if (GameObject.Find ("3-1") != null) {
			StrafeMan_Controller.playerGameObject.transform.position = GameObject.Find ("3-1").transform.position;
            StrafeMan_Controller.playerComponent.myCamera.SetRotation(new Vector2(StrafeMan_Controller.playerComponent.myCamera.Angle.x, GameObject.Find ("3-1").transform.rotation.eulerAngles.y), true, true);
			LightingSceneAdjuster.TheLightingSceneAdjuster.StartSwitch(LightingSceneAdjuster.TheLightingSceneAdjuster.CaveRenderSettings, 0);
			MusicController.TheMusicController.setTrack (MusicController.Zone.Cave, 0);
			MusicController.TheMusicController.PlayAmbience (MusicController.Zone.Cave, 0, true);
			MusicController.TheMusicController.Stop();
			MusicController.TheMusicController.ArmForBeatTransition (null);
		} 
		else if (GameObject.Find ("4-1") != null) {
			StrafeMan_Controller.playerGameObject.transform.position = GameObject.Find ("4-1").transform.position;
            StrafeMan_Controller.playerComponent.myCamera.SetRotation(new Vector2(StrafeMan_Controller.playerComponent.myCamera.Angle.x, GameObject.Find ("4-1").transform.rotation.eulerAngles.y), true, true);
			LightingSceneAdjuster.TheLightingSceneAdjuster.StartSwitch(LightingSceneAdjuster.TheLightingSceneAdjuster.ComplexRenderSettings, 0);
			MusicController.TheMusicController.setTrack (MusicController.Zone.Complex, 0);
			MusicController.TheMusicController.PlayAmbience (MusicController.Zone.Complex, 0, true);
			MusicController.TheMusicController.Play(false);
		} 
		else {
			// With no known marker the player stays in place and only the Icarus lighting is
			// applied.
			LightingSceneAdjuster.TheLightingSceneAdjuster.StartSwitch (LightingSceneAdjuster.TheLightingSceneAdjuster.IcarusRenderSettings, 0);
		}

		// The speed zone starts only when its controller is active.
		if (E3SpeedZoneGameController.ActiveAndEnabled)
		{
			E3SpeedZoneGameController.StartSpeedZone ();
		}
        LevelGenManager.CurrentMod = ModMachine.ModToSet;
        LevelGenManager.TheLevelGenManager.SetMod();
    }

    /// <summary>
    /// Restores scene state after a save loads: the same weapon and upgrade selection as teleport,
    /// with Wrench added between Railgun and Fists. It then spawns the player at the level's
    /// entrance tube and sets music and lighting from CurrentZone and zoneLevel.
    /// </summary>
    public void SetPlayerPosFromSave()
    {
        PauseMenuController.AllowQuickRestart = true;

        if (OptionalDirectionalLight != null)
            Destroy (OptionalDirectionalLight.gameObject);

        if (sunWithHalo != null)
            Destroy (sunWithHalo);


        //determine primary gun on load
        var player = StrafeMan_Controller.playerComponent;
        var events = player.myEventHandler;
		bool hasMachinegun = events.GetItemCount.Send ("StrafeMachineGun") > 0;
		bool hasShotgun = events.GetItemCount.Send ("StrafeShotgun") > 0;
		bool hasRailgun = events.GetItemCount.Send ("StrafeRailgun") > 0;
        bool hasWin = events.GetItemCount.Send("StrafeWinGun") > 0;
        bool hasWrench = events.GetItemCount.Send("MeleeWrench") > 0;

        if (hasWin)
            player.PrimaryWeapon = StrafeMan_Controller.primaryGun.WinGun;
        else if (hasShotgun)
            player.PrimaryWeapon = StrafeMan_Controller.primaryGun.Shotgun;
        else if (hasMachinegun)
            player.PrimaryWeapon = StrafeMan_Controller.primaryGun.Machinegun;
        else if (hasRailgun)
            player.PrimaryWeapon = StrafeMan_Controller.primaryGun.Railgun;
        else if (hasWrench)
            player.PrimaryWeapon = StrafeMan_Controller.primaryGun.Wrench;
        else
            player.PrimaryWeapon = StrafeMan_Controller.primaryGun.Fists;

		Component[] upweptype = player.GetComponentsInChildren<UpgradeWeaponTypes> (true);

		for (int i = 0; i < upweptype.Length; i++) {
			if(hasShotgun) {
                if (upweptype[i].name.Contains("Shot")) {
                    player.UpgradeWeaponType = upweptype[i] as UpgradeWeaponTypes;
                    break;
                }
			} 
            else if(hasMachinegun) {
				if (upweptype[i].name.Contains("Mach")) {
                    player.UpgradeWeaponType = upweptype[i] as UpgradeWeaponTypes;
					break;
				}
			}
			else if (hasRailgun) {
				if (upweptype[i].name.Contains("Rail")) {
                    player.UpgradeWeaponType = upweptype[i] as UpgradeWeaponTypes;
					break;
				}
			}
		}
		Analytics.CustomEvent("Weapon Choosen", new Dictionary<string, object>
			{
                { "Picked Weapon", StrafeMan_Controller.playerComponent.GetPrimaryGunName() }
			});
        LevelGenManager.TheLevelGenManager.StartLevelTimer (); 
		LevelGroans Temp = StrafeMan_Controller.playerGameObject.GetComponentInChildren<LevelGroans>();
		Temp.EnableGroans (true);

        // Only the entrance tube whose root is the first placed node of the current generator
        // spawns the player, and the loop stops at the first match.
        SaveTubeController[] T = FindObjectsOfType<SaveTubeController>();
        foreach (SaveTubeController Each in T)
        {
            if (Each.isEntrance && Each.transform.root == LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.PlacedNodes[0][0].transform)
            {
                Each.SpawnAtPosition();
                break;
            }
        }

		GameObject check = GameObject.Find ("teleportExit");
		// On level 1 the teleportExit marker overrides the tube position, and the player component
		// is re-enabled.
		if ((check != null) && (LevelGenManager.CurrentLevel == 1)) {
            StrafeMan_Controller.playerComponent.myCamera.SetRotation(new Vector2(0f, check.transform.rotation.eulerAngles.y), true, true);
			StrafeMan_Controller.playerComponent.transform.position = check.transform.position;
			StrafeMan_Controller.playerComponent.myCamera.resetInitialRotation();
            StrafeMan_Controller.playerComponent.enabled = true;
        }
			
		// Music and lighting follow the saved zone; zoneLevel 1 restarts the zone's track from its
		// start, later levels only resume ambience, and setAndPlayTrackByLevel then picks the
		// track for the exact level.
		switch (LevelGenManager.CurrentZone) {
		case LevelGenManager.eCurrentZone.Icarus:
			MusicController.TheMusicController.setAndPlayTrackByLevel (MusicController.Zone.Icarus, LevelGenManager.zoneLevel);
			break;
		case LevelGenManager.eCurrentZone.Canyon:
			if (LevelGenManager.zoneLevel == 1) {
				MusicController.TheMusicController.Stop ();
				MusicController.TheMusicController.setTrack (MusicController.Zone.Canyon, 0);
				MusicController.TheMusicController.Play(true);
				MusicController.TheMusicController.ArmForBeatTransition (null);
			} else {
				MusicController.TheMusicController.PlayAmbience (MusicController.Zone.Canyon, 0, true);
			}
			// Canyon lighting varies with zoneLevel 1, 2 or 3; any other value leaves the lighting
			// unchanged.
			if(LevelGenManager.zoneLevel == 1)
				LightingSceneAdjuster.TheLightingSceneAdjuster.StartSwitch (LightingSceneAdjuster.TheLightingSceneAdjuster.CanyonRenderSettings, 0f);
			if(LevelGenManager.zoneLevel == 2)
				LightingSceneAdjuster.TheLightingSceneAdjuster.StartSwitch (LightingSceneAdjuster.TheLightingSceneAdjuster.CanyonCaveRenderSettings, 0f);
			if(LevelGenManager.zoneLevel == 3)
				LightingSceneAdjuster.TheLightingSceneAdjuster.StartSwitch (LightingSceneAdjuster.TheLightingSceneAdjuster.CanyonRainingRenderSettings, 0f);
			MusicController.TheMusicController.setAndPlayTrackByLevel (MusicController.Zone.Canyon, LevelGenManager.zoneLevel);
			break;
		case LevelGenManager.eCurrentZone.Cave:
			if (LevelGenManager.zoneLevel == 1) {
				MusicController.TheMusicController.setTrack (MusicController.Zone.Cave, 0);
				MusicController.TheMusicController.PlayAmbience (MusicController.Zone.Cave, 0, true);
				MusicController.TheMusicController.Stop ();
				MusicController.TheMusicController.ArmForBeatTransition (null);
			} else {
				MusicController.TheMusicController.PlayAmbience (MusicController.Zone.Cave, 0, true);
			}
			LightingSceneAdjuster.TheLightingSceneAdjuster.StartSwitch (LightingSceneAdjuster.TheLightingSceneAdjuster.CaveRenderSettings, 0f);
			MusicController.TheMusicController.setAndPlayTrackByLevel (MusicController.Zone.Cave, LevelGenManager.zoneLevel);
			break;
		case LevelGenManager.eCurrentZone.Complex:
			if (LevelGenManager.zoneLevel == 1) {
				MusicController.TheMusicController.setTrack (MusicController.Zone.Complex, 0);
				MusicController.TheMusicController.PlayAmbience (MusicController.Zone.Complex, 0, true);
				MusicController.TheMusicController.Play(false);
			} else {
				MusicController.TheMusicController.PlayAmbience (MusicController.Zone.Complex, 0, true);
			}
			LightingSceneAdjuster.TheLightingSceneAdjuster.StartSwitch (LightingSceneAdjuster.TheLightingSceneAdjuster.ComplexRenderSettings, 0f);
			MusicController.TheMusicController.setAndPlayTrackByLevel (MusicController.Zone.Complex, LevelGenManager.zoneLevel);
			break;
		default:
			// Any other zone logs an error and leaves music and lighting as they are.
			Debug.LogError ("Save is loading outside of zone bounds?");
			break;
		}
    }

	/// <summary>
	/// Starts gameLoop looping at silence and calls fadeIn every 0.1 s, remembering the volume set
	/// beforehand as the target.
	/// </summary>
	public void playLoop()
	{
		gameLoop.loop = true;
		gameLoop.Play ();
		targetVolume = gameLoop.volume;
		gameLoop.volume = 0;
		InvokeRepeating("fadeIn", 0, 0.1f);
	}

	public void fadeIn()
	{
		// Adds 0.02 per tick and clamps once past the target; e.g. a target of 0.5 takes about 25
		// ticks, roughly 2.5 s. CancelInvoke with no arguments stops every pending Invoke on this
		// component.
		gameLoop.volume += 0.02f;
		if (gameLoop.volume > targetVolume) 
		{
			gameLoop.volume = targetVolume;
			CancelInvoke ();
		}
	}
}
