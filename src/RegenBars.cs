/*
 * Shows this mesh while the player holds at least one Regen item and hides it at zero; the on flag
 * limits renderer changes to transitions.
 */
using UnityEngine;

public class RegenBars : MonoBehaviour {
    bool on;
    MeshRenderer mesh;

    void Start()
    {
        mesh = GetComponent<MeshRenderer>();
        mesh.enabled = false;
    }

	// Update is called once per frame
	void Update () {
	    if(on == false && StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send("Regen")>=1)
        {
            mesh.enabled = true;
            on = true;
        }
        if (on == true && StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send("Regen") <= 0)
        {
            mesh.enabled = false;
            on = false;
        }
	}
}
