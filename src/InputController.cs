/*
 * Holds mouse sensitivity and Y inversion on one static instance and pushes both to the player
 * camera. The static properties clamp raw values to 0.1 to 5 and map a 0 to 1 slider onto that
 * range. The Impl setters store the value and write both axes to the camera, negating the Y axis
 * when inverted.
 */
using UnityEngine;
using System;

public class InputController : MonoBehaviour {

	protected static InputController instance;

	static readonly float MIN_SENSITIVITY = 0.1f;	// used to prevent camera from freezing.
	static readonly float MAX_SENSITIVITY = 5f;

	protected float sensitivity;
	protected float sensitivityY;
	private float cameraInversion = 1f;

	/// <summary>
	/// These properties have no null check, so Start must have run before they are used.
	/// </summary>
	public static bool Invert
	{
		get { return instance.IsInvertedImpl(); }
		set { instance.SetInvertedImpl ( value ); }
	}
	public static float Sensitivity
	{
		get { return instance.sensitivity; }
		set { instance.SetSensitivityImpl ( Mathf.Clamp ( value, MIN_SENSITIVITY, MAX_SENSITIVITY ) ); }
	}
	public static float SensitivityY
	{
		get { return instance.sensitivityY; }
		set { instance.SetSensitivityImplY ( Mathf.Clamp ( value, MIN_SENSITIVITY, MAX_SENSITIVITY ) ); }
	}
	public static float NormalziedSensitivity
	{
		get { return (Sensitivity - MIN_SENSITIVITY) / (MAX_SENSITIVITY - MIN_SENSITIVITY); }
		// A slider value of 0.5 gives 0.1 + 0.5 * 4.9 = 2.55, and the getter maps 2.55 back to
		// 0.5.
		set { Sensitivity = MIN_SENSITIVITY + Mathf.Clamp01(value) * (MAX_SENSITIVITY - MIN_SENSITIVITY); }
	}
	public static float NormalziedSensitivityY
	{
		get { return (SensitivityY - MIN_SENSITIVITY) / (MAX_SENSITIVITY - MIN_SENSITIVITY); }
		set { SensitivityY = MIN_SENSITIVITY + Mathf.Clamp01(value) * (MAX_SENSITIVITY - MIN_SENSITIVITY); }
	}

	// ┌──────────────────────────────────────────────────────────────────────────────┐
	// │ MonoBehaviour methods                                                        │
	// └──────────────────────────────────────────────────────────────────────────────┘
	private void Start ()
	{
		// Inversion is read from settings before registration, so it is already in place when
		// ApplyInputSettings runs below.
		if (SettingsController.MouseInvert) {
            cameraInversion = -1f;
        }
		
		if(instance == null) { instance = this;
		} else { throw new InvalidOperationException ( "We can't have more than one InputController instance!" ); }
        SettingsController.ApplyInputSettings( true );
	}

	// ┌──────────────────────────────────────────────────────────────────────────────┐
	// │ .Impl functions                                                              │
	// └──────────────────────────────────────────────────────────────────────────────┘
	private bool IsInvertedImpl ()
	{
		return cameraInversion < 0;
	}
	private void SetInvertedImpl (bool _invert)
	{
		// The camera picks up the new sign only the next time either sensitivity setter runs.
		if(_invert) { cameraInversion = -1f; }
		else { cameraInversion = 1f; }
	}

	private void SetSensitivityImpl ( float val )
	{
		sensitivity = val;

		// With no player yet, the value is kept here and reaches the camera on a later set.
		if (StrafeMan_Controller.playerComponent == null) {return;}
		StrafeMan_Controller.playerComponent.myCamera.MouseSensitivity = new Vector2(sensitivity, sensitivityY * (IsInvertedImpl() ? -1f : 1f));
	}
	private void SetSensitivityImplY ( float val )
	{
		sensitivityY = val;

		if (StrafeMan_Controller.playerComponent == null) {return;}
		StrafeMan_Controller.playerComponent.myCamera.MouseSensitivity = new Vector2(sensitivity, sensitivityY * (IsInvertedImpl() ? -1f : 1f));
	}
}
