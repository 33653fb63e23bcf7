/*
 * Turns a reload into a one-shot ammo throw when the player holds ThrowAmmoOnReload. OnStop_Reload
 * gives the player an AmmoThrow weapon and switches to it, and CanStart_SetWeapon holds them on it
 * until it is fired. OnStop_SuccessFire then starts a one-second timer, after which Update
 * switches back to prevWeapon and removes the item.
 */
using UnityEngine;

public class ReloadAmmoThrowControl : MonoBehaviour {
	private vp_FPPlayerEventHandler player;
    private string prevWeapon = string.Empty;
    private bool forceChangeWeapon = false;
    private float changeWeaponTimer = 0f;
	// Use this for initialization
	void Start () {
        player = StrafeMan_Controller.playerComponent.myEventHandler;
	}
	
	// Update is called once per frame
	void Update () {
        // Once the timer runs out, the switch is retried every frame, and AmmoThrow is removed
        // only after the switch has actually happened.
        if (forceChangeWeapon)
        {
            changeWeaponTimer -= Time.deltaTime;
            if (changeWeaponTimer <= 0)
            {
                player.SetWeaponByName.Try(prevWeapon);
                if (player.CurrentWeaponName.Get() == prevWeapon)
                {
                    player.RemoveItem.Try("AmmoThrow", 1);
                    forceChangeWeapon = false;
                }
            }
        }
	}

    /// <summary>
    /// Registering with the player's event handler is what delivers the OnStop_ and CanStart_
    /// events below; OnDisable undoes it.
    /// </summary>
    void OnEnable()
    {
        StrafeMan_Controller.playerComponent.myEventHandler.Register(this);
    }

    void OnDisable()
    {
        StrafeMan_Controller.playerComponent.myEventHandler.Unregister(this);
    }

    void OnStop_Reload()
    {
        // The player needs at least half a clip: with a clip size of 30, 15 rounds qualify and 14
        // do not.
        if (player.GetItemCount.Send("ThrowAmmoOnReload") >= 1 && player.CurrentWeaponAmmoCount.Get() >= player.GetClipSize.Send(player.CurrentWeaponName.Get())/2f)
        {

            if (player.CurrentWeaponName.Get() == "StrafeRailgun" ||
                player.CurrentWeaponName.Get() == "StrafeMachineGun" ||
                player.CurrentWeaponName.Get() == "StrafeShotgun")
            {
                prevWeapon = player.CurrentWeaponName.Get();
                player.AddItem.Try("AmmoThrow", 1);
                player.SetLoadedAmmo.Try("AmmoThrow", 1);
                player.SetWeaponByName.Try("AmmoThrow");
            }
        }
    }

    /// <summary>
    /// Returning false blocks any weapon change while AmmoThrow is loaded, unless the player also
    /// holds BarrelThrow, HeadKeyCards or StrafeJoby.
    /// </summary>
    bool CanStart_SetWeapon()
    {
        //do if requirement not met
        if (player.GetItemCount.Send("ThrowAmmoOnReload") >= 1 && player.CurrentWeaponName.Get() == "AmmoThrow" && player.CurrentWeaponAmmoCount.Get() > 0)
        {
            if (player.GetItemCount.Send("BarrelThrow") >= 1 ||
                player.GetItemCount.Send("HeadKeyCards") >= 1 ||
                player.GetItemCount.Send("StrafeJoby") >= 1)
            {
                
            }
            else
            {
                return false;
            }
        }
        return true;
    }

    void OnStop_SuccessFire()
    {
        if (player.GetItemCount.Send("ThrowAmmoOnReload") >= 1 && player.CurrentWeaponName.Get() == "AmmoThrow")
        {
            // Starts the delay that Update counts down before switching back.
            changeWeaponTimer = 1f;
            forceChangeWeapon = true;
        }
    }
}
