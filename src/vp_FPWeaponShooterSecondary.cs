using UnityEngine;
using StrafeMan;

[RequireComponent(typeof(vp_FPWeapon))]
public class vp_FPWeaponShooterSecondary : vp_Shooter
{
    // references
    protected vp_FPWeapon m_FPSWeapon = null;           // the FPS Weapon component (to access the weapon views)
    protected vp_FPCamera m_FPSCamera = null;			// the FPS Camera component (to access the spring instances)
    protected float m_LastFireTime = 0.0f;              // timestamp for regulating fire cadence
    public float ProjectileTapFiringRate = 0.1f;

    public float MotionRecoilDelay = 0.0f;		// delay from the time of impact to motion recoil (seconds)
    public Vector3 MotionPositionRecoil = new Vector3(0.0f, 0.0f, -0.035f);    // view position recoil (x = sideways, y = up, z = backward)
    public Vector3 MotionRotationRecoil = new Vector3(-10.0f, 0.0f, 0.0f);     // view rotation recoil angular velocity (x = tilt, y = pan, z = roll)
    public float MotionRotationRecoilDeadZone = 0.5f;

    // when firing with these settings, the weapon will rise slightly upward,
    // cough back, and instantly recover to the original transform

    public float MotionPositionReset = 0.5f;		// how fast the weapon resets its position after fire
    public float MotionRotationReset = 0.5f;		// how fast the weapon resets its rotation after fire
    public float MotionPositionPause = 1.0f;		// fire position spring pause time (seconds)
    public float MotionRotationPause = 1.0f;		// fire rotation spring pause time (seconds)
    public float MotionDryFireRecoil = -0.1f;
    public AnimationClip AnimationFire = null;		// reference to an animation on the weapon model

    // ammo
    public AudioClip SoundDryFire = null;          // the sound of firing when ammo is depleted
    public int AmmoUse = 1;                        //How much ammo this weapon expends
    public string customAnimationTrigger = "NONE";

    public AudioClip betweenShots = null;        // The sound to be played BETWEEN shots
    public float betweenShotsVolume = 1.0f; // Volume of the sound between shots

    public UnityEngine.Audio.AudioMixerGroup group;

    public float delayBetweenShots = 0.0f;          // The time (in seconds) between when a shot is first fired and when it's second (or burst) shot begins firing
    public bool DebugGunDuchess = false;            // Should the gun print debug messages when we wanna?

    public bool RequireKeyDownToFire = true;

    public bool UsesAmmoPerUpgrade = false;
    public bool EffectsCooldownPerUpgrade = false;
    public bool EffectsDamagePerUpgrade = false;
    public bool EffectDurationPerUpgrade = false;

    protected vp_FPPlayerEventHandler m_Player = null;
    protected vp_FPPlayerEventHandler Player
    {
        get
        {
            // The cast is done once and cached; while EventHandler is null this returns null and
            // retries on the next access.
            if ((m_Player == null) && (EventHandler != null))
                m_Player = (vp_FPPlayerEventHandler)EventHandler;
            return m_Player;
        }
    }

    /// <summary>
    /// These four tables are indexed by the player's SecondaryUpgrades count, so that count must
    /// stay below each array's length (4 by default) or the lookup throws.
    /// </summary>
    public int[] AmmoUsePerUpgrade = new int[4];
    public float[] CoolDownPerUpgrade = new float[4];
	public float[] DamagePerUpgradeMultiplier = new float[4];
    public float[] DurationMultiplier = new float[4];
    public ScreenShakeParams ScreenShakeSettings;
    
    // ------------------------------------------------------------------------------------
    // initialization
    // ------------------------------------------------------------------------------------
    protected override void Awake()
    {
        base.Awake();

        // get a reference to the player camera
        // NOTE: this grabs the first inactive instance of 'vp_FPCamera' in the player's
        // hierarchy. formerly this used 'vp_FPCamera' directly in the FPWeapon code,
        // but this caused trouble since the component is disabled until the player is
        // born, meaning 'weapon.GetComponentInChildren<vp_FPCamera>' would fail on Awake()
        m_FPSCamera = transform.root.GetComponentInChildren<vp_FPCamera>();

        // make the clock origin transform the camera transform
        m_OperatorTransform = m_FPSCamera.transform;

        // Starting the clock at the current time leaves the first shot available at once.
        m_NextAllowedFireTime = Time.time;

        // Keeps the spawn delay at least 0.1 s shorter than ProjectileFiringRate, e.g. a firing
        // rate of 0.5 caps the delay at 0.4.
        ProjectileSpawnDelay = Mathf.Min(ProjectileSpawnDelay, ProjectileFiringRate - 0.1f);
    }

