/*
 * Extension methods that test whether an object is lit by the scene's current directional light,
 * by casting a ray toward that light.
 */
using UnityEngine;

namespace CanyonUtils
{
	public static class Canyon_Utils
	{
		public static bool InSunlight(this GameObject go, Vector3 PositionOffset = default(Vector3))
		{
			Light currentDirectional = LightingSceneAdjuster.TheLightingSceneAdjuster.CurrentDirectional;
			if (currentDirectional != null && currentDirectional.type == LightType.Directional)
			{
				// The ray points against the light's forward vector, back toward the light, and is
				// cast up to 100 units against the mask from Strafe_Utils.OnlyTheseLayers.
				Ray ray = new Ray(go.transform.position + PositionOffset, -currentDirectional.transform.forward);
				if (!Physics.Raycast(ray, 100f, Strafe_Utils.OnlyTheseLayers(new int[1])))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Plain negation, so this is also true when no directional light is set or the current
		/// light is not directional.
		/// </summary>
		public static bool InCave(this GameObject go)
		{
			return !go.InSunlight(default(Vector3));
		}
	}
}
