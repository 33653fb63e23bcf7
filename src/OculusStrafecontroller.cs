/*
 * Declares two native functions from the OculusPlugin library, one toggling time warp and one
 * setting a viewport; Start is empty.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class OculusStrafecontroller : MonoBehaviour {

    /// <summary>
    /// Both DllImport attributes use this name, so both functions load from the same plugin.
    /// </summary>
    public const string strOvrLib = "OculusPlugin";
    [DllImport(strOvrLib)]
    private static extern void OVR_EnableTimeWarp(bool isEnabled);

    [DllImport(strOvrLib)]
    private static extern bool OVR_SetViewport(int x, int y, int w, int h);

	// Use this for initialization
    void Start()
    {
	    
	}

}
