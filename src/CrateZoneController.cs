/*
 * Runs the upgrade-crate step. On enable it shows a description and a center line reading 0/4 plus
 * a localized label. It then gives the player the StrafeMachineGun and equips it two frames later.
 * Four stat handlers, hooked to the player's stat-change events in Start, store the latest value
 * of each stat and recompute their sum. Each change redraws the line as sum/4 and advances the
 * tutorial once the sum reaches 4. OnDisable returns the text handle and removes the gun.
 */
using UnityEngine;
using System.Collections;

public class CrateZoneController : MonoBehaviour
{
    private CenterTextController.CenterTextHandle centerTextHandle;

    /// <summary>
    /// Latest value reported for each stat; each starts at zero until its event fires.
    /// </summary>
    private int damageVal;
    private int accuracyVal;
    private int capacityVal;
    private int fireRateVal;

    private string centerTextStringFormat = "{0}/{1}";

    private void OnEnable()
    {
        StrafeMan_Controller.playerComponent.MyDescriptionText.ShowText("0236", false);

        centerTextHandle = CenterTextController.Instance.GetTextHandle();
        centerTextHandle.text = string.Format(centerTextStringFormat, 0, 4) + " " + SmartLocalization.LanguageManager.Instance.GetTextValue("0238");

        StrafeMan_Controller.playerComponent.myEventHandler.AddItem.Try("StrafeMachineGun", 1);
        StartCoroutine(EquipWeapon());
    }

    private void OnDisable()
    {
        StrafeMan_Controller.playerComponent.MyDescriptionText.WipeText();
        CenterTextController.Instance.ReturnTextHandle(centerTextHandle);
        centerTextHandle = null;
        StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try("StrafeMachineGun", 1);
    }

    private IEnumerator EquipWeapon()
    {
        // Equipping waits two end-of-frame ticks after the gun is added in OnEnable instead of
        // happening in the same frame.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        StrafeMan_Controller.playerComponent.myEventHandler.SetWeaponByName.Try("StrafeMachineGun");
    }

    private void Start()
    {
        // Subscribed in Start rather than OnEnable, so the handlers stay attached while the
        // component is disabled; CheckFinished's null check on the handle makes them do nothing
        // then.
        StrafeMan_Controller player = StrafeMan_Controller.playerComponent;
        player.OnDamageStatChanged += DamageStat;
        player.OnAccuracyStatChanged += AccuracyStat;
        player.OnCapacityStatChanged += CapacityStat;
        player.OnFireRateStatChanged += FireRateStat;
    }

    private void DamageStat(int newValue)
    {
        damageVal = newValue;
        CheckFinished();
    }
    private void AccuracyStat(int newValue)
    {
        accuracyVal = newValue;
        CheckFinished();
    }
    private void CapacityStat(int newValue)
    {
        capacityVal = newValue;
        CheckFinished();
    }
    private void FireRateStat(int newValue)
    {
        fireRateVal = newValue;
        CheckFinished();
    }

    private void CheckFinished()
    {
        // The handle is null while disabled, so stat changes then neither redraw the text nor
        // advance the tutorial.
        if (centerTextHandle == null)
        {
            return;
        }
        // E.g. damage 1, accuracy 2, capacity 0 and fire rate 1 give 4, shown as 4/4, which
        // advances the tutorial.
        int statSum = accuracyVal + damageVal + capacityVal + fireRateVal;
        centerTextHandle.text = string.Format(centerTextStringFormat, statSum, 4) + " " + SmartLocalization.LanguageManager.Instance.GetTextValue("0238");

        // There is no latch here, so each further change that keeps the sum at 4 or above calls
        // GoToNextState again while enabled.
        if (statSum >= 4)
        {
            TutorialController.GoToNextState();
        }
    }
}
