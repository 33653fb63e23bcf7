/*
 * Runs the lift step. On enable it switches the player to weapon 0, removes the BarrelThrow item,
 * shows a description and hooks the lift's stage-1 activation. When that stage starts, the blocker
 * is turned on and the description is cleared and no longer re-shown. The public OnCrushTriggerHit
 * completes the step only if the player is grounded. It locks all four input flags, fakes the
 * player's death, shows the UI camera and blood-wipe mask, and advances the tutorial.
 */
using UnityEngine;
using UnityEngine.UI;

public class LiftZoneController : MonoBehaviour
{
    [SerializeField]
    private ActivateMovement LiftMovement;
    [SerializeField]
    private GameObject Blocker;
    [SerializeField]
    private Camera UICamera;
    [SerializeField]
    private WipeMask BloodWipeMask;

    private bool completed;

    /// <summary>
    /// Set once the lift goes up; from then on the trigger handlers stop re-showing the
    /// description.
    /// </summary>
    private bool disableDescriptionText;

    private CenterTextController.CenterTextHandle centerTextHandle;

    private void OnEnable()
    {
        StrafeMan_Controller.playerComponent.myEventHandler.SetWeapon.TryStart(0);
        StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try("BarrelThrow", 1);

        StrafeMan_Controller.playerComponent.MyDescriptionText.ShowText("0248", false);

        centerTextHandle = CenterTextController.Instance.GetTextHandle();

        // Only index 1 is hooked, so StageActivatedCallbacks must have at least two entries.
        LiftMovement.StageActivatedCallbacks[1] += OnLiftGoingUp;
    }

    private void OnDisable()
    {
        StrafeMan_Controller.playerComponent.MyDescriptionText.WipeText();
        CenterTextController.Instance.ReturnTextHandle(centerTextHandle);
        centerTextHandle = null;

        LiftMovement.StageActivatedCallbacks[1] -= OnLiftGoingUp;
    }

    public void OnCrushTriggerHit()
    {
        if (!completed)
        {
            // A crush hit while airborne is ignored and can fire again later, since completed
            // stays false.
            if (StrafeMan_Controller.playerComponent.Grounded)
            {
                completed = true;
                StrafeMan_Controller.playerComponent.myInput.AllowGameplayInput = false;
                StrafeMan_Controller.playerComponent.myInput.AllowInteract = false;
                StrafeMan_Controller.playerComponent.myInput.AllowJump = false;
                StrafeMan_Controller.playerComponent.myInput.AllowMouseLook = false;

                StrafeMan_Controller.playerComponent.FakeDeath();

                UICamera.gameObject.SetActive(true);
                BloodWipeMask.enabled = true;

                TutorialController.GoToNextState();
            }
        }
    }

    private void OnLiftGoingUp()
    {
        Blocker.SetActive(true);
        disableDescriptionText = true;
        StrafeMan_Controller.playerComponent.MyDescriptionText.WipeText();
    }

    /// <summary>
    /// Entering and leaving the trigger both wipe and then re-show the same text.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (disableDescriptionText)
        {
            return;
        }
        StrafeMan_Controller.playerComponent.MyDescriptionText.WipeText();
        StrafeMan_Controller.playerComponent.MyDescriptionText.ShowText("0248", false);
    }

    private void OnTriggerExit(Collider other)
    {
        if (disableDescriptionText)
        {
            return;
        }
        StrafeMan_Controller.playerComponent.MyDescriptionText.WipeText();
        StrafeMan_Controller.playerComponent.MyDescriptionText.ShowText("0248", false);
    }
}
