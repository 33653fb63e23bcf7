/*
 * Runs the credits step. While enabled it keeps the player's Scrap at 200 or more, shows a
 * description and a center instruction line, and waits for the ScrapLord to dispense credits. The
 * first dispense locks interaction. Once the clip left over from the previous step has had time to
 * end, it plays a completion clip, starts subtitle 12 from its beginning and advances the
 * tutorial. OnDisable unsubscribes and returns the text handle.
 */
using UnityEngine;

public class CreditsZoneController : MonoBehaviour
{
    private const int minScrapAmountRequired = 200;

    [SerializeField]
    private AudioClip CompletionClip;
    [SerializeField]
    private ScrapLord scrapLord;

    private bool completed;

    /// <summary>
    /// Time.time by which audio still playing on entry should have finished, computed at enable
    /// time from TutorialController.LeftoverAudioClipDuration.
    /// </summary>
    private float endingTimeForStartingClip;

    private CenterTextController.CenterTextHandle centerTextHandle;

    private void OnEnable()
    {
        scrapLord.CreditsDispensedCallback += OnCreditsDispensed;

        StrafeMan_Controller.playerComponent.GetComponent<vp_SimpleInventory>().AddItemChangeListener("Scrap", OnScrapAmountChanged);
        int scrapAmount = StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send("Scrap");
        // E.g. 50 Scrap on entry adds 150 to reach 200.
        if (scrapAmount < minScrapAmountRequired)
        {
            StrafeMan_Controller.playerComponent.myEventHandler.AddItem.Try("Scrap", minScrapAmountRequired - scrapAmount);
        }

        StrafeMan_Controller.playerComponent.MyDescriptionText.ShowText("0237", false);

        centerTextHandle = CenterTextController.Instance.GetTextHandle();
        centerTextHandle.text = SmartLocalization.LanguageManager.Instance.GetTextValue("0233");

        endingTimeForStartingClip = Time.time + TutorialController.LeftoverAudioClipDuration;
    }

    private void OnDisable()
    {
        scrapLord.CreditsDispensedCallback -= OnCreditsDispensed;

        StrafeMan_Controller.playerComponent.GetComponent<vp_SimpleInventory>().RemoveItemChangeListener("Scrap", OnScrapAmountChanged);
        StrafeMan_Controller.playerComponent.MyDescriptionText.WipeText();
        CenterTextController.Instance.ReturnTextHandle(centerTextHandle);
        centerTextHandle = null;
        
    }

    /// <summary>
    /// Keeps the floor whenever Scrap changes by adding exactly the shortfall.
    /// </summary>
    private void OnScrapAmountChanged(string itemName, int newAmount)
    {
        if (itemName == "Scrap")
        {
            if (newAmount < minScrapAmountRequired)
            {
                StrafeMan_Controller.playerComponent.myEventHandler.AddItem.Try("Scrap", minScrapAmountRequired - newAmount);
            }
        }
    }

    private void OnCreditsDispensed()
    {
        // Only the first dispense counts; later ones return here.
        if (completed)
        {
            return;
        }
        StrafeMan_Controller.playerComponent.myInput.AllowInteract = false;
        completed = true;

        // If the leftover clip should already be over, finish now; otherwise wait out the
        // remainder, e.g. enabled at 10.0 with 3 s left and dispensed at 11.5 waits 1.5 s.
        if (Time.time > endingTimeForStartingClip)
        {
            PlayClipAndGotoNextState();
        }
        else
        {
            // Invoke looks the method up by this name string, so renaming PlayClipAndGotoNextState
            // must also change the literal.
            Invoke("PlayClipAndGotoNextState", endingTimeForStartingClip - Time.time);
        }
    }

    private void PlayClipAndGotoNextState()
    {
        TutorialController.PlayClip(CompletionClip);
        // CurrentSubtitle is set first because the next lines index MySubtitles with it; resetting
        // CurrentTime starts that entry from its beginning.
        TutorialSubtitles.Subs.CurrentSubtitle = 12;
        TutorialSubtitles.Subs.CurrentTime = 0;
        TutorialSubtitles.Subs.MySubtitles[TutorialSubtitles.Subs.CurrentSubtitle].PlayNow = true;
        TutorialController.GoToNextState();
    }
}
