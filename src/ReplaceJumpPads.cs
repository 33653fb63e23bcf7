/*
 * Swaps every active JumpPad for a fresh copy of replaceWith when Perform is ticked, keeping its
 * parent, position, rotation, UpForce and rider.
 */
using UnityEngine;
[ExecuteInEditMode]
public class ReplaceJumpPads : MonoBehaviour 
{
	public GameObject replaceWith;
	public bool Perform;
	// Update is called once per frame
	void Update () 
    {
        if (Perform)
        {
            Perform = false;
            JumpPad[] pads = GameObject.FindObjectsOfType<JumpPad>();
            foreach (JumpPad pad in pads)
            {
                GameObject padder = (GameObject)Object.Instantiate(replaceWith);
                // replaceWith must carry a JumpPad component for these values to be copied.
                JumpPad P = padder.GetComponent<JumpPad>();
                padder.transform.parent = pad.transform.parent;
                padder.transform.position = pad.transform.position;
                padder.transform.rotation = pad.transform.rotation;
                P.UpForce = pad.UpForce;
                P.rider = pad.rider;
                // DestroyImmediate is used because Destroy is not allowed outside Play mode.
                Object.DestroyImmediate(pad.gameObject);
            }
        }
		
	}
}
