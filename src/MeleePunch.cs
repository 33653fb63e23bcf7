/*
 * Turns the weapon shooter into a three-punch combo that cycles Right, Left, UpperCut, each
 * started by an animator trigger. Fire picks the next punch from LastHit and tells
 * MeleePunchDamager whether it is an uppercut. It then starts two coroutines: one resets the combo
 * after a pause, the other plays a whiff once the trigger is consumed. TryFire lets a punch
 * through only on a fresh press, after the damager's start-attack callback has reopened input,
 * once the cooldown is over, and only while the weapon is wielded and not switching. The crosshair
 * object is created on enable and destroyed on disable.
 */
using UnityEngine;
using System.Collections;

public class MeleePunch : vp_FPWeaponShooter
{
    [SerializeField]
    public GameObject CrossHair;
    /// <summary>
    /// x and y are viewport coordinates and z is a distance from the camera, as
    /// ViewportToWorldPoint reads them.
    /// </summary>
    [SerializeField]
    public Vector3 CrossHair_ScreenPos = new Vector3(0.506f, 0.5f, 0.2f);

    [SerializeField]
    public GameObject VisibleCrosshair;
    [SerializeField]
    public Vector2 CrosshairScale;

    protected float startingRotation;

    protected Animator meleeAnimator;
    protected MeleePunchDamager meleeDamager;

    private float nextAllowedMeleeTime = 0.0f;
    private bool fireButtonHeldDown = false;

    /// <summary>
    /// Each punch closes this; it reopens through the damager's start-attack callback or when the
    /// combo reset times out.
    /// </summary>
    private bool inputFrameAvailable = true;

    private void OnStartAttack()
    {
        inputFrameAvailable = true;
        // Each punch that starts is counted as a shot in the level's stats.
        StrafeMan_Controller.playerComponent.myEventHandler.BulletsShotThisLevel.Set(StrafeMan_Controller.playerComponent.myEventHandler.BulletsShotThisLevel.Get() + 1);
    }

    private enum LastHitType
    {
        Right,
        Left,
        UpperCut
    }
    /// <summary>
    /// Starting at UpperCut makes the first punch of a combo a Right.
    /// </summary>
    private LastHitType LastHit = LastHitType.UpperCut;

    protected override void Start()
    {
        base.Start();

        // Recoil mirrors this value from punch to punch, so it is captured once from the inspector
        // setting.
        startingRotation = MotionRotationRecoil.y;
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        Animator punchAnimator = GetComponentInChildren<Animator>();
        // In PunchOut, the punch animations run 1.7 times faster.
        if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.PunchOut && punchAnimator != null)
        {
            punchAnimator.speed = 1.7f;
        }

        // create crosshair object
        if (CrossHair != null)
        {
            VisibleCrosshair = Instantiate(CrossHair);
            VisibleCrosshair.transform.rotation = StrafeMan_Controller.playerComponent.myCamera.transform.rotation;
            VisibleCrosshair.transform.position = StrafeMan_Controller.playerComponent.myCameraComponent.ViewportToWorldPoint(CrossHair_ScreenPos);
            VisibleCrosshair.transform.parent = StrafeMan_Controller.playerComponent.myCamera.mainCamera.transform;//keep the crosshair parented to our camera
            VisibleCrosshair.transform.localScale = new Vector3(CrosshairScale.x, CrosshairScale.y, 1.0f);
            // After parenting, the local depth is reset to CrossHair_ScreenPos.z.
            VisibleCrosshair.transform.localPosition = new Vector3(VisibleCrosshair.transform.localPosition.x, VisibleCrosshair.transform.localPosition.y, CrossHair_ScreenPos.z);
        }

        // Get the melee components we need to play animations and sounds, but they aren't initialized on enable.  So let's just do that.
        if (meleeAnimator == null)
        {
            StartCoroutine(GrabRenderingPrefabReferences());
        }
        else
        {
            // Once the references exist, re-enabling subscribes directly; OnDisable removes the
            // handler, so enable and disable pairs never add it twice.
            meleeDamager.StartAttackCallbacks += OnStartAttack;
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        if (meleeDamager != null)
        {
            meleeDamager.StartAttackCallbacks -= OnStartAttack;
        }

        // destory  crosshair
        if (VisibleCrosshair != null)
        {
            Destroy(VisibleCrosshair);
        }
    }

    private IEnumerator GrabRenderingPrefabReferences()
    {
        // Polls each frame until a child Animator exists, then caches it and the damager and
        // subscribes to the damager's callback.
        while (GetComponentInChildren<Animator>() == null)
        {
            yield return null;
        }

        meleeAnimator = GetComponentInChildren<Animator>();
        if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.PunchOut)
        {
            meleeAnimator.speed = 1.7f;
        }
        meleeDamager = GetComponentInChildren<MeleePunchDamager>();

