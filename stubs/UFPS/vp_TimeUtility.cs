// Stand-in for vp_TimeUtility (UFPS): time scale helpers.
using UnityEngine;

public static class vp_TimeUtility
{
	public static float AdjustedTimeScale { get { return 1.0f / (Time.timeScale * (0.02f / Time.fixedDeltaTime)); } }
	public static float TimeScale { get { return Time.timeScale; } set { Time.timeScale = value; } }
}
