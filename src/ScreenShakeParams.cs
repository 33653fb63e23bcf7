using UnityEngine;

/// <summary>
/// One screen shake's settings (position P_, rotation R_, zoom Z_), loaded by ScreenShaker.LoadSettings.
/// Target is the shaken transform; with none set the shake is off.
/// </summary>
[System.Serializable]
public class ScreenShakeParams
{
	public float P_ShakeLength;
	public float P_ShakeIntensity;
	public float p_frequency;
	public bool p_EaseOut = false;
	public float p_EaseOutStart;
	public bool p_EaseIn = false;
	public float p_EaseInEnd;

	public float R_ShakeLength;
	public float R_ShakeIntensity;
	public float R_frequency;
	public bool R_EaseOut = false;
	public float R_EaseOutStart;
	public bool R_EaseIn = false;
	public float R_EaseInEnd;

	public float Z_ZoomLength;
	public float Z_FovChange;
	public float Z_EaseOutStart;
	public float Z_EaseInEnd;

	public Transform Target;
}
