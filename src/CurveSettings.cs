using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Rewired;

/// <summary>
/// Class that applies my custom input curve to the right stick if it's a controller.
/// If input settings ever change, ApplyCurvesToRightStick() needs to be called.
/// </summary>
public class CurveSettings : MonoBehaviour{
	public AnimationCurve ControllerCurve;
	
	protected static AnimationCurve loadedCurve = null;
	
	/// <summary>
	/// args is not read, so this can be hooked to controller status changes or called directly.
	/// </summary>
	public static void ApplyCurvesToRightStick(ControllerStatusChangedEventArgs args = null){
		// Lazy load the curve
		if(loadedCurve == null){
			// Needs a Resources prefab named "CurveSettings" that carries this component, or this
			// throws.
			GameObject curveObj = Resources.Load("CurveSettings") as GameObject;
			loadedCurve = curveObj.GetComponent<CurveSettings>().ControllerCurve;
		}
		
		
		// Get controllers
		IList<Joystick> joysticks = ReInput.controllers.Joysticks;
		
		for(int i = 0; i < joysticks.Count; ++i){
			Joystick controller = joysticks[i];
			if(controller.isConnected){
				// Only joysticks with more than three axes. Axes 2 and 3 get the curve, and
				// calibration is turned on.
				if (controller.axisCount > 3)
				{
					for (int k = 0; k < 2; ++k)
					{
						CalibrationMap joyMap = controller.calibrationMap;
						AxisCalibration axisCal = joyMap.GetAxis(2 + k);
						axisCal.sensitivityCurve = loadedCurve;
						axisCal.enabled = true;
					}
				}
			}
		}		
	}
}
