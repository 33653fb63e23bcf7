using UnityEngine;
using Rewired;

public class DebugCollect : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyDown(KeyCode.I)){
			Switch();
			// Deactivating stops Update, so the key works only once.
			gameObject.SetActive(false);
		}
	}
	
	void Switch(){
		StrafeMan_Controller.playerComponent.DoPickUpPulse();
		StrafeMan_Controller.playerComponent.DoAmmoPickUpEffect();
		StrafeMan_Controller.playerComponent.myEventHandler.AddItem.Try(new object[]{"PizzaHands", 1});
		StrafeMan_Controller.playerComponent.myEventHandler.SetWeaponByName.Try("PizzaHands");
	}
}
