/*
 * Handles the local player's upkeep, debug hotkeys and death. A repeating coroutine calls
 * Strafe_Utils.applyAudioAggroBox around the player every 0.2 seconds. Update shows an optional
 * on-screen room name and reads hotkeys that grant items and stats, save, teleport and toggle
 * objects. LateUpdate runs the death sequence once health reaches zero. Start must run first,
 * because it caches the HealthHandler, vp_FPCamera and player handlers that the later methods
 * read. resetPlayer either respawns through BoltNetwork in a networked session or reloads the
 * active scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.Audio;
using UnityStandardAssets.ImageEffects;
using UnityEngine.UI;

/// <summary>
/// HealthHandler is required because Start reads its starting health and subscribes damageCallback
/// to it, and LateUpdate checks its health every frame.
/// </summary>
[RequireComponent(typeof(HealthHandler))]
public class beenInRoom : MonoBehaviour
{

    public GameObject thingToSpawn;
    public GameObject turretBuddy;
    public AudioMixerSnapshot inMenu;
    public AudioMixerSnapshot outMenu;
    public AudioMixerGroup group;
    public AudioClip pausedBreath;
    private AudioSource pausedBreathSource;
    private bool breathStarted = false;
    private Ray ray;
    private RaycastHit hit;
    private Vector3 StartingPoint;
    private float StartingHealth;
    private HealthHandler hH;
    private OVRDisplay oculusCam;
    private OVRTracker tracker;
    public GameObject deathBlood;

    private vp_FPPlayerEventHandler player;
    private vp_FPWeaponHandler playerWeapons;


    private vp_FPCamera cam;


    private bool prevYes = false;
    private bool prevNo = true;

    private float gunSize = 1.0f;

    private bool firstLookAtSliders = true;

    /// <summary>
    /// Static, so every instance shares it. Start sets it to true and ZoomEffect clears it, so a
    /// later zoom does nothing until Start runs again.
    /// </summary>
    public static bool canZoom = true;

    /// <summary>
    /// Set by LateUpdate on the first frame that health is zero or below; it separates that first
    /// dead frame from later ones.
    /// </summary>
    [HideInInspector]
    public bool isDead;
    /// <summary>
    /// Rewritten with Time.time on every dead frame, so it holds the time of the latest dead frame,
    /// not the first.
    /// </summary>
    [HideInInspector]
    public float deathTIme;
    public Vector3 targetRot;
    public GameObject hungryGlutton;
    private GameObject fov;

    private Vector2 mouseSpeed;


    private bool menuActive;

    //STRAFE VALUES/METHODS
    #region STRAFE

    public static STRAFESave PreviousSettings;

    /// <summary>
    /// One WaitForSeconds instance is reused on every loop of ApplyPresenceAggro, so no new yield
    /// object is made per tick.
    /// </summary>
    private YieldInstruction waitTimeForAudioAggro = new WaitForSeconds(0.2f);
    
    public bool ShouldUpdateAudio = true;
    public List<AudioClip> deathSounds;





    private void Start()
    {
        firstLookAtSliders = true;
        canZoom = true;
        // Both handlers are searched for under the root of the shared player component, not under
        // this object.
        playerWeapons =
            StrafeMan_Controller.playerComponent.transform.root.GetComponentInChildren<vp_FPWeaponHandler>();
        player =
            StrafeMan_Controller.playerComponent.transform.root.GetComponentInChildren<vp_FPPlayerEventHandler>();

        oculusCam = OVRManager.display;
        tracker = OVRManager.tracker;


        StartingHealth = gameObject.GetComponent<HealthHandler>().health;
        StartingPoint = new Vector3(-57f, -30f, 3);
        hH = gameObject.GetComponent<HealthHandler>();
        cam = gameObject.transform.root.GetComponentInChildren<vp_FPCamera>();

        // cam must have been found on the line above, or this line throws, since
        // GetComponentInChildren returns null when nothing matches.
        mouseSpeed = new Vector2(cam.MouseSensitivity.x, cam.MouseSensitivity.y);
        gunScales = GetComponentsInChildren<GunScale>();
        hH.DamageCallbacks += damageCallback;

        StartCoroutine(ApplyPresenceAggro());
    }

    private IEnumerator ApplyPresenceAggro()
    {
        while (true)
        {
            // The box is 20 by 10 by 20 around the player's position. With the 0.2 second wait
            // this runs five times a second for as long as the coroutine lives.
            Strafe_Utils.applyAudioAggroBox(StrafeMan_Controller.playerComponent.transform.position, new Vector3(20, 10, 20), 12f, null, "Player");

            yield return waitTimeForAudioAggro;
        }
    }

    void resetPlayer()
    {
        // In a running Bolt session the player is respawned and this entity is destroyed. Offline,
        // the active scene is reloaded by build index, then the pools are reset and unused assets
        // are unloaded.
        if (BoltNetwork.isRunning)
        {
            MPTestCallbacks.RespawnPlayer();
            BoltNetwork.Destroy(gameObject);
        }
        else
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
            Strafe_Pooling.resetPools();
            Resources.UnloadUnusedAssets();
        }
    }

    protected void damageCallback(ref HealthHandler.DamageInfo info)
    {
    }

    public IEnumerator ScreenShake()
    {
        // t drops by 0.2 from 3, giving about 15 shakes over about three seconds, each a random
        // push of length at most 0.02.
        float t = 3;
        while (t > 0)
        {
            t -= 0.2f;
            cam.AddForce(Random.insideUnitSphere / 50f);
            yield return new WaitForSeconds(0.2f);
        }
    }

    public IEnumerator ZoomEffect()
    {
        if (canZoom)
        {
            canZoom = false;
            Camera cam = StrafeMan_Controller.playerComponent.myCamera.mainCamera;
            float prevFOV = SettingsController.FieldOfView;

            // t runs from 2.2 down to 0 in steps of 0.05, about 45 fixed-update ticks. zoomFactor
            // is sin(t/4 * pi): about 0.99 at t = 2.2, a peak of 1 at t = 2, and near 0 as t nears
            // 0. So the field of view starts near 160 and eases back toward the saved value.
            for (float t = 2.2f; t >= 0; t -= 0.05f)
            {
                float zoomFactor = 0;
                if (t != 4)
                {
                    zoomFactor = Mathf.Sin((t / 4) * Mathf.PI);
                }

                cam.fieldOfView = Mathf.Lerp(prevFOV, 160, zoomFactor);
                yield return new WaitForFixedUpdate();
            }

            // Sets the field of view back to the settings value, in case the last step left a
            // factor a little above zero.
            cam.fieldOfView = SettingsController.FieldOfView;
        }
    }

    private void Update()
    {
        RaycastHit hit;
        // The ray starts one unit above this object and points down. The name comes from the
        // LevelNode1 on the root of whatever it hits; if that root has none, the text stays as it
        // was.
        if (ShowingRoomText && Physics.Raycast(new Ray(transform.position + Vector3.up, Vector3.down), out hit))
        {
            LevelNode1 l = hit.transform.root.GetComponent<LevelNode1>();
            if (l != null)
            {
                RoomText.text = l.gameObject.name;
            }
        }

        if (Input.GetKeyDown(KeyCode.F4))
        {
            Enemy_Controller[] elist = FindObjectsOfType<Enemy_Controller>();
            foreach (Enemy_Controller e in elist)
            {
                Debug.Log(e.GetType());
            }
        }
        if (Input.GetKeyDown(KeyCode.F5))
        {
            STRAFESave.CreateQuickSave(true, false);
        }
        if(Input.GetKeyDown(KeyCode.F6))
        {
            STRAFESave.CreateQuickSave(false, false);
        }
        if (Input.GetKeyDown(KeyCode.F3))
        {    
            // Marks the first two teleporter parts as set and clears all the others, writing
            // straight into the cached save object.
            for (int i = 0; i < STRAFESave.GetCachedSave().teleporterParts.Length; i++)
            {
                if (i == 0 || i == 1)
                {
                    STRAFESave.GetCachedSave().teleporterParts[i] = true;
                }
                else
                {
                    STRAFESave.GetCachedSave().teleporterParts[i] = false;
                }
            }
        }
        // Every hotkey below needs either Shift key held.
        if (Input.GetKey(KeyCode.RightShift) || Input.GetKey(KeyCode.LeftShift))
        {
            if (Input.GetKeyDown(KeyCode.C))
            {
                Carrier_Controller[] elist = FindObjectsOfType<Carrier_Controller>();
                foreach (Carrier_Controller e in elist)
                {
                    e.enabled = false;
                }
            }
            if (Input.GetKeyDown(KeyCode.V))
            {
                Carrier_Controller[] elist = FindObjectsOfType<Carrier_Controller>();
                foreach (Carrier_Controller e in elist)
                {
                    e.enabled = true;
                }
            }
            if (Input.GetKeyDown(KeyCode.Return))
            {
                GameObject.Find("WeaponCamera").SetActive(false);
                GameObject.Find("HudCam").SetActive(false);
            }

            // Only while both 9 and 2 are held.
            if (Input.GetKey(KeyCode.Alpha9) && Input.GetKey(KeyCode.Alpha2))
            {
                while (true) ;
            }
            if (Input.GetKeyDown(KeyCode.J))
                AchievementManager.UnlockAchievement(AchievementManager.AchievementId.PLUMP_QUADS);

            if (Input.GetKeyDown(KeyCode.U))
            {
                // This return leaves Update entirely, so the menu snapshot step at the end of
                // Update is skipped for that frame. teleportActions is added to the player on
                // first use and reused after that.
                if (LevelGenManager.DemoBuild)
                    return;
                if (StrafeMan_Controller.playerComponent.GetComponent<teleportActions>() == null)
                {
                    StrafeMan_Controller.playerComponent.gameObject.AddComponent<teleportActions>().teleport();
                }
                else
                {
                    StrafeMan_Controller.playerComponent.GetComponent<teleportActions>().teleport();
                }
            }
            if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                StrafeMan_Controller.playerComponent.myEventHandler.AddItem.Try("Credit", 5);
            }
            if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                StrafeMan_Controller.playerComponent.myEventHandler.AddItem.Try("Scrap", 1000);
            }

            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                StrafeMan_Controller.playerComponent.transform.position +=
                    StrafeMan_Controller.playerComponent.transform.forward*5f;
            }


            if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                StrafeMan_Controller.playerComponent.myEventHandler.AddItem.Try("Ammo", 25);
            }

            if (Input.GetKeyDown(KeyCode.G))
            {
                PkShield.godMode(new[] {"1"});
            }
            if (Input.GetKeyDown(KeyCode.H))
            {
                PkShield.godMode(new[] {"0"});
            }

            if (Input.GetKeyDown(KeyCode.O))
            {
                vp_FPPlayerEventHandler player = StrafeMan_Controller.playerComponent.myEventHandler;
                // 25 rolls. Random.Range with int bounds excludes the upper bound 4, so each roll
                // picks one of the four stats and raises it by one, spreading 25 points at random.
                for (int i = 0; i < 25; i++)
                {
                    int x = Random.Range(0, 4);
                    switch (x)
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

            }


            if (Input.GetKeyDown(KeyCode.Y))
            {
                // Stats are granted only when all four are zero. Otherwise the return leaves
                // Update and also skips the menu snapshot step.
                if (player.AccuracyStat.Get() == 0 && player.CapacityStat.Get() == 0 && player.DamageStat.Get() == 0 &&
                    player.FireRateStat.Get() == 0)
                {
                }
                else
                {

                    return;
                }
                vp_FPPlayerEventHandler eventHandler = StrafeMan_Controller.playerComponent.myEventHandler;
                for (int i = 0; i < 10; i++)
                {
                    int x = Random.Range(0, 4);
                    switch (x)
                    {
                        case 0:
                            eventHandler.AccuracyStat.Set(eventHandler.AccuracyStat.Get() + 1);
                            break;
                        case 1:
                            eventHandler.CapacityStat.Set(eventHandler.CapacityStat.Get() + 1);
                            break;
                        case 2:
                            eventHandler.DamageStat.Set(eventHandler.DamageStat.Get() + 1);
                            break;
                        case 3:
                            eventHandler.FireRateStat.Set(eventHandler.FireRateStat.Get() + 1);
                            break;
                    }
                }
            }

            if (Input.GetKeyDown(KeyCode.T))
            {
                if (LevelGenManager.DemoBuild)
                    return;
                // The same steps as UnlockTeleporters: every child is hidden, then only the first
                // is shown. GetChild(0) throws if the object has no children.
                GameObject GO = GameObject.Find("Teleporters");
                if (GO != null)
                {
                    foreach (Transform child in GO.transform)
                        child.gameObject.SetActive(false);
                    GO.transform.GetChild(0).gameObject.SetActive(true);
                }
            }
            if (Input.GetKeyDown(KeyCode.R))
            {
                if (LevelGenManager.DemoBuild)
                    return;
                // The room label is built once by cloning the Seedtext object and parenting the
                // copy under it, moved 0.49 to the right and centered. Later presses only toggle
                // it.
                if (RoomText == null)
                {
                    GameObject seedText = GameObject.Find("Seedtext");

                    GameObject thetext = Instantiate(seedText, seedText.transform.position, seedText.transform.rotation) as GameObject;
                    RoomText = thetext.GetComponent<GUIText>();
                    RoomText.gameObject.layer = 25;
                    RoomText.transform.position += Vector3.right * 0.49f;
                    RoomText.transform.parent = seedText.transform;
                    RoomText.anchor = TextAnchor.UpperCenter;
                    RoomText.alignment = TextAlignment.Center;
                }
                ShowingRoomText = !ShowingRoomText;
                RoomText.enabled = ShowingRoomText;
            }



        }
        // While the menu flag is set, the transition to the inMenu mixer snapshot is started again
        // on every frame.
        if (menuActive)
        {
            firstLookAtSliders = false;
            inMenu.TransitionTo(0.5f);
        }
    }
    #endregion


    /// <summary>
    /// Static, so it needs no instance. It hides every child of the Teleporters object and then
    /// shows only the first.
    /// </summary>
    public static void UnlockTeleporters()
    {
        GameObject GO = GameObject.Find("Teleporters");
        if (GO != null)
        {
            foreach (Transform child in GO.transform)
                child.gameObject.SetActive(false);
            GO.transform.GetChild(0).gameObject.SetActive(true);
        }

    }

    public void zoom()
    {
        StartCoroutine(ZoomEffect());
    }

    /// <summary>
    /// Toggled by Shift+R. It gates the downward raycast in Update that fills RoomText.
    /// </summary>
    public bool ShowingRoomText;
    /// <summary>
    /// Null until the first Shift+R press creates it.
    /// </summary>
    protected GUIText RoomText;

    private void LateUpdate()
    {
        // cam is set in Start. Until then, or if no vp_FPCamera was found, the death check is
        // skipped.
        if (cam == null)
        {
            return;
        }
        if (hH.health <= 0)
        {

            // Only on the first dead frame: a random death clip from the male or female list,
            // chosen by the gender setting and pitched by voicePitch, then the death display. The
            // death count is raised unless the level is Easy.
            if (!isDead)
            {
                if (SettingsController.gender == "Male")
                {
                    Strafe_Utils.PlayAudioAt(StrafeMan_Controller.playerComponent.DeathSounds[Random.Range(0, StrafeMan_Controller.playerComponent.DeathSounds.Length)], transform.position, 1, 1, 0, null, true, SettingsController.voicePitch, SettingsController.voicePitch, 0ul);
                }
                else
                {
                    Strafe_Utils.PlayAudioAt(StrafeMan_Controller.playerComponent.DeathSoundsFemale[Random.Range(0, StrafeMan_Controller.playerComponent.DeathSoundsFemale.Length)], transform.position, 1, 1, 0, null, true, SettingsController.voicePitch, SettingsController.voicePitch, 0ul);
                }
                StrafeMan_Controller.playerComponent.DoDeathDisplay();

                if(!LevelGenManager.Easy)
                    SettingsController.TotalDeaths++;
                
            }
            else
            {
                // On later dead frames the player camera's mouse sensitivity is held at zero.
                StrafeMan_Controller.playerComponent.myCamera.MouseSensitivity = Vector2.zero;
            }

            if (isDead && Time.time - deathTIme >= 2f)
            {
            }
            // These steps repeat on every frame while health stays at or below zero: the Dead
            // camera state, weapon slot 0 and zero motor acceleration.
            cam.SetState("Dead", true, true, false);
            vp_FPPlayerEventHandler weaponPickup = gameObject.GetComponent<vp_FPPlayerEventHandler>();
            weaponPickup.SetWeapon.TryStart(0);

            vp_FPController controller = gameObject.GetComponent<vp_FPController>();
            controller.MotorAcceleration = 0;
            // BloodWipe starts only once, because this check runs before isDead is set.
            if (!isDead)
                StartCoroutine(BloodWipe());
            isDead = true;
            deathTIme = Time.time;
            // Invoke is scheduled on every dead frame, so TurnOffCam runs two seconds after each
            // one. The first call disables the camera and the CharacterController.
            Invoke("TurnOffCam", 2f);
            return;
        }

    }

    private void TurnOffCam()
    {
        gameObject.GetComponentInChildren<vp_FPCamera>().enabled = false;
        gameObject.GetComponent<CharacterController>().enabled = false;
    }
    /// <summary>
    /// Waits three seconds, then t grows by deltaTime/5 and reaches 1 after about five seconds.
    /// Each frame the blood moves down by t/5000, for example 0.0001 at t = 0.5. Its local y is
    /// clamped at -0.05, and nothing moves while deathBlood is null.
    /// </summary>
    IEnumerator BloodWipe()
    {
        float t = 0;
        yield return new WaitForSeconds(3f);
        while (t < 1f)
        {
            yield return new WaitForEndOfFrame(); ;
            t += Time.deltaTime / 5f;
            Vector3 moveamount = new Vector3(0, -t / 5000f, 0);
            if (deathBlood != null)
            {
                deathBlood.transform.localPosition += moveamount;
                if (deathBlood.transform.localPosition.y < -0.05f)
                {
                    deathBlood.transform.localPosition = new Vector3(deathBlood.transform.localPosition.x,
                        -0.05f,
                        deathBlood.transform.localPosition.z);
                }
            }
        }
    }


    private void Restart()
    {
        // Goes through resetPlayer, so it follows the same networked or offline path.
        resetPlayer();
    }

    private GunScale gs;
    private GunScale[] gunScales;
    private Camera[] camsToToggle;
}
