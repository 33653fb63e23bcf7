/*
 * Runs the bench step of the tutorial. While enabled it keeps the player's Scrap at 2000 or more,
 * shows a description, and lists two center-screen tasks. It listens to the bench's four creation
 * callbacks. Either size of ammo strikes through the ammo task, and either size of armor strikes
 * through the armor task. Once both are done, CheckCompletion blocks interaction and advances the
 * tutorial a single time. OnDisable undoes each subscription and returns both text handles, so
 * enable and disable must pair up.
 */
using UnityEngine;

public class BenchZoneController : MonoBehaviour
{
    /// <summary>
    /// Floor for the player's Scrap during this step; both the enable-time top-up and the change
    /// listener refill to exactly this amount.
    /// </summary>
    private const int minRequiredScrap = 2000;

    [SerializeField]
    private Bench bench;

    /// <summary>
    /// Latches after the first completion so that further crafts cannot call GoToNextState again.
    /// </summary>
    private bool completed;

    /// <summary>
    /// Set by either size and never cleared, so the order in which armor and ammo are crafted does
    /// not matter.
    /// </summary>
    private bool armorCreated;
    private bool ammoCreated;

    /// <summary>
    /// Borrowed from CenterTextController in OnEnable and returned in OnDisable; null while the
    /// component is disabled.
    /// </summary>
    private CenterTextController.CenterTextHandle craftAmmoTextHandle;
    private CenterTextController.CenterTextHandle craftArmorTextHandle;

    private void OnEnable()
    {
        // Big and small variants share one handler, so crafting either size counts for the ammo
        // task.
        bench.BigAmmoCreatedCallback += AmmoCreated;
        bench.SmallAmmoCreatedCallback += AmmoCreated;
        bench.BigArmorCreatedCallback += ArmorCreated;
        bench.SmallArmorCreatedCallback += ArmorCreated;

        StrafeMan_Controller.playerComponent.GetComponent<vp_SimpleInventory>().AddItemChangeListener("Scrap", OnScrapAmountChanged);
        // Top up on entry as well as on change: holding 500 Scrap here adds 1500, giving 2000.
        int scrapAmount = StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send("Scrap");
        if (scrapAmount < minRequiredScrap)
        {
            StrafeMan_Controller.playerComponent.myEventHandler.AddItem.Try("Scrap", minRequiredScrap - scrapAmount);
        }

        StrafeMan_Controller.playerComponent.MyDescriptionText.ShowText("0237", false);

        craftAmmoTextHandle = CenterTextController.Instance.GetTextHandle();
        craftAmmoTextHandle.text = SmartLocalization.LanguageManager.Instance.GetTextValue("0234");

        craftArmorTextHandle = CenterTextController.Instance.GetTextHandle();
        craftArmorTextHandle.text = SmartLocalization.LanguageManager.Instance.GetTextValue("0235");
    }

    private void OnDisable()
    {
        bench.BigAmmoCreatedCallback -= AmmoCreated;
        bench.SmallAmmoCreatedCallback -= AmmoCreated;
        bench.BigArmorCreatedCallback -= ArmorCreated;
        bench.SmallArmorCreatedCallback -= ArmorCreated;

        StrafeMan_Controller.playerComponent.GetComponent<vp_SimpleInventory>().RemoveItemChangeListener("Scrap", OnScrapAmountChanged);

        StrafeMan_Controller.playerComponent.MyDescriptionText.WipeText();

        CenterTextController.Instance.ReturnTextHandle(craftArmorTextHandle);
        CenterTextController.Instance.ReturnTextHandle(craftAmmoTextHandle);

        craftAmmoTextHandle = null;
        craftArmorTextHandle = null;
    }

    /// <summary>
    /// Adds exactly the shortfall whenever the count drops below the floor; a count of 1200 after a
    /// craft adds 800, back to 2000, and counts at or above 2000 are left alone.
    /// </summary>
    private void OnScrapAmountChanged(string itemName, int newAmount)
    {
        if (itemName == "Scrap")
        {
            if (newAmount < minRequiredScrap)
            {
                StrafeMan_Controller.playerComponent.myEventHandler.AddItem.Try("Scrap", minRequiredScrap - newAmount);
            }
        }
    }

    private void AmmoCreated()
    {
        ammoCreated = true;
        // The bench callbacks are only attached while enabled, so the handle set in OnEnable is
        // non-null here.
        craftAmmoTextHandle.strikeThrough = true;

        CheckCompletion();
    }

    private void ArmorCreated()
    {
        armorCreated = true;
        craftArmorTextHandle.strikeThrough = true;

        CheckCompletion();
    }

    private void CheckCompletion()
    {
        // Both flags must be set, and completed keeps a later craft from running the transition
        // again.
        if (!completed && armorCreated && ammoCreated)
        {
            completed = true;
            StrafeMan_Controller.playerComponent.myInput.AllowInteract = false;
            TutorialController.GoToNextState();
        }
    }

}
