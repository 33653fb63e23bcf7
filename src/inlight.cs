/*
 * Tints the object white while CanyonUtils reports it in sunlight and black otherwise, rechecked
 * every frame.
 */
using UnityEngine;

public class inlight : MonoBehaviour {

	// Update is called once per frame
	void Update () {
        if(CanyonUtils.Canyon_Utils.InSunlight(gameObject) == true) {
            GetComponent<Renderer>().material.color = Color.white;
        }
        else{
            GetComponent<Renderer>().material.color = Color.black;
        }
	}
}
