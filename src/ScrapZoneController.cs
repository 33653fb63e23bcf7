/*
 * Runs a tutorial step that counts the player's Scrap inventory and advances the tutorial once the
 * count reaches the number of children under ScrapsParent. The count is shown in a center text
 * handle that is borrowed while the step is enabled.
 */
using UnityEngine;

public class ScrapZoneController : MonoBehaviour
{
	[SerializeField]
	Transform ScrapsParent;

	int numScrap;

	vp_SimpleInventory playerInventory;

	CenterTextController.CenterTextHandle centerTextHandle;

	string centerTextStringFormat = "{0}/{1} ";

	void OnEnable()
	{
		centerTextHandle = CenterTextController.Instance.GetTextHandle();
		// On the first enable Start has not run yet, so Start subscribes instead.
		if(playerInventory != null)
		{
			playerInventory.AddItemChangeListener("Scrap", OnScrapChanged);
		}
	}

	void OnDisable()
	{
		playerInventory.RemoveItemChangeListener("Scrap", OnScrapChanged);
		CenterTextController.Instance.ReturnTextHandle(centerTextHandle);
		centerTextHandle = null;
	}

	void Start()
	{
		numScrap = ScrapsParent.childCount;

		playerInventory = StrafeMan_Controller.playerComponent.GetComponent<vp_SimpleInventory>();
		playerInventory.AddItemChangeListener("Scrap", OnScrapChanged);

		OnScrapChanged("Scrap", 0);
	}

	void OnScrapChanged(string itemName, int newValue)
	{
		// Integer division by 500 per piece, so a value of 1250 counts as 2.
		var scrapCount = newValue / 500;
		if(scrapCount >= numScrap)
		{
			// Finished tutorial
			TutorialController.GoToNextState(null);
		}
		
		centerTextHandle.text = string.Format(centerTextStringFormat, scrapCount, numScrap) + SmartLocalization.LanguageManager.Instance.GetTextValue("0096");
	}
}
