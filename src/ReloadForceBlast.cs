/*
 * When a reload starts with a Railgun, MachineGun or Shotgun while the player holds a ReloadBlast
 * item, this flags the controller's usingReloadBlast and spawns the prefab at this object's
 * transform at double scale.
 */
using UnityEngine;

public class ReloadForceBlast : MonoBehaviour {

    private StrafeMan_Controller player;
    public GameObject prefab;
	// Use this for initialization
	void Start () {
        player = StrafeMan_Controller.playerComponent;
	}

    /// <summary>
    /// Registration with the player's event handler is what routes the reload-start event to
    /// OnStart_Reload; it is undone in OnDisable.
    /// </summary>
    void OnEnable()
    {
        StrafeMan_Controller.playerComponent.myEventHandler.Register(this);
    }

    void OnDisable()
    {
        StrafeMan_Controller.playerComponent.myEventHandler.Unregister(this);
    }

    void OnStart_Reload()
    {
        if(StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send("ReloadBlast") >= 1)
        {
            if (player.myEventHandler.CurrentWeaponName.Get() == "StrafeRailgun" ||
                player.myEventHandler.CurrentWeaponName.Get() == "StrafeMachineGun" ||
                player.myEventHandler.CurrentWeaponName.Get() == "StrafeShotgun")
            {
                StrafeMan_Controller.playerComponent.usingReloadBlast = true;
                GameObject burst = null;
                // vp_Utility.Instantiate is used here instead of Unity's Instantiate.
                burst = (GameObject)vp_Utility.Instantiate(prefab, base.transform.position, base.transform.rotation);
                burst.transform.localScale = new Vector3(2, 2, 2);
                burst.transform.Rotate(0, 0, Random.Range(0, 0));
            }
        }
    }
}
