/*
 * Extends the strafing machine gun with a spin-up mechanic. Holding Shoot with ammo left builds a
 * warm timer, and releasing it cools the timer twice as fast. Each Update maps that timer to a 0–1
 * factor that sets ProjectileFiringRate and ProjectileSpread before the base Update runs. TryFire
 * refuses shots until the timer passes WarmUP, and wind-up and wind-down clips play on press and
 * release. Bloom here drives only crosshair size, recoil shake and muzzle smoke, since the
 * FixedUpdate override does not copy bloom into ProjectileSpread.
 */
using UnityEngine;

public class HeavyMachineGun : StrafeMachineGunShooter {

    public float WarmUP = .5f;
    protected float currentWarm = 0f;
    public float TimeToFullWarm = 2f;

    public AudioClip windUp;
    public AudioClip windDown;

    private AudioSource windUpSource;
    private AudioSource windDownSource;
    private bool windupPlaying = false;

    public float maxFireSpeed;
    protected float startFireSpeed;
    protected float currentFireSpeed;

    public float maxSpread;
    protected float startSpread;
    protected float currentSpread;

    protected override void  Start()
    {
        base.Start();
        // These snapshots are the cold end of both interpolations, so they must be read before
        // Update starts overwriting the live values.
        startFireSpeed = ProjectileFiringRate;
        startSpread = ProjectileSpread;
        // Replaces the bloom range set by base.Start; the clamps in increaseBloom and
        // decreaseBloom keep bloom_Current between 3 and 10 from its next change on.
        bloom_Max = 10;
        bloom_Default = 3;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        Refresh();
    }

    protected override void Update()
    {
        if (Input.GetButton("Shoot") && getAmmo() > 0)
        {
            currentWarm += Time.deltaTime;
            // The factor reduces to (currentWarm - WarmUP) / (TimeToFullWarm - WarmUP), which
            // Mathf.Lerp clamps to 0–1: with 0.5 and 2, a warm of 1.25 gives 0.5, and any warm at
            // or below 0.5 keeps the starting rate.
            currentFireSpeed = Mathf.Lerp(startFireSpeed, maxFireSpeed, 1 - ((TimeToFullWarm - WarmUP) - (currentWarm - WarmUP)) / (TimeToFullWarm - WarmUP));
            ProjectileFiringRate = currentFireSpeed;

            // The flag starts the wind-up clip once per press instead of every frame.
            if (!windupPlaying)
            {
                windUpSource = Strafe_Utils.PlayAudioAt(windUp, transform.position, 1, 10, 0, group);
                windupPlaying = true;
            }
        }
        else
        {
            // Cooling runs at double speed, so two seconds of full warm drain in one second of
            // release.
            currentWarm -= Time.deltaTime * 2;
            if (windupPlaying)
            {
                windUpSource.Stop();
                windDownSource = Strafe_Utils.PlayAudioAt(windDown, transform.position, 1, 10, 0, group);
                windupPlaying = false;
            }
        }
        currentWarm = Mathf.Clamp(currentWarm, 0, TimeToFullWarm);
        // Spread uses the same factor as fire rate, but it is updated in both branches, so it also
        // shrinks while cooling.
        currentSpread = Mathf.Lerp(startSpread, maxSpread, 1 - ((TimeToFullWarm - WarmUP) - (currentWarm - WarmUP)) / (TimeToFullWarm - WarmUP));
        ProjectileSpread = currentSpread;
        base.Update();
    }

    public override void TryFire()
    {
        // For the first WarmUP seconds of holding, the gun only spins up and fires nothing.
        if (currentWarm < WarmUP)
        {
            return;
        }
        base.TryFire();
    }

    public override void DryFire()
    {
        base.DryFire();
    }

