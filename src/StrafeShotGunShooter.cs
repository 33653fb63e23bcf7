/*
 * Shotgun weapon shooter that spawns its own crosshair while enabled and configures the muzzle
 * flash from inspector values. It also calls Refresh on each of its first ten late updates.
 */
using UnityEngine;
using System;
using cakeslice;

public class StrafeShotGunShooter : vp_FPWeaponShooter
{
    private Camera playerCamera;
    public GameObject CrossHair;
    private int needFresh = 10;
    public GameObject visibleCrosshair;
    public Vector2 scale;
    public Vector3 CrossHair_ScreenPos = new Vector3(0.506f, 0.5f, 0.2f);
    protected override void Start()
    {
        base.Start();
        playerCamera = StrafeMan_Controller.playerComponent.myCamera.GetComponent<Camera>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if(CrossHair != null)
        {
            visibleCrosshair = UnityEngine.Object.Instantiate(CrossHair);
            visibleCrosshair.transform.rotation = StrafeMan_Controller.playerComponent.myCamera.transform.rotation;
            // The x and y of CrossHair_ScreenPos are viewport fractions and z is the distance from
            // the camera; the local z is set again after parenting to the camera.
            visibleCrosshair.transform.position = StrafeMan_Controller.playerComponent.myCameraComponent.ViewportToWorldPoint(CrossHair_ScreenPos);
            visibleCrosshair.transform.parent = StrafeMan_Controller.playerComponent.myCamera.mainCamera.transform;
            visibleCrosshair.transform.localScale = new Vector3(scale.x, scale.y, 1f);
            visibleCrosshair.transform.localPosition = new Vector3(visibleCrosshair.transform.localPosition.x, visibleCrosshair.transform.localPosition.y, CrossHair_ScreenPos.z);
        }
        
        if (m_MuzzleFlash != null)
        {
            m_MuzzleFlash.transform.localPosition = MuzzleFlashPosition;
            m_MuzzleFlash.transform.localScale = MuzzleFlashScale;
            // The receiver is optional, so a flash without SetFadeSpeed raises no error.
            m_MuzzleFlash.SendMessage("SetFadeSpeed", MuzzleFlashFadeSpeed, SendMessageOptions.DontRequireReceiver);
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Destroying on disable pairs with the spawn in OnEnable, so each enable leaves only one
        // crosshair.
        Destroy(this.visibleCrosshair);
    }
    protected override void LateUpdate()
    {
        base.LateUpdate();
        // needFresh counts down from 10 and is not reset by OnEnable, so Refresh runs on only the
        // first ten LateUpdate calls in the component's life.
        if(needFresh > 0)
        {
            Refresh();
            needFresh--;
        }
        
    }
}
