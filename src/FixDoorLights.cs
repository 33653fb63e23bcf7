/*
 * Holds a Perform toggle for a component whose Update body is empty.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FixDoorLights : MonoBehaviour
{

    public bool Perform;
    void Update () 
    {
	
	}
}
