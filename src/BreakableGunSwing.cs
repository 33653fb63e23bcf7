/*
 * Runs a melee swing with a gun model that breaks on impact. Update finds the Animator and the
 * named child transform showing the gun when missing, and lets the Secondary button throw that
 * model away. A successful fire plays the swing animation and sound. It then runs either the
 * DealDamage coroutine (non-primary) or AE_DealDamage (primary), which sphere-casts forward from
 * the camera. On a hit it damages the target, hides the gun model, spawns BrokenModel and
 * schedules SwitchBack, which removes this weapon and equips the next. Subclasses override
 * DealDamage to change what a swing does.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;


public class BreakableGunSwing : vp_Component
{
    protected StrafeMan_Controller Player;
    protected Animator myAnimator;
    public string Type;
    public string AnimGunTransformName;
    public bool IsPrimary;
    public GameObject BrokenModel;
    /// <summary>
    /// Stays null until FindToggleModel finds a child named AnimGunTransformName; the break
    /// animation and model swap are skipped while it is null.
    /// </summary>
    protected Transform ToggleableModel;
    public GameObject Discard_Gun;
    /// <summary>
    /// Set by a Secondary-button drop so it happens once per enable; OnEnable clears it.
    /// </summary>
    bool Dropped;
    public AudioMixerGroup group;
    public AudioClip[] swingSounds;
    public AudioClip gunBreak;


    protected override void Start()
    {
        base.Start();
        Player = StrafeMan_Controller.playerComponent;
        myAnimator = GetComponentInChildren<Animator>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        Dropped = false;
        if (ToggleableModel != null)
        {
            ToggleableModel.gameObject.SetActive(true);

        }
    }

    protected override void Update()
    {
        base.Update();
        if (myAnimator == null)
            myAnimator = GetComponentInChildren<Animator>();
        if (ToggleableModel == null)
            FindToggleModel();

        if (Dropped == false && Input.GetButtonDown("Secondary"))
        {
            // A drop needs both a discard prefab and a found model; otherwise the button press is
            // ignored.
            if (Discard_Gun == null || ToggleableModel == null)
                return;
            Dropped = true;
            Invoke("SwitchBack", 0.2f);
            ToggleableModel.gameObject.SetActive(false);

            Object.Instantiate(Discard_Gun, ToggleableModel.position, ToggleableModel.rotation);
        }
    }

    protected void OnStart_SuccessFire()
    {
        if (ToggleableModel != null)
        {
            // A hidden model means the gun was already dropped or broken, so no new swing starts.
            if (ToggleableModel.gameObject.activeSelf == false)
                return;
        }
        myAnimator.SetTrigger("Swing");

        if (swingSounds != null && swingSounds.Length > 0)
            Strafe_Utils.PlayAudioAt(swingSounds[Random.Range(0, swingSounds.Length)], transform.position, 1, 3, 0, group, true, 0.95f, 1.05f);

        if (Player == null)
            Player = StrafeMan_Controller.playerComponent;
        if (Player != null)
            if (Player.myEventHandler != null)
            {
                // Reads the loaded ammo count for Type and writes it back plus one.
                Player.myEventHandler.SetLoadedAmmo.Try(Type, Player.myEventHandler.GetLoadedAmmo.Send(Type) + 1);
            }

        if (IsPrimary == false)
        {
            StartCoroutine(DealDamage());

        }
    }

    protected virtual IEnumerator DealDamage()
    {
        // ElapsedTime starts at 0.2 to account for the wait, so casts repeat each frame until 0.4,
        // about a 0.2 second window.
        float ElapsedTime = 0.2f;
        yield return new WaitForSeconds(0.2f);
        while (ElapsedTime < 0.4f)
        {
            ElapsedTime += Time.deltaTime;

            Ray R = new Ray(StrafeMan_Controller.playerComponent.myCamera.transform.position, StrafeMan_Controller.playerComponent.CameraForward);
            RaycastHit hit;
            if (Physics.SphereCast(R, 0.3f, out hit, 3, Strafe_Utils.AllLayersExcept(new int[] { LayerNumber.Player })))
            {
                HealthHandler hh = HealthHandler.getHandler(hit.collider.gameObject);
                if (hh != null)
                {
                    // A swing while the current weapon is named StrafePrimaryNoAmmo deals 25
                    // damage; any other deals 75.
                    if (StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeaponName.Get() == "StrafePrimaryNoAmmo")
                        hh.sendDamage(gameObject, hh, "Swinging Gun", 25f);
                    else
                        hh.sendDamage(gameObject, hh, "Swinging Gun", 75f);

                    if (ToggleableModel != null)
                        myAnimator.SetTrigger("Break");
                    Strafe_Utils.PlayAudioAt(gunBreak, transform.position, 1, 3, 0, group, true, 0.95f, 1.05f);

                    // Gun replacement animation
                    if (ToggleableModel != null)
                    {

                        Invoke("SwitchBack", 0.2f);
                        ToggleableModel.gameObject.SetActive(false);

                        Object.Instantiate(BrokenModel, ToggleableModel.position, ToggleableModel.rotation);
                    }
                    // Ends the loop after the first damaged target, so one swing hits once.
                    ElapsedTime = float.MaxValue;
                }
            }
            yield return new WaitForEndOfFrame();
        }
    }
    public void AE_DealDamage()
    {
        if (IsPrimary == false)
            return;
        Ray R = new Ray(StrafeMan_Controller.playerComponent.myCamera.transform.position, StrafeMan_Controller.playerComponent.CameraForward);
        RaycastHit hit;
        // Same hit handling as DealDamage, but a single cast with half the reach (1.5 instead of
        // 3).
        if (Physics.SphereCast(R, 0.3f, out hit, 1.5f, Strafe_Utils.AllLayersExcept(new int[] { LayerNumber.Player })))
        {
            HealthHandler hh = HealthHandler.getHandler(hit.collider.gameObject);
            if (hh != null)
            {
                if (StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeaponName.Get() == "StrafePrimaryNoAmmo")
                    hh.sendDamage(gameObject, hh, "Swinging Gun", 25f);
                else
                    hh.sendDamage(gameObject, hh, "Swinging Gun", 75f);

                if (ToggleableModel != null)
                    myAnimator.SetTrigger("Break");
                Strafe_Utils.PlayAudioAt(gunBreak, transform.position, 1, 3, 0, group, true, 0.95f, 1.05f);

                // Gun replacement animation
                if (ToggleableModel != null)
                {

                    Invoke("SwitchBack", 0.2f);
                    ToggleableModel.gameObject.SetActive(false);

                    Object.Instantiate(BrokenModel, ToggleableModel.position, ToggleableModel.rotation);
                }
            }
        }
    }
    protected void SwitchBack()
    {
        string primaryGun = Player.GetPrimaryGunName();
        // When UpgradeSpawnable.hasGun is set, the fallback becomes MeleeFists instead of the
        // primary gun.
        if (UpgradeSpawnable.hasGun)
            primaryGun = "MeleeFists";
        // don't allow the player to fire this weapon
        Player.myEventHandler.RemoveItem.Try(gameObject.name, 1);

        // An owned StrafePrimaryNoAmmo item takes precedence over the primary gun or fists.
        if (Player.myEventHandler.GetItemCount.Send("StrafePrimaryNoAmmo") > 0)
        {
            Player.myEventHandler.SetWeaponByName.Try("StrafePrimaryNoAmmo");
            return;
        }

        if (primaryGun != "NOTHING")
        {
            Player.myEventHandler.SetWeaponByName.Try(primaryGun);
        }
        else
        {
            // no weapon, switch to fists
            Player.myEventHandler.SetWeapon.TryStart(0);
        }
    }

    protected void FindToggleModel()
    {
        if (string.IsNullOrEmpty(AnimGunTransformName))
            return;
        Transform[] mychildren = myAnimator.GetComponentsInChildren<Transform>();
        // The loop does not stop at a match, so the last child with the name wins. It reads
        // myAnimator, which Update tries to fill just before calling this.
        for (int i = 0; i < (mychildren.Length); i++)
        {
            if (mychildren[i].name == AnimGunTransformName)
            {
                ToggleableModel = mychildren[i];
            }
        }
    }
}
