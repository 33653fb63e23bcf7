/*
 * An enemy that stamps a blood splat under itself on every grounded frame, and on death detaches
 * and shows its gibs before destroying itself.
 */
using UnityEngine;

public class PrimitiveHarvester_Controller : Enemy_Controller {

	public GameObject Gibs;

	protected override void Update () {
		base.Update();

		if (Grounded) {
			BloodSplotch(transform.position + Vector3.up * 0.2f);
		}
	}
	
	protected override void die () {
		base.die ();
		Gibs.SetActive(true);
		Gibs.transform.parent = null;
		Destroy(gameObject);
	}

	protected void BloodSplotch(Vector3 pos) {
		Ray ray = new Ray(pos, Vector3.down);
		BloodMapUtil.PlaceStampAtRay(ray, BloodMapUtil.SplatSize._32, BloodMapPixel.Blood);
	}
}