    protected override void increaseBloom()
    {
        // Adds the full increment, where the base adds only half.
        bloom_Current += bloomIncrement;
        bloom_Current = Mathf.Clamp(bloom_Current, bloom_Default, bloom_Max);
        shake += new Vector3(bloomIncrement / 3, bloomIncrement / 3, bloomIncrement / 3);
        shake.x = Mathf.Clamp(shake.x, 0, 3f);
        shake.y = Mathf.Clamp(shake.y, 0, 3f);
        shake.z = Mathf.Clamp(shake.z, 0, 1.5f);
        MotionRotationRecoil = shake;
        // With bloom_Max at 10, smoke appears once bloom exceeds 5, and only while no smoke object
        // exists.
        if (bloom_Current / bloom_Max > 0.5f && smoke == null)
        {
            smoke = Instantiate(Resources.Load("Weapons/GunSmoke")) as GameObject;
            smoke.layer = 31;
            GameObject muzzle = GameObject.Find("muzzle");
            smoke.transform.parent = muzzle.transform;
            smoke.transform.localPosition = Vector3.zero;
            // After snapping to the muzzle, the smoke is pushed 0.3 units along the gun's forward.
            smoke.transform.position += transform.forward * .3f;
        }
    }

    void endSmoke()
    {
        if (smoke != null && smoke.GetComponent<GunSmokeSharp>() != null)
        {
            smoke.GetComponent<GunSmokeSharp>().done = true;
            // Once destroyed, Unity's null check on the smoke reference is true again, so
            // increaseBloom can spawn a new one.
            Destroy(smoke, 2);
        }
    }

    protected override void PlayFireSound()
    {
        if (SoundFireMultiple != null && SoundFireMultiple.Length > 0)
        {
            // A non-empty SoundFireMultiple replaces SoundFire with a random pick before each
            // shot.
            SoundFire = SoundFireMultiple[Random.Range(0, SoundFireMultiple.Length)];
        }

        if (Audio == null || SoundFire == null)
        {
            return;
        }

        Audio.pitch = Random.Range(SoundFirePitch.x, SoundFirePitch.y) * Time.timeScale;
        Audio.clip = SoundFire;

        // Any gender setting other than "Male" swaps in the female clip at the voice pitch,
        // replacing the random pitch.
        if (SoundFireFemale != null && SettingsController.gender != "Male")
        {
            Audio.clip = SoundFireFemale;
            Audio.pitch = SettingsController.voicePitch * Time.timeScale;
        }

        // A spatialBlend of 0 plays the shot as 2D sound, independent of listener position.
        Audio.spatialBlend = 0;
        Audio.spread = 180;
        Audio.Play();
    }

    protected override void decreaseBloom()
    {
        bloom_Current -= bloomDecrement;
        bloom_Current = Mathf.Clamp(bloom_Current, bloom_Default, bloom_Max);
        shake -= new Vector3(bloomDecrement / 3, bloomDecrement / 3, bloomDecrement / 3);
        shake.x = Mathf.Clamp(shake.x, 0, 3f);
        shake.y = Mathf.Clamp(shake.y, 0, 3f);
        shake.z = Mathf.Clamp(shake.z, 0, 1.5f);
        MotionRotationRecoil = shake;
        if (smoke != null)
        {
            // IsInvoking with no arguments checks for any pending Invoke on this component, so
            // only one endSmoke is scheduled at a time.
            if (!IsInvoking())
            {
                // Smoke lasts longer the further bloom sits above half of max: bloom 8 of 10 gives
                // (0.8 - 0.5) × 5 = 1.5 seconds, while bloom 3 gives -1, which is clamped up to
                // 0.3.
                float life = bloom_Current / bloom_Max - 0.5f;
                life *= 5;
                life = Mathf.Clamp(life, smokeLastMinMax.x, smokeLastMinMax.y);
                Invoke("endSmoke", life);
            }
        }
    }

    protected override void FixedUpdate()
    {
        // Unlike the base, this does not write bloom into ProjectileSpread, because Update sets
        // spread from the warm factor.
        if (Time.time - m_LastFireTime > ProjectileFiringRate)
        {
            decreaseBloom();
        }
    }

}
