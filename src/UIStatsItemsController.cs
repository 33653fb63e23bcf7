using UnityEngine;
using UnityEngine.UI;

public class UIStatsItemsController : MonoBehaviour
{
	[SerializeField]
	Image ItemPrefab;

	[SerializeField]
	RectTransform ItemsGroupParent;

	[SerializeField]
	Text NoItemsText;

	//Where the top-left icon should start at
	[SerializeField]
	Vector2 StartingIconPosition;

	//Two directions the icons can be arranged in
	[SerializeField]
	Vector2 IconPositionOffsets;

	[SerializeField]
	ItemIconPair[] ItemIconPairs;

	public void SetupItemIcons()
	{
		//First destroy any existing ones
		for (int i = 0; i < ItemsGroupParent.childCount; i++)
		{
			Destroy(ItemsGroupParent.GetChild(i).gameObject);
		}

		//First find all the items we have
		vp_SimpleInventory inventory = StrafeMan_Controller.playerComponent.GetComponent<vp_SimpleInventory>();
		int createdItems = 0;
		for (int i = 0; i < ItemIconPairs.Length; i++)
		{
			ItemIconPair iip = ItemIconPairs[i];
			//If we have the item, create an icon
			if (inventory.HaveItem(iip.ItemName))
			{
				//Calculate the position this icon should be in
				int x = createdItems / 2;
				int y = createdItems % 2;
				Vector2 position = StartingIconPosition + Vector2.right * x * IconPositionOffsets.x + Vector2.up * y * IconPositionOffsets.y;
				
				//Create the icon
				Image newIcon = Instantiate(ItemPrefab);
				newIcon.gameObject.SetActive(true);
				//Set the icon's image
				newIcon.sprite = iip.Image;

				//Convert it to RectTransform
				RectTransform newIconTransform = newIcon.GetComponent<RectTransform>();
				//Set the icon's parent to this
				newIconTransform.SetParent(ItemsGroupParent, false);
				//And set the anchoredPositions
				newIconTransform.anchoredPosition = position;

				//increment the icon so the next ones are lined up correctly
				createdItems++;
			}
		}

		//And show or hide the none icon depending on if any items were created
		if (createdItems == 0)
		{
			ItemsGroupParent.gameObject.SetActive(false);
			NoItemsText.gameObject.SetActive(true);
		}
		else
		{
			ItemsGroupParent.gameObject.SetActive(true);
			NoItemsText.gameObject.SetActive(false);
		}
	}
}
