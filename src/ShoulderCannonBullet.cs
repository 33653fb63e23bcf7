/*
 * Extends the shotgun bullet so each hit first spawns an impact object at the hit point, then runs
 * the base hit handling.
 */
using UnityEngine;

public class ShoulderCannonBullet : ShotgunBullet
{
	public override void HasHit(Ray ray, RaycastHit hitInfo)
	{
		if (this.AlwaysSpawnedImpact != null)
		{
			UnityEngine.Object.Instantiate<GameObject>(this.AlwaysSpawnedImpact, hitInfo.point, Quaternion.identity);
		}
		else
		{
			Debug.Log("AlwaysSpawnedImpact has no been set up properly on ShoulderCannonBullet");
		}
		base.HasHit(ray, hitInfo);
	}

	public GameObject AlwaysSpawnedImpact;
}
