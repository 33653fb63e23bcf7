/*
 * Switches a terminal-style screen between its panels: the start-up menu, three zone menus with
 * their entry animations, and image and video viewers. Each GoTo method first calls
 * DisableCurrentMenus, which turns every panel off, cuts any transition sound and resets bloom,
 * then enables one panel, sets bloom and records it in currentMenuController. CancelCurrentMenu
 * uses that record to step back to the start-up screen. InitializeMenu has to run before any GoTo
 * method, because it shares the EventSystem with the sub-controllers and finds the bloom
 * component. Secret entries leave through ReturnToMainMenu and then load scenes or hand control to
 * another player.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

//This controller allows us to forward the Back button calls

public class DOSScreenMenuController : BaseMenuController
{
    [SerializeField]
    private DOSMenuController DOSMenuController;
    [SerializeField]
    public SpeedZoneMenuController SpeedZoneController;
    [SerializeField]
    private SpeedZoneAnimController SpeedZoneEntryAnim;
    [SerializeField]
    public StrafeZoneMenuController StrafeZoneController;
    [SerializeField]
    private SpeedZoneAnimController StrafeZoneEntryAnim;
    [SerializeField]
    private MurderZoneMenuController MurderZoneController;
    [SerializeField]
    private MurderZoneAnimController MurderZoneEntryAnim;
    [SerializeField]
    private DOSImageController ImageProcessor;
    [SerializeField]
    private DOSVideoController VideoProcessor;
    public LoadingBar ConnectingBar;

    /// <summary>
    /// Set only in InitializeMenu; every GoTo method writes bloomIntensity through it, so
    /// InitializeMenu must already have run.
    /// </summary>
    private UnityStandardAssets.ImageEffects.Bloom cameraBloom;

    public AudioClip prevSFX;
    public AudioClip fwdSFX;
    public AudioClip navSFX;
    public AudioMixerGroup group;
    /// <summary>
    /// Holds the source of the latest zone transition sound so the next panel switch can remove it
    /// and stop it playing on.
    /// </summary>
    AudioSource TransitionAudio;
    /// <summary>
    /// Points to the most recently enabled instance.
    /// </summary>
    public static DOSScreenMenuController Self;

    /// <summary>
    /// Which panel is showing; CancelCurrentMenu compares it against each controller to decide
    /// where Back leads.
    /// </summary>
    private BaseMenuController currentMenuController;
    private Header previouslySelectedMenuHeader;

    public static bool InSecretFromDOS = false;

    void OnEnable()
    {
        Self = this;
        
    }

    public AudioClip MurderzoneTransitionAudio;
    public AudioClip SpeedzoneTransitionAudio;
    public AudioClip StrafezoneTransitionAudio;

    private void DisableCurrentMenus()
    {
        if (TransitionAudio != null)
        {
            // Destroying the AudioSource component itself, rather than its GameObject, stops the
            // sound at once.
            Destroy(TransitionAudio);
        }
        DOSMenuController.gameObject.SetActive(false);
        SpeedZoneEntryAnim.gameObject.SetActive(false);
        SpeedZoneController.gameObject.SetActive(false);
        StrafeZoneEntryAnim.gameObject.SetActive(false);
        StrafeZoneController.gameObject.SetActive(false);
        MurderZoneController.gameObject.SetActive(false);
        MurderZoneEntryAnim.gameObject.SetActive(false);
        ConnectingBar.gameObject.SetActive(false);
        ImageProcessor.gameObject.SetActive(false);
        // Child 1 is enabled for image 17 and child 2 for image 18; both are turned off here.
        ImageProcessor.transform.GetChild(1).gameObject.SetActive(false);
        ImageProcessor.transform.GetChild(2).gameObject.SetActive(false);
        VideoProcessor.gameObject.SetActive(false);

        // 0.8 is the level the start-up screen and the Strafe Zone menu keep, since neither
        // GoToStartUpScreen nor GoToStrafeZone sets bloom.
        cameraBloom.bloomIntensity = 0.8f;
    }
    public void GoToSpeedZoneAnim()
    {
        DisableCurrentMenus();
        SpeedZoneEntryAnim.gameObject.SetActive(true);
        SpeedZoneEntryAnim.Initialize();
        // spatialBlend 0 makes the sound fully 2D, so the position passed to PlayAudioAt does not
        // affect how it is heard.
        TransitionAudio = Strafe_Utils.PlayAudioAt(SpeedzoneTransitionAudio, this.transform.position, 1f, 1f, 0, StrafeMan_Controller.playerComponent.sounds.MainMenuMixer);
        TransitionAudio.spatialBlend = 0f;
        currentMenuController = SpeedZoneEntryAnim;
    }

    public void GoToImage(int image)
    {
        DisableCurrentMenus();
        ImageProcessor.CurrentSprite = image;
        ImageProcessor.gameObject.SetActive(true);

        // Images use 0.4 by default; images 17 and 18 lower it to 0.2 below and also switch on
        // their extra child.
        cameraBloom.bloomIntensity = 0.4f;
        currentMenuController = ImageProcessor;

        if (image == 17)
        {
            cameraBloom.bloomIntensity = 0.2f;
            ImageProcessor.transform.GetChild(1).gameObject.SetActive(true);

        }
        if (image == 18)
        {
            cameraBloom.bloomIntensity = 0.2f;
            ImageProcessor.transform.GetChild(2).gameObject.SetActive(true);
        }
    }
    public void GoToVideo(int video)
    {
        DisableCurrentMenus();
        VideoProcessor.CurrentMovie = video;
        VideoProcessor.gameObject.SetActive(true);

        cameraBloom.bloomIntensity = 0.2f;
        currentMenuController = VideoProcessor;
    }
    /// <summary>
    /// The panel is activated before PerformInitialSelection, so the selection is made on objects
    /// that are already enabled.
    /// </summary>
    public void GoToSpeedZone()
    {
        DisableCurrentMenus();
        SpeedZoneController.gameObject.SetActive(true);
        currentMenuController = SpeedZoneController;
        cameraBloom.bloomIntensity = 0.4f;
        currentMenuController.PerformInitialSelection();
    }
    public void GoToStartUpScreen()
    {
        DisableCurrentMenus();
        DOSMenuController.gameObject.SetActive(true);
        currentMenuController = DOSMenuController;
    }
    public void GoToStrafeZoneAnim()
    {
        DisableCurrentMenus();
        StrafeZoneEntryAnim.gameObject.SetActive(true);
        StrafeZoneEntryAnim.Initialize();
        TransitionAudio = Strafe_Utils.PlayAudioAt(StrafezoneTransitionAudio, this.transform.position, 1f, 1f, 0, StrafeMan_Controller.playerComponent.sounds.MainMenuMixer);
        TransitionAudio.spatialBlend = 0f;
        currentMenuController = StrafeZoneEntryAnim;
    }
    public void GoToStrafeZone()
    {
        DisableCurrentMenus();
        StrafeZoneController.gameObject.SetActive(true);
        currentMenuController = StrafeZoneController;
        currentMenuController.PerformInitialSelection();
    }
    public void GoToMurderZone()
    {
        DisableCurrentMenus();
        MurderZoneController.gameObject.SetActive(true);
        currentMenuController = MurderZoneController;
        cameraBloom.bloomIntensity = 0.4f;
        currentMenuController.PerformInitialSelection();
    }
    public void GoToMurderZoneAnim()
    {
        DisableCurrentMenus();
        MurderZoneEntryAnim.gameObject.SetActive(true);
        TransitionAudio = Strafe_Utils.PlayAudioAt(MurderzoneTransitionAudio, this.transform.position, 1f, 1f, 0, StrafeMan_Controller.playerComponent.sounds.MainMenuMixer);
        TransitionAudio.spatialBlend = 0f;
        currentMenuController = MurderZoneEntryAnim;
    }
    /// <summary>
    /// The order matters here: the EventSystem is handed out first, bloom is found before
    /// GoToStartUpScreen writes to it, and the start-up panel is active before it is initialized
    /// and its headers are untoggled.
    /// </summary>
    public void InitializeMenu()
    {
        DOSMenuController.EventSystem = EventSystem;
        SpeedZoneController.EventSystem = EventSystem;
        SpeedZoneEntryAnim.EventSystem = EventSystem;
        StrafeZoneController.EventSystem = EventSystem;
        StrafeZoneEntryAnim.EventSystem = EventSystem;
        MurderZoneController.EventSystem = EventSystem;
        MurderZoneEntryAnim.EventSystem = EventSystem;

        // GameObject.Find only returns active objects, so the instantiated camera must exist and
        // be active under this exact name.
        cameraBloom = GameObject.Find("DOSScreenUICamera(Clone)").GetComponent<UnityStandardAssets.ImageEffects.Bloom>();
        GoToStartUpScreen();
        DOSMenuController.Initialize();
        Header[] things = currentMenuController.GetComponentsInChildren<Header>();
        for (int i = 0; i < things.Length; i++)
        {
            things[i].ForceToggle(false);
        }
    }

    /// <summary>
    /// Set when no scene reload is needed; nothing in this class reads or clears it.
    /// </summary>
    [HideInInspector]
    public bool returnToMainMenu;

    /// <summary>
    /// Takes the current menu to the main menu, reloading the main scene if needed
    /// </summary>
    public void ReturnToMainMenu()
    {
        // The flag is cleared before build-index scene 0 is loaded, so the reload happens only
        // once.
        if (LevelGenManager.NeedsToReloadMainGame)
        {
            LevelGenManager.NeedsToReloadMainGame = false;
            UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        }
        else
        {
            returnToMainMenu = true;
        }
    }
    /// <summary>
    /// Returns false on the start-up screen, leaving Back for the caller to handle. Otherwise it
    /// untoggles the current panel's headers. Zone menus and the viewers lead back to the start-up
    /// screen, or reload scene 0 if needed. Entry animations are not returned from here, but the
    /// call still plays the back sound (except for the Speed Zone animation), moves the selection
    /// and returns true.
    /// </summary>
    public bool CancelCurrentMenu()
    {
        if (currentMenuController == DOSMenuController)
        {
            return false;
        }
        Header[] things = currentMenuController.GetComponentsInChildren<Header>();
        for (int i = 0; i < things.Length; i++)
        {
            things[i].ForceToggle(false);
        }
        if (currentMenuController == SpeedZoneController || currentMenuController == StrafeZoneController || currentMenuController == MurderZoneController || currentMenuController == ImageProcessor || currentMenuController == VideoProcessor)
        {
            if (LevelGenManager.NeedsToReloadMainGame)
            {
                LevelGenManager.NeedsToReloadMainGame = false;
                UnityEngine.SceneManagement.SceneManager.LoadScene(0);
            }
            else
            {
                GoToStartUpScreen();
                DOSMenuController.Initialize();
            }
        }
        if (currentMenuController != SpeedZoneEntryAnim)
        {
            // Volume is 0.3; a pan of 0 and a spatial blend of 0 keep the sound centred and 2D,
            // wherever it was placed.
            AudioSource temporaryAudio = Strafe_Utils.PlayAudioAt(prevSFX, this.transform.position, 0.3f, 1000000, 0, group);
            temporaryAudio.panStereo = 0;
            temporaryAudio.spatialBlend = 0;
        }
        // Moves the EventSystem selection onto DeselectProxy so that nothing in the panel just
        // left stays selected.
        EventSystem.SetSelectedGameObject(DeselectProxy);
        return true;
    }
    // The mini games start the way their in-world entries start them, run by the menu manager: the terminal goes
    // inactive on the next frame, which stops its own coroutines.
    public void GoToLuftenstein()
    {
        ReturnToMainMenu();
        MenuManager.Instance.StartCoroutine(EnterLuftenstein());
    }
    // As the arcade cabinet: the player steps out, the Luftenstein scene comes in beside the level
    // and its LuftMan takes over.
    System.Collections.IEnumerator EnterLuftenstein()
    {
        // The player and enemies are stopped before the load starts. The loop then checks once per
        // frame, because FindObjectOfType only finds active objects and LuftMan may be assigned
        // later.
        Enemy_Controller.Freeze();
        StrafeMan_Controller.playerComponent.DisablePlayerForSecret(null);
        Application.LoadLevelAdditive("Luftenstein");
        SceneNodeManager nodes = null;
        while ((nodes = FindObjectOfType<SceneNodeManager>()) == null || nodes.LuftMan == null)
        {
            yield return null;
        }
        nodes.LuftMan.gameObject.SetActive(true);
    }
    // The crossover has no load path in the game to start it by.
    public void GoToGungeon()
    {
    }
    /// <summary>
    /// For this map the scene and its root object share the same name.
    /// </summary>
    public void GoToRatsMap()
    {
        ReturnToMainMenu();
        MenuManager.Instance.StartCoroutine(EnterSecretScene("RatsMap", "RatsMap"));
    }
    // As picking up the Gameboy with a battery: it is wielded and powers up the mine game.
    public void GoToTrappyMine()
    {
        // The current weapon ID is read before SetWeaponByName changes it, so previousWeapon keeps
        // the weapon held before the Gameboy.
        ReturnToMainMenu();
        vp_FPPlayerEventHandler events = StrafeMan_Controller.playerComponent.myEventHandler;
        StrafeMan_Controller.playerComponent.previousWeapon = events.CurrentWeaponID.Get();
        events.AddItem.Try("Gameboy", 1);
        events.SetWeaponByName.Try("Gameboy");
    }
    public void GoToGoingHome()
    {
        ReturnToMainMenu();
        // The scene name has a space and the root object's name does not; both must match exactly
        // what is in the scene.
        MenuManager.Instance.StartCoroutine(EnterSecretScene("Going Home", "GoingHome"));
    }
    public void GoToJumpMap()
    {
        ReturnToMainMenu();
        StrafeMan_Controller.playerComponent.GoToJumpZone();
    }
    // As LoadGoingHome and the Glutton wizard: the scene is loaded beside the level, and the first
    // child of its root, the scene's own player, is set free and takes over.
    System.Collections.IEnumerator EnterSecretScene(string sceneName, string rootName)
    {
        // The current active scene is stored before it is replaced below.
        StrafeMan_Controller.OriginalStrafeman.ActiveScene = SceneManager.GetActiveScene();
        SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
        GameObject root = null;
        // The additive load finishes on a later frame, so this polls each frame; GameObject.Find
        // only sees active objects, so the root must load active.
        while ((root = GameObject.Find(rootName)) == null)
        {
            yield return null;
        }
        // Unlike EnterLuftenstein, the player and enemies are only stopped once the root has been
        // found, so they keep running while the scene loads.
        Enemy_Controller.Freeze();
        StrafeMan_Controller.OriginalStrafeman.DisablePlayerForSecret(null);
        Transform secretPlayer = root.transform.GetChild(0);
        // The player object is detached from the root before the loaded scene is made active and
        // before the player is switched on; objects created after SetActiveScene go into that
        // scene.
        secretPlayer.parent = null;
        SceneManager.SetActiveScene(SceneManager.GetSceneByName(sceneName));
        secretPlayer.gameObject.SetActive(true);
    }
    public void UnlockTP()
    {
        beenInRoom.UnlockTeleporters();
    }
    public void AllowDebug()
    {
        Input.AllowDebug = true;
    }
}
