/*
 * Shows the bazooka's remaining ammo on its model by choosing a frame of a child texture animator,
 * whose playback is frozen at 0 fps in Start.
 */
using UnityEngine;

public class Bazooka_Weapon : PowerUpWeapon
{
    vp_FPPlayerEventHandler playerEvent;
    textureAnimator ammoCount;

	protected override void Start()
	{
        base.Start();
        playerEvent = GetComponentInParent<vp_FPPlayerEventHandler>();
        ammoCount = GetComponentInChildren<textureAnimator>();
        ammoCount.fps = 0;
	}

	protected override void Update()
	{
        base.Update();
        if (playerEvent != null){
            // The frame index counts the rounds used from 8; for example, 3 rounds left shows
            // frame 5.
            int ammoNumber = 8 - playerEvent.CurrentWeaponAmmoCount.Get();
            ammoCount.setFrame(ammoNumber);
        }
	}
}
