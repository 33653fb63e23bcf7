/*
 * Holds the hand model's pieces: enabling records the current zone and starts the acid spray,
 * SetPart gives the renderer the material at the part ID's index, and the AE_ methods stop and
 * restart the spray.
 */
using UnityEngine;
using System;

public class TeleporterPartRef : MonoBehaviour
{
    public Renderer renderer;
    public Material[] Materials;
    public GameObject acid;
    public StrafeMan_Controller.Zone zone;
    public GameObject AcidSpray;

    private void OnEnable()
    {
        zone = StrafeMan_Controller.CurrentZone;
        AcidSpray.SetActive(true);
    }

    public void SetPart(int Index)
    {
        for(int i = 0; i < Materials.Length; i++)
        {
            if(i == Index)
            {
                renderer.material = Materials[i];
            }
        }
    }

    public void AE_StopSpray()
    {
        AcidSpray.SetActive(false);
    }

    public void AE_StartSpray()
    {
        AcidSpray.SetActive(true);
    }
}
