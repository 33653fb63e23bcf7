/*
 * Swaps a gun out once it runs dry. After a short start delay it works out the fallback weapon
 * from the player's chosen primary. Then, while this weapon is current, wielded and has zero
 * loaded ammo, it waits out a frame count and switchTime. After that it removes the gun, equips
 * the fallback (or slot 0 when the fallback is "NOTHING") and spawns BrokenVersion.
 */
using UnityEngine;


public class BreakableGun : vp_Component
{
    public string EmptyWeapon;
    protected float startWaitTimer;
    public float startWait = 0.2f;
    public float switchTime;
    public GameObject BrokenVersion;
    protected vp_FPPlayerEventHandler player;
    /// <summary>
    /// Counts qualifying empty frames since the last OnEnable; it is not cleared when ammo returns.
    /// </summary>
    protected int _ammocountCheck;
    protected bool FirstUpdate = true;

    protected override void OnEnable()
    {
        base.OnEnable();
        _ammocountCheck = 0;
    }

    protected override void Start()
    {
        base.Start();
        player = StrafeMan_Controller.playerComponent.myEventHandler;
    }

    protected override void Update()
    {
        base.Update();
        // Nothing below runs until startWait seconds have accumulated; a value of 0.2 at 60 fps is
        // about 12 frames.
        startWaitTimer += Time.deltaTime;
        if (startWaitTimer < startWait)
        {
            return;
        }

        // if our current weapon is this one, wielded and without ammo,
        // and we have a valid EmptyWeapon string,
        // switch to EmptyWeapon
        if (!FirstUpdate
                && player.CurrentWeaponName.Get() == gameObject.name
                && player.CurrentWeaponWielded.Get()
                && (player.GetLoadedAmmo.Send(gameObject.name) == 0))
        {
            _ammocountCheck++;

            // The first four qualifying frames return here, so the switch logic starts on the
            // fifth.
            if (_ammocountCheck < 5)
            {
                return;
            }
            // A fallback name shorter than two characters stops the switch; "NOTHING" passes and
            // leads to fists.
            if (EmptyWeapon.Length < 2)
            {

                return;
            }
            // switchTime counts down only on qualifying frames and is not restored by OnEnable.
            switchTime -= Time.deltaTime;

            if (switchTime > 0)
                return;

            // don't allow the player to fire this weapon
            player.RemoveItem.Try(player.CurrentWeaponName.Get(), 1);

            // try to switch to our new weapon
            if (EmptyWeapon != "NOTHING")
            {
                player.AddItem.Try(EmptyWeapon, 1);
                player.SetWeaponByName.Try(EmptyWeapon);
            }
            else
            {
                // no weapon, switch to fists
                player.SetWeapon.TryStart(0);
            }
            if (BrokenVersion != null)
            {
                Instantiate(BrokenVersion, transform.position, transform.rotation);
            }
        }

        // Runs once, on the first frame past startWait; the empty check above was skipped on that
        // frame because FirstUpdate was still true. A name already set in EmptyWeapon is kept.
        if (FirstUpdate == true)
        {
            FirstUpdate = false;

            if (string.IsNullOrEmpty(EmptyWeapon) == false)
            {
                return;
            }

            if (StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.Shotgun)
            {
                EmptyWeapon = "StrafeShotgun";
            }
            if (StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.Machinegun
                    )
            {
                EmptyWeapon = "StrafeMachineGun";
            }
            if (StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.Railgun)
            {
                EmptyWeapon = "StrafeRailgun";
            }
            if (StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.Wrench)
            {
                EmptyWeapon = "MeleeWrench";
            }

            if (StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.Fists)
            {
                EmptyWeapon = "MeleeFists";
            }

            // Each check compares against one enum value, so at most one assignment applies. A
            // primary matching none leaves EmptyWeapon empty, and the length check above then
            // blocks every switch.
            if (StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.UnChoosen
                    || StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.WinGun)
            {
                EmptyWeapon = "NOTHING";
            }
        }

    }

    protected bool CanStart_Reload()
    {
        // never allow reloads.  The only way to reload this gun
        // is to get more ammo.
        return false;
    }

}
