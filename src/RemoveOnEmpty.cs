/*
 * Once the current weapon's loaded ammo reaches zero, switches back to the previous weapon and
 * removes the empty one, restoring normal time scale for Superhot.
 */
using UnityEngine;

public class RemoveOnEmpty : MonoBehaviour {
    private bool AllowSwitching;

    private void OnEnable()
    {
        StrafeMan_Controller.playerComponent.myEventHandler.Register(this);
    }

    private void OnDisable()
    {
        StrafeMan_Controller.playerComponent.myEventHandler.Unregister(this);
    }

    /// <summary>
    /// Weapon changes are refused until a weapon first runs dry here.
    /// </summary>
    protected virtual bool CanStart_SetWeapon() {  return AllowSwitching; }

    void Update()
    {
        string weap = StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeaponName.Get();
        if (weap != string.Empty && StrafeMan_Controller.playerComponent.myEventHandler.GetLoadedAmmo.Send(weap) <= 0)
        {
            AllowSwitching = true;
            StrafeMan_Controller.playerComponent.myEventHandler.SetWeapon.TryStart(StrafeMan_Controller.playerComponent.previousWeapon);
            StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try(weap, 1);
            if (weap == "Superhot") { Time.timeScale = 1f; }
        }
    }
}