    protected override void SpawnProjectiles()
    {
        //Adding in a projectile scale mechanism so I can power up my bullets however much I want (in addition to damage)
        for(int i = 0; i < ProjectileCount; i++)
        {
            if (ProjectilePrefab != null)
            {
                GameObject temp = null;
                temp = (GameObject)vp_Utility.Instantiate(ProjectilePrefab, m_OperatorTransform.position, m_OperatorTransform.rotation);
                temp.transform.localScale = new Vector3(ProjectileScale, ProjectileScale, ProjectileScale);
                temp.transform.Rotate(0, 0, UnityEngine.Random.Range(0, 0));
                // Yaw spread is uniform in degrees around local Y, e.g. a spread of 5 gives
                // anywhere from -5 to 5.
                temp.transform.Rotate(0, UnityEngine.Random.Range(-ProjectileSpread, ProjectileSpread), 0);

                ISecondaryDamageUpgrades upgrades = null;
                // The upgrade component is fetched only when a damage or duration effect is
                // enabled.
                if (EffectsDamagePerUpgrade || EffectDurationPerUpgrade)
                    upgrades = temp.GetComponent<ISecondaryDamageUpgrades>();

                if (EffectsDamagePerUpgrade)
                {
                    if (upgrades != null)
                        upgrades.MultiplyDamage(DamagePerUpgradeMultiplier[StrafeMan_Controller.playerComponent.SecondaryUpgrades]);
                    else
                        Debug.LogError("No Upgrader Available");
                    if (DebugGunDuchess)
                        Debug.Log("Damager Multiplier " + DamagePerUpgradeMultiplier[StrafeMan_Controller.playerComponent.SecondaryUpgrades]);
                }
                // Unlike damage, a missing upgrader is not logged here and the duration step is
                // simply skipped.
                if (EffectDurationPerUpgrade)
                {
                    if (upgrades != null)
                        upgrades.MultiplyDuration(DurationMultiplier[StrafeMan_Controller.playerComponent.SecondaryUpgrades]);
                    if (DebugGunDuchess)
                        Debug.Log("Duration " + DurationMultiplier[StrafeMan_Controller.playerComponent.SecondaryUpgrades]);
                }
            }
        }
    }
    protected override void Start()
    {
        base.Start();
        
        // A zero firing rate with a fire clip takes the clip length as cadence, e.g. a 0.8 s clip
        // allows one shot per 0.8 s.
        if (ProjectileFiringRate == 0.0f && AnimationFire != null)
        {
            ProjectileFiringRate = AnimationFire.length;
        }

        // get reference *after* awake, as FPSCamera component may also be awakening
        m_FPSWeapon = transform.GetComponent<vp_FPWeapon>();

        // if firing rate is zero (fully automatic), use animation length instead
        if (ProjectileFiringRate == 0.0f && AnimationFire != null)
            ProjectileFiringRate = AnimationFire.length;

        // Invoke resolves by name, so the string must match a method on this class or its base.
        Invoke("Refresh", 0.1f);
    }
    protected override void Update()
    {
        base.Update(); // keeps running the base class update function

        // With RequireKeyDownToFire, holding the attack fires only on the frame "Secondary" goes
        // down, so a held button does not repeat.
        if (Player.Attack2.Active && RequireKeyDownToFire)
        {
            if (!Input.GetButtonDown("Secondary"))
                return;
        }

        if (Player.Attack2.Active)
        {
            TryFireSecondary();
        }
    }

