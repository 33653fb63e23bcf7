/*
 * Turns the MeatChunk back on every time this object is enabled.
 */
using UnityEngine;

public class ReEnableMeat : MonoBehaviour {
    public MeatChunk MyMeat;
	// Use this for initialization
	void OnEnable () {
        if (MyMeat == null)
            MyMeat = GetComponent<MeatChunk>();
        MyMeat.enabled = true;
	}
}
