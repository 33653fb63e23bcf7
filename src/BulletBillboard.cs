/*
 * Turns an object to face a camera, using the main camera when none is set, on only the axes whose
 * flags are on. It can also scale the object in proportion to its distance from the player, so it
 * keeps a steady size on screen.
 */
using UnityEngine;

public class BulletBillboard : MonoBehaviour
{
	public bool X = true;
	public bool Y = true;
	public bool Z = true;
	
	public Camera BillboardTo;
	
	public bool RetainScaleByDistance;
	public float RetainedScale;
	
	protected void Start ()
	{
		if (BillboardTo == null)
		{
			BillboardTo = Camera.main;
		}
	}

	protected void Update ()
	{
		if (BillboardTo == null)
		{
			// Fetched again each frame in case no main camera existed at Start.
			BillboardTo = Camera.main;
		}

		if (RetainScaleByDistance)
		{
			float dist = (StrafeMan_Controller.playerComponent.SmoothPosition - transform.position).magnitude;
			
			// Example: RetainedScale 0.05 at 20 units away gives a uniform scale of 1.
			transform.localScale = Vector3.one * dist * RetainedScale;
		}
		
		// Only the axes enabled by the X, Y and Z flags turn to face the camera.
		Vector3 look = Quaternion.LookRotation (BillboardTo.transform.position - this.transform.position).eulerAngles;
		Vector3 current = transform.rotation.eulerAngles;
		transform.rotation = Quaternion.Euler (X ? look.x : current.x, Y ? look.y : current.y, Z ? look.z : current.z);
	}
}
