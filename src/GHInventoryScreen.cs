/*
 * A menu that mirrors the GoingHome inventory in a grid of up to twelve item images, four per row.
 * On enable it fills the slots, clears the outlines and selects the first item if there is one.
 * Update moves the selection with the UI axes, one step horizontally or four vertically, with a
 * short cooldown. SelectItem lights the chosen outline and shows the item's localized description
 * and large sprite. ExitInventory closes the menu and resumes dialogue and music.
 */
using UnityEngine;
using UnityEngine.UI;

public class GHInventoryScreen : BaseMenuController {

	// Use this for initialization
	public Text ItemDescription;
	public Image[] ItemImages;
	public GameObject[] Outlines;
	public Image BigImage;
	float ButtonCoolDownTimer;
	int SelectedItem = -1;
	public static GHInventoryScreen TheInventoryScreen;

	void OnEnable () 
	{
		TheInventoryScreen = this;


		if (GoingHome.TheGoingHome == null) return;
		// ItemImages needs at least twelve entries. Slots past the inventory count are hidden.
		for (int i = 0; i < 12; i++) {
			if (GoingHome.TheGoingHome.Inventory.Count > i) {
				ItemImages [i].sprite = GoingHome.TheGoingHome.Inventory [i].Sprite;
				ItemImages [i].SetNativeSize ();
				ItemImages [i].gameObject.SetActive (true);
			} else {
				ItemImages [i].gameObject.SetActive (false);
			}
		}

		for (int i = 0; i < Outlines.Length; i++) {
			Outlines [i].SetActive (false);
		}

		if (GoingHome.TheGoingHome.Inventory.Count == 0) {
			ItemDescription.text = string.Empty;
			SelectedItem = -1;
			BigImage.enabled = false;
		} else {
			SelectItem (0);
		}

	}

	void Update()
	{
		int InventoryCount = GoingHome.TheGoingHome.Inventory.Count;
		if (ButtonCoolDownTimer > 0) {
			// Releasing both axes clears the cooldown, so separate taps move at once. Holding a
			// direction repeats every 0.25 s of unscaled time, which keeps working with a zero
			// time scale.
			if (Input.GetAxis ("UIHorizontal") == 0 && Input.GetAxis ("UIVertical") == 0) {
				ButtonCoolDownTimer = 0;
			}
			ButtonCoolDownTimer -= Time.unscaledDeltaTime;
		}
		if (InventoryCount > 0 && ButtonCoolDownTimer <= 0) 
		{
			if (InventoryCount > SelectedItem + 1 && Input.GetAxis("UIHorizontal") > 0)
			{
				SelectedItem += 1;
				SelectItem (SelectedItem);
				ButtonCoolDownTimer = 0.25f;
			}

			if (SelectedItem - 1 >= 0 && Input.GetAxis("UIHorizontal") < 0)
			{
				SelectedItem -= 1;
				SelectItem (SelectedItem);
				ButtonCoolDownTimer = 0.25f;
			}
			// Down moves to the next row. For example, from slot 2 with 7 items, 7 > 6, so the
			// selection moves to slot 6.
			if (InventoryCount > SelectedItem + 4 && Input.GetAxis("UIVertical") < 0)
			{
				SelectedItem += 4;
				SelectItem (SelectedItem);
				ButtonCoolDownTimer = 0.25f;
			}
			if (SelectedItem - 4 >= 0 && Input.GetAxis("UIVertical") > 0)
			{
				SelectedItem -= 4;
				SelectItem (SelectedItem);
				ButtonCoolDownTimer = 0.25f;
			}
		}

	}

	public void SelectItem(int ItemSlot)
	{
		if (GoingHome.TheGoingHome.Inventory.Count > ItemSlot) 
		{
			SelectedItem = ItemSlot;
			for (int i = 0; i < Outlines.Length; i++) {
				Outlines [i].SetActive (false);
			}
			Outlines [ItemSlot].SetActive (true);
			ItemDescription.text = SmartLocalization.LanguageManager.Instance.GetTextValue(GoingHome.TheGoingHome.Inventory [ItemSlot].Description);
			BigImage.sprite = GoingHome.TheGoingHome.Inventory [ItemSlot].Sprite;
			BigImage.enabled = true;
		}
	}

	public void ExitInventory()
	{

		MenuManager.Instance.ExitGHInventory ();
		GoingHome.TheGoingHome.InventoryOpen = false;
		GoingHome.TheGoingHome.Blur.enabled = false;
		if (GoingHome.TheGoingHome.HasCurrentDialogue ()) GoingHome.TheGoingHome.CurrentDialogue.UnPause ();
		GoingHome.TheGoingHome.MusicPlayer.UnPause ();

	}
}