        meleeDamager.StartAttackCallbacks += OnStartAttack;
    }

    protected override void Fire()
    {
        if (meleeAnimator == null)
        {
            meleeAnimator = GetComponentInChildren<Animator>();
        }

        switch (LastHit)
        {
            case LastHitType.UpperCut:
                // Each case sets the damager's uppercut flag before triggering, so the coming hit
                // gets the damage and force of that punch.
                meleeDamager.NextHitIsUpperCut = false;
                meleeAnimator.SetTrigger("Right");
                LastHit = LastHitType.Right;
                StartCoroutine(ResetAttackState(LastHit, 0.8f));
                break;
            case LastHitType.Right:
                meleeDamager.NextHitIsUpperCut = false;
                meleeAnimator.SetTrigger("Left");
                LastHit = LastHitType.Left;
                StartCoroutine(ResetAttackState(LastHit, 0.8f));
                break;
            case LastHitType.Left:
                meleeDamager.NextHitIsUpperCut = true;
                meleeAnimator.SetTrigger("UpperCut");
                LastHit = LastHitType.UpperCut;
                // The uppercut gets a longer 1.2-second window before the combo resets.
                StartCoroutine(ResetAttackState(LastHit, 1.2f));
                break;
        }

        inputFrameAvailable = false;
        StartCoroutine(PlayWhiffWhenTriggerIsReset(LastHit));

        // update time
        m_LastFireTime = Time.time;

        // Outside PunchOut, an uppercut imposes a 1.1-second cooldown; every other punch waits
        // ProjectileFiringRate.
        nextAllowedMeleeTime = Time.time + ((LastHit == LastHitType.UpperCut && LevelGenManager.CurrentMod != LevelGenManager.RunMod.PunchOut) ? 1.1f : ProjectileFiringRate);

        // update sound
        if (SoundFireDelay == 0.0f)
        {
            // Here and in the blocks below, each effect runs at once when its delay is zero and is
            // otherwise scheduled through vp_Timer.
            PlayFireSound();
        }
        else
        {
            vp_Timer.In(SoundFireDelay, PlayFireSound);
        }

        // update projectiles
        if (ProjectileSpawnDelay == 0.0f)
        {
            SpawnProjectiles();
        }
        else
        {
            vp_Timer.In(ProjectileSpawnDelay, SpawnProjectiles);
        }

        // update shell
        if (ShellEjectDelay == 0.0f)
        {
            EjectShell();
        }
        else
        {
            vp_Timer.In(ShellEjectDelay, EjectShell);
        }

        // update flash
        if (MuzzleFlashDelay == 0.0f)
        {
            ShowMuzzleFlash();
        }
        else
        {
            vp_Timer.In(MuzzleFlashDelay, ShowMuzzleFlash);
        }

        Strafe_Utils.applyAudioAggro(transform.position, 20, 1.0f, null, "Default");

        // Blocks further punches until Update sees Shoot released.
        fireButtonHeldDown = true;
    }

    private IEnumerator PlayWhiffWhenTriggerIsReset(LastHitType hit)
    {
        string triggerString = string.Empty;
        switch (hit)
        {
            case LastHitType.Left:
                triggerString = "Left";
                break;
            case LastHitType.Right:
                triggerString = "Right";
                break;
            case LastHitType.UpperCut:
                triggerString = "UpperCut";
                break;
        }

        // The trigger's bool stays true until the animator consumes it, so the whiff plays when
        // the punch animation actually begins.
        while (meleeAnimator.GetBool(triggerString))
        {
            yield return null;
        }

        meleeDamager.PlayMeleeSound(MeleeHitType.Whiff);
    }

    private IEnumerator ResetAttackState(LastHitType lastAttack, float timeLimit)
    {
        float resetAttackTime = Time.time + timeLimit;

        // Waits until either the time limit passes or another punch replaces this one.
        while (Time.time < resetAttackTime && LastHit == lastAttack)
        {
            yield return null;
        }

        // Only an expired, unreplaced punch resets the combo, so the next press starts again at
        // Right, and input reopens even without a start-attack callback.
        if (Time.time >= resetAttackTime && LastHit == lastAttack)
        {
            LastHit = LastHitType.UpperCut;
            inputFrameAvailable = true;
        }
    }

    protected override void Update()
    {
        base.Update();

        if (fireButtonHeldDown)
        {
            // Stays true only while Shoot is held, so holding the button never chains punches.
            fireButtonHeldDown = Input.GetButton("Shoot");
        }
    }

    public override void TryFire()
    {
        if (fireButtonHeldDown)
        {
            return;
        }

        if (!inputFrameAvailable)
        {
            return;
        }

        if (Time.time < nextAllowedMeleeTime)
        {
            return;
        }

        // No punch is thrown while a weapon switch is active or before the weapon is wielded.
        if (Player.SetWeapon.Active)
        {
            return;
        }

        if (!m_FPSWeapon.Wielded)
        {
            return;
        }

        // SuccessFire is started and stopped at once, signalling a successful fire just before the
        // punch.
        Player.SuccessFire.Start();
        Player.SuccessFire.Stop();
        Fire();
    }

    public virtual void Recoil()
    {
        // The uppercut recoils with the captured value and the side punches with its negation.
        if (LastHit == LastHitType.UpperCut)
        {
            MotionRotationRecoil.y = startingRotation;
        }
        else
        {
            MotionRotationRecoil.y = -startingRotation;
        }

        ApplyRecoil();
    }
}
