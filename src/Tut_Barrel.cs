/*
 * Shows a barrel's renderers only while the barrel type is FuseBarrel and the player holds
 * BarrelThrow. It hides them whenever the barrel's health is zero or below.
 */
using UnityEngine;

public class Tut_Barrel : MonoBehaviour
{
    protected Renderer[] renderers;
    protected HealthHandler hh;

   

    void Start()
    {
        renderers = GetComponentsInChildren<Renderer>();
        // May be null, in which case Update skips the health check.
        hh = HealthHandler.getHandler(gameObject);
    }

    void Update()
    {
        if (hh != null && hh.health <= 0)
        {
            setRenderersOn(false);
            return;
        }

        // Checked every frame, so switching weapons changes visibility at once.
        if (BarrelRef.MyType == BarrelRef.BarrelType.FuseBarrel && StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeaponName.Get() == "BarrelThrow")
        {
            setRenderersOn(true);
        }
        else
        {
            setRenderersOn(false);
        }
    }

    private void setRenderersOn(bool on)
    {
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].enabled = on;
        }
    }
}
