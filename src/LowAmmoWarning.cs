/*
 * Shows a low-ammo indicator only for the railgun, machine gun and shotgun: solid orange at 11 to
 * 20 ammo, blinking red at 10 or fewer, and hidden otherwise or for any other weapon.
 */
using UnityEngine;

public class LowAmmoWarning : MonoBehaviour {
	public Material LowAmmoOrange;
	public Material LowAmmoRed;

	MeshRenderer Rend;
	float BlinkTimer = 0;
	float BlinkFreq = 0.5f;

	// Use this for initialization
	void Start () {
		Rend = GetComponent<MeshRenderer> ();
	}
	
	// Update is called once per frame
	void Update () {
		string CurrWeapon = StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeaponName.Get ();
		int AmmoCount = StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send ("Ammo");

		if (CurrWeapon == "StrafeRailgun" || CurrWeapon == "StrafeMachineGun" || CurrWeapon == "StrafeShotgun") 
		{
			if (AmmoCount <= 10) 
			{
				// With BlinkFreq at 0.5, the renderer shows for 0.5 s, hides for the next 0.5 s
				// and restarts at 1 s. The other branches zero the timer so that blinking always
				// starts visible.
				BlinkTimer += Time.deltaTime;

				if (BlinkTimer < BlinkFreq) 
				{
					Rend.enabled = true;
				}
				if (BlinkTimer >= BlinkFreq) 
				{
					Rend.enabled = false;
				}
				if (BlinkTimer >= BlinkFreq * 2f) 
				{
					Rend.enabled = true;
					BlinkTimer = 0;
				}

				Rend.material = LowAmmoRed;
			} 
			else if (AmmoCount <= 20) 
			{
				Rend.enabled = true;
				Rend.material = LowAmmoOrange;

				BlinkTimer = 0;
			}

			else
			{
				Rend.enabled = false;

				BlinkTimer = 0;
			}
		}
		else
		{
			Rend.enabled = false;

			BlinkTimer = 0;
		}
	}
}
