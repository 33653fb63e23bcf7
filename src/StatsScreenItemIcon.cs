/*
 * Shows the player's collected items as a grid of icons, either in the pause stats view or on the
 * game-over screen. SetIcons fills the grid from the item list. Outside game over it picks one of
 * three grid sizes by item count, and the same index selects both the icon layout and its
 * selection box. In the pause view, Update moves the selection with mouse motion and shows the
 * selected item's localized description. On the game-over screen key items are removed, and Update
 * scrolls the panel back and forth with pauses when there are more items than fit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StatsScreenItemIcon : MonoBehaviour
{
	public bool gameOverScreen;
	public GameObject noItemText;
	public Text Description;

	[HideInInspector]
	public List<ItemIconController.Items> items;

	public Icons[] icons;

	/// <summary>
	/// Grid size of the active layout; SetIcons replaces these, and Update uses them to keep the
	/// selection inside the grid.
	/// </summary>
	private int columns = 4, rows = 3;

	public GameObject[] SelectionBoxes;
	public float scrollSpeed = 2f;
	/// <summary>
	/// Index into icons and SelectionBoxes for the active layout: 0, 1 or 2.
	/// </summary>
	private int size;
	/// <summary>
	/// selectedItem stays equal to currentRow * columns + currentColumn because every move changes
	/// both by matching amounts; scrollDirection starts at 1 so the first pause flips it to -1.
	/// </summary>
	private int selectedItem, currentColumn, currentRow, scrollDirection = 1;
	private float xMove, yMove;

	private int totalItems;
	/// <summary>
	/// Zero, or the negative offset the game-over panel scrolls to; currentScroll tracks the offset
	/// applied so far.
	/// </summary>
	private float scrollAmount;
	private float currentScroll;
	private float cooldownTimer;

	/// <summary>
	/// The first pause lasts 3 seconds and later pauses last 2, counted in unscaled time so they
	/// run while the game is paused.
	/// </summary>
	private float scrollPauseTimer = 3f;

	void OnEnable ()
	{
		if(Description != null)
			Description.text = string.Empty;
		// On the game-over screen the list is taken from the controller's stats-screen items right
		// after CheckIcons, and SetIcons is called at once.
		if (gameOverScreen && StrafeMan_Controller.icons != null)
		{
			StrafeMan_Controller.icons.CheckIcons();
			items = StrafeMan_Controller.icons.statsScreen.items;
			SetIcons();
		}
	}

	void Update ()
	{
		if(gameOverScreen && scrollAmount != 0)
		{			
			if(scrollPauseTimer > 0)
			{
				scrollPauseTimer -= Time.unscaledDeltaTime;
				if(scrollPauseTimer <= 0)
				{
					// Each pause ends by reversing direction, so the panel goes left to
					// scrollAmount, waits, returns to 0, waits, and repeats.
					scrollDirection *= -1;
				}
			}
			else
			{
				float amount = Time.unscaledDeltaTime * scrollSpeed * scrollDirection;
				currentScroll += amount;
				transform.Translate(transform.right * amount);
				// The limit is checked after moving, so the panel may pass scrollAmount or 0 by up
				// to one frame's movement.
				if((scrollDirection == -1 && currentScroll <= scrollAmount)
				   || (scrollDirection == 1 && currentScroll >= 0)  )
				{
					scrollPauseTimer = 2f;
				}
			}
		}

		cooldownTimer -= Time.unscaledDeltaTime;
		if(items == null || items.Count <= 0)
		{
			return;
		}

		//Move items in pause
		if (StrafeMan_Controller.OriginalStrafeman.lookingAtStats && !gameOverScreen)
		{
			bool Moved = false;

			// Mouse motion builds up over frames; a step happens once it reaches 0.75 either way.
			// The 0.1 s cooldown clears anything gathered meanwhile, so holding the mouse still
			// gives at most one step per cooldown.
			xMove += Input.GetAxis("Mouse X");
			if (cooldownTimer > 0f)
				xMove = 0f;
			if (Mathf.Abs(xMove) >= 0.75f)
			{
				// A side move stays within the columns and never moves past the last item, so a
				// short last row cannot be overshot.
				if ((currentColumn + Mathf.Sign(xMove) >= 0)  &&  (currentColumn + Mathf.Sign(xMove) <= columns - 1)  &&  (selectedItem + (int)Mathf.Sign(xMove)) < totalItems)
				{
					currentColumn += (int)Mathf.Sign(xMove);
					selectedItem += (int)Mathf.Sign(xMove);
					Moved = true;
				}
				cooldownTimer = 0.1f;
				xMove = 0f;
			}

			yMove += Input.GetAxis("Mouse Y");
			if (cooldownTimer > 0f)
				yMove = 0;
			if (Mathf.Abs(yMove) >= 0.75f)
			{
				// Mouse up lowers the row and moves back one full row of items. Example with 4
				// columns: from item 5 (row 1, column 1), moving down reaches item 9 only if there
				// are at least 10 items.
				if ((currentRow - Mathf.Sign(yMove) >= 0)  &&  (currentRow - Mathf.Sign(yMove) <= rows - 1)  &&  selectedItem - ((int)Mathf.Sign(yMove) * columns) < totalItems)
				{
					currentRow -= (int)Mathf.Sign(yMove);
					selectedItem -= (int)Mathf.Sign(yMove) * columns;
					Moved = true;
				}
				yMove = 0f;
				cooldownTimer = 0.1f;
			}

			if (Moved)
			{
				// The selection box sits 8 units left of and 8 above the selected icon's local
				// position.
				Vector3 pos = icons[size].icons[selectedItem].transform.localPosition;
				SelectionBoxes[size].transform.localPosition = new Vector3(pos.x - 8, pos.y + 8, 0);
				
				if(Description != null)
					Description.text = SmartLocalization.LanguageManager.Instance.GetTextValue(items[selectedItem].itemDescription);
				xMove = 0f;
				yMove = 0f;
			}
		}
		else if (!gameOverScreen)
		{
			// When the stats view is not open, the selection goes back to the first item, so the
			// view always opens on item 0.
			if (selectedItem != 0)
			{				
				Vector3 pos = icons[size].icons[0].transform.localPosition;
				SelectionBoxes[size].transform.localPosition = new Vector3(pos.x - 8, pos.y + 8, 0);
				
				if(Description != null)
					Description.text = SmartLocalization.LanguageManager.Instance.GetTextValue(items[0].itemDescription);
			}
			selectedItem = 0;
			currentRow = 0;
			currentColumn = 0;
			xMove = 0f;
			yMove = 0f;
		}
	}
	
	public void SetIcons ()
	{
		totalItems = items.Count;

		if (gameOverScreen)
		{
			// The loop runs backwards so that removing an item does not skip the one after it.
			for(int i = items.Count - 1; i >= 0; i--)
			{
				if(items[i].isThisAKeyItem)
				{
					items.RemoveAt(i);
				}
			}
			totalItems = items.Count;

			if(totalItems > 0)
			{
				noItemText.SetActive(false);
			}
		}

		// Layout 0 is always hidden first. The other layouts and the boxes are hidden only outside
		// game over, where layout 0 is the only one used.
		for(int i = 0; i < icons[0].icons.Length; i++)
		{
			icons[0].icons[i].SetActive(false);
		}
		
		if(!gameOverScreen)
		{
			for(int i = 0; i < SelectionBoxes.Length; i++)
			{
				SelectionBoxes[i].SetActive(false);
			}
			
			for(int i = 0; i < icons[1].icons.Length; i++)
			{
				icons[1].icons[i].SetActive(false);
			}
			for(int i = 0; i < icons[2].icons.Length; i++)
			{
				icons[2].icons[i].SetActive(false);
			}
			
			//choose what icon to show
			if(totalItems > 20)
			{
				columns = 6;
				rows = 5;
				size = 2;
			}
			else if(totalItems > 12)
			{
				columns = 5;
				rows = 4;
				size = 1;
			}
			else
			{
				columns = 4;
				rows = 3;
				size = 0;
			}
			
			if(items.Count != 0)
				SelectionBoxes[size].SetActive(true);
			
			// Key items are moved to the start of the list so they fill the first slots.
			for(int i = 0; i < items.Count; i++)
			{
				if(items[i].isThisAKeyItem)
				{
					ItemIconController.Items temp = items[i];
					items.Remove(items[i]);
					items.Insert(0, temp);
				}
			}
		}
		else
		{
			size = 0;
		}

		// Only the first totalItems icons are shown; any more items than the layout has icons are
		// not drawn.
		for(int i = 0; i < icons[size].icons.Length; i++)
		{
			if(i < totalItems)
			{
				icons[size].icons[i].SetActive(true);
				Image image = icons[size].icons[i].GetComponent<Image>();
				image.sprite = items[i].statsScreenSprite;
				
				if(!gameOverScreen)
				{
					if(items[i].isThisAKeyItem)
					{
						image.color = new Color(240f/255f,148f/255f,32f/255f,255f/255f); //orange
					}
					else
					{
						image.color = new Color(32f/255f,191f/255f,240f/255f,255f/255f); //blue
					}
				}
			}
		}

		if(gameOverScreen)
		{
			// 14 icons fit on screen, and each two extra items add a 60-unit step. Example: 19
			// items give ceil(5 / 2) = 3, so scrollAmount = -180.
			if(totalItems > 14) //total items on screen
			{
				scrollAmount = Mathf.Ceil((float)(totalItems - 14) / 2f) * -60f;
			}
			else
			{
				scrollAmount = 0;
			}
		}
		else
		{
			if(totalItems > 0)
			{
				if(Description!=null)
					Description.text = SmartLocalization.LanguageManager.Instance.GetTextValue(items[0].itemDescription);
				
				selectedItem = 0;
				Vector3 pos = icons[size].icons[selectedItem].transform.localPosition;
				SelectionBoxes[size].transform.localPosition = new Vector3(pos.x - 8, pos.y + 8, 0);
			}
		}
	}

	/// <summary>
	/// Holds the icon objects of one layout; icons[size] picks a layout.
	/// </summary>
	[System.Serializable]
	public struct Icons
	{
		public GameObject[] icons;
	}
}
