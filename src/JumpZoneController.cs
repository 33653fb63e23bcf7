/*
 * Runs the jump step. On enable it shows a description, registers this component with the player's
 * event handler, through which OnStart_Jump receives jump starts, and borrows a center text
 * handle. The first jump plays the completion clip and advances the tutorial once. Each jump, the
 * first included, writes a counter line with a random localized adjective. After the first, the
 * adjective is never the same as the previous one. More than ten jumps triggers an achievement
 * unlock.
 */
using UnityEngine;

public class JumpZoneController : MonoBehaviour
{
    [SerializeField]
    private AudioClip CompletionClip;
    [SerializeField]
    private Transform InitialGroundPosition;

    /// <summary>
    /// Localization keys for the adjectives; one is picked at random per jump.
    /// </summary>
    private string[] AdjectiveList = {
          "0240",
          "0241",
          "0242",
          "0243",
          "0244",
          "0245",
          "0246",
    };

    private string centerFormatTextSingular = "{0} {1} ";
    private string centerFormatTextPlural = "{0} {1} ";

    /// <summary>
    /// -1 means no adjective has been shown yet; afterwards it holds the index last shown, which
    /// the next jump must avoid.
    /// </summary>
    private int previousRandomIndex = -1;
    private int timesJumped;

    private bool completed;

    private CenterTextController.CenterTextHandle centerTextHandle;

    private void OnEnable()
    {
        StrafeMan_Controller.playerComponent.MyDescriptionText.ShowText("0239", false);
        StrafeMan_Controller.playerComponent.myEventHandler.Register(this);

        centerTextHandle = CenterTextController.Instance.GetTextHandle();
    }

    private void OnDisable()
    {
        StrafeMan_Controller.playerComponent.MyDescriptionText.WipeText();
        StrafeMan_Controller.playerComponent.myEventHandler.Unregister(this);
        CenterTextController.Instance.ReturnTextHandle(centerTextHandle);
        centerTextHandle = null;
    }

    protected virtual void OnStart_Jump()
    {
        timesJumped++;

        // Checked on every jump, so the unlock call is made again on the eleventh jump and each
        // one after.
        if (timesJumped > 10)
        {
            AchievementManager.UnlockAchievement(AchievementManager.AchievementId.PLUMP_QUADS);
        }

        if (!completed)
        {
            completed = true;
            TutorialController.PlayClip(CompletionClip);
            TutorialController.GoToNextState();

            previousRandomIndex = Random.Range(0, AdjectiveList.Length);
            // Language 0 gets the format string plus a trailing localized word and "!"; any other
            // language gets "count: adjective", e.g. "3: " followed by the adjective.
            if (SettingsController.Language != 0)
            {
                centerTextHandle.text = timesJumped.ToString() + ": " + SmartLocalization.LanguageManager.Instance.GetTextValue(AdjectiveList[previousRandomIndex]);
            }
            else
            {
                centerTextHandle.text =
                    string.Format(centerFormatTextSingular, timesJumped, SmartLocalization.LanguageManager.Instance.GetTextValue(AdjectiveList[previousRandomIndex]))
                    + SmartLocalization.LanguageManager.Instance.GetTextValue("0075") + "!";
            }
        }
        else
        {
            int randomIndex = Random.Range(0, AdjectiveList.Length);

            // Redraws until the index differs from the last one; with seven entries each draw
            // repeats with chance 1/7, so the loop normally ends after a draw or two.
            while (randomIndex == previousRandomIndex)
            {
                randomIndex = Random.Range(0, AdjectiveList.Length);
            }
            previousRandomIndex = randomIndex;

            if (SettingsController.Language != 0)
            {
                centerTextHandle.text = timesJumped.ToString() + ": " + SmartLocalization.LanguageManager.Instance.GetTextValue(AdjectiveList[previousRandomIndex]);
            }
            else
            {
                centerTextHandle.text =
                   string.Format(centerFormatTextPlural, timesJumped, SmartLocalization.LanguageManager.Instance.GetTextValue(AdjectiveList[previousRandomIndex]))
                    + SmartLocalization.LanguageManager.Instance.GetTextValue("0247") + "!";
            }
        }


    }
}
