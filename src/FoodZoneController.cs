/*
 * Runs the food step. On enable it re-enables the player's camera and character controller. It
 * switches the camera from its Dead state back to Default at a fixed local position and starts
 * fading out the blood-wipe overlay. The fade waits 4.4 s, then ramps the overlay's alpha from 1
 * toward 0 over 1.5 s, then restores interaction and hides the overlay. The first food dispense
 * advances the tutorial.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class FoodZoneController : MonoBehaviour
{
    [SerializeField]
    private FoodDispenser foodDispenser;
    [SerializeField]
    private RawImage bloodWipeImage;

    private bool completed;

    private void OnEnable()
    {
        foodDispenser.FoodDispensedCallback += OnFoodDispensed;

        StrafeMan_Controller.playerComponent.MyDescriptionText.ShowText("0237", false);

        StrafeMan_Controller.playerComponent.myCamera.enabled = true;
        StrafeMan_Controller.playerComponent.CharacterController.enabled = true;

        StrafeMan_Controller.playerComponent.myCamera.SetState("Dead", false, false, false);
        StrafeMan_Controller.playerComponent.myCamera.SetState("Default", true, false, false);

        StrafeMan_Controller.playerComponent.myCamera.transform.localPosition = new Vector3(0, 2.2f, 0.1f);

        StartCoroutine(FadeOutBloodWipe(bloodWipeImage));
    }

    private void OnDisable()
    {
       foodDispenser.FoodDispensedCallback -= OnFoodDispensed;

        StrafeMan_Controller.playerComponent.MyDescriptionText.WipeText();
    }

    private void OnFoodDispensed()
    {
        // Only the first dispense advances the tutorial.
        if (completed)
        {
            return;
        }

        completed = true;

        TutorialController.GoToNextState();
    }

    private IEnumerator FadeOutBloodWipe(RawImage bloodWipeImage)
    {
        yield return new WaitForSeconds(4.4f);
        float startTime = Time.time;
        float endTime = Time.time + 1.5f;
        while (Time.time < endTime)
        {
            // t runs from 0 toward 1; 0.75 s into the fade gives t = 0.5 and alpha 0.5. The loop
            // exits before t reaches 1, and the overlay is then deactivated rather than set to
            // alpha 0.
            float t = (Time.time - startTime) / 1.5f;
            Color newColor = Color.white;
            newColor.a = 1 - t;
            bloodWipeImage.color = newColor;

            yield return new WaitForEndOfFrame();
        }
        // Interaction is restored only here, after the fade has ended.
        StrafeMan_Controller.playerComponent.myInput.AllowInteract = true;
        bloodWipeImage.gameObject.SetActive(false);
    }
}
