/*
 * Shows spent ammo as a frame of the sibling textureAnimator. It reads JumpMapController shots for
 * the plasma gun when a controller exists, and the player's current weapon ammo otherwise.
 */
using UnityEngine;

public class GenericAmmoAnimator : MonoBehaviour
{
    public int MaxCount;   // The total amount of ammunition available.
    private vp_FPPlayerEventHandler player = null; // a cache of the player
    private textureAnimator TA;

    void Start()
    {
        player = gameObject.GetComponentInParent<vp_FPPlayerEventHandler>();
        TA = gameObject.GetComponent<textureAnimator>();
    }
    void Update()
    {
        int comp;
        if (JumpMapController.TheController != null && StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeaponName.Get() == "StrafePlasmaGun")
        {
            comp = JumpMapController.TheController.ShotsAvailable;
        }
        else
        {
            comp = player.CurrentWeaponAmmoCount.Get();
        }

        if (comp > MaxCount)
        {
            TA.setFrame(0);
            return;
        }
        // The frame is the number of shots used: MaxCount 10 with 7 left gives frame 3, and a full
        // or above-max count gives frame 0.
        TA.setFrame(Mathf.Abs(MaxCount - comp));
    }
}
