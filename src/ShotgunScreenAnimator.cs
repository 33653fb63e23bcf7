/*
 * Shows the equipped weapon's spent rounds as a texture animation frame, finding the player
 * handler and inventory once in Awake and updating the frame every Update.
 */
using UnityEngine;

[RequireComponent(typeof(textureAnimator))]
public class ShotgunScreenAnimator : MonoBehaviour
{
    vp_FPPlayerEventHandler player;
    vp_SimpleInventory playerInventory;

    textureAnimator TextureAnimation;
	// Use this for initialization
	void Awake () {
        player = FindObjectOfType<vp_FPPlayerEventHandler>();
        playerInventory = FindObjectOfType<vp_SimpleInventory>();

        TextureAnimation = GetComponent<textureAnimator>();
    }
	
	// Update is called once per frame
	void Update () {

        int currentammo = player.CurrentWeaponAmmoCount.Get(); // count
        int maxammo = playerInventory.CurrentWeaponStatus.MaxAmmo;
        // The frame is the number of rounds used: max 8 with 3 left gives frame 5.
        currentammo = maxammo - currentammo;

        TextureAnimation.setFrame(currentammo);

    }
}
