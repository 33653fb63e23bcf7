/*
 * Lights one of three lights from the merchant door's playhead: index 0 when it is at 1 and
 * stopped, 1 when it is at 1 and playing, and 2 once it is past 1.
 */
using UnityEngine;

public class lightController : MonoBehaviour {
    public ScriptedMovement merchantDoor;
    public Light[] RedOrangeGreen;

	// Update is called once per frame
	void Update () {

        Debug.Log(merchantDoor.getPlayhead()+"playhead");

        if(merchantDoor.getPlayhead() == 1 && !merchantDoor.isPlaying) {
            setLightOn(0);
        }
        if (merchantDoor.getPlayhead() == 1 && merchantDoor.isPlaying)
        {
            setLightOn(1);
        }

        // A playhead below 1 matches no case and leaves the previous light on.
        if (merchantDoor.getPlayhead() > 1)
        {
            setLightOn(2);
        }

    }

    /// <summary>
    /// Enables light i and disables every other light, so the array needs at least i+1 entries.
    /// </summary>
    void setLightOn(int i) {
        for(int j = 0; j < RedOrangeGreen.Length; j++) {

            if(j == i) {
                RedOrangeGreen[i].enabled = true;
            }
            else {
                RedOrangeGreen[j].enabled = false;
            }
        }

        RedOrangeGreen[i].enabled = true;
    }
}
