/*
 * Replaces this placeholder with a random generic weapon pickup that does not duplicate the
 * player's primary weapon, then destroys the placeholder.
 */
using UnityEngine;
using System.Collections.Generic;

public class ContextGun : MonoBehaviour{
	
	public GameObject GenericRailgun, GenericSpinfusor, GenericMachinegun, GenericShotgun;
	public List<GameObject> Spawnables;
	
	// Use this for initialization
	void Start (){
		// A railgun primary excludes both the railgun and the spinfusor. For example, a Railgun
		// primary adds only the machinegun and shotgun.
		if(StrafeMan_Controller.playerComponent.PrimaryWeapon != StrafeMan_Controller.primaryGun.Machinegun){
			Spawnables.Add(GenericMachinegun);
		}
		if(StrafeMan_Controller.playerComponent.PrimaryWeapon != StrafeMan_Controller.primaryGun.Railgun){
			Spawnables.Add(GenericRailgun);
			Spawnables.Add(GenericSpinfusor);
		}
		if(StrafeMan_Controller.playerComponent.PrimaryWeapon != StrafeMan_Controller.primaryGun.Shotgun){
			Spawnables.Add(GenericShotgun);
		}
		// Entries already set in the inspector stay in the pool, so they are shuffled along with
		// the added ones.
		vp_Utility.RandomizeList(Spawnables);
		GameObject go =  Instantiate(Spawnables[0], transform.position, transform.rotation) as GameObject;
		go.transform.position = transform.position;
		go.transform.rotation = transform.rotation;
		Destroy(gameObject);
	}
}
