using UnityEngine;
 [ExecuteInEditMode]
public class ScreenShakeIncreaser : MonoBehaviour {
	public float scale;
	public bool Do;

	void Update () 
    {
        if (Do)
        {
            Do = false;
            vp_FPWeaponShooter[] shooters = GetComponents<vp_FPWeaponShooter>();
			vp_FPWeaponShooterSecondary[] secondShooters = GetComponents<vp_FPWeaponShooterSecondary>();
			    

			foreach (var shooter in shooters)
			{
				shooter.ScreenShakeSettings.P_ShakeIntensity *= scale;
				shooter.ScreenShakeSettings.R_ShakeIntensity *= scale;
			}
			foreach (var shooter in secondShooters)
			{
				// For secondary shooters both P and R are multiplied once, so a scale
				// of 2 gives 2x.
				shooter.ScreenShakeSettings.P_ShakeIntensity *= scale;
				shooter.ScreenShakeSettings.R_ShakeIntensity *= scale;
			}
        }
	}
}
