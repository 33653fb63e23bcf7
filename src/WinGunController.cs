/*
 * Runs a charge-and-fire finishing weapon. Once the static InHub flag clears, holding Shoot plays
 * the charge animation and sound while ChargeTimer drives the tube light, orb scale and lightning
 * tint. ChargeFinished, called from elsewhere, locks the charge and starts a colour heat-up. A
 * later Shoot press starts Firing. Firing locks the player, has handleDamage zero any hits, and
 * ramps a glow and a white screen fade. It then freezes enemies, fades all audio, unlocks an
 * achievement and loads the Credits scene. The static AlreadyFiring flag stops Update and refuses
 * weapon swaps from then on.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public class WinGunController : MonoBehaviour, IHandlesHealth {

	//audio stuff
	public AudioClip ChargingUp;
	public AudioClip DyingDown;
	public AudioClip LockedPowerUp;
    public AudioClip FiringSFX;
	public AudioSource LoopingSFX;
	public AudioSource LockedBeep;
    
	public GameObject ChargeLight;
	/// <summary>
	/// Static, so every instance shares it and it keeps its value across scene loads until
	/// reassigned.
	/// </summary>
	public static bool InHub = true;
    private Animator GunAnimation;

	/// <summary>
	/// Set only by ChargeFinished; this class never clears it.
	/// </summary>
	private bool ChargeComplete = false;

    public float TimeUntilWhiteHot = 6f;
	//HeatUp stuff
	private bool HeatUp = false;
	public MeshRenderer LightsMaterial;
	public MeshRenderer TubesMaterial;

	public Color WhiteHotTubes;
	public Color WhiteHotLights;

	private float HeatUpTimer = 0f;

	private Color InitialTubeColor;
	private Color InitialLightsColor;

	public GameObject ChargeOrb;
	public MeshRenderer ChargeOrbMat;
	public MeshRenderer[] LightningEffects;
	public Light TubeLight;
	private Color TubeLightColor;

	private float ChargeTimer = 0f;
	private bool Charging = false;
	private float OutOfHub = 0f;

	public AudioMixerSnapshot NormalSnap;
	public AudioMixerSnapshot WinGunSnap;

	/// <summary>
	/// Static; once true, Update returns at once and handleDamage zeroes all damage.
	/// </summary>
	public static bool AlreadyFiring;
    private bool AllowFire;

    private GlowEffect Glow;
	// Use this for initialization
	void Start () {
		// OnEnable runs before Start and may already have fetched the Animator.
		if (GunAnimation == null) {
			GunAnimation = GetComponent<Animator>();
		}
		TubeLightColor = TubeLight.color;
        GameObject cam = GameObject.Find("HudCam");
        Glow = cam.GetComponent<GlowEffect>();
    }
    void OnEnable()
    {
        // OnDisable undoes this registration and also revokes the health interest declared in
        // Firing.
        StrafeMan_Controller.playerComponent.myEventHandler.Register(this);

        // When enabled outside the hub, pushes the animator straight into its left-hub state.
        if (!InHub)
        {
            if (GunAnimation == null)
            {
                GunAnimation = GetComponent<Animator>();
            }
            GunAnimation.SetBool("LeftHub", true);
            GunAnimation.SetBool("ForceLeaveHub", true);
        }
    }
    void OnDisable()
    {
        StrafeMan_Controller.playerComponent.myEventHandler.Unregister(this);
        StrafeMan_Controller.playerComponent.hh.revokeInterest(this);
    }
    public bool CanStart_Attack()
    {
        // AllowFire turns true only when Shoot is released after the charge has completed.
        return AllowFire;
    }
    // Update is called once per frame
    void Update () {
        if (AlreadyFiring)
        {
            return;
        }
        if (HeatUp)
        {
            HeatUpTimer += Time.deltaTime;
            // With TimeUntilWhiteHot at 6, lights and tubes are halfway to white-hot after 3 s.
            // The orb below uses triple the time, so it is only a sixth of the way there at that
            // point.
            LightsMaterial.material.SetColor("_Color", Color.Lerp(InitialLightsColor, WhiteHotLights, Mathf.Clamp(HeatUpTimer/TimeUntilWhiteHot,0f,1f)));
            TubesMaterial.material.SetColor("_TintColor", Color.Lerp(InitialTubeColor, WhiteHotTubes, Mathf.Clamp(HeatUpTimer / TimeUntilWhiteHot, 0f, 1f)));
            ChargeOrbMat.material.SetColor("_TintColor", Color.Lerp(InitialTubeColor, WhiteHotTubes, Mathf.Clamp(HeatUpTimer / (TimeUntilWhiteHot*3), 0f, 1f)));
            TubeLight.color = Color.Lerp(TubeLightColor,WhiteHotLights, Mathf.Clamp(HeatUpTimer / TimeUntilWhiteHot, 0f, 1f));
		}

		if (!InHub) {
			if (!ChargeComplete && Input.GetButtonDown ("Shoot")) {
				GunAnimation.SetBool ("Charging", true);
				LoopingSFX.clip = ChargingUp;
				LoopingSFX.loop = false;
				LoopingSFX.Play ();
				Charging = true;
                ChargeTimer = 0f;

            }
			if (ChargeComplete && Input.GetButtonUp ("Shoot")) {
				AllowFire = true;
			}

			if (!ChargeComplete && Input.GetButtonUp ("Shoot")) {
				GunAnimation.SetBool ("Charging", false);
				LoopingSFX.clip = DyingDown;
				// The less charge built up, the later the dying-down clip starts. After 1 s of
				// charge it plays from 3 s; after 4 s or more it plays from 0.
				LoopingSFX.time = 4f-Mathf.Clamp(ChargeTimer,0f,4f);
				LoopingSFX.loop = false;
				LoopingSFX.Play ();
				Charging = false;
			}
			if (Charging || ChargeComplete) {
				ChargeTimer += Time.deltaTime;
			} else {
				// Drains fifteen times faster than it fills, so 3 s of charge empties in 0.2 s.
				ChargeTimer -= Time.deltaTime*15f;
				if (ChargeTimer < 0) {
					ChargeTimer = 0f;
				}
			}

			// Mathf.Lerp clamps its t, so the light stays off until 1 s of charge and reaches full
			// intensity 4 at 5 s.
			TubeLight.intensity = Mathf.Lerp (0f, 4f, (ChargeTimer - 1f) / 4f);


			// The orb grows from 2 s to 8 s of charge. It stays hidden until its scale passes
			// 0.02, just after 2 s.
			ChargeOrb.transform.localScale = Vector3.one*(Mathf.Lerp (0.01f, 1f, (ChargeTimer - 2f) / 6f));
			if (ChargeOrb.transform.localScale.x <= 0.02f) {
				ChargeOrb.SetActive (false);
			} else {
				ChargeOrb.SetActive (true);
			}
			for (int i = 0; i < LightningEffects.Length; i++) {
				// Lightning alpha rises from 0 at 3 s to 0.5 at 9 s.
				LightningEffects [i].material.SetColor ("_TintColor", new Color(.5f, .5f, .5f, Mathf.Lerp (0f, .5f, (ChargeTimer-3) / 6f)));
			}

			// AlreadyFiring then makes Update return early, so Firing is not started a second
			// time.
			if (ChargeComplete  && Input.GetButtonDown ("Shoot")) {
				StartCoroutine (Firing ());
			}
		}
		// The player must hold the WinGun in the hub for more than a second before the gun leaves
		// the hub state.
		if (InHub && StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.WinGun) {
			OutOfHub += Time.deltaTime;
			if (OutOfHub > 1f) {
				InHub = false;
				GunAnimation.SetBool ("LeftHub", true);
			}
		}
	}
    
    public void ChargeFinished()
    {
		ChargeComplete = true;
		GunAnimation.SetBool ("FullyCharged", true);
		GunAnimation.SetBool ("Charging", false);
		ChargeLight.SetActive (true);
		HeatUp = true;

		// Current colours become the starting points of the heat-up lerps in Update.
		InitialTubeColor = TubesMaterial.material.GetColor ("_TintColor");
		InitialLightsColor = LightsMaterial.material.GetColor ("_Color");

		LoopingSFX.clip = LockedPowerUp;
		LoopingSFX.loop = true;
		LoopingSFX.Play ();

		LockedBeep.Play ();
    }

    public bool CanStart_SetWeapon()
    {
        // Weapon swaps are refused while charging, charged or firing.
        if(AlreadyFiring || ChargeComplete || Charging)
        {
            return false;
        }
        return true;
    }
    IEnumerator Firing()
    {
        // Lets handleDamage see incoming hits during the sequence; OnDisable revokes this
        // interest.
        StrafeMan_Controller.playerComponent.hh.declareInterest(this, -1000000);
        AlreadyFiring = true;
		WinGunSnap.TransitionTo (.1f);
        StrafeMan_Controller.playerComponent.LockPlayer();
        StartCoroutine(ShrinkOrb());
        LoopingSFX.Stop(); 
		LockedBeep.clip = FiringSFX;
		// Muted output plays the firing sound at zero volume; otherwise it uses the settings' SFX
		// volume.
		if (AudioControllerStrafe.Mute || AudioControllerStrafe.MuteSFX) {
			LockedBeep.volume = 0f;
		} else {
			LockedBeep.volume = SettingsController.SFXVolume;
		}
		LockedBeep.Play ();
		yield return new WaitForSeconds(.1f);
        Glow.enabled = true;
        // Glow climbs 12 units per second until it reaches 3, one step per physics update.
        while (Glow.glowIntensity < 3f)
        {
            Glow.glowIntensity += Time.deltaTime * 12f;
            yield return new WaitForFixedUpdate();
        }

        Image trans = StrafeMan_Controller.playerComponent.JumpScreenTrans;
        // The white overlay fades in at one alpha unit per second while the glow keeps rising.
        while(trans.color.a < 1f)
        {
            trans.color = new Color(1f, 1f, 1f, trans.color.a + Time.deltaTime * 1f);
            Glow.glowIntensity += Time.deltaTime * 12f;
            yield return new WaitForFixedUpdate();
        }

        Enemy_Controller.Freeze();

        yield return new WaitForSeconds(1f);
        // Global listener volume falls by a third per second, so a full volume of 1 takes about 3
        // s.
        while(AudioListener.volume > 0f)
        {
            AudioListener.volume -= Time.deltaTime / 3f;
            yield return new WaitForFixedUpdate();
        }

        AchievementManager.UnlockAchievement(AchievementManager.AchievementId.ALL_STAR);

        // Restores the normal mixer snapshot before the scene change.
        NormalSnap.TransitionTo(.01f);
        SceneManager.LoadScene("Credits");
    }

    IEnumerator ShrinkOrb()
    {
        // Shrinks the orb at 30 units per second until its scale reaches 0 or below, then grows it
        // back to 5 and hides it.
        float size = ChargeOrb.transform.localScale.x;
        while(ChargeOrb.transform.localScale.x > 0f)
        {
            size -= Time.deltaTime * 30f;
            ChargeOrb.transform.localScale = Vector3.one * size;
            yield return new WaitForFixedUpdate();
        }
        while (ChargeOrb.transform.localScale.x < 5f)
        {
            size += Time.deltaTime * 30f;
            ChargeOrb.transform.localScale = Vector3.one * size;
            yield return new WaitForFixedUpdate();
        }
        ChargeOrb.SetActive(false);
    }

    public void handleDamage(ref HealthHandler.DamageInfo damageInfo)
    {
        Debug.Log("This is happening first");
        if (AlreadyFiring)
        {
            // Zeroes each hit while the firing sequence runs.
            damageInfo.Damage = 0f;
        }
    }

}
