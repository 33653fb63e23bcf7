/*
 * Shows the placeholder gun carried while out of ammo. On enable, it drives the animator from the
 * stored gun type, then shows only the matching gun and upgrade parts. Each frame it checks for
 * ammo and, once any appears, swaps back to the real primary gun.
 */
using UnityEngine;

public class EmptyWeaponModel : MonoBehaviour {
	/// <summary>
	/// Set by EmptyAmmoSwitch before this object is enabled; OnEnable later overwrites it with the
	/// player's primary gun clamped to 0..2.
	/// </summary>
	public static int WeaponModel = 0; 
	public static int PrimaryModel;
	public static int SecondaryModel;
	[System.Serializable]
	public struct GunModelRef{
		public GameObject GunRef;
		public GameObject[] UpgradePrimaries;
		
		public GameObject[] UpgradeSecondaries;
	}
	public GunModelRef[] GunRefs;
	protected Animator myAnim;
	private BreakableGunSwing Swing;
	void OnEnable () {
		myAnim=GetComponent<Animator>();
		// The animator receives the value stored before the overwrite below.
		myAnim.SetInteger ("Primary",WeaponModel);
		myAnim.SetTrigger("Initialize");
		Swing=GetComponentInParent<BreakableGunSwing>();
		WeaponModel = (int)StrafeMan_Controller.playerComponent.PrimaryWeapon;
		WeaponModel = Mathf.Clamp (WeaponModel, 0, 2);
		SetModels();
	}
	void Update(){
		// Runs every frame while enabled. It removes the placeholder and re-adds and selects the
		// gun named by WeaponModel as soon as the Ammo count is nonzero.
		if(StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send("Ammo")!=0){//if ammo is added again, switch to correct weapon
			StrafeMan_Controller.primaryGun playerGun = (StrafeMan_Controller.primaryGun)WeaponModel;
			StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try("StrafePrimaryNoAmmo",1);
			StrafeMan_Controller.playerComponent.myEventHandler.AddItem.Try(StrafeMan_Controller.playerComponent.GetPrimaryGunName(playerGun),1);
			StrafeMan_Controller.playerComponent.myEventHandler.SetWeaponByName.Try(StrafeMan_Controller.playerComponent.GetPrimaryGunName(playerGun));
		}
	}
	/// <summary>
	/// Animation event forwarded to a BreakableGunSwing in the parents, if there is one.
	/// </summary>
	public void AE_DealDamage(){
		if(Swing!=null) {Swing.AE_DealDamage ();}
	}
	/// <summary>
	/// Activates only the entries whose index matches. A stored index with no matching entry leaves
	/// that whole group hidden.
	/// </summary>
	void SetModels(){
		for(int i =0;i<GunRefs.Length;i++){
			if(i==WeaponModel){
				GunRefs[i].GunRef.SetActive(true);
				}
			else{
				GunRefs[i].GunRef.SetActive(false);
			}
		}
		// Upgrade parts are looked up only under the selected gun.
		for(int i =0;i<GunRefs[WeaponModel].UpgradePrimaries.Length;i++){
			if(i==PrimaryModel){
				GunRefs[WeaponModel].UpgradePrimaries[i].SetActive(true);
			}
			else{
				GunRefs[WeaponModel].UpgradePrimaries[i].SetActive(false);
			}
		}
		for(int i =0;i<GunRefs[WeaponModel].UpgradeSecondaries.Length;i++){
			if(i==SecondaryModel){
				GunRefs[WeaponModel].UpgradeSecondaries[i].SetActive(true);
			}
			else{
				GunRefs[WeaponModel].UpgradeSecondaries[i].SetActive(false);
			}
		}
		}
}
