/*
 * Watches the wielded weapon and swaps it for the StrafePrimaryNoAmmo placeholder when both the
 * clip and the loaded ammo are empty. Before the swap it records the gun type and upgrade models
 * in EmptyWeaponModel's static fields.
 */
using UnityEngine;
public class EmptyAmmoSwitch : MonoBehaviour {
	[Tooltip("0 is shotgun, 1 is machinegun, 2 is railgun")]
	public int GunType = -1;//make sure no guns start with type -1
	protected vp_FPPlayerEventHandler Player;
	protected int count;
	// Use this for initialization
	void OnEnable () {
		// Resets the frame counter so the check waits again after each enable.
		count = 0;
	}
	void Start () {
		Player = transform.root.gameObject.GetComponent<vp_FPPlayerEventHandler> ();
	
	}
	
	// Update is called once per frame
	void Update () {
		// Only the weapon object that is current and wielded counts frames.
		if (Player.CurrentWeaponName.Get() != gameObject.name) {
			return;
		}
		if (!Player.CurrentWeaponWielded.Get ()) {
			return;
				}
		count++;
		// Counts frames, not seconds: the first check happens after 51 wielded frames and then
		// repeats every frame.
		if(count>50 && Player.CurrentWeaponClipCount.Get()==0 && Player.GetLoadedAmmo.Send(gameObject.name)==0){
			SwitchWeapon();
			count=0;

		}
	}
	void SwitchWeapon(){
		// On level 1 the swap waits until the level timer has started.
		if(LevelGenManager.TheLevelGenManager!=null){
			if( LevelGenManager.CurrentLevel == 1 &&!LevelGenManager.TheLevelGenManager.TimerStarted){return;}
		}
		StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try(gameObject.name,1);
		StrafeMan_Controller.playerComponent.myEventHandler.AddItem.Try("StrafePrimaryNoAmmo",1);
		// These statics must be set before the weapon switch below, because EmptyWeaponModel reads
		// them when it is enabled.
		EmptyWeaponModel.WeaponModel=GunType;
		EmptyWeaponModel.PrimaryModel = GetComponent<UpgradeWeaponTypes>().currentPrimaryFire;
		EmptyWeaponModel.SecondaryModel = GetComponent<UpgradeWeaponTypes>().currentSecondaryFire;
		StrafeMan_Controller.playerComponent.myEventHandler.SetWeaponByName.Try("StrafePrimaryNoAmmo");
	}
}