    // ------------------------------------------------------------------------------------
    // 'TryFire' tries to fire. in case there is ammo, it calls the 'Fire' function (below)
    // ------------------------------------------------------------------------------------
    public override void TryFireSecondary()
    {
        //note: caution, reloading has to be available for some time after ammo is depleted
        // for fire cancel to work in OnStop_Attack, so don't use an element of hard-cut
        // of the sort 'Time.time < m_NextAllowedFireTime + Delay - 0.1f'
        if (Time.time < m_NextAllowedFireTime)
            return;

        if (Player.SetWeapon.Active) // pending weapon switch
            return;

        if (!m_FPSWeapon.Wielded)
            return;

        // Only these three weapon names take the upgrade cost; other weapons keep the AmmoUse set
        // on the component. The assignment persists on the field between shots.
        string weapon = StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeaponName.Get();
        if(weapon == "StrafeRailgun" || weapon == "StrafeShotgun" || weapon == "StrafeMachineGun")
        {
            AmmoUse = StrafeMan_Controller.playerComponent.SecondaryCost(); // Gets the ammo based on upgrades
            
            // The per-upgrade table, when enabled, overrides the cost from SecondaryCost.
            if(UsesAmmoPerUpgrade)
            { AmmoUse = AmmoUsePerUpgrade[StrafeMan_Controller.playerComponent.SecondaryUpgrades]; if(DebugGunDuchess) Debug.Log("Ammo Used " + AmmoUse); }
        }

        // A shot needs at least AmmoUse rounds, e.g. 3 left with AmmoUse 5 dry-fires; an empty
        // weapon dry-fires even when AmmoUse is 0.
        if (Player.CurrentWeaponAmmoCount.Get() == 0 || Player.CurrentWeaponAmmoCount.Get() < AmmoUse)
        {
            // we're out of ammo. abort and play 'dry fire sound'
            DryFire();
            return;
        }

        // SuccessFire is started and stopped in the same call, so listeners see a single pulse per
        // successful shot.
        Player.SuccessFire.Start(0.0f);

        // The between-shot sound is scheduled delayBetweenShots seconds after this shot,
        // independent of the fire itself.
        Invoke("playBetweenSound", delayBetweenShots); // Plays inBetween sound

        Player.SuccessFire.Stop(0.0f);

        FireSecondary();
    }

    private void playBetweenSound()
    {
        if(betweenShots != null)
        {
            AudioSource mySource = Strafe_Utils.PlayAudioAt(betweenShots, transform.position, betweenShotsVolume, 1f, 0f, group, true, 1f, 1.01f, 0ul);
            // Parenting keeps the 3D source moving with the weapon; this assumes PlayAudioAt
            // returns a source.
            mySource.transform.parent = transform; //To make sure we follow the player with the sound for 3D effects
        }
    }

    // ------------------------------------------------------------------------------------
    // 'Fire' immediately fires, *ignoring* the firing cadence. this is returned by 
    // the base 'TryFire' in case there is ammo in the magazine
    // ------------------------------------------------------------------------------------
    protected override void Fire()
    {

    }

    /// <summary>
    /// When reached through TryFireSecondary, the ammo check above keeps the count from going below
    /// zero.
    /// </summary>
    protected override void FireSecondary()
    {
        // reduce ammo for current weapon
        Player.CurrentWeaponAmmoCount.Set(Player.CurrentWeaponAmmoCount.Get() - (AmmoUse));

        // record fire time
        m_LastFireTime = Time.time;

        // fire weapon (fire animation, etc)
        if (customAnimationTrigger != "NONE")
        {
            m_FPSWeapon.WeaponModel.GetComponent<Animator>().SetTrigger(customAnimationTrigger);
        }
        else
        if (AnimationFire != null)
        {
            // Rewinding and sampling snaps the model to the clip's first frame, so a shot fired
            // while the clip is still playing restarts it from the start.
            m_FPSWeapon.WeaponModel.GetComponent<Animation>()[AnimationFire.name].time = 0.0f;
            m_FPSWeapon.WeaponModel.GetComponent<Animation>().Sample();
            m_FPSWeapon.WeaponModel.GetComponent<Animation>().Play(AnimationFire.name);
        }
        // if hit impact effect delay is zero, callback next line of code to add recoil now

        if (MotionRecoilDelay == 0.0f)
        {
            ApplyRecoil();
        }
        // otherwise set a timer to make the motion recoil in the future
        else
        {
            vp_Timer.In(MotionRecoilDelay, ApplyRecoil);
        }

        // Screen shake runs only when the settings carry a target.
        if (ScreenShakeSettings.Target != null)
        {
            StrafeMan_Controller.playerComponent.SecondaryScreenShake.LoadSettings(ScreenShakeSettings);
            StrafeMan_Controller.playerComponent.SecondaryScreenShake.StartShake();
        }

        // The base call runs last, after ammo has been deducted and the fire time recorded.
        base.FireSecondary();
    }
    
    
    
