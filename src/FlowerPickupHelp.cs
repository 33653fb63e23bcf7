/*
 * Grabbed destroys the shared FlowerPickup object, adds one "GHFlowers" to the inventory and shows
 * the bouquet. It then starts a coroutine that waits for FlowerPickup.EmptyHands before hiding the
 * bouquet, removing the items and switching to weapon 0. Pressing Secondary does the same teardown
 * at once and also spawns ObjectToDrop one unit ahead of the camera.
 */
using UnityEngine;
using System.Collections;

public class FlowerPickupHelp : MonoBehaviour {

	public GameObject BouquetInHand;
	int OldWeapon;
	float lifetime;
	bool grabbed = false;
	public GameObject ObjectToDrop;

	public void Grabbed()
	{
		FlowerPickup.EmptyHands = false;
		Destroy(FlowerPickup.Pickup.gameObject);
		StrafeMan_Controller.playerComponent.myEventHandler.AddItem.Try ("GHFlowers",1);
		BouquetInHand.SetActive (true);
		StartCoroutine (EndOfSequence());
	}

	void Update()
	{
		if (Input.GetButtonDown ("Secondary")) 
		{
			// Stopping the waiting coroutine keeps EndOfSequence from running the same removals a
			// second time.
			StopAllCoroutines ();
			GameObject obj = Instantiate (ObjectToDrop,  BouquetInHand.transform.position + StrafeMan_Controller.playerComponent.myCamera.transform.forward * 1f, BouquetInHand.transform.rotation) as GameObject;
			BouquetInHand.SetActive (false);
			GetComponentInParent<PistolEmpty_Weapon>().PositionExitOffset.y = -1.5f;
			StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try("GHFlowers", 1);
			StrafeMan_Controller.playerComponent.myEventHandler.SetWeapon.TryStart (0);
			StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try("FirewatchHands",1);
		}
	} 

	IEnumerator EndOfSequence()
	{
		while (true) 
		{
			if (FlowerPickup.EmptyHands) break;
			yield return new WaitForFixedUpdate ();
		}
		BouquetInHand.SetActive (false);
		GetComponentInParent<PistolEmpty_Weapon>().PositionExitOffset.y = -1.5f;

		StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try("GHFlowers", 1);
		StrafeMan_Controller.playerComponent.myEventHandler.SetWeapon.TryStart (0);
		StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try("FirewatchHands",1);

	}
}
