/*
 * Merchant enemy that shows a hologram shop screen and flees or crouches once frightened. Angry
 * and Scared are static, so damaging any merchant frightens every merchant, and each Start clears
 * Scared. Update mirrors the flags into the animator and uses a sphere cast to check whether the
 * player's camera aims at this merchant. It hides the hologram while the merchant is scared or
 * aimed at. The screen grows and shrinks through two coroutines whose stored handles keep only one
 * of each running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pathfinding;

using Rewired;
using DarkTonic.MasterAudio;
using DG.Tweening;

public class Merchant_Controller : Enemy_Controller, IHandlesHealth
{
    public static bool Angry;
    public PlayerTrigger PlayerEnterHologramArea, PlayerExitPlatform;
    public static readonly float PunishmentPrice = 3;
    public static bool Scared;

    protected bool GunFacingMe, ShowingHologram, Crouched;

    protected override void OnEnable()
    {
        base.OnEnable();
        activateScreenRoutine = deactivateScreenRoutine = null;   // a disable stopped them
    }
    protected Seeker mySeeker;
    public int FleeDistance = 1000;
    public GameObject HologramPrism, HologramScreen;
    public Vector3 InitialAvoidance;
    public float VerticalGrowthSpeed = 1;
    protected float holoScreenHeightScale;
    /// <summary>
    /// Handles of the running grow and shrink coroutines; null means none is running as far as
    /// TurnOnScreen and TurnOffScreen can tell.
    /// </summary>
    private Coroutine activateScreenRoutine, deactivateScreenRoutine;
    /// <summary>
    /// GunEverFaced latches once the player aims at this merchant, and from then on it blocks
    /// TurnOnScreen.
    /// </summary>
    public bool GunEverFaced, AngryOnStart;
    protected override void Start()
    {
        myHealth.declareInterest(this, HandlesHealthOrder.Standard);
        mySeeker = GetComponent<Seeker>();
        // Records whether merchants were already angry when this one started, before Scared is
        // cleared for all of them.
        AngryOnStart = Angry;
        Scared = false;
        if (HologramScreen != null) holoScreenHeightScale = HologramScreen.transform.localScale.y;   // the height ActivateScreen grows the screen to
        base.Start();
    }
    protected override void die()
    {
        base.die();
    }
    protected override void Update()
    {
        // The animator receives last frame's GunFacingMe, since the value is recomputed below.
        m_animator.SetBool("Scared", Scared);
        m_animator.SetBool("GunPointed", GunFacingMe);
        m_animator.SetBool("Crouched", Crouched);

        // Aim is checked only while a weapon is wielded; GunFacingMe is false otherwise.
        GunFacingMe = false;
        if (StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeaponWielded.Get())
        {
            Ray ray = new Ray(StrafeMan_Controller.playerComponent.myCamera.transform.position, StrafeMan_Controller.playerComponent.myCamera.transform.forward);
            RaycastHit hit;
            // The sphere cast only hits layer 14 within 25 units; a hit on some other collider
            // leaves GunFacingMe false.
            if (Physics.SphereCast(ray, 0.4f, out hit, 25, Strafe_Utils.OnlyTheseLayers(LayerNumber.Enemies)))
            {

                if (hit.collider.transform == transform)
                {
                    GunFacingMe = true;
                    GunEverFaced = true;
                }

            }
            else
            {
                GunFacingMe = false;
            }
        }
        if (Scared)
        {
            // FleeRoutine sets MotorAcceleration above 0 at once and zeroes it only while setting
            // Crouched, so this check does not restart the routine on later frames.
            if (MotorAcceleration == 0 && !Crouched)
            {
                StartCoroutine(FleeRoutine());
            }
            TurnOffScreen();
        }
        if (GunFacingMe)
        {
            TurnOffScreen();
        }
        base.Update();
    }
    public IEnumerator FleeRoutine()
    {
        // The first path flees from a point given by InitialAvoidance rotated into the merchant's
        // facing, with FleeDistance as the search length.
        mySeeker.StartPath(FleePath.Construct(transform.position, transform.position + transform.rotation * InitialAvoidance, FleeDistance, null));
        Debug.DrawLine(transform.position + transform.rotation * InitialAvoidance, transform.position + transform.rotation * InitialAvoidance + transform.forward, Color.red, 1000);
        MotorAcceleration = 0.17f;
        yield return new WaitForSeconds(1.0f);

        // After one second the merchant alternates: within 7 units of the player it stands and
        // flees from the player for 4 seconds; farther away it crouches, stops, and checks again
        // each second.
        while (true)
        {
            if (Vector3.Distance(StrafeMan_Controller.playerComponent.transform.position, transform.position) < 7.0f)
            {
                Crouched = false;
                MotorAcceleration = 0.17f;
                mySeeker.StartPath(FleePath.Construct(transform.position, StrafeMan_Controller.playerComponent.transform.position, FleeDistance, null));
                yield return new WaitForSeconds(4.0f);
            }
            else
            {
                Crouched = true;
                MotorAcceleration = 0;
                yield return new WaitForSeconds(1.0f);
            }

        }
    }
    private IEnumerator ActivateScreen()
    {
        yield return new WaitForEndOfFrame();
        HologramScreen.SetActive(true);
        HologramPrism.SetActive(true);
        Vector3 StartingScale = HologramScreen.transform.localScale;
        StartingScale.y = 0;
        HologramScreen.transform.localScale = StartingScale;
        // Scale y grows by VerticalGrowthSpeed per second and is clamped to the height saved in
        // Start; with height 2 and speed 1 the screen opens in about 2 seconds.
        while (StartingScale.y < holoScreenHeightScale)
        {
            yield return new WaitForEndOfFrame();
            StartingScale.y += Time.deltaTime * VerticalGrowthSpeed;
            float newY = Mathf.Clamp(StartingScale.y, 0, holoScreenHeightScale);
            StartingScale.y = newY;
            HologramScreen.transform.localScale = StartingScale;
        }

    }
    private IEnumerator DeactivateScreen()
    {
        yield return new WaitForEndOfFrame();
        Vector3 StartingScale = HologramScreen.transform.localScale;
        HologramScreen.transform.localScale = StartingScale;
        // The screen shrinks from its current height, not the full one, so a half-grown screen
        // closes in half the time; clearing the handle afterwards lets TurnOffScreen start a new
        // shrink.
        while (StartingScale.y > 0)
        {
            yield return new WaitForEndOfFrame();
            StartingScale.y -= Time.deltaTime * VerticalGrowthSpeed;
            float newY = Mathf.Clamp(StartingScale.y, 0, holoScreenHeightScale);
            StartingScale.y = newY;
            HologramScreen.transform.localScale = StartingScale;
        }
        HologramPrism.SetActive(false);
        HologramScreen.SetActive(false);
        deactivateScreenRoutine = null;
    }
    protected void ExitTrigger()
    {
        ShowingHologram = false;
        TurnOffScreen();
    }
    protected void EnterTrigger()
    {
        ShowingHologram = true;

    }
    public void FreakOutMerchant()
    {
        Angry = true;
        Scared = true;
    }
    public void handleDamage(ref HealthHandler.DamageInfo damageInfo)
    {
        // Any damage frightens every merchant through the static flags.
        FreakOutMerchant();
        if (Crouched)
        {
        }
    }
    public void TurnOnScreen()
    {
        if (HologramPrism == null || HologramScreen == null)
        {
            return;
        }

        if (GunEverFaced)
        {
            return;
        }

        // Both routines are stopped first so that a grow and a shrink never write the same scale
        // at once.
        if (activateScreenRoutine != null) StopCoroutine(activateScreenRoutine);
        if (deactivateScreenRoutine != null) StopCoroutine(deactivateScreenRoutine);
        deactivateScreenRoutine = null;
        activateScreenRoutine = StartCoroutine(ActivateScreen());
    }
    public void TurnOffScreen()
    {
        // Called every frame while scared or aimed at: a shrink already running is left to finish.
        if (HologramPrism != null && HologramScreen != null && deactivateScreenRoutine == null)
        {
            if (activateScreenRoutine != null) StopCoroutine(activateScreenRoutine);
            deactivateScreenRoutine = StartCoroutine(DeactivateScreen());
        }
    }
}