    // ------------------------------------------------------------------------------------
    // 'ApplyRecoil' adds a bit of punch and dynamic realism to the weapon firing
    // ------------------------------------------------------------------------------------
    protected virtual void ApplyRecoil()
    {
        // reset the spring before the next fire
        // note that in case the springs are still tweening from the previous fire, it is 
        // important to reset before adding new forces, since the new impact force may otherwise
        // get swallowed by the short paused state of the tweener
        m_FPSWeapon.ResetSprings(MotionPositionReset,
                                MotionRotationReset,
                                MotionPositionPause,
                                MotionRotationPause);

		
		// With zero roll the recoil is applied as set. Otherwise Vector3.one + Vector3.back is
		// (1,1,0), which clears z, and z is replaced by a random-signed roll between z * dead zone
		// and z. For example, z = 4 and a dead zone of 0.5 give a roll of ±2 to ±4.
		if(MotionRotationRecoil.z == 0f)
        m_FPSWeapon.AddForce2(MotionPositionRecoil, MotionRotationRecoil);
		else
		m_FPSWeapon.AddForce2(MotionPositionRecoil, Vector3.Scale(MotionRotationRecoil, Vector3.one + Vector3.back) + (Random.value < .5f ? Vector3.forward : Vector3.back) * Random.Range(MotionRotationRecoil.z * MotionRotationRecoilDeadZone, MotionRotationRecoil.z));
    }
    

	
    public virtual void DryFire()
    {
        // don't update again until the weapon cadence (fire rate) goes ready
        m_LastFireTime = Time.time;

        // The dry-fire kick is the normal recoil scaled by MotionDryFireRecoil. The default -0.1
        // turns (0,0,-0.035) into (0,0,0.0035) and (-10,0,0) into (1,0,0).
        m_FPSWeapon.AddForce2(MotionPositionRecoil * MotionDryFireRecoil, MotionRotationRecoil * MotionDryFireRecoil);

        // if audio source is not null, pitch by time scale
        // and play gameobject
        if (Audio != null)
        {
            Audio.pitch = Time.timeScale;
            Audio.PlayOneShot(SoundDryFire);
            // The one-second lockout applies only when an Audio source exists; the reload below is
            // attempted either way.
            DisableFiring(1.0f);
        }
        // The reload is attempted half a second after the dry fire.
        vp_Timer.In(.5f, delegate ()
        {
            StrafeMan_Controller.playerComponent.myEventHandler.Reload.TryStart(true);
        });
    }

    // ------------------------------------------------------------------------------------
    // 'OnStop_Attack2' is called every time the player releases the fire button. if the fire/cooldown cadence is set to
    // zero (fully automatic weapon), this function immediately lets you fire again,
    // otherwise it just cancels any delay between shots so you may fire again immediately.
    // this means that you can only achieve a faster cadence by pulling the trigger
    // faster, up to the ProjectileFiringRate setting
    // ------------------------------------------------------------------------------------
    protected virtual void OnStop_Attack2()
    {
        if (ProjectileFiringRate == 0.0f)
        {
            // if ProjectileFiringRate has been set to zero, then this is a fully automatic
            // weapon. in this case, noop player input, enabling fire every frame instead.
            EnableFiring();
        }
        else
        {
            // in any other case, take any pending delay off the timer
            // making it possible to circumvent any cadence delay by
            // keeping the button pressed instead of pulling the trigger
            // repeatedly (which is the same behaviour seen in games
            // like Quake)
            DisableFiring(ProjectileTapFiringRate - (Time.time - m_LastFireTime));
        }
    }

    public float getNextAllowedFireTime()
    {
        return m_NextAllowedFireTime;
    }
}
