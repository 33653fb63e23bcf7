/*
 * Shows the player's current weapon ammo on a child text mesh each frame and, once it reads zero
 * after the first frame since enabling, plays the child texture animation at 20 fps without
 * looping.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class Pistol_Weapon : PowerUpWeapon
{
    TextMesh AmmoCount;
    textureAnimator AmmoScreen;
    private bool FirstFrame = true;
    private Animation FireAnim;
    protected override void OnEnable()
    {
        base.OnEnable();
        this.FirstFrame = true;
    }

	protected override void Start()
	{
		base.Start();
        AmmoCount = GetComponentInChildren<TextMesh>();
        AmmoScreen = GetComponentInChildren<textureAnimator>();
        FireAnim = GetComponentInChildren<Animation>();
	}

	protected override void Update() 
    {
        base.Update();
        AmmoCount.text = this.Player.CurrentWeaponAmmoCount.Get().ToString();
        // FirstFrame is true only for the first Update after each OnEnable, so a zero shown on
        // that frame leaves the ammo screen animation alone.
        if (AmmoCount.text == "0" && !this.FirstFrame)
        {
            this.AmmoScreen.fps = 20;
            this.AmmoScreen.loop = false;
        }
        this.FirstFrame = false;
	}
    protected void OnStart_SuccessFire()
    {
    }
}
