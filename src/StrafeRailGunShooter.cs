/*
 * Rail gun shooter that, on each enable, reapplies the muzzle flash position, scale and fade speed
 * and creates a crosshair parented to the main camera. It destroys that crosshair again on
 * disable.
 */
using UnityEngine;

public class StrafeRailGunShooter : vp_FPWeaponShooter
{

	public GameObject CrossHair;
	public GameObject visibleCrosshair;
	public Vector2 scale;
	public Vector3 CrossHair_ScreenPos = new Vector3(.506f, .5f, .2f);

	protected override void OnEnable()
	{
		base.OnEnable();

		if (m_MuzzleFlash != null)
		{
			m_MuzzleFlash.transform.localPosition = MuzzleFlashPosition;
			m_MuzzleFlash.transform.localScale = MuzzleFlashScale;
			// SetFadeSpeed is sent without requiring a receiver, so a flash object without that
			// method is left as it is.
			m_MuzzleFlash.SendMessage("SetFadeSpeed", MuzzleFlashFadeSpeed, SendMessageOptions.DontRequireReceiver);
		}


		visibleCrosshair = ((GameObject)GameObject.Instantiate(CrossHair));

		visibleCrosshair.transform.rotation = StrafeMan_Controller.playerComponent.myCamera.transform.rotation;
		// Placed at viewport x .506, y .5 at depth CrossHair_ScreenPos.z; after parenting, local z
		// is set to the same depth.
		visibleCrosshair.transform.position = StrafeMan_Controller.playerComponent.myCameraComponent.ViewportToWorldPoint(CrossHair_ScreenPos);
		visibleCrosshair.transform.parent = StrafeMan_Controller.playerComponent.myCamera.mainCamera.transform;

		visibleCrosshair.transform.localScale = new Vector3(scale.x, scale.y, 1f);
		visibleCrosshair.transform.localPosition = new Vector3(visibleCrosshair.transform.localPosition.x,
															visibleCrosshair.transform.localPosition.y,
															CrossHair_ScreenPos.z);
		


		


	}

	protected override void OnDisable()
	{
		base.OnDisable();
		// Each enable instantiates a new crosshair, so destroying it here keeps one alive per
		// enable cycle.
		Destroy(visibleCrosshair);
	}
    protected override void LateUpdate()
	{
		base.LateUpdate();
	}

}
