/*
 * Builds and owns every in-game menu screen, and switches among them with a private state machine
 * that its Update ticks once per frame. Start loads each screen prefab from Resources, reads its
 * UI camera, hides it and parents it under this object, then gives every screen controller one
 * shared EventSystem. Each nested state's Enter shows its screen, camera and first selection, and
 * its Exit hides them again. MMGameState.Enter sets Time.timeScale to 1 and its Exit sets it to 0,
 * so leaving gameplay freezes time; only the DOS screen state sets it back to 1. Public Enter
 * methods, Reset, focus loss and button presses inside the states all drive the transitions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using GUI_Objects;

public class MenuManager : MonoBehaviour {
	/// <summary>
	/// Singleton reference, set either by Instantiate or by Start; Start throws if a second
	/// MenuManager runs its Start while this is already set.
	/// </summary>
	private static MenuManager instance;

	private GameObject pauseMenu;
	private GameObject fullOptionsMenu;
	private GameObject statsScreenMenu;
	private GameObject MZDeathScreen;
	private GameObject DOSScreen;
	private GameObject MZVictoryScreen;
	private GameObject GHInventory;
	private GameObject eventSystemObj;

	private PauseMenuController pauseMenuController;
	private FullOptionsMenuController fullOptionsMenuController;
	private StatsScreenMenuController statsScreenMenuController;
	private MurderzoneEndScreenController MZDeathScreenController;
	private DOSScreenMenuController dosScreenMenuController;
	private MurderzoneVictoryScreen MZVictoryScreenController;
	private GHInventoryScreen GHInventoryScreenController;

	private EventSystem eventSystem;

	public Camera fullOptionsCamera;
	public postVHSPro fullOptionsVHS;

	public Camera pauseCamera;
	public postVHSPro pauseCameraVHS;

	public Camera statsCamera;

	private Camera murderCamera;

	private Camera MZVictoryCamera;

	private Camera DOSCamera;

	private Camera GHCamera;

	private StateMachine sm;

	/// <summary>
	/// Static flag that the pause state's Exit clears to false; nothing else in this class sets it.
	/// </summary>
	public static bool inOptionsMenu = false;

	public static MenuManager Instance { get { return instance; } }

	/// <summary>
	/// Reads through instance, so it needs Instantiate or Start to have run first.
	/// </summary>
	public static EventSystem MenuManagerEventSystem {
		get {
			return instance.eventSystem;
		}
	}

	/// <summary>
	/// The Unity bool test on instance is also false for a destroyed object, so a destroyed manager
	/// gets rebuilt here. Setting instance before Start runs is fine, because Start's singleton
	/// check accepts instance == this.
	/// </summary>
	public static void Instantiate() {
		if (instance) { return; }  // We already instantiated and should encapsulate.
		GameObject go = new GameObject("MenuManager");
		MenuManager mm = go.AddComponent<MenuManager>();
		instance = mm;
		SceneManager.MoveGameObjectToScene(go, SceneManager.GetSceneByName("STRAFE1"));
		LevelGenManager.AddToWhiteList(go);
	}

	public PauseMenuController ThePauseMenuController {
		get { return pauseMenuController; }
	}

	// Use this for initialization
	void Start () {
		// The first MenuManager to start claims the singleton; any other one throws, which stops
		// its Start before any screens are built.
		if (instance == null) {
			instance = this;
		} else if (instance != this) {
			throw new System.InvalidOperationException("Can't have more than one MenuManager at a time!");
		}

		// Instantiate various menus.
		if (pauseMenu == null) {
			// Only pauseMenu is tested, and every screen loads inside this block, so this one null
			// check stands for all of them.
			pauseMenu = Instantiate(Resources.Load<GameObject>("UI/PauseMenu"));
			pauseMenuController = pauseMenu.GetComponentInChildren<PauseMenuController>();

			fullOptionsMenu = Instantiate(Resources.Load<GameObject>("UI/FullOptionsMenu"));
			fullOptionsMenuController = fullOptionsMenu.GetComponentInChildren<FullOptionsMenuController>();

			//instantiate DOS
			DOSScreen = Instantiate(Resources.Load<GameObject>("UI/DOSSCreen"));
			dosScreenMenuController = DOSScreen.GetComponentInChildren<DOSScreenMenuController>();


			statsScreenMenu = Instantiate(Resources.Load<GameObject>("UI/StatsScreen"));
			statsScreenMenuController = statsScreenMenu.GetComponent<StatsScreenMenuController>();

		   
			// Instantiate Murderzone death screen
			MZDeathScreen = Instantiate(Resources.Load<GameObject>("UI/MurderzoneDeathScreen"));
			MZDeathScreenController = MZDeathScreen.GetComponent<MurderzoneEndScreenController>();
			

            // Instantiate Murderzone victory
            MZVictoryScreen = Instantiate(Resources.Load<GameObject>("UI/MurderzoneVictoryScreen"));
            MZVictoryScreenController = MZVictoryScreen.GetComponent<MurderzoneVictoryScreen>();


			GHInventory = Instantiate(Resources.Load<GameObject>("UI/GH_Inventory"));
			GHInventoryScreenController = GHInventory.GetComponentInChildren<GHInventoryScreen>();

			// The console prefab is instantiated without keeping a reference and is not parented
			// or hidden with the other screens.
			Instantiate(Resources.Load<GameObject>("UI/Drawer Console"));
			// Each screen's camera is read only after Initialize has been called on that screen's
			// UICameraSetup.
			fullOptionsMenu.GetComponent<UICameraSetup>().Initialize();
			fullOptionsCamera = fullOptionsMenu.GetComponent<UICameraSetup>().UICamera;
			
			DOSScreen.GetComponent<UICameraSetup>().Initialize();
			DOSCamera = DOSScreen.GetComponent<UICameraSetup>().UICamera;
			

			pauseMenu.GetComponent<UICameraSetup>().Initialize();
			pauseCamera = pauseMenu.GetComponent<UICameraSetup>().UICamera;

			statsScreenMenu.GetComponent<UICameraSetup>().Initialize();
			statsCamera = statsScreenMenu.GetComponent<UICameraSetup>().UICamera;

			MZDeathScreen.GetComponent<UICameraSetup>().Initialize();
			murderCamera = MZDeathScreen.GetComponent<UICameraSetup>().UICamera;

            MZVictoryScreen.GetComponent<UICameraSetup>().Initialize();
            MZVictoryCamera = MZVictoryScreen.GetComponent<UICameraSetup>().UICamera;

			GHInventory.GetComponent<UICameraSetup>().Initialize();
			GHCamera = GHInventory.GetComponent<UICameraSetup>().UICamera;
		}

		// Deactivate everything since client STRAFE may inherit states based on active hierarchy.
		pauseMenu.SetActive(false);
		// Reparenting each hidden screen under this object keeps it in the same scene as the
		// manager.
		pauseMenu.transform.SetParent(transform);
		fullOptionsMenu.SetActive(false);
		fullOptionsMenu.transform.SetParent(transform);
		DOSScreen.SetActive(false);
		DOSScreen.transform.SetParent(transform);
		statsScreenMenu.SetActive(false);
		statsScreenMenu.transform.SetParent(transform);
		MZDeathScreen.SetActive(false);
		MZDeathScreen.transform.SetParent(transform);
        MZVictoryScreen.SetActive(false);
        MZVictoryScreen.transform.SetParent(transform);
		GHInventory.SetActive(false);
		GHInventory.transform.SetParent(transform);

		// Instantiate the event system if needed.
		if(eventSystem == null) {
			// The EventSystem is created only once; later runs of this code reuse the stored one.
			eventSystemObj = Instantiate(Resources.Load<GameObject>("UI/EventSystem"));
			eventSystemObj.transform.SetParent(transform);
			eventSystem = eventSystemObj.GetComponent<EventSystem>();
		}

		// Every controller gets the same EventSystem, and the states set its selected object on
		// each Enter.
		pauseMenuController.EventSystem = eventSystem;
		dosScreenMenuController.EventSystem = eventSystem;
		fullOptionsMenuController.EventSystem = eventSystem;
		statsScreenMenuController.EventSystem = eventSystem;
		MZDeathScreenController.EventSystem = eventSystem;
		MZVictoryScreenController.EventSystem = eventSystem;
		GHInventoryScreenController.EventSystem = eventSystem;

		// Grab the VHS components.
		pauseCameraVHS = pauseCamera.GetComponent<postVHSPro>();
		// pauseCameraVHS and fullOptionsVHS must be set here, because the game state and the full
		// options state toggle their enabled flags.
		fullOptionsVHS = fullOptionsCamera.GetComponent<postVHSPro>();

		//== state machine stuff
		sm = new StateMachine();
		// The machine starts in gameplay; MMGameState.Enter changes the cursor only when
		// comingFrom is non-null.
		sm.StartStateMachine(sm.GetState<MMGameState>());
	}

	/// <summary>
	/// Called from load menu
	/// </summary>
	public void Reset() {
		// Goes back to gameplay from any state, which runs the current state's Exit and so hides
		// its screen.
		sm.GoToState (sm.GetState <MMGameState>());
	}

	/// <summary>
	/// Regaining focus sets the volume to 1, not to any earlier value.
	/// </summary>
	void OnApplicationFocus(bool hasFocus) {
		if (!hasFocus) {
			// Mute the game if it's minimized so the player doesn't have to hear it.
			AudioListener.volume = 0f;
			Header.DeselectCurrent = true;
		} else {
			AudioListener.volume = 1f;
		}

		// Pause the game to respect user input.
		if (!hasFocus && StrafeMan_Controller.playerComponent.AllowPause && Time.timeScale > 0f && sm.currentState != sm.GetState<MMPauseState>() ) {
			// The pause is skipped while the DoomWipe object exists and is active; with no
			// DoomWipe, or an inactive one, the game pauses.
			if (StrafeMan_Controller.playerComponent.DoomWipe == null || (StrafeMan_Controller.playerComponent.DoomWipe != null && !StrafeMan_Controller.playerComponent.DoomWipe.gameObject.activeSelf)) {
				var pauseState = sm.GetState<MMPauseState>();
				sm.GoToState(pauseState);
				// This "Default" restriction is popped by MMPauseState.Update when the exit
				// animation finishes.
				ControllerMapManager.PushRestriction("Default");
			}
		}
	}

	void Update () {
		// All per-frame menu input and animation run in the current state's Update.
		sm.Update ();
	}

	#region States

	/// <summary>
	/// These entry points each move to one state; the state's Enter and Exit do all the showing,
	/// hiding and input locking.
	/// </summary>
	public void EnterFullOptionsMenu() {
		sm.GoToState(sm.GetState<MMFullOptionsState>());
	}

	public void EnterStatsScreenMenu() {
		sm.GoToState(sm.GetState<MMStatsState>());
	}

	public void EnterDOSScreenMenu() {
		sm.GoToState(sm.GetState<MMDOSScreenState>());	
	}

	public void EnterVictoryScreen() {
		sm.GoToState(sm.GetState<MMVictoryState>());
	}

	public void EnterGHInventory() {
		sm.GoToState(sm.GetState<MMGHInventoryState>());
	}

	/// <summary>
	/// Leaving the inventory goes back to gameplay, which sets timeScale to 1.
	/// </summary>
	public void ExitGHInventory() {
		sm.GoToState(sm.GetState<MMGameState>());
	}

	/// <summary>
	/// The gameplay state, with no menu screen of its own. It sets timeScale to 1 on Enter and to 0
	/// on Exit, so every menu reached from gameplay starts with time frozen.
	/// </summary>
	private class MMGameState : State {
		public override void Enter(State comingFrom) {

			// Since it probably got deactivated significantly earlier.
			if(comingFrom != null && StrafeMan_Controller.playerComponent != null) { 
				StrafeMan_Controller.playerComponent.myInput.ForceCursor = false;
				Cursor.lockState = CursorLockMode.Locked;
				Cursor.visible = false;
			}
			// PauseMenuController.Paused is cleared here and set to true when the pause button is
			// handled in Update below.
			Time.timeScale = 1f;
			PauseMenuController.Paused = false;
		}

		public override void Exit (State goingTo) {			
			// The cursor is freed only when the main menu is not active and a player component
			// exists.
			if(!MainMenuController.ActiveAndEnabled && StrafeMan_Controller.playerComponent) {
				StrafeMan_Controller.playerComponent.myInput.ForceCursor = true;
				Cursor.lockState = CursorLockMode.None;
				Cursor.visible = true;
			}
			Time.timeScale = 0f;
		}

		public override void Update() {
			// While a PizzaMan exists, the pause button is ignored entirely.
			bool isPizzaMan = PizzaManController.ThePizzaMan != null;

			if (isPizzaMan) { return; }
			
			bool MainMenuActiveAndEnabled = MainMenuController.ActiveAndEnabled;
			// Pause opens only when the main menu is not active and the player allows pausing.
			if (!MainMenuActiveAndEnabled && Input.GetButtonDown("Pause")
				&& StrafeMan_Controller.playerComponent.AllowPause){
				var ps = stateMachine.GetState<MMPauseState>();
				stateMachine.GoToState(ps);
				ControllerMapManager.PushRestriction("Default");
				PauseMenuController.Paused = true;
				// During a tutorial movie, the pause camera gets depth 70 and VHS on, otherwise
				// depth 2 and VHS off. A higher depth draws the pause menu over lower-depth
				// cameras. The same flag later picks 70 or 50 for the full options camera.
				if (TutorialController.Self != null && TutorialController.IsPlayingMovie ()) {
					MenuManager.Instance.pauseCamera.depth = 70;
					MenuManager.Instance.pauseCameraVHS.enabled = true;
					PauseAnimator.UseTutorialPixelization = true;
				} else {
					MenuManager.Instance.pauseCamera.depth = 2;
					MenuManager.Instance.pauseCameraVHS.enabled = false;
					PauseAnimator.UseTutorialPixelization = false;
				}
			}
		}
	}

	/// <summary>
	/// The Murderzone victory screen. Exit sets gameplay input to true outright rather than
	/// restoring an earlier value.
	/// </summary>
	private class MMVictoryState : State {
		public override void Enter(State comingFrom) {
			MenuManager m = MenuManager.Instance;
			m.MZVictoryScreen.SetActive(true);
			m.eventSystem.SetSelectedGameObject(m.MZVictoryScreenController.FirstSelected);
			m.MZVictoryCamera.gameObject.SetActive(true);
			StrafeMan_Controller.playerComponent.myInput.AllowGameplayInput = false;
		}

		public override void Exit(State goingTo) {
			MenuManager m = MenuManager.Instance;
			m.MZVictoryScreenController.Deselect();
			m.MZVictoryScreen.SetActive(false);
			m.MZVictoryCamera.gameObject.SetActive(false);
			StrafeMan_Controller.playerComponent.myInput.AllowGameplayInput = true;
		}
	}

	/// <summary>
	/// The inventory screen, with the same show, select, hide and input pattern as the victory
	/// screen.
	/// </summary>
	private class MMGHInventoryState : State {
		public override void Enter(State comingFrom) {
			MenuManager m = MenuManager.Instance;
			m.GHInventory.SetActive(true);
			m.eventSystem.SetSelectedGameObject(m.GHInventoryScreenController.FirstSelected);
			m.GHCamera.gameObject.SetActive(true);
			StrafeMan_Controller.playerComponent.myInput.AllowGameplayInput = false;
		}
		
		public override void Exit(State goingTo) {
			MenuManager m = MenuManager.Instance;
			m.GHInventoryScreenController.Deselect();
			m.GHInventory.SetActive(false);
			m.GHCamera.gameObject.SetActive(false);
			StrafeMan_Controller.playerComponent.myInput.AllowGameplayInput = true;
		}
	}

	/// <summary>
	/// The stats state shows the Murderzone death screen when a MurderzoneRoom exists, or the
	/// normal stats screen when it doesn't. The achievement unlock runs on every entry into the
	/// Murderzone branch.
	/// </summary>
	private class MMStatsState : State {
		public override void Enter(State comingFrom) {
			MenuManager m = MenuManager.Instance;
			if (StrafeMan_Controller.MurderzoneRoom != null) {
				AchievementManager.UnlockAchievement(AchievementManager.AchievementId.HUNGRY_FOR_BLOOD);
				m.MZDeathScreen.SetActive(true);
				m.eventSystem.SetSelectedGameObject(m.MZDeathScreenController.FirstSelected);
				m.murderCamera.gameObject.SetActive(true);
			} else {
				m.statsScreenMenu.SetActive(true);
				m.eventSystem.SetSelectedGameObject(m.statsScreenMenuController.FirstSelected);
				m.statsCamera.gameObject.SetActive(true);
			}
			// Deactivate controls while the screen is up.
			StrafeMan_Controller.playerComponent.myInput.AllowGameplayInput = false;

		}

		/// <summary>
		/// Exit repeats the MurderzoneRoom test to choose which screen to hide, so the right screen
		/// is hidden only if that test gives the same answer as it did on Enter.
		/// </summary>
		public override void Exit(State goingTo) {
			MenuManager m = MenuManager.Instance;
			if (StrafeMan_Controller.MurderzoneRoom != null) {
				m.MZDeathScreenController.Deselect();
				m.MZDeathScreen.SetActive(false);
				m.murderCamera.gameObject.SetActive(false);
			} else {
				m.statsScreenMenuController.Deselect();
				m.statsScreenMenu.SetActive(false);
				m.statsCamera.gameObject.SetActive(false);
			}
			StrafeMan_Controller.playerComponent.myInput.AllowGameplayInput = true;
		}
	}

	/// <summary>
	/// animState steps from -1 (idle) to 0 (exit requested) to 1 (waiting for the background's
	/// reverse animation). animTimer counts frames while a step is running and resets to 0 when
	/// idle.
	/// </summary>
	private class MMPauseState : State {
		private int animState = -1;
		private int animTimer = 0;

		/// <summary>
		/// Holds the gameplay-input flag from the time of Enter, so Exit restores it instead of
		/// forcing true; input that was off before the pause stays off after it.
		/// </summary>
		private bool InputAllowed;

		public override void Enter(State comingFrom) {
			MenuManager m = MenuManager.Instance;
			m.pauseMenu.SetActive(true);
			m.pauseCamera.gameObject.SetActive(true);
			m.eventSystem.SetSelectedGameObject(m.pauseMenuController.FirstSelected);
			// The background is set up on each entry, and its ExitAnim and doneReversing drive the
			// closing sequence in Update.
			m.pauseMenuController.background.SetUp();

			// Deactivate controls while the menu is up.
			InputAllowed = StrafeMan_Controller.playerComponent.myInput.AllowGameplayInput;
			StrafeMan_Controller.playerComponent.myInput.AllowGameplayInput = false;
		}
	
		public override void Exit(State goingTo) {
			MenuManager m = MenuManager.Instance;
			m.pauseMenuController.Deselect();
			m.pauseMenu.SetActive(false);
			m.pauseCamera.gameObject.SetActive(false);
			// Leaving the pause menu always clears the options flag, whatever state comes next.
			MenuManager.inOptionsMenu = false;

			StrafeMan_Controller.playerComponent.myInput.AllowGameplayInput = InputAllowed;

			// In case the player has setttings changing, let's call these just in case.
			// There's a good chance we don't need them, but better safe than sorry.
			// These calls are a little expensive.
			SettingsController.ApplyViewSettings(false); 
			// Settings are applied and saved on every exit from the pause state.
			SettingsController.ApplyAudioSettings(false); 
			SettingsController.SaveSettings(false);
		}

		/// <summary>
		/// Starts the same closing sequence as a Pause or Cancel press, and is called through
		/// ExitPauseScreen.
		/// </summary>
		public void StartExit() {
			animState = 0;
		}

		public override void Update() {
			// While a popup is shown, Pause or Cancel only closes it, and the return stops the
			// menu from closing in the same frame.
			if (PauseMenuController.PopupShown) {
				if (Input.GetButtonDown("Pause") || Input.GetButtonDown("Cancel")) {
					// don't close the menu, just close the popup.
					PauseMenuController.PopupShown = false;
					return;
				}
			}
			// A new close request is taken only when idle, so repeated presses during the
			// animation don't restart it.
			if (animState == -1) {
				if (Input.GetButtonDown("Pause") || Input.GetButtonDown("Cancel")) {
					animState = 0;
				}
			}

			if (animState != -1) {
				++animTimer;
			} else {
				animTimer = 0;
			}

			// Example: Cancel in frame N sets step 0, which starts ExitAnim and moves to step 1 in
			// that same Update. Each later frame polls doneReversing, and once it is true the
			// state returns to gameplay and pops the input restriction.
			if (animState == 0) {
				MenuManager m = MenuManager.Instance;
				m.pauseMenuController.background.ExitAnim();
				animState = 1;
			} else if (animState == 1 && MenuManager.Instance.pauseMenuController.background.doneReversing) {
	
				animState = -1;
				var gs = stateMachine.GetState<MMGameState>();
				stateMachine.GoToState(gs);
				ControllerMapManager.PopRestriction();
			}
		} // Update

	} // MMPauseState

	/// <summary>
	/// The full options menu. The initialized field lives on the state object, so
	/// InitializeFullOptionsMenu runs only on the first entry.
	/// </summary>
	private class MMFullOptionsState : State {
		private bool initialized = false;

		public override void Enter(State comingFrom) {
			MenuManager m = MenuManager.Instance;
			
			// Reuses the flag from the pause handler: 70 with VHS during a tutorial movie,
			// otherwise 50 without VHS.
			if (PauseAnimator.UseTutorialPixelization) {
				MenuManager.instance.fullOptionsCamera.depth = 70;
				MenuManager.instance.fullOptionsVHS.enabled = true;
			} else {
				MenuManager.instance.fullOptionsCamera.depth = 50;
				MenuManager.instance.fullOptionsVHS.enabled = false;
			}
			
			m.fullOptionsMenu.SetActive(true);
			m.fullOptionsCamera.gameObject.SetActive(true);
			m.eventSystem.SetSelectedGameObject(m.fullOptionsMenuController.FirstSelected);
			if (!initialized) {
				m.fullOptionsMenuController.InitializeFullOptionsMenu();
				initialized = true;
			}

		}
		/// <summary>
		/// On exit, audio, view, input and video settings are applied and then saved; if the main
		/// menu is active, control goes back to it.
		/// </summary>
		public override void Exit(State goingTo) {
			MenuManager m = MenuManager.Instance;
			m.fullOptionsMenuController.Deselect();
			m.fullOptionsMenu.SetActive(false);
			m.fullOptionsCamera.gameObject.SetActive(false);

			SettingsController.ApplyAudioSettings(false);
			SettingsController.ApplyViewSettings(false);
			SettingsController.ApplyInputSettings(false);
			SettingsController.ApplyVideoSettings(false);
			SettingsController.SaveSettings(false);

			if (MainMenuController.ActiveAndEnabled) {
				MainMenuController.TheMainMenuController.RegainControl();
			}
		}

		/// <summary>
		/// Because &amp;&amp; stops early, CancelCurrentMenu runs only when Cancel is pressed and
		/// ControlsSubMenuController.keybindTimeLast is zero or less. If it returns false, the
		/// state leaves: to pause in game, or to the gameplay state over the main menu.
		/// </summary>
		public override void Update() {
			// If we press cancel, try to cancel menu. If it can't cancel, head back.
			if (Input.GetButtonDown("Cancel") 
			    && ControlsSubMenuController.keybindTimeLast <= 0
			    && !MenuManager.Instance.fullOptionsMenuController.CancelCurrentMenu()) {
				if (!MainMenuController.ActiveAndEnabled) {
					var ps = stateMachine.GetState<MMPauseState>();
					stateMachine.GoToState(ps);
				} else {
					var gs = stateMachine.GetState<MMGameState>();
					stateMachine.GoToState(gs);
				}
			}
		} // MMFullOptionsState Update
	}

	/// <summary>
	/// The DOS screen. Setting timeScale to 1 undoes the freeze from the gameplay state's Exit, and
	/// InitializeMenu runs only on the first entry.
	/// </summary>
	private class MMDOSScreenState : State {
		private bool initialized = false;
		
		public override void Enter(State comingFrom) {
			MenuManager m = MenuManager.Instance;
			m.DOSScreen.SetActive(true);
			m.DOSCamera.gameObject.SetActive(true);
			Time.timeScale = 1f;
			if (!initialized) {
				m.dosScreenMenuController.InitializeMenu();
				initialized = true;
			}
			
			// When MurderzoneEndScreenController.Self reports SendingFromMurderzone, the DOS menu
			// jumps straight to the Murderzone.
			if (MurderzoneEndScreenController.Self.SendingFromMurderzone) {
				m.dosScreenMenuController.GoToMurderZone();
			}
		}
		
		public override void Exit(State goingTo)
		{
			MenuManager m = MenuManager.Instance;
			m.dosScreenMenuController.Deselect();
			m.DOSScreen.SetActive(false);
			m.DOSCamera.gameObject.SetActive(false);

			// Every exit from the DOS screen hands control to the main menu controller.
			MainMenuController.TheMainMenuController.RegainControl();
		}
		
		public override void Update()
		{
			// Grouped as (Cancel pressed and CancelCurrentMenu false) or returnToMainMenu, so a
			// returnToMainMenu request leaves without any button press.
			if (Input.GetButtonDown("Cancel") && !MenuManager.Instance.dosScreenMenuController.CancelCurrentMenu()
			    || MenuManager.Instance.dosScreenMenuController.returnToMainMenu)
			{
				// This early return leaves returnToMainMenu set, so the exit is tried again each
				// frame until Speed Zone generation finishes.
				if (LevelGenManager.CurrentZone == LevelGenManager.eCurrentZone.SpeedZone
				    && LevelGenManager.TheLevelGenManager.isGenerating)
				{
					// wait for emergency zone to be generated before leaving
					return;
				}
				
				MenuManager.Instance.dosScreenMenuController.returnToMainMenu = false;
				var gs = stateMachine.GetState<MMGameState>();
				stateMachine.GoToState(gs);
			}
		}
	}

	#endregion

	/// <summary>
	/// Paused means the pause menu object exists and its own active flag is set.
	/// </summary>
	public bool IsPaused() {
		return pauseMenu != null && pauseMenu.active;
	}

	/// <summary>
	/// Starts a coroutine that destroys the DOS, Murderzone death and Murderzone victory screens
	/// and then unloads unused assets.
	/// </summary>
	public void CleanUpDOSAssets()
	{
		StartCoroutine(CleanUpDOSAssetsCoroutine());	
	}

	/// <summary>
	/// The cast requires MMPauseState to be the current state.
	/// </summary>
	public void ExitPauseScreen() {
		((MMPauseState)sm.currentState).StartExit ();
	}
	
	private IEnumerator CleanUpDOSAssetsCoroutine()
	{
		// Destroyed screens and their controller and camera references are cleared together,
		// including the static DOSScreenMenuController.Self.
		Destroy(DOSScreen);
		DOSScreen = null;
		dosScreenMenuController = null;
		DOSScreenMenuController.Self = null;
		DOSCamera = null;

		Destroy(MZDeathScreen);
		MZDeathScreen = null;
		MZDeathScreenController = null;
		murderCamera = null;

		Destroy(MZVictoryScreen);
		MZVictoryScreen = null;
		MZVictoryScreenController = null;
		MZVictoryCamera = null;
		
		// Unity destroys objects at the end of the frame, so waiting one frame lets these screens
		// be gone before UnloadUnusedAssets runs.
		yield return null;
		Resources.UnloadUnusedAssets();
	}

}
