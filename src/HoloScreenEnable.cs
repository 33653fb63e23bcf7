using UnityEngine;

public class HoloScreenEnable : MonoBehaviour {


	// Use this for initialization
	void Start () {
        // The most recent holo screen to start replaces any earlier reference.
        StrafeMan_Controller.merchantHolo = this.gameObject;
    }
}
