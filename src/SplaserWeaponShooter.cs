/*
 * Adds a hold-to-charge secondary fire to a weapon that also carries a primary shooter. Each
 * frame, Update builds a charge while Secondary is held after the fire cooldown, and drains it
 * otherwise. That charge becomes a growing rotation recoil applied in pulses. TryFireSecondary
 * fires only once the charge reaches ChargeUp, then swaps in fixed second-position-spring values
 * until Update's cooldown, or holding Shoot while the primary is between shots, restores the
 * values Start saved.
 */
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

[RequireComponent(typeof(vp_FPWeapon))]
public class SplaserWeaponShooter : vp_FPWeaponShooterSecondary
{
    public AudioClip chargeSound;
    public AudioClip releaseSound;

    bool playingCharge = false;
    AudioSource chargeSource;
    AudioSource releaseSource;

    protected float CurrentCharge;
    protected float ShakeCounter;
    protected Vector3 Shake;

    public float ChargeUp = 0.7f;
    public float MaxShake = 2;

    protected float ShakeThresh = .1f;

    protected vp_FPWeapon Weapon;
    protected float OriginalSpring2Stiff;
    protected float OriginalSpring2SDamp;

    protected float SpringCoolDown = 1f;

    protected vp_Shooter Primary;
    protected float currentSpringCoolDown;

    protected override void Start()
    {
        base.Start();
        Weapon = GetComponent<vp_FPWeapon>();

        Shake = Vector3.zero;

        OriginalSpring2Stiff = Weapon.PositionSpring2Stiffness;
        OriginalSpring2SDamp = Weapon.PositionSpring2Damping;

        FindActivePrimary();

    }

    protected override void Update()
    {
        base.Update();
        
        //First if is to reset the weapon upon exiting vehicles
        if (Primary == null || !Primary.isActiveAndEnabled)
        {
            FindActivePrimary();
        }

        if (Primary.isActiveAndEnabled && Primary.NextAllowedFireTime > Time.time && Input.GetButton("Shoot"))
        {
            resetSprings();
        }

        // Charging needs RequireKeyDownToFire cleared by a fresh press further down, so keeping
        // the button held after a shot does not start a new charge.
        if (Input.GetButton("Secondary") && !RequireKeyDownToFire)
        {
            if (Time.time > m_NextAllowedFireTime)
            {
                CurrentCharge += Time.deltaTime;
                ShakeCounter += Time.deltaTime;
                if (!playingCharge)
                {
                    //Audio stuff
                    chargeSource = Strafe_Utils.PlayAudioAt(chargeSound, transform.position, 1.0f, 1.0f, 0.0f, group, false, 1.0f, 1.01f);
                    playingCharge = true;
                }
            }
        }
        else
        {
            CurrentCharge -= Time.deltaTime;
            ShakeCounter -= Time.deltaTime;
            if (playingCharge)
            {
                // The release sound plays whenever holding ends, whether or not a shot was fired.
                releaseSource = Strafe_Utils.PlayAudioAt(releaseSound, transform.position, 1.0f, 2.0f, 30.0f, group, false, 1.0f, 1.01f);
                
                chargeSource.Stop();
                playingCharge = false;
            }
        }

        if (Input.GetButtonDown("Secondary"))
        {
            RequireKeyDownToFire = false;
        }

        CurrentCharge = Mathf.Clamp(CurrentCharge, 0, float.MaxValue);
        ShakeCounter = Mathf.Clamp(ShakeCounter, 0, float.MaxValue);

        // Shake grows linearly with charge: with ChargeUp 0.7 and MaxShake 2, a charge of 0.35
        // gives (1,1,1), and Lerp caps it at (2,2,2) from full charge on.
        Shake = Vector3.Lerp(Vector3.zero, Vector3.one * MaxShake, CurrentCharge / ChargeUp);
        MotionRotationRecoil = Shake;
        // One recoil pulse fires per ShakeThresh seconds of held time; subtracting instead of
        // zeroing keeps the remainder so pulses stay evenly spaced.
        if (ShakeCounter > ShakeThresh)
        {
            ShakeCounter -= ShakeThresh;
            RotationRecoil();
        }

        currentSpringCoolDown -= Time.deltaTime;
        // Parking the countdown at -21, below the -20 bound, makes the reset run once per shot,
        // since the value only keeps falling afterwards.
        if (currentSpringCoolDown < 0f && currentSpringCoolDown > -20)
        {
            resetSprings();
            currentSpringCoolDown = -21f;
        }
    }
    
    public override void TryFireSecondary()
    {
        if (CurrentCharge < ChargeUp)
            return;
        SetSprings();
        // Needing a fresh press stops the weapon from firing again while the button stays held.
        RequireKeyDownToFire = true;
        base.TryFireSecondary();
        CurrentCharge = 0;
        currentSpringCoolDown = SpringCoolDown;
    }

    public void RotationRecoil()
    {
        // A nonzero z adds roll of random sign, sized between the dead-zone fraction of z and z
        // itself; scaling by (1,1,0) keeps only x and y from the base recoil.
        if (MotionRotationRecoil.z == 0)
        {
            m_FPSWeapon.AddForce2(Vector3.zero, MotionRotationRecoil);
        }
        else
        {
            // machine gun style roll
            m_FPSWeapon.AddForce2(Vector3.zero,
                Vector3.Scale(MotionRotationRecoil, Vector3.one + Vector3.back) +
                ((Random.value < .5f) ? Vector3.forward : Vector3.back) *
                Random.Range(MotionRotationRecoil.z * MotionRotationRecoilDeadZone, MotionRotationRecoil.z));
        }
    }

    public void FindActivePrimary()
    {
        // If several other shooters are active the last one found wins, and Primary keeps its old
        // value when none is.
        vp_Shooter[] otherShooters = gameObject.GetComponents<vp_Shooter>();
        foreach(vp_Shooter shooter in otherShooters)
        {
            if (shooter.isActiveAndEnabled && shooter != this)
            {
                Primary = shooter;
            }
        }
    }

    public void resetSprings()
    {
        Weapon.PositionSpring2Stiffness = OriginalSpring2Stiff;
        Weapon.PositionSpring2Damping = OriginalSpring2SDamp;
        Weapon.Refresh();
    }

    public void SetSprings()
    {
        // These fixed values stay in place until resetSprings puts back the ones saved in Start;
        // Refresh applies the change.
        Weapon.PositionSpring2Stiffness = 0.03f;
        Weapon.PositionSpring2Damping = 0.4f;
        Weapon.Refresh();
    }

}
