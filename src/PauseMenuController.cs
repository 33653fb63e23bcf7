/*
 * Drives the in-game pause menu: while the menu object is enabled it loads current volume,
 * field-of-view and HUD-size settings into sliders, plays a looping breath sound and switches the
 * audio mixer snapshot. Slider callbacks write changes back to the settings and audio controllers.
 * The destructive actions (end run, quick restart, exit to menu, quit) each run in two steps: a
 * Select method records a PopupActions value and opens a confirmation popup, then PopupYes
 * dispatches to the matching private routine. A shared half-second WaitCooldown, counted in
 * unscaled time, gates every button so a single press cannot both open and confirm the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;

/// <summary>
/// The Select handlers set PauseAction, SavedHeader and WaitCooldown, and PopupYes and PopupNo read
/// them; they must run in that order.
/// </summary>
public class PauseMenuController : BaseMenuController {
	/// <summary>
	/// Localization keys passed to LanguageManager.GetTextValue for the mute header, not display
	/// text.
	/// </summary>
	private string MuteOnString = "0207";
	private string MuteOffString = "0608";
	
    #region UI card values
    [SerializeField] LoFiSlider MusicSlider;
    [SerializeField] LoFiSlider SFXSlider;
    [SerializeField] LoFiSlider FOVSlider;
    [SerializeField] TranslationHook FOVHook;
    [SerializeField] LoFiSlider HUDSizeSlider;
    [SerializeField] Header MuteHeader;
	public Button EndRunButton;
	public Button QuickRestartButton;
	public Button ExitToMenuButton;
	public Header QuickRestartHeader;
	public Text QuickRestartText;
    #endregion

    public GameObject EndRunHeader;
    public GameObject QuickHeader;
    public GameObject ExitHeader;
    public GameObject MenuHeader;

    #region Ambient Background elements
    [SerializeField] public PauseAnimator background;
    public AudioMixerSnapshot inMenu;
    public AudioMixerSnapshot outMenu;
    public AudioMixerGroup group;
    public AudioClip pausedBreath;
    private AudioSource pausedBreathSource;
    private bool breathStarted = false;
    #endregion

    /// <summary>
    /// Backing field only; the AllowQuickRestart getter can still return false when this is true.
    /// </summary>
    protected static bool _AllowQuickRestart = true;
    /// <summary>
    /// Set this to true if you want the Pause Menu to allow QuickRestart.
    /// </summary>
    public static bool AllowQuickRestart {
        // Returns false inside a strafe zone or when the player's primary weapon is UnChoosen;
        // otherwise returns the stored flag. It reads StrafeMan_Controller.playerComponent without
        // a null check, so a player must exist.
        get { if (LevelGenManager.isStrafeZone || StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.UnChoosen) return false; return _AllowQuickRestart; }
        set { _AllowQuickRestart = value; }
    }

    #region Popup
    public enum PopupActions {
        Desktop,
        Menu,
        Restart,
        EndRun
    }

    /// <summary>
    /// Static, so any code clearing it also causes Update to hide the popup on the next frame.
    /// </summary>
    public static bool PopupShown = false;
    PopupActions PauseAction;
    public GameObject Popup;
    public GameObject NoHeader;
    public GameObject SavedHeader;
    /// <summary>
    /// Seconds left before the buttons respond again; Update lowers it every frame and the Select
    /// methods and PopupNo set it to 0.5.
    /// </summary>
    float WaitCooldown = 0;
    #endregion

    protected override void Start() {
        base.Start();
    }
    public static bool Paused = false;
    /// <summary>
    /// Each time the menu is shown it resets the popup, rewires gamepad navigation around the
    /// quick-restart button, restarts the breath loop and pulls current settings into the controls.
    /// </summary>
    private void OnEnable() {

        PauseMenuController.PopupShown = false;
        Popup.SetActive(false);

		// Navigation is a struct, so each block copies it, edits the copy and assigns it back.
		// With quick restart allowed, End Run and Exit To Menu point down and up to Quick Restart;
		// otherwise they point at each other so focus skips the greyed-out button.
		if (PauseMenuController.AllowQuickRestart) {
			Navigation tempNav = EndRunButton.navigation;
			tempNav.selectOnDown = QuickRestartButton;
			EndRunButton.navigation = tempNav;
			tempNav = ExitToMenuButton.navigation;
			tempNav.selectOnUp = QuickRestartButton;
			ExitToMenuButton.navigation = tempNav;
			QuickRestartButton.interactable = true;
			QuickRestartHeader.Controllable = true;
			QuickRestartText.color = new Color (1, 1, 1, 1);
		} else {
			Navigation tempNav = EndRunButton.navigation;
			tempNav.selectOnDown = ExitToMenuButton;
			EndRunButton.navigation = tempNav;
			tempNav = ExitToMenuButton.navigation;
			tempNav.selectOnUp = EndRunButton;
			ExitToMenuButton.navigation = tempNav;
			QuickRestartButton.interactable = false;
			QuickRestartHeader.Controllable = false;
			QuickRestartText.color = new Color (0.6f, 0.6f, 0.6f, 1);
		}

		// A new source is created when none was started yet or the old one has been destroyed,
		// disabled or deactivated; otherwise the existing looping source is simply played again.
		if (!breathStarted || pausedBreathSource == null || !pausedBreathSource.enabled || !pausedBreathSource.gameObject.activeSelf) {
            pausedBreathSource = Strafe_Utils.PlayAudioAt(pausedBreath, transform.position, 0.4f, 10, 0, group);
            pausedBreathSource.loop = true;
            pausedBreathSource.panStereo = 0;
            // spatialBlend 0 makes the breath a 2D sound, so its volume does not depend on where
            // the menu sits.
            pausedBreathSource.spatialBlend = 0;
            breathStarted = true;
        } else {
            pausedBreathSource.Play();
        }

        inMenu.TransitionTo(0.003f);
        // Settings in 0..1 are shown on the slider as v * 0.9 + 0.05, so the slider runs
        // 0.05..0.95: a volume of 0.5 stays 0.5 and a volume of 1 shows as 0.95. The change
        // callbacks below apply the inverse.
        MusicSlider.DefaultValue = (AudioControllerStrafe.MusicVolume * 0.9f) + 0.05f;
        MusicSlider.UpdateSliderValue(MusicSlider.DefaultValue, false);
        SFXSlider.DefaultValue = (AudioControllerStrafe.SFXVolume * 0.9f) + 0.05f;
        SFXSlider.UpdateSliderValue(SFXSlider.DefaultValue, false);
        float Valueufon = (((SettingsController.NormalziedFieldOfView)));
        FOVSlider.DefaultValue = Valueufon * 0.9f + 0.05f;
        FOVSlider.UpdateSliderValue(FOVSlider.DefaultValue, false);
        // Called after the FOV slider is set; it shows the camera's current rendering FOV, not the
        // slider value.
        UpdateFOVText();
        // HudSize runs 0..9, so it is divided by 9 and then mapped like the other sliders: 4.5
        // becomes 0.5, then 0.5 * 0.9 + 0.05 = 0.5.
        HUDSizeSlider.DefaultValue = ((SettingsController.HudSize));
        HUDSizeSlider.DefaultValue /= 9;
        HUDSizeSlider.DefaultValue *= 0.9f;
        HUDSizeSlider.DefaultValue += 0.05f;
        HUDSizeSlider.UpdateSliderValue(HUDSizeSlider.DefaultValue, false);
        // Shows MuteOffString's text while muted and MuteOnString's while unmuted, the same
        // pairing MuteOptionSelect uses.
        MuteHeader.HeaderText = AudioControllerStrafe.Mute ? "<M> " + SmartLocalization.LanguageManager.Instance.GetTextValue (MuteOffString) : "<M> "+SmartLocalization.LanguageManager.Instance.GetTextValue(MuteOnString);
    }

    void Update() {

        if (PopupShown == false && Popup.activeSelf) Popup.SetActive(false);

        // Unscaled time keeps the cooldown running even if Time.timeScale has been changed.
        WaitCooldown -= Time.unscaledDeltaTime;
    }

    void OnDisable() {
        outMenu.TransitionTo(0.001f);
        if (pausedBreathSource != null) pausedBreathSource.Stop();
    }

    public void MuteOptionSelect() {
        // Writes the header text for the new state first, then flips the flag.
        if (AudioControllerStrafe.Mute) {
            MuteHeader.HeaderText = "<M> " + SmartLocalization.LanguageManager.Instance.GetTextValue(MuteOnString);
            AudioControllerStrafe.Mute = false;
        } else {
            MuteHeader.HeaderText = "<M> " + SmartLocalization.LanguageManager.Instance.GetTextValue(MuteOffString);
            AudioControllerStrafe.Mute = true;
        }
    }

    public void MusicSliderChange(float val) {
        // Inverts the slider mapping: slider 0.95 gives (0.95 - 0.05) / 0.9 = 1.0. The chained
        // assignment stores the same value in both the settings and the audio controller.
        AudioControllerStrafe.MusicVolume = SettingsController.MusicVolume = (val - 0.05f) / 0.9f;
    }

    public void SFXSliderChange(float val) {
        AudioControllerStrafe.SFXVolume = SettingsController.SFXVolume = (val - 0.05f) / 0.9f;
    }

    /// <summary>
    /// Stores the normalized FOV in settings, then copies SettingsController.FieldOfView to the
    /// player camera and refreshes the label. This needs StrafeMan_Controller.playerComponent and
    /// its camera to exist.
    /// </summary>
    public void FOVSliderChange(float val) {
        var INVALUE = (val - 0.05f) / 0.9f;

        var newFOV = (((INVALUE)));

        SettingsController.NormalziedFieldOfView = newFOV;

        StrafeMan_Controller.playerComponent.myCamera.RenderingFieldOfView = SettingsController.FieldOfView;
        StrafeMan_Controller.playerComponent.myCamera.SnapZoom();
        UpdateFOVText();
    }

	private void UpdateFOVText() {
		FOVHook.Suffix = " " + (((StrafeMan_Controller.playerComponent.myCamera.RenderingFieldOfView)));
		FOVHook.Refresh();
	}

	public void GunSizeSliderChange(float val) {
		var INVALUE = (val - 0.05f) / 0.9f;
		// Mathf.Lerp clamps its factor to 0..1, so slider values outside 0.05..0.95 still give a
		// HudSize between 0 and 9.
		SettingsController.HudSize = Mathf.Lerp(0, 9, INVALUE);
	}

	public void FullOptionsSelect() {
		if (WaitCooldown > 0) return;

		if (MenuManager.Instance) {
			MenuManager.Instance.EnterFullOptionsMenu();
			MenuManager.inOptionsMenu = true;
		} else {
			// Falls back to a warning only; the options flag is left unset.
			Debug.LogWarning("There is no MenuManager instance to bring up the Full Options menu with!");
		}
	}

	/// <summary>
	/// Opens the confirmation popup and puts focus on NoHeader; SavedHeader records where PopupNo
	/// returns focus.
	/// </summary>
	public void EndRunSelect() {
		if (WaitCooldown > 0) return;
		SavedHeader = EndRunHeader;
        WaitCooldown = 0.5f;
        PauseAction = PopupActions.EndRun;
        PopupShown = true;
        Popup.SetActive(true);
        EventSystem.SetSelectedGameObject(NoHeader);
	}

	/// <summary>
	/// Runs after the popup is confirmed. In a speed-zone room it resets the player to the room's
	/// start placeholder, facing the placeholder's yaw, and ends the zone run without leaving the
	/// scene. Otherwise it saves settings and then either returns a murderzone player to the hub or
	/// reloads scene 0.
	/// </summary>
	void EndRun()
	{
		if (StrafeMan_Controller.SpeedzoneRoom != null) {
			var tso = StrafeMan_Controller.SpeedzoneRoom.GetComponent<TempSpeedZone>();
			var placeHolder = tso.StartingPositionPlaceholder;
			StrafeMan_Controller.playerComponent.transform.position = placeHolder.transform.position;
			StrafeMan_Controller.playerComponent.myCamera.resetInitialRotation();
			StrafeMan_Controller.playerComponent.myCamera.SetRotation(new Vector2(0, placeHolder.transform.rotation.eulerAngles.y), true, true);
			tso.EndRun(false);
			// Gun is set to -1 after the run ends; QuickRestart instead writes the previous value
			// back.
			tso.Gun = -1;
			MenuManager mm = MenuManager.Instance;
			mm.ExitPauseScreen();
		} else {
			// Murderzone and speed zone are never recorded as MostExposedZone. The same guard
			// appears in QuickRestart, ExitToMenu and SaveExit.
			if (LevelGenManager.CurrentZone != LevelGenManager.eCurrentZone.Murderzone && LevelGenManager.CurrentZone != LevelGenManager.eCurrentZone.SpeedZone)
				SettingsController.MostExposedZone = LevelGenManager.CurrentZone;
			SettingsController.SaveSettings ();
			// The player check comes after the settings save, so settings are written even in a
			// scene with no player.
			if (StrafeMan_Controller.playerComponent == null) {
				Debug.LogWarning("This scene has no player; doing nothing.");
				return;
			}
			if (MurderzoneController.TheMurderZoneController != null) {
				// The music callbacks are cleared before StopAll, so it runs with no callbacks
				// attached.
				MusicController.TheMusicController.myAudioEnded = null;
				MusicController.TheMusicController.myAudioStop = null;
				MusicController.TheMusicController.myAudioSwitchedToLoop = null;
				MusicController.TheMusicController.myAudioLooped = null;
				MusicController.TheMusicController.StopAll ();
				StrafeMan_Controller.playerComponent.transform.position = StrafeMan_Controller.playerComponent.SavedPosition;
				StrafeMan_Controller.playerComponent.myCamera.resetInitialRotation();
				StrafeMan_Controller.playerComponent.myCamera.SetRotation(new Vector2(0, StrafeMan_Controller.playerComponent.SavedRotation.eulerAngles.y), true, true);
				// SendingFromMurderzone is true only for the duration of the OnDOSConfirm call.
				MurderzoneEndScreenController.Self.SendingFromMurderzone = true;
				MainMenuController.TheMainMenuController.gameObject.SetActive (false);
				MainMenuController.TheMainMenuController.OnDOSConfirm ();
				MurderzoneEndScreenController.Self.SendingFromMurderzone = false;
				// Keeps the area inside the Hub collider's bounds loaded while the aggressive
				// unload runs. It requires an object named "Hub" with a BoxCollider.
				LevelGenManager.ForceStayWhenUnloadingBounds = GameObject.Find("Hub").transform.GetComponent<BoxCollider>().bounds;
				LevelGenManager.TheLevelGenManager.UnloadLevelForTeleport (aggressive: true);
				LevelGenManager.TheLevelGenManager.ResetPool ();
				MurderZoneMenuController.Self.PlayerEXP += StrafeMan_Controller.playerComponent.MurderzoneUIElements.actualBlood;
				MurderZoneMenuController.Self.SetEXP(false);
				// Elapsed time is rounded to whole seconds: Time.time 130.6 with TimeStarted 10
				// gives 121.
				MurderZoneMenuController.Self.SaveStatsData (MurderzoneController.TheMurderZoneController.CurrentRound, StrafeMan_Controller.playerComponent.myEventHandler.TotalKills.Get(), Mathf.RoundToInt(Time.time - MurderzoneController.TheMurderZoneController.TimeStarted), StrafeMan_Controller.playerComponent.MurderzoneUIElements.actualBlood);
				StrafeMan_Controller.playerComponent.ResetPlayer();
				PauseAnimator.This.SetUp();
				PauseAnimator.AllowHeaderKeys = true;
			} else {
				// In a networked session the player is respawned and this object destroyed through
				// Bolt, and no scene load takes place.
				if (BoltNetwork.isRunning){
					MPTestCallbacks.RespawnPlayer();
					BoltNetwork.Destroy(gameObject);
					return;
				};
				if (!LevelGenManager.isStrafeZone && StrafeMan_Controller.MurderzoneRoom == null)
					ClearQuickSave ();
				SceneManager.LoadScene(0);
				Strafe_Pooling.resetPools();
				Resources.UnloadUnusedAssets ();
			}
		}
	}
    /// <summary>
    /// Clears the quick save from the cached save data and writes the cache back.
    /// </summary>
    protected void ClearQuickSave() {
        STRAFESave save = STRAFESave.GetCachedSave ();
        save.quickSave = null;
        STRAFESave.SaveCachedSave ();
    }
	/// <summary>
	/// Same popup pattern as EndRunSelect, with the Restart action.
	/// </summary>
	public void QuickRestartSelect() {
		if (WaitCooldown > 0) return;
		SavedHeader = QuickHeader;
		WaitCooldown = 0.5f;
        PauseAction = PopupActions.Restart;
        PopupShown = true;
        Popup.SetActive(true);
        EventSystem.SetSelectedGameObject(NoHeader);
	}

	/// <summary>
	/// Restarts without going back to the menu. In a speed-zone room it resets the player in place,
	/// re-equips the room's gun and starts the run again after level generation. Otherwise it
	/// reloads scene 0 with LevelGenManager.QuickRestart set.
	/// </summary>
	void QuickRestart()
	{
        if (LevelGenManager.CurrentZone != LevelGenManager.eCurrentZone.Murderzone && LevelGenManager.CurrentZone != LevelGenManager.eCurrentZone.SpeedZone)
            SettingsController.MostExposedZone = LevelGenManager.CurrentZone;
        SettingsController.SaveSettings();
        if (StrafeMan_Controller.SpeedzoneRoom != null) {
			TempSpeedZone tso = StrafeMan_Controller.SpeedzoneRoom.GetComponent<TempSpeedZone>();
			GameObject Placeholder = tso.StartingPositionPlaceholder;
			StrafeMan_Controller.playerComponent.transform.position = Placeholder.transform.position;
			StrafeMan_Controller.playerComponent.myCamera.resetInitialRotation();
			StrafeMan_Controller.playerComponent.myCamera.SetRotation(new Vector2(0, Placeholder.transform.rotation.eulerAngles.y), true, true);
			StrafeMan_Controller.playerComponent.ResetPlayer();
			string weaponRow = string.Empty;
			int prevGun = tso.Gun;
			// Gun index 0 selects the shotgun, 1 the machinegun and 2 the railgun. Any other value
			// leaves the weapon unchanged and weaponRow empty.
			switch (tso.Gun) {
			case 1:
				StrafeMan_Controller.playerComponent.PrimaryWeapon = StrafeMan_Controller.primaryGun.Machinegun;
                    weaponRow = "StrafeMachineGun";
				break;
			case 0:
				StrafeMan_Controller.playerComponent.PrimaryWeapon = StrafeMan_Controller.primaryGun.Shotgun;
                    weaponRow = "StrafeShotgun";
				break;
				case 2:
                    weaponRow = "StrafeRailgun";
				StrafeMan_Controller.playerComponent.PrimaryWeapon = StrafeMan_Controller.primaryGun.Railgun;
				break;
			}
			StrafeMan_Controller.playerComponent.myEventHandler.AddItem.Try(weaponRow, 1);
			tso.EndRun(false);
			// Gun is read before tso.EndRun and written back afterwards, so the same index
			// survives the end of the run.
			tso.Gun = prevGun;
			switch (tso.Gun) {
			case 1:
				StrafeMan_Controller.playerComponent.PrimaryWeapon = StrafeMan_Controller.primaryGun.Machinegun;
				weaponRow = "StrafeMachineGun";
				break;
			case 0:
				StrafeMan_Controller.playerComponent.PrimaryWeapon = StrafeMan_Controller.primaryGun.Shotgun;
				weaponRow = "StrafeShotgun";
				break;
			case 2:
				weaponRow = "StrafeRailgun";
				StrafeMan_Controller.playerComponent.PrimaryWeapon = StrafeMan_Controller.primaryGun.Railgun;
				break;
			}
			Instantiate (Resources.Load ("QuickRestart"));
			StrafeMan_Controller.playerComponent.DoomWipe.GetComponent<MeshRenderer>().enabled = true;
			MenuManager mm = MenuManager.Instance;
			mm.ExitPauseScreen();
			// WipeToQuickRestartSpeedzone removes itself from DoneGenerating when it runs, so it
			// handles one generation pass per subscription.
			LevelGenManager.TheLevelGenManager.DoneGenerating += WipeToQuickRestartSpeedzone;
			LevelGenManager.QuickWeapon = StrafeMan_Controller.playerComponent.PrimaryWeapon;
		} else {
			if (StrafeMan_Controller.playerComponent == null) {
				Debug.LogWarning("This scene has no player; doing nothing.");
				return;
			}
			if (BoltNetwork.isRunning){
				MPTestCallbacks.RespawnPlayer();
				BoltNetwork.Destroy(gameObject);
				return;
			};
			if (!LevelGenManager.isStrafeZone && StrafeMan_Controller.MurderzoneRoom == null) ClearQuickSave ();
			// SceneLoader.Awake reads this flag (and LoadQuickSave) to choose ClearColor over
			// black as the camera background.
			LevelGenManager.QuickRestart = true;
			// All audio is silenced here before the reload.
			AudioListener.volume = 0.0f;
			Instantiate (Resources.Load ("QuickRestart"));
			LevelGenManager.QuickWeapon = StrafeMan_Controller.playerComponent.PrimaryWeapon;
			SceneManager.LoadScene(0);
			Strafe_Pooling.resetPools();
			Resources.UnloadUnusedAssets ();
		}
		Debug.Log ("QuickRestartSelect");
	}

    /// <summary>
    /// Runs when level generation finishes after a speed-zone quick restart. After 0.2 seconds it
    /// starts the run, plays the screen wipe, restores mouse sensitivity from settings, re-enables
    /// input, then selects the next weapon and starts a reload.
    /// </summary>
    void WipeToQuickRestartSpeedzone() {
		LevelGenManager.TheLevelGenManager.DoneGenerating -= WipeToQuickRestartSpeedzone;
		vp_Timer.In (0.2f, delegate() {
            StrafeMan_Controller.SpeedzoneRoom.GetComponent<TempSpeedZone>().StartRun();

            StrafeMan_Controller.playerComponent.DoomWipe.DoIt(10);

            StrafeMan_Controller.playerComponent.DoomWipe.CameraToLock.MouseSensitivity = new Vector2(SettingsController.MouseSensitivity, SettingsController.MouseSensitivityY);
            StrafeMan_Controller.playerComponent.DoomWipe.InputToLock.enabled = true;
            StrafeMan_Controller.playerComponent.myEventHandler.SetNextWeapon.Try();
            StrafeMan_Controller.playerComponent.myEventHandler.Reload.TryStart(true);
        });
    }

	public void ExitToMenuSelect() {
		if (WaitCooldown > 0) return;
		SavedHeader = MenuHeader;
		WaitCooldown = 0.5f;
        PauseAction = PopupActions.Menu;
        PopupShown = true;
        Popup.SetActive(true);
        EventSystem.SetSelectedGameObject(NoHeader);
    }

	/// <summary>
	/// Murderzone stats are saved only when a round was started (TimeStarted is not 0). It then
	/// records the zone, clears the quick save outside strafe zones and murderzone rooms, saves
	/// settings and loads scene 0.
	/// </summary>
	void ExitToMenu()
	{
		if (MurderzoneController.TheMurderZoneController != null && MurderzoneController.TheMurderZoneController.TimeStarted != 0) {
			MurderZoneMenuController.Self.PlayerEXP += StrafeMan_Controller.playerComponent.MurderzoneUIElements.actualBlood;
			MurderZoneMenuController.Self.SetEXP(false);
			MurderZoneMenuController.Self.SaveStatsData (MurderzoneController.TheMurderZoneController.CurrentRound, StrafeMan_Controller.playerComponent.myEventHandler.TotalKills.Get(), Mathf.RoundToInt(Time.time - MurderzoneController.TheMurderZoneController.TimeStarted), StrafeMan_Controller.playerComponent.MurderzoneUIElements.actualBlood);
		}
		if (LevelGenManager.CurrentZone != LevelGenManager.eCurrentZone.Murderzone && LevelGenManager.CurrentZone != LevelGenManager.eCurrentZone.SpeedZone)
			SettingsController.MostExposedZone = LevelGenManager.CurrentZone;
		if (!LevelGenManager.isStrafeZone && StrafeMan_Controller.MurderzoneRoom == null)
			ClearQuickSave ();
		SettingsController.SaveSettings();
		SceneManager.LoadScene(0);
		Debug.Log ("ExitToMenuSelect");
	}

	public void SaveExitSelect() {
		if (WaitCooldown > 0) return;
		SavedHeader = ExitHeader;
		WaitCooldown = 0.5f;
        PauseAction = PopupActions.Desktop;
        PopupShown = true;
        Popup.SetActive(true);
        EventSystem.SetSelectedGameObject(NoHeader);
	}

	/// <summary>
	/// Same stat and settings saving as ExitToMenu, but leaves the quick save in place and quits
	/// the application.
	/// </summary>
	void SaveExit()
	{
		if (MurderzoneController.TheMurderZoneController != null && MurderzoneController.TheMurderZoneController.TimeStarted != 0) {
			MurderZoneMenuController.Self.PlayerEXP += StrafeMan_Controller.playerComponent.MurderzoneUIElements.actualBlood;
			MurderZoneMenuController.Self.SetEXP(false);
			MurderZoneMenuController.Self.SaveStatsData (MurderzoneController.TheMurderZoneController.CurrentRound, StrafeMan_Controller.playerComponent.myEventHandler.TotalKills.Get(), Mathf.RoundToInt(Time.time - MurderzoneController.TheMurderZoneController.TimeStarted), StrafeMan_Controller.playerComponent.MurderzoneUIElements.actualBlood);
		}
		if (LevelGenManager.CurrentZone != LevelGenManager.eCurrentZone.Murderzone && LevelGenManager.CurrentZone != LevelGenManager.eCurrentZone.SpeedZone)
			SettingsController.MostExposedZone = LevelGenManager.CurrentZone;
		SettingsController.SaveSettings();
		Application.Quit();
	}

	/// <summary>
	/// Only records the action; it does not open the popup or set PopupShown.
	/// </summary>
	public void ShowPopup(PopupActions action)
	{
		PauseAction = action;
	}

	/// <summary>
	/// Unlike the other buttons it does not reset WaitCooldown. Each case clears PopupShown before
	/// acting, so if the action stays in the scene, Update hides the popup on the next frame.
	/// </summary>
	public void PopupYes()
	{
        if (WaitCooldown > 0) return;
		switch (PauseAction)
		{
		case PopupActions.Desktop:
                    PopupShown = false;
                    SaveExit();
			break;
		case PopupActions.EndRun:
                    PopupShown = false;
                    EndRun();
			break;
		case PopupActions.Menu:
                    PopupShown = false;
                    ExitToMenu();
			break;
		case PopupActions.Restart:
                    PopupShown = false;
                    QuickRestart();
                    break;
		}
    }

	/// <summary>
	/// Closes the popup and returns focus to the header saved by the Select method that opened it.
	/// </summary>
	public void PopupNo()
	{
		if (WaitCooldown > 0) return;
		WaitCooldown = 0.5f;
        PopupShown = false;
        Popup.SetActive(false);
        EventSystem.SetSelectedGameObject(SavedHeader);
	}
}
