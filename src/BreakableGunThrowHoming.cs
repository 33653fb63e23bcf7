/*
 * Replaces the swing's damage pass with a throw. After delaytime it schedules SwitchBack for
 * TimeUntilSwitchBack seconds later, hides the held gun model and spawns BrokenModel; this
 * override sends no damage itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;


public class BreakableGunThrowHoming : BreakableGunSwing
{
    [SerializeField]
    GameObject ModelToStab;
    [SerializeField]
    GameObject BloodSquirt;
    public float addedForwardVec;
    public Vector3 PositionRelativeToCamera;
    public float delaytime = 0.2f;
    public bool useModelTransform = true;
    public float TimeUntilSwitchBack = 1f;

    protected override IEnumerator DealDamage()
    {
        yield return new WaitForSeconds(delaytime);
        // Gun replacement animation
        if (ToggleableModel != null)
        {
            Invoke("SwitchBack", TimeUntilSwitchBack);
            ToggleableModel.gameObject.SetActive(false);
            // Spawns either at the model's pose pushed addedForwardVec along the camera forward,
            // or at the camera position plus that offset facing the player's forward.
            if (useModelTransform == true)
            {
                Object.Instantiate(BrokenModel, ToggleableModel.position + StrafeMan_Controller.playerComponent.CameraForward * addedForwardVec, ToggleableModel.rotation);
            }
            else
            {
                Object.Instantiate(BrokenModel, StrafeMan_Controller.playerComponent.myCameraComponent.transform.position + StrafeMan_Controller.playerComponent.CameraForward * addedForwardVec, Quaternion.LookRotation(StrafeMan_Controller.playerComponent.transform.forward));
            }
        }
    }
}
