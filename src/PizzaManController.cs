/*
 * Drives the player of a first-person pizza mini-game on top of the vp_FPController base: it runs
 * the pause menu, hunger and HUD, weapon firing and hit resolution, damage reactions and the
 * end-of-game flow. OnEnable registers a single static instance, detaches the HUD, subscribes to
 * its HealthHandler and starts the Starving coroutine, which spends bags and deals hunger damage
 * every two seconds. Update does all per-frame work but skips gameplay while Time.timeScale is 0,
 * which both the pause menu and death set. Firing in Update spends ammo and schedules Shoot after
 * a delay, and Shoot damages at most one target per shot. Lethal damage, WinGame and LoseGame all
 * end in LeaveGame, which hands control back to PeteLoader.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using PathologicalGames;

/// <summary>
/// Implements IHandlesHealth so it can be passed to HealthHandler.declareInterest in OnEnable;
/// handleDamage is the interface hook that reacts to incoming damage.
/// </summary>
public class PizzaManController : vp_FPController, IHandlesHealth
{
    /// <summary>
    /// Single live instance; OnEnable destroys any other controller that enables while this one is
    /// set, and Starving reads Bags through it.
    /// </summary>
    public static PizzaManController ThePizzaMan = null;
    [HideInInspector]
    public PizzaDialogue Dialogue;
    public vp_FPCamera myCamera;
    public HealthHandler MyHealth;
    [HideInInspector]
    public vp_FPPlayerEventHandler Events;


    [Header("Interaction Variables")]
    float buttonCheckTimer = 0f;
    bool checkForButtons = false;
    /// <summary>
    /// Interactable collider the camera is aimed at within 5 units, or null; refreshed every
    /// unpaused frame.
    /// </summary>
    public GameObject selectedButton;

    [Header("UI Variables")]
    public Transform HUD;
    public Image HungerImage;
    public Image ToppingsBar;
    public Image CheeseBar;
    public Image SauceBar;
    public Image CrustBar;
    public Text AmmoText;
    public Text HealthText;
    public Text BagsText;
    public DOTweenAnimation PizzaWipe;
    public Image GameOverScreen;
    public Sprite WinScreen;
    public Sprite LoseScreen;
    public Image DamageIndicator;
    public float DamageFadeSpeed = 2f;
    /// <summary>
    /// Time scale saved when pausing and restored on resume, so a scale other than 1 survives the
    /// pause.
    /// </summary>
    float PreviousScale = 1f;

    public Text ResumeText;
    public Text ExitText;
    public Text PausedText;
    public bool Paused = false;
    /// <summary>
    /// Highlighted pause item: 0 is Resume, 1 is Exit; Update wraps it within 0..1 while paused.
    /// </summary>
    int PauseSelection = 0;


    [Header("Stat Variables")]
    public float Hunger = 100f;
    float HungerDrainSpeed = 0.4f;
    public float SauceHungerIncrease = 1.5f;
    /// <summary>
    /// Hunger restored per bag by ConsumeRolls.
    /// </summary>
    int BagHungerFillAmount = 25;
    public float Toppings = 0;
    public float Cheese = 0;
    public float Sauce = 0;
    public float Crust = 0;
    public float Bags = 0;



    [Header("Toppings")]
    float CooldownTimer = 0f;
    /// <summary>
    /// All weapon arrays are indexed by the current weapon ID minus 1, so each needs an entry for
    /// every weapon ID above 0.
    /// </summary>
    public ImageAnimator[] Weapons = new ImageAnimator[3];
    public float[] WeaponCooldowns = new float[3];
    public int[] WeaponAmmo = new int[3];
    public float[] WeaponRange = new float[3];
    public float[] WeaponSpread = new float[3];
    public float[] WeaponShotDelay = new float[3] { .2f, .2f, .2f };
    public Transform[] WeaponAnims = new Transform[3];
    /// <summary>
    /// Ammo taken per shot; a cost below 1 lets that weapon fire with zero ammo.
    /// </summary>
    public int[] AmmoCost = new int[3] { 1, 1, 1 };
    /// <summary>
    /// Direction (+1 or -1) and 0..1 progress of the weapon bob on each axis; Update ping-pongs
    /// them while the player walks.
    /// </summary>
    int AnimXState = 1;
    int AnimYState = 1;
    float AnimXTimer = 0f;
    float AnimYTimer = 0f;
    float ResetTimer = 0f;
    Vector3 ResetPosition = Vector3.zero;

    public GameObject BulletDecal;
    List<Vector3> deb = new List<Vector3>();

    /// <summary>
    /// Set once the lighting adjuster has been told to switch, so the switch happens on the first
    /// frame the adjuster exists and never again.
    /// </summary>
    bool LightingSet = false;

    #region Audio

    public UnityEngine.Audio.AudioMixerGroup WeaponMixer;
    public UnityEngine.Audio.AudioMixerGroup PlayerMixer;
    public AudioClip[] SFX_WeaponSwitched;
    public AudioClip[] SFX_ShotgunFire;
    public AudioClip[] SFX_MachinegunFire;
    public AudioClip[] SFX_Swing;
    public AudioClip[] SFX_MiningHits;
    public AudioClip[] SFX_PlayerHit;
    public AudioClip[] SFX_PlayerDeath;
    public AudioClip[] SFX_MiningBreaks;
    public AudioClip SFX_BarrelExplosion;

    public AudioSource MusicSource;
    public AudioClip Level1Audio;
    public AudioClip Level2Audio;

    #endregion 

    [HideInInspector]
    public Camera MyMainCam;

    /// <summary>
    /// A second controller that enables while another is registered destroys itself before any base
    /// setup runs. Unparenting this object and the HUD keeps them from moving or being destroyed
    /// along with their former parents. The field of view set here is forced to 90 again at the
    /// start of every Update.
    /// </summary>
    protected override void OnEnable()
	{
        if (ThePizzaMan != null && ThePizzaMan != this)
        {
            Destroy(gameObject);
            return;
        }

        base.OnEnable();

        Dialogue = GetComponentInChildren<PizzaDialogue>();
        transform.parent = null;

        ThePizzaMan = this;
        HUD.parent = null;
        MyHealth = GetComponent<HealthHandler>();
        MyHealth.declareInterest(this, 0);
        Events = GetComponent<vp_FPPlayerEventHandler>();
        MyMainCam = GetComponentInChildren<vp_FPCamera>().mainCamera;
        MyMainCam.fieldOfView = 90f;
        // Restarted on each enable; it keeps ticking for as long as the object stays active.
        StartCoroutine(Starving());
    }

    #region Update

    /// <summary>
    /// Pause input is handled first and works at time scale 0; everything inside the timeScale
    /// check below (weapon switching and firing, interaction, hunger, HUD text and bars) is frozen
    /// while paused or after death.
    /// </summary>
    protected override void Update()
    {
        MyMainCam.fieldOfView = 90;
        base.Update();
        bool Resume = false;

        if (Paused)
        {
            if (Input.GetButtonDown("Forward/Up"))
            {
                // Up moves the highlight up and down moves it down; the checks below wrap it, so
                // down from Exit returns to Resume.
                PauseSelection--;
            }
            else if (Input.GetButtonDown("Backward/Down"))
            {
                PauseSelection++;
            }

            if (PauseSelection > 1)
            {
                PauseSelection = 0;
            }
            if(PauseSelection < 0)
            {
                PauseSelection = 1;
            }

            if (PauseSelection != 0)
            {
                ResumeText.color = Color.white;
            }
            else
            {
                // The highlighted item is tinted red-orange and the other one white.
                ResumeText.color = new Color(1f, (37 / 255f), (23 / 255f));
            }

            if (PauseSelection != 1)
            {
                ExitText.color = Color.white;
            }
            else
            {
                ExitText.color = new Color(1f, (37 / 255f), (23 / 255f));
            }

            if (Input.GetButtonDown("Submit") || Input.GetButtonDown("Jump"))
            {
                if (PauseSelection == 0)
                {
                    Resume = true;
                }
                else if (PauseSelection == 1)
                {
                    // Exit hands control back and resets the time scale to 1, which pausing had
                    // set to 0.
                    LeaveGame();
                    Time.timeScale = 1f;
                }
            }
        }

        // Runs after the menu block so Submit on Resume, Pause or Cancel all close the menu in the
        // same frame; because this is an if/else, the Pause press that closes the menu cannot
        // reopen it.
        if (Paused && (Resume || Input.GetButtonDown("Pause") || Input.GetButtonDown("Cancel")))
        {
            PauseSelection = 0;
            Time.timeScale = PreviousScale;
            Paused = false;
            ResumeText.gameObject.SetActive(false);
            ExitText.gameObject.SetActive(false);
            PausedText.gameObject.SetActive(false);
        }
        else if(!Paused && Input.GetButtonDown("Pause"))
        {
            PauseSelection = 0;
            // The current scale is saved before freezing so resuming restores it rather than
            // assuming 1.
            PreviousScale = Time.timeScale;
            Time.timeScale = 0f;
            Paused = true;
            ResumeText.gameObject.SetActive(true);
            ExitText.gameObject.SetActive(true);
            PausedText.gameObject.SetActive(true);
        }


        if (!LightingSet && LightingSceneAdjuster.TheLightingSceneAdjuster != null)
        {
            LightingSet = true;
            LightingSceneAdjuster.TheLightingSceneAdjuster.StartSwitch(LightingSceneAdjuster.TheLightingSceneAdjuster.SavingPeteRenderSettings, 0);
        }

        // The player position is broadcast as an audio aggro source every frame, paused or not.
        Strafe_Utils.applyAudioAggro(transform.position, 10f, 12f, null, "Player");

        // Fades with unscaled time so the hit flash still clears while paused or dead; at the
        // default speed of 2 a full flash clears in half a second.
        if (DamageIndicator.color.a > 0f)
        {
            DamageIndicator.color = new Color(1f, 1f, 1f, DamageIndicator.color.a - (Time.unscaledDeltaTime * DamageFadeSpeed));
        }

        if (Time.timeScale != 0f)
        {
            // Weapon ID 0 gives -1 here, which the firing and bob code treat as no weapon.
            int Wep = Events.CurrentWeaponID.Get() - 1;

            if (Input.GetKeyDown(KeyCode.Alpha1) && Wep != -1)
            {
                Events.SetWeapon.TryStart(0);
            }
            if (Input.GetKeyDown(KeyCode.Alpha2) && Wep != 0)
            {
                Events.SetWeapon.TryStart(1);
            }
            if (Input.GetKeyDown(KeyCode.Alpha3) && Wep != 1)
            {
                Events.SetWeapon.TryStart(2);
            }


            if (Input.GetAxis("Mouse ScrollWheel") > 0f) // forward
            {
                Events.SetNextWeapon.Try();
            }
            if (Input.GetAxis("Mouse ScrollWheel") < 0f) // backwards
            {
                Events.SetPrevWeapon.Try();
            }

            // Reapplied every frame with zero vertical sensitivity, so mouse look only turns
            // horizontally.
            myCamera.MouseSensitivity = new Vector2(3.5f, 0f);



            buttonCheckTimer += Time.deltaTime;
            if (buttonCheckTimer >= .2f)
            {
                // Proximity test against the Interactable layer, triggers included; only when
                // something is within 40 units do the camera casts below run.
                checkForButtons = Physics.CheckSphere(transform.position, 40f, Strafe_Utils.OnlyTheseLayers(LayerNumber.Interactable), QueryTriggerInteraction.Collide);
                buttonCheckTimer = 0f;
            }

            if (checkForButtons)
            {

                RaycastHit Hit;
                // Casts widen from 0.05 to 0.1 to 0.2 radius and stop at the first hit, so a
                // precise aim is preferred over a near miss; reach is 5 units along the view.
                bool Success = Physics.SphereCast(myCamera.transform.position, .05f, myCamera.transform.forward, out Hit, 5, Strafe_Utils.OnlyTheseLayers(LayerNumber.Interactable), QueryTriggerInteraction.Collide);

                if (!Success)
                {
                    Success = Physics.SphereCast(myCamera.transform.position, .1f, myCamera.transform.forward, out Hit, 5, Strafe_Utils.OnlyTheseLayers(LayerNumber.Interactable), QueryTriggerInteraction.Collide);
                }

                if (!Success)
                {
                    Success = Physics.SphereCast(myCamera.transform.position, .2f, myCamera.transform.forward, out Hit, 5, Strafe_Utils.OnlyTheseLayers(LayerNumber.Interactable), QueryTriggerInteraction.Collide);
                }

                if (Success)
                {
                    if (Hit.collider != null && Hit.collider.gameObject != null)
                        selectedButton = Hit.collider.gameObject;
                    else
                        selectedButton = null;
                }
                else
                {
                    selectedButton = null;
                }
            }
            else
            {
                selectedButton = null;
            }

            // Stocks raised elsewhere are brought back into 0..50 here on the next unpaused frame;
            // Hunger reaches exactly 0 through this clamp, which Starving tests for.
            Hunger -= Time.deltaTime * HungerDrainSpeed;
            Hunger = Mathf.Clamp(Hunger, 0f, 50f);
            Toppings = Mathf.Clamp(Toppings, 0f, 50f);
            Cheese = Mathf.Clamp(Cheese, 0f, 50f);
            Sauce = Mathf.Clamp(Sauce, 0f, 50f);
            Crust = Mathf.Clamp(Crust, 0f, 50f);

            HungerImage.fillAmount = Hunger / 50f;
            ToppingsBar.fillAmount = Toppings / 50f;
            CheeseBar.fillAmount = Cheese / 50f;
            SauceBar.fillAmount = Sauce / 50f;
            CrustBar.fillAmount = Crust / 50f;

            // Health as a rounded percentage; e.g. 37.4 of 50 shows 75%.
            HealthText.text = Mathf.RoundToInt(MyHealth.health / MyHealth.MaxHealth * 100f).ToString() + "%";
            BagsText.text = Mathf.RoundToInt(Bags).ToString();

            // No weapon (ID 0) shows 0 ammo.
            if (Events.CurrentWeaponID.Get() > 0)
                AmmoText.text = WeaponAmmo[Events.CurrentWeaponID.Get() - 1].ToString();
            else
                AmmoText.text = "0";

            // Firing needs a weapon, the button held, the cooldown elapsed and either ammo left or
            // a cost below 1. Ammo and cooldown are spent now, while the hit itself is resolved by
            // Shoot after WeaponShotDelay.
            if (Wep >= 0 && Input.GetButton("Shoot") && CooldownTimer <= 0f && (WeaponAmmo[Wep] > 0 || AmmoCost[Wep] < 1))
            {
                Weapons[Wep].Play = true;
                CooldownTimer = WeaponCooldowns[Wep];
                WeaponAmmo[Wep] -= AmmoCost[Wep];
                // The delegate captures this frame's Wep, but Shoot reads the weapon name again
                // when it runs, so both describe the firing weapon only if no switch happens
                // during the delay.
                vp_Timer.In(WeaponShotDelay[Wep], delegate ()
                {
                    Shoot(Wep);
                });

                // Keeps ammo from going negative when the cost exceeds what is left; e.g. ammo 1
                // with cost 3 ends at 0.
                if (WeaponAmmo[Wep] < 0)
                    WeaponAmmo[Wep] = 0;
            }
            else if (Wep >= 0 && !Weapons[Wep].Play)
            {
                if (Grounded && m_MoveVector != Vector2.zero)
                {
                    // X advances at 1.5 per second and Y at 3, so the weapon sways side to side
                    // once for every two vertical dips; each timer bounces between 0 and 1 by
                    // flipping its state at the ends.
                    AnimXTimer += (Time.deltaTime * AnimXState) * 1.5f;
                    AnimYTimer += (Time.deltaTime * 3f) * AnimYState;

                    if (AnimXTimer >= 1f && AnimXState == 1)
                    {
                        AnimXTimer = 1f;
                        AnimXState = -1;
                    }
                    if (AnimXTimer <= 0f && AnimXState == -1)
                    {
                        AnimXTimer = 0f;
                        AnimXState = 1;
                    }

                    if (AnimYTimer >= 1f && AnimYState == 1)
                    {
                        AnimYTimer = 1f;
                        AnimYState = -1;
                    }
                    if (AnimYTimer <= 0f && AnimYState == -1)
                    {
                        AnimYTimer = 0f;
                        AnimYState = 1;
                    }

                    // Timers map to an offset of up to 0.25 sideways and 0.15 downward.
                    WeaponAnims[Wep].localPosition = new Vector3(AnimXTimer * .25f, AnimYTimer * -.15f, 0f);
                    ResetPosition = WeaponAnims[Wep].localPosition;
                    ResetTimer = 0f;
                }
                else if (AnimXTimer != 0f)
                {
                    AnimXState = -1;
                    AnimYState = -1;

                    AnimXTimer += (Time.deltaTime * AnimXState) * 1.5f;
                    AnimYTimer += (Time.deltaTime * 3f) * AnimYState;

                    if (AnimXTimer <= 0f)
                    {
                        AnimXTimer = 0f;
                        AnimXState = 1;
                    }
                    if (AnimYTimer <= 0f)
                    {
                        AnimYTimer = 0f;
                        AnimYState = 1;
                    }

                    WeaponAnims[Wep].localPosition = new Vector3(AnimXTimer * .25f, AnimYTimer * -.15f, 0f);
                }
            }

            // Keeps counting down every unpaused frame, so it may be well below 0 when the next
            // shot is checked.
            CooldownTimer -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Uses scaled WaitForSeconds, so it stalls while time is frozen. Each 2-second tick first
    /// spends one bag if hunger is empty and bags remain; only if hunger is still 0 afterwards does
    /// it deal 7 Hungry damage and restart the tween on the HungerO object, so a bag in stock
    /// prevents that tick's damage.
    /// </summary>
    public IEnumerator Starving()
    {
        while (true)
        {
            yield return new WaitForSeconds(2f);
            if (Hunger == 0f && ThePizzaMan.Bags > 0f)
            {
                Bags -= 1;
                Strafe_Utils.PlayAudioAt("T_EatBag", transform.position, Volume: 100f, mixer: PlayerMixer);
                ConsumeRolls();
            }

            if (Hunger == 0f)
            {
                MyHealth.sendDamage(gameObject, MyHealth, "Hungry", 7f);
                // GameObject.Find runs on every damage tick and expects an object named HungerO
                // carrying a DOTweenAnimation.
                GameObject.Find("HungerO").GetComponent<DOTweenAnimation>().DORestart();
            }
        }
    }

    public void ConsumeRolls()
    {
        // An empty bar gains BagHungerFillAmount, so one bag brings it to 25, half of the 50 range
        // Update clamps to.
        Hunger += BagHungerFillAmount;
        Hunger = Mathf.Clamp(Hunger, 0f, 100f);
    }

    /// <summary>
    /// Track 1 selects Level1Audio; any other number selects Level2Audio. The clip loops until
    /// replaced.
    /// </summary>
    public void PlayTrack(int trackNum)
    {
        if(trackNum == 1)
        {
            MusicSource.clip = Level1Audio;
        }
        else
        {
            MusicSource.clip = Level2Audio;
        }
        MusicSource.loop = true;
        MusicSource.Play();
    }

    #endregion


    #region Abilities

    /// <summary>
    /// Plays one randomly chosen switch clip with spatialBlend 0, so it sounds the same wherever
    /// the player faces; nothing plays if the array is empty or null.
    /// </summary>
    private void OnStart_SetWeapon()
    {
        if (!SFX_WeaponSwitched.isEmptyOrNull())
        {
            AudioSource Audio = Strafe_Utils.PlayAudioAt(SFX_WeaponSwitched.GetSeededRandom(UnityEngine.Random.value), transform.position, Volume: 3f, mixer: WeaponMixer);
            Audio.spatialBlend = 0f;
        }
    }

    /// <summary>
    /// Resolves one shot after its delay: weapon sounds and shotgun pellet decals first, then a
    /// target search in a sphere sweep on layer 24, nearest to the player first. Only the first
    /// target that passes the screen, range, line-of-sight and alive checks is handled, then the
    /// method returns; if none passes, non-cutter weapons leave a decal where the view ray meets
    /// the world.
    /// </summary>
    void Shoot(int Wep)
    {
        #region HandleFX

        if (Events.CurrentWeaponName.Get() == "Shotgun")
        {
            if (!SFX_ShotgunFire.isEmptyOrNull())
            {
                AudioSource Audio = Strafe_Utils.PlayAudioAt(SFX_ShotgunFire.GetSeededRandom(UnityEngine.Random.value), transform.position, Volume: 3f, mixer: WeaponMixer);
                Audio.spatialBlend = 0f;
            }
            // Eight pellets each get integer pitch and yaw offsets; the int overload of
            // Random.Range excludes its maximum, so offsets run from -8 to 7 degrees. Pellets only
            // place decals; damage comes from the target search below.
            for (int n = 0; n < 8; n++)
            {
                RaycastHit Hit;

                float xOffset = Random.Range(-8, 8);
                float yOffset = Random.Range(-8, 8);

                Quaternion q = Quaternion.LookRotation(myCamera.mainCamera.transform.forward);
                q *= Quaternion.AngleAxis(xOffset, Vector3.right);
                q *= Quaternion.AngleAxis(yOffset, Vector3.up);
                if (Physics.Raycast(myCamera.mainCamera.transform.position, q * Vector3.forward, out Hit, WeaponRange[Wep], Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
                {
                    GameObject Decal = Instantiate(BulletDecal, Hit.point, Quaternion.identity) as GameObject;
                    // The decal faces into the surface, so moving it along its forward by -0.075
                    // with ±0.01 jitter pulls it about 0.065 to 0.085 units out toward the
                    // shooter, giving overlapping decals different depths. Parenting keeps it
                    // attached to the collider it hit.
                    Decal.transform.rotation = Quaternion.LookRotation(-Hit.normal);
                    Decal.transform.position += (Decal.transform.forward * (-.075f + Random.Range(-.01f, .01f)));
                    Decal.transform.SetParent(Hit.collider.transform, true);
                }

            }
        }

        if (Events.CurrentWeaponName.Get() == "Machinegun" && !SFX_MachinegunFire.isEmptyOrNull())
        {
            AudioSource Audio = Strafe_Utils.PlayAudioAt(SFX_MachinegunFire.GetSeededRandom(UnityEngine.Random.value), transform.position, Volume: 3f, mixer: WeaponMixer);
            Audio.spatialBlend = 0f;
        }
        if (Events.CurrentWeaponName.Get() == "PizzaCutter" && !SFX_Swing.isEmptyOrNull())
        {
            AudioSource Audio = Strafe_Utils.PlayAudioAt(SFX_Swing.GetSeededRandom(UnityEngine.Random.value), transform.position, Volume: 3f, mixer: WeaponMixer);
            Audio.spatialBlend = 0f;
        }


        #endregion

        // Radius and distance are both 25, so colliders well outside the view are collected too;
        // the screen tests below trim them.
        RaycastHit[] Hits = Physics.SphereCastAll(myCamera.mainCamera.transform.position, 25f, myCamera.mainCamera.transform.forward, 25f, Strafe_Utils.OnlyTheseLayers(24), QueryTriggerInteraction.Collide);

        // An empty sweep returns before the fallback decal, so no centre decal is placed when
        // nothing on that layer is near.
        if (Hits == null || Hits.Length <= 0)
        {
            return;
        }

        float center = myCamera.mainCamera.pixelWidth / 2f;

        // Sorted by distance from the player, nearest first, so the nearest qualifying target is
        // the one handled.
        Hits = Hits.OrderBy(x => Vector3.Distance(transform.position, x.transform.position)).ToArray();

        for (int n = 0; n < Hits.Length; n++)
        {
            var enemy = Hits[n].collider.gameObject.GetComponent<Enemy_Controller>();

            if (enemy != null)
            {
                // Every enemy examined, up to and including the one hit, is alerted, even if it
                // then fails the checks below.
                enemy.sendAudioAggro(100);
            }

            // Only the cutter can hit PizzaInteractable objects; other weapons pass over them.
            if (Events.CurrentWeaponName.Get() != "PizzaCutter" && Hits[n].collider.GetComponent<PizzaInteractable>())
            {
                continue;
            }

            Vector3 ScreenTopPos = myCamera.mainCamera.WorldToScreenPoint(Hits[n].collider.bounds.center + (Vector3.up * Hits[n].collider.bounds.extents.y));
            Vector3 ScreenMidPos = myCamera.mainCamera.WorldToScreenPoint(Hits[n].collider.bounds.center);
            Vector3 ScreenBottomPos = myCamera.mainCamera.WorldToScreenPoint(Hits[n].collider.bounds.center - (Vector3.up * Hits[n].collider.bounds.extents.y));

            Vector3 WorldTopPos = Hits[n].collider.bounds.center + (Vector3.up * Hits[n].collider.bounds.extents.y);
            Vector3 WorldMidPos = Hits[n].collider.bounds.center;
            Vector3 WorldBottomPos = Hits[n].collider.bounds.center - (Vector3.up * Hits[n].collider.bounds.extents.y);

            bool Top = true;
            bool Mid = true;
            bool Bottom = true;

            // Each sample point (top, centre, bottom of the bounds) counts if its horizontal
            // distance from screen centre, as a fraction of half the width, is within
            // WeaponSpread, it lies in front of the camera no farther than WeaponRange, and it is
            // on screen. E.g. on a 1920-wide view, x = 1200 gives 240 / 960 = 0.25, rejected by a
            // spread of 0.2.
            var Diff = Mathf.Abs(center - ScreenTopPos.x) / center;
            if (Diff > WeaponSpread[Wep] || ScreenTopPos.z <= 0 || ScreenTopPos.z > WeaponRange[Wep] || ScreenTopPos.x < 0 || ScreenTopPos.y < 0 || ScreenTopPos.x > myCamera.mainCamera.pixelWidth || ScreenTopPos.y > myCamera.mainCamera.pixelHeight)
            {
                Top = false;
            }

            Diff = Mathf.Abs(center - ScreenMidPos.x) / center;
            if (Diff > WeaponSpread[Wep] || ScreenMidPos.z <= 0 || ScreenMidPos.z > WeaponRange[Wep] || ScreenMidPos.x < 0 || ScreenMidPos.y < 0 || ScreenMidPos.x > myCamera.mainCamera.pixelWidth || ScreenMidPos.y > myCamera.mainCamera.pixelHeight)
            {
                Mid = false;

            }

            Diff = Mathf.Abs(center - ScreenBottomPos.x) / center;
            if (Diff > WeaponSpread[Wep] || ScreenBottomPos.z <= 0 || ScreenBottomPos.z > WeaponRange[Wep] || ScreenBottomPos.x < 0 || ScreenBottomPos.y < 0 || ScreenBottomPos.x > myCamera.mainCamera.pixelWidth || ScreenBottomPos.y > myCamera.mainCamera.pixelHeight)
            {
                Bottom = false;
            }

            // A target with no qualifying point is skipped.
            if (!Top && !Mid && !Bottom)
            {
                continue;
            }

            bool TopClear = true;
            bool MidClear = true;
            bool BottomClear = true;

            // Line of sight to each point is tested against World geometry, ignoring triggers.
            if (Physics.Linecast(myCamera.mainCamera.transform.position, WorldTopPos, out RaycastHit TopHit, Strafe_Utils.OnlyTheseLayers(LayerNumber.World), QueryTriggerInteraction.Ignore))
            {
                TopClear = false;
            }
            if (Physics.Linecast(myCamera.mainCamera.transform.position, WorldMidPos, out RaycastHit MidHit, Strafe_Utils.OnlyTheseLayers(LayerNumber.World), QueryTriggerInteraction.Ignore))
            {
                MidClear = false;
            }
            if (Physics.Linecast(myCamera.mainCamera.transform.position, WorldBottomPos, out RaycastHit BottomHit, Strafe_Utils.OnlyTheseLayers(LayerNumber.World), QueryTriggerInteraction.Ignore))
            {
                BottomClear = false;
            }

            // Other weapons need at least one clear line; the cutter ignores occlusion. The clear
            // line and the on-screen check need not belong to the same point, so any passing point
            // plus any clear line is enough.
            if (Events.CurrentWeaponName.Get() != "PizzaCutter" && !TopClear && !MidClear && !BottomClear)
            {
                continue;
            }

            HealthHandler TargetHealth = Hits[n].collider.GetComponent<HealthHandler>();

            // Dead targets are skipped; a target with no HealthHandler is not, and still ends the
            // shot below without taking damage.
            if (TargetHealth != null && TargetHealth.health <= 0)
            {
                continue;
            }

            // Base damage of 40 applies to any weapon name not listed; shotgun deals 50,
            // machinegun and cutter 15.
            float damage = 40f;

            if(Events.CurrentWeaponName.Get() == "Shotgun")
            {
                damage = 50f;
            }

            if(Events.CurrentWeaponName.Get() == "Machinegun")
            {
                damage = 15f;
            }

            if (Events.CurrentWeaponName.Get() == "PizzaCutter")
            {
                damage = 15f;
                if (TargetHealth != null)
                {
                    PizzaInteractable toppingDepot = TargetHealth.gameObject.GetComponent<PizzaInteractable>();
                    if (toppingDepot != null)
                    {
                        // Depot health above 1 plays a mining hit; at 1 or below the break clip is
                        // picked by the first possible topping's name.
                        if(toppingDepot.Health > 1)
                        {
                            if (!SFX_MiningHits.isEmptyOrNull())
                            {
                                AudioSource Audio = Strafe_Utils.PlayAudioAt(SFX_MiningHits.GetSeededRandom(UnityEngine.Random.value), transform.position, Volume: 3f, mixer: WeaponMixer);
                                Audio.spatialBlend = 0f;
                            }
                        }
                        else
                        {
                            // Unmatched topping names fall back to index 0; Pepperoni needs
                            // SFX_MiningBreaks to hold at least four clips.
                            int sounder = 0;
                            switch(toppingDepot.PossibleToppings[0].name)
                            {
                                case("Cheese"):
                                    sounder = 0;
                                    break;
                                case ("Dough"):
                                    sounder = 1;
                                    break;
                                case ("Sauce"):
                                    sounder = 2;
                                    break;
                                case ("Pepperoni"):
                                    sounder = 3;
                                    break;
                            }

                            if (!SFX_MiningBreaks.isEmptyOrNull())
                            {
                                AudioSource Audio = Strafe_Utils.PlayAudioAt(SFX_MiningBreaks[sounder], transform.position, Volume: 3f, mixer: WeaponMixer);
                                Audio.spatialBlend = 0f;
                            }
                        }
                    }
                }
            }

            else if (Vector3.Distance(Hits[n].transform.position, ThePizzaMan.transform.position) < 5f)
            {
                // This belongs to the else of the cutter check, so only the other weapons double
                // within 5 units of the player: a point-blank shotgun hit deals 100.
                damage *= 2;
            }

            if(TargetHealth != null)
            {
                TargetHealth.sendDamage(gameObject, TargetHealth, Events.CurrentWeaponName.Get(), damage);
            }


            // Returning here limits each shot to one handled target.
            return;

        }

        // A cutter swing that handled no target leaves no decal.
        if(Events.CurrentWeaponName.Get() == "PizzaCutter")
        {
            return;
        }


        RaycastHit Hit2;
        // Fallback decal where the straight view ray meets World geometry within range; for the
        // shotgun it adds to the pellet decals.
        if (Physics.Raycast(myCamera.mainCamera.transform.position, myCamera.mainCamera.transform.forward, out Hit2, WeaponRange[Wep], Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
        {
            GameObject Decal = Instantiate(BulletDecal, Hit2.point, Quaternion.identity) as GameObject;
            Decal.transform.SetParent(Hit2.collider.transform, true);
            Decal.transform.rotation = Quaternion.LookRotation(-Hit2.normal);
            Decal.transform.position += (Decal.transform.forward * (-.075f + Random.Range(-.01f, .01f)));
        }
    }

    /// <summary>
    /// Ignores hits once health is 0 and hits of zero or negative damage. Any other hit flashes the
    /// damage indicator to full alpha, which Update then fades.
    /// </summary>
    public void handleDamage(ref HealthHandler.DamageInfo damageInfo)
    {
        if (MyHealth.health <= 0)
        {
            return;
        }
        if (damageInfo.Damage <= 0)
        {
            return;
        }

        DamageIndicator.color = new Color(1f, 1f, 1f, 1f);

        // On a lethal hit health is set to 0, the ref damage zeroed, time frozen, and the wipe,
        // game-over screen and a 5-second exit started. The health text is refreshed here because
        // Update skips its HUD refresh while time is 0.
        if (MyHealth.health - damageInfo.Damage <= 0)
        {
            if (!SFX_PlayerDeath.isEmptyOrNull())
            {
                AudioSource Audio = Strafe_Utils.PlayAudioAt(SFX_PlayerDeath.GetSeededRandom(UnityEngine.Random.value), transform.position, Volume: 3f, mixer: PlayerMixer);
                Audio.spatialBlend = 0f;
            }
            MyHealth.health = 0f;
            damageInfo.Damage = 0f;
            Time.timeScale = 0f;
            PizzaWipe.DOPlay();
            StartCoroutine(GameOver());
            // UnScaledTimer counts unscaled time, so it still fires while Time.timeScale is 0.
            StartCoroutine(UnScaledTimer(5f, delegate {
                LeaveGame();
            }));
            HealthText.text = Mathf.RoundToInt(MyHealth.health / MyHealth.MaxHealth * 100f).ToString() + "%";
        }
        else
        {
            if (!SFX_PlayerHit.isEmptyOrNull())
            {
                AudioSource Audio = Strafe_Utils.PlayAudioAt(SFX_PlayerHit.GetSeededRandom(UnityEngine.Random.value), transform.position, Volume: 3f, mixer: PlayerMixer);
                Audio.spatialBlend = 0f;
            }
        }
    }

    /// <summary>
    /// Adds unscaled delta once per end of frame and calls Func once the total reaches time; e.g. 5
    /// seconds at 60 fps take about 300 frames.
    /// </summary>
    IEnumerator UnScaledTimer(float time, vp_Timer.Callback Func)
    {
        float timer = 0f;
        while(timer < time)
        {
            timer += Time.unscaledDeltaTime;
            yield return new WaitForEndOfFrame();
        }
        Func();
    }

    /// <summary>
    /// Shows the win sprite and jingle, records the win in LevelGenManager.WonWeltelix and leaves
    /// after 5 seconds through vp_Timer; time is not frozen here, unlike on death.
    /// </summary>
    public void WinGame()
    {
        GameOverScreen.sprite = WinScreen;
        AudioSource Audio = Strafe_Utils.PlayAudioAt("T_WinJingle", transform.position, Volume: 100f, mixer: PlayerMixer);
        Audio.spatialBlend = 0f;
        // A start value of 1000 makes GameOver reveal the screen on its first step instead of
        // waiting for the wipe, unless the wipe lasts 4000 seconds or more.
        StartCoroutine(GameOver(1000f));
        LevelGenManager.WonWeltelix = true;
        vp_Timer.In(5f, delegate {
            LeaveGame();
        });
    }
    /// <summary>
    /// Same flow as WinGame with the lose sprite and jingle, and without recording a win.
    /// </summary>
    public void LoseGame()
    {
        GameOverScreen.sprite = LoseScreen;
        AudioSource Audio = Strafe_Utils.PlayAudioAt("T_LoseJingle", transform.position, Volume: 100f, mixer: PlayerMixer);
        Audio.spatialBlend = 0f;
        StartCoroutine(GameOver(1000f));
        vp_Timer.In(5f, delegate {
            LeaveGame();
        });
    }

    /// <summary>
    /// Waits a quarter of the wipe duration in unscaled time, then makes the game-over image fully
    /// opaque; e.g. a 2-second wipe reveals it after 0.5 seconds. Whichever sprite was assigned
    /// last is the one shown.
    /// </summary>
    IEnumerator GameOver(float startTimer = 0)
    {
        float timer = startTimer;
        while (true)
        {
            timer += Time.unscaledDeltaTime;
            if (timer >= (PizzaWipe.duration / 4f))
                break;
            yield return new WaitForEndOfFrame();
        }
        GameOverScreen.color = new Color(1f, 1f, 1f, 1f);
    }

    /// <summary>
    /// Every exit path (menu, death, win, loss) ends here.
    /// </summary>
    void LeaveGame()
    {
        Debug.Log("Leaving Mini-game");
        PeteLoader.TheLoader.FinishPete();
    }


    #endregion

    /// <summary>
    /// Static references on PizzaExitController are cleared whenever the player is disabled.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();
        PizzaExitController.FirstRoom = null;
        PizzaExitController.FirstExit = null;
    }

    /// <summary>
    /// UI hooks for the pause menu; the value chooses which item Update tints and which one Submit
    /// or Jump triggers.
    /// </summary>
    public void SelectResume()
    {
        PauseSelection = 0;
    }

    public void DeselectResume()
    {
        PauseSelection = -1;
    }
    public void SelectExit()
    {
        PauseSelection = 1;
    }

    public void DeselectExit()
    {
        PauseSelection = -1;
    }
}
