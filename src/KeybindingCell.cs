/*
 * Shows one player action's key in the controls menu and rebinds it through Rewired. Start reads
 * this cell's current assignment for its action and pole, checking the player's mouse map first
 * and then the keyboard map, and builds a transparent highlight behind the label. StartKeybinding
 * arms the cell. Update then waits one frame, captures the next key, mouse button or wheel
 * movement, and passes it to SetKey. SetKey replaces the assignment, clears the same binding from
 * any other cell in the menu, copies some actions onto paired ones, restores left click for action
 * 25 and saves the user data. The static ControlsSubMenuController.keybindTime flag stays raised
 * while a cell is listening.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Rewired;
using dev = UnityEngine.Debug;

/// <summary>
/// Expects a Text on the same object and a ControlsSubMenuController on its fourth ancestor. Both
/// are fetched in Start, so Update and SetKey depend on Start having run first.
/// </summary>
public class KeybindingCell : MonoBehaviour {
	[HideInInspector]
	public bool keybinding = false;
	/// <summary>
	/// Set by StartKeybinding and cleared at the end of the next binding frame, so the press that
	/// opened the cell is not taken as the new key.
	/// </summary>
	private bool justStartedKeybinding;
	private ControlsSubMenuController menuRef;

	private Image background;
	private Image refBack;

	private Text text;
	private Color textColor, backColor;

	public int actionID;
	private int categoryID = 0; //Is default input or not

	public Pole pole; //Pole is the axis (positive or negative)

	private Player player;

	private static Dictionary<string, int> axv;

	/// <summary>
	/// Unity mouse buttons that Update treats as mouse binds; any other captured KeyCode becomes a
	/// keyboard bind.
	/// </summary>
	KeyCode[] mouseCodes = { KeyCode.Mouse0, KeyCode.Mouse1, KeyCode.Mouse2, KeyCode.Mouse3, KeyCode.Mouse4, KeyCode.Mouse5, KeyCode.Mouse6 };

	void Start ()
    {
		// Action 25 reads and writes category 1 maps, while every other cell uses category 0.
		if (actionID == 25)//If LMB
        {
			categoryID = 1; //MouseKeyboard
        }

		// The hierarchy depth is fixed: the menu controller must sit exactly four parents up.
		menuRef = transform.parent.parent.parent.parent.GetComponent<ControlsSubMenuController>();
		// Only player 0 is read and rebound.
		player = ReInput.players.GetPlayer (0);

		text = gameObject.GetComponent<Text> ();
		textColor = text.color;

		ControllerMap cm;
		string key = null;

        // To get mouse or MouseKeyboard binds
        cm = player.controllers.maps.GetMap(ControllerType.Mouse, 0, categoryID, 0);

        // Get the element maps with the action from the Controller Map
        ActionElementMap[] aMaps = cm.GetElementMapsWithAction(actionID);
        // When several assignments share this pole, the last one checked sets key.
        foreach (ActionElementMap aMap in aMaps)
        {
            if (aMap.axisContribution == pole)
            {
                if (actionID == 25 && aMap.elementIdentifierName.ToString() == "Left Mouse Button")
                {
                    //This is special because we want to find left click if MouseMap, but we DONT want to catch it in keyboard
                    break;
                }
				key = GetKeyString (aMap.elementIdentifierName.ToString());
            }
        }

		// The keyboard lookup runs only when the mouse map gave no name, so a mouse bind takes
		// precedence for display.
		if (key == null)//Keyboard map
        {
			cm = player.controllers.maps.GetMap(ControllerType.Keyboard, 0, categoryID, 0);

			ActionElementMap[] allKeyboardMaps = cm.GetElementMapsWithAction(actionID);
			foreach (ActionElementMap aMap in allKeyboardMaps)
			{
				if (aMap.axisContribution == pole)
				{
					// Keyboard names come from KeyCode.ToString, whose unspaced forms GetKeyString
					// also accepts, such as LeftShift.
					key = GetKeyString (aMap.keyCode.ToString());
				}
			}
		}

		// If neither map holds a match, key stays null and the label shows nothing.
		text.text = key;

		backColor = new Color (0f, 0f, 0f, 0f);

		// GetComponentInChildren also checks the parent object itself, so the template is the
		// first Image found there or below it.
		refBack = transform.parent.GetComponentInChildren<Image>();

		GameObject _background = Instantiate (refBack.gameObject);
		_background.name = "CELL BACKGROUND";
		_background.transform.parent = transform.parent;
		// Taking the cell's sibling index pushes the cell one slot later, so the copy draws behind
		// the label.
		_background.transform.SetSiblingIndex(transform.GetSiblingIndex());

		background = _background.GetComponent<Image>();
		// Stays fully transparent until Update turns it white during binding.
		background.color = backColor;

		background.enabled = true;
		// Keeps the highlight from catching clicks meant for the row.
		background.raycastTarget = false;

		RectTransform rt = _background.GetComponent<RectTransform>();
		rt.localPosition = new Vector3 (188, 0, 0);
		rt.localScale = new Vector3 (1, 1, 1);
		rt.localRotation = Quaternion.identity;


	}

	/// <summary>
	/// Static lookup of the display name for an action's positive-pole bind, using the category 0
	/// mouse map first and the keyboard map second. Returns null when neither map holds one.
	/// Category 1 is never checked, so for action 25 only the default maps are read.
	/// </summary>
	public static string GetKeyName(int ActionID)
	{
		Player player = ReInput.players.GetPlayer (0);
		ControllerMap cm;
		string key = null;

		// To get mouse or MouseKeyboard binds
		cm = player.controllers.maps.GetMap(ControllerType.Mouse, 0, 0, 0);

		// Get the element maps with the action from the Controller Map
		ActionElementMap[] aMaps = cm.GetElementMapsWithAction(ActionID);
		foreach (ActionElementMap aMap in aMaps)
		{
			if (aMap.axisContribution == Pole.Positive)
			{
				key = GetKeyString (aMap.elementIdentifierName.ToString());
			}
		}

		if (key == null)//Keyboard map
		{
			cm = player.controllers.maps.GetMap(ControllerType.Keyboard, 0, 0, 0);

			ActionElementMap[] allKeyboardMaps = cm.GetElementMapsWithAction(ActionID);
			foreach (ActionElementMap aMap in allKeyboardMaps)
			{
				if (aMap.axisContribution == Pole.Positive)
				{
					key = GetKeyString (aMap.keyCode.ToString());
				}
			}
		}

		return key;
	}

	/// <summary>
	/// Arms this cell for capture. Update uses justStartedKeybinding to ignore input on the next
	/// frame, and the static keybindTime flag stays raised until capture ends.
	/// </summary>
	public void StartKeybinding()
	{
		keybinding = true;
		justStartedKeybinding = true;
		ControlsSubMenuController.keybindTime = true;
		transform.parent.GetComponent<Header>().SelfDeselect(null);
	}

	void Update ()
	{
		// While binding, the colors are set every frame; otherwise they return to the saved
		// originals.
		if (keybinding)
		{
			text.color = Color.black;
			background.color = Color.white;
			// Cancel and Pause leave the old bind in place. For action 25, a left click after the
			// first frame also cancels, so clicking cannot rebind that action.
			if (Input.GetButtonDown ("Cancel") || Input.GetButtonDown ("Pause") || (!justStartedKeybinding && Input.GetKeyDown (KeyCode.Mouse0) && actionID == 25))
			{
				keybinding = false;
				ControlsSubMenuController.keybindTime = false;
			}
			else if (!justStartedKeybinding && Input.anyKeyDown)
			{
				// Scans every KeyCode and binds each one that is held. With a single key held this
				// is one SetKey call; for example, holding Mouse1 gives SetKey(Mouse1, 1).
				foreach (KeyCode _kc in System.Enum.GetValues(typeof(KeyCode)))
				{
					if (Input.GetKey (_kc))
					{
						// 0 means keyboard and 1 a mouse button; 2 is used only for the wheel
						// below.
						int isMouse = 0;

						foreach (KeyCode kc in mouseCodes)
						{
							if (_kc == kc)
							{
								isMouse = 1;
							}
						}

						SetKey (_kc, isMouse);

						keybinding = false;
						ControlsSubMenuController.keybindTime = false;
					}
				}
			}
			else if (Input.GetAxis ("RealMouseWheel") != 0)
			{
				SetKey (KeyCode.Escape, 2, Input.GetAxis ("RealMouseWheel"));

				keybinding = false;
				ControlsSubMenuController.keybindTime = false;
			}
			// Cleared after the first binding frame whatever happened, so input is accepted from
			// the following frame on.
			justStartedKeybinding = false;
		}
		else
		{
			text.color = textColor;
			background.color = backColor;
		}
	}

	/// <summary>
	/// Replaces this cell's binding. mouse is 0 for a key, 1 for a mouse button and 2 for the
	/// wheel, where MouseAxis gives the sign. The steps run in order: delete the old assignments,
	/// create the new one, refresh the label, clear duplicates in other cells, copy onto a paired
	/// action, restore left click, then save.
	/// </summary>
	public void SetKey(KeyCode key, int mouse, float MouseAxis = 0)
	{
		AxisRange mouseAxisRange = AxisRange.Positive;
		int actionElementType = 0;
		ControllerMap binds;
        // Get the elements maps to be deleted
        binds = player.controllers.maps.GetMap(ControllerType.Mouse, 0, categoryID, 0);
        // Get the element maps with the action from the Controller Map
        ActionElementMap[] aMaps = binds.GetElementMapsWithAction(actionID);
        // Delete all element maps with the action
        foreach (ActionElementMap aMap in aMaps)
        {
            // Only this cell's pole is removed, so the opposite direction of the same axis action
            // keeps its bind.
            if (aMap.axisContribution == pole)
            {
                binds.DeleteElementMap(aMap.id);
            }
        }


        // Get the elements maps to be deleted
        binds = player.controllers.maps.GetMap(ControllerType.Keyboard, 0, categoryID, 0);
        // Get the element maps with the action from the Controller Map
        ActionElementMap[] allKeyboardMaps = binds.GetElementMapsWithAction(actionID);
        // Delete all element maps with the action
        foreach (ActionElementMap aMap in allKeyboardMaps)
        {
            if (aMap.axisContribution == pole)
            {
                binds.DeleteElementMap(aMap.id);
            }
        }


        //Creating Mouse bind
        if (mouse > 0)
        {
            binds = player.controllers.maps.GetMap(ControllerType.Mouse, 0, categoryID, 0);

            //Converting from Key to int because the userMap is understood in ints, not keycodes
            switch (key)
            {
                // Element ids are 2 for the wheel marker and 3 through 9 for Mouse0 through
                // Mouse6. Any other key leaves 0.
                case KeyCode.Escape: actionElementType = 2; break;
                case KeyCode.Mouse0: actionElementType = 3; break;
                case KeyCode.Mouse1: actionElementType = 4; break;
                case KeyCode.Mouse2: actionElementType = 5; break;
                case KeyCode.Mouse3: actionElementType = 6; break;
                case KeyCode.Mouse4: actionElementType = 7; break;
                case KeyCode.Mouse5: actionElementType = 8; break;
                case KeyCode.Mouse6: actionElementType = 9; break;
                default:
                    break;
            }
            if (mouse == 1)
            {
                binds.CreateElementMap(new ElementAssignment(actionElementType, actionID, pole));
            }
            else
            {
                // Wheel direction picks the axis range: a reading of -0.1 gives Negative, and any
                // positive reading gives Positive.
                if (MouseAxis < 0)
                {
					mouseAxisRange = AxisRange.Negative;
                }
                else
                {
					mouseAxisRange = AxisRange.Positive;
                }
                binds.CreateElementMap(new ElementAssignment(actionElementType, mouseAxisRange, actionID, pole));
            }
        }
        else //Keyboard bind
        {
            // binds still holds the keyboard map fetched by the second deletion step. Adding or
            // moving a GetMap between that step and here would change which map receives this key.
            binds.CreateElementMap(actionID, pole, key, ModifierKeyFlags.None);
        }

        // Cleared first so the label stays empty if the read-back finds no match.
        text.text = string.Empty;

		//Getting Key and Outputting to text
		ActionElementMap[] aMaps2 = binds.GetElementMapsWithAction(actionID);
		foreach (ActionElementMap aMap in aMaps2)
		{
			if (aMap.axisContribution == pole)
			{
				// Mouse binds are named by element name and keyboard binds by KeyCode, both passed
				// through GetKeyString.
				text.text = GetKeyString(mouse > 0 ? aMap.elementIdentifierName : aMap.keyCode.ToString());
			}
		}

		//Checking for a duplicate and removing it
		for (int i = 0; i < menuRef.cellText.Count; i++)
		{
			
			// cellText and cellInfo are read as parallel lists sharing an index. Duplicates are
			// found by the shown text, so any other cell whose label equals this one loses its
			// bind.
			if (menuRef.cellText [i].text == text.text && menuRef.cellInfo[i] != this)
			{
				menuRef.cellText [i].text = string.Empty;
				int otherActionID = menuRef.cellInfo [i].actionID;
				Pole otherCellPole = menuRef.cellInfo [i].pole;

				// binds is reassigned here; the reapply step below fetches its own map.
				binds = player.controllers.maps.GetMap(ControllerType.Mouse, 0, 0, 0);
				// The other cell's assignments for its own action and pole are removed from the
				// mouse and keyboard maps of both category 0 and category 1, whichever category
				// that cell uses.
				ActionElementMap[] temp1 = binds.GetElementMapsWithAction(otherActionID);
				foreach (ActionElementMap aMap in temp1)
				{
					if (aMap.axisContribution == otherCellPole)
					{
						binds.DeleteElementMap(aMap.id);
					}
				}

				binds = player.controllers.maps.GetMap(ControllerType.Keyboard, 0, 0, 0);
				ActionElementMap[] temp2 = binds.GetElementMapsWithAction(otherActionID);
				foreach (ActionElementMap aMap in temp2)
				{
					if (aMap.axisContribution == otherCellPole)
					{
						binds.DeleteElementMap(aMap.id);
					}
				}

				binds = player.controllers.maps.GetMap(ControllerType.Mouse, 0, 1, 0);
				ActionElementMap[] temp3 = binds.GetElementMapsWithAction(otherActionID);
				foreach (ActionElementMap aMap in temp3)
				{
					if (aMap.axisContribution == otherCellPole)
					{
						binds.DeleteElementMap(aMap.id);
					}
				}

				binds = player.controllers.maps.GetMap(ControllerType.Keyboard, 0, 1, 0);
				ActionElementMap[] temp4 = binds.GetElementMapsWithAction(otherActionID);
				foreach (ActionElementMap aMap in temp4)
				{
					if (aMap.axisContribution == otherCellPole)
					{
						binds.DeleteElementMap(aMap.id);
					}
				}
			}
		}

		// -1 means no paired action. The paired pole is always Positive.
		int otherAction = -1;
		Pole otherPole = Pole.Positive;

		//Ugly Ugly
		if (actionID == 15 && pole == Pole.Positive)
		{
			// Actions 15 and 14 each map, per pole, to one of actions 5 to 8; for example, 14
			// Negative gives 7.
			otherAction = 5;
		}
		else if (actionID == 15 && pole == Pole.Negative)
		{
			otherAction = 6;
		}
		else if (actionID == 14 && pole == Pole.Negative)
		{
			otherAction = 7;
		}
		else if (actionID == 14 && pole == Pole.Positive)
		{
			otherAction = 8;
		}

		//Ugly Reapply
		if (otherAction != -1)
		{
			// Only the paired action's positive-pole assignments in this cell's category are
			// removed before the new bind is copied.
			foreach (ControllerType ct in new ControllerType[] { ControllerType.Mouse, ControllerType.Keyboard })
			{
				binds = player.controllers.maps.GetMap(ct, 0, categoryID, 0);
				foreach (ActionElementMap aMap in binds.GetElementMapsWithAction(otherAction))
				{
					if (aMap.axisContribution == otherPole)
					{
						binds.DeleteElementMap(aMap.id);
					}
				}
			}
			// The copy reuses the element type, axis range or key computed above. For example,
			// binding action 14 Positive to Mouse1 also puts element 4 on action 8.
			binds = player.controllers.maps.GetMap(mouse > 0 ? ControllerType.Mouse : ControllerType.Keyboard, 0, categoryID, 0);
			if (mouse == 1)
			{
				binds.CreateElementMap(new ElementAssignment(actionElementType, otherAction, otherPole));
			}
			else if (mouse > 0)
			{
				binds.CreateElementMap(new ElementAssignment(actionElementType, mouseAxisRange, otherAction, otherPole));
			}
			else
			{
				binds.CreateElementMap(otherAction, otherPole, key, ModifierKeyFlags.None);
			}
		}


		// Adds the left-click bind for action 25 back when it is missing, since the steps above
		// may have deleted it.
		binds = player.controllers.maps.GetMap(ControllerType.Mouse, 0, 1, 0);
		bool hasLeftClick = false;
		foreach (ActionElementMap aMap in binds.GetElementMapsWithAction(25))
		{
			// Element 3 is the Mouse0 id from the switch above.
			if (aMap.elementIdentifierId == 3 && aMap.axisContribution == Pole.Positive)
			{
				hasLeftClick = true;
			}
		}
		if (!hasLeftClick)
		{
			binds.CreateElementMap (new ElementAssignment (3, 25, Pole.Positive)); //Left Click Always Select Something
		}

		// Persists every change above through Rewired's user data store.
		ReInput.userDataStore.Save ();
	}

	/// <summary>
	/// Turns a Rewired element name or KeyCode name into label text. Listed names are replaced by
	/// localized strings from SmartLocalization, any other name passes through unchanged, and the
	/// result is upper-cased, so "a" shows as "A".
	/// </summary>
	public static string GetKeyString(string keyString)
	{
		switch (keyString)
		{
		case "Space":
			keyString = SmartLocalization.LanguageManager.Instance.GetTextValue ("0564");
			break;
		case "Left Mouse Button":
			keyString = SmartLocalization.LanguageManager.Instance.GetTextValue ("0565");
			break;
		case "Right Mouse Button":
			keyString = SmartLocalization.LanguageManager.Instance.GetTextValue ("0566");
			break;
		case "Mouse Button 2":
			// Mouse buttons are shown numbered one higher than their name: "Mouse Button 2"
			// becomes the localized word plus " 3".
			keyString = SmartLocalization.LanguageManager.Instance.GetTextValue ("0567") + " 3";
			break;
		case "Mouse Button 3":
			keyString = SmartLocalization.LanguageManager.Instance.GetTextValue ("0567") + " 4";
			break;
		case "Mouse Button 4":
			keyString = SmartLocalization.LanguageManager.Instance.GetTextValue ("0567") + " 5";
			break;
		case "Mouse Button 5":
			keyString = SmartLocalization.LanguageManager.Instance.GetTextValue ("0567") + " 6";
			break;
		case "Mouse Button 6":
			keyString = SmartLocalization.LanguageManager.Instance.GetTextValue ("0567") + " 7";
			break;
		case "Mouse Wheel +":
			keyString = SmartLocalization.LanguageManager.Instance.GetTextValue ("0568");
			break;
		case "Mouse Wheel -":
			keyString = SmartLocalization.LanguageManager.Instance.GetTextValue ("0569");
			break;
		// Both wheel name forms share the same localized strings.
		case "Mouse ScrollWheel +":
			keyString = SmartLocalization.LanguageManager.Instance.GetTextValue ("0568");
			break;
		case "Mouse ScrollWheel -":
			keyString = SmartLocalization.LanguageManager.Instance.GetTextValue ("0569");
			break;
		case "Return":
			keyString = SmartLocalization.LanguageManager.Instance.GetTextValue ("0570");
			break;
		case "Backspace":
			keyString = SmartLocalization.LanguageManager.Instance.GetTextValue ("0571");
			break;
		case "Tab":
			keyString = SmartLocalization.LanguageManager.Instance.GetTextValue ("0572");
			break;
		case "Left Shift":
			keyString = SmartLocalization.LanguageManager.Instance.GetTextValue ("0602") + " " + SmartLocalization.LanguageManager.Instance.GetTextValue ("0573");
			break;
		// The unspaced form matches KeyCode.ToString output, while the spaced forms match element
		// names. Sided keys join a side word and a key word with a space.
		case "LeftShift":
			keyString = SmartLocalization.LanguageManager.Instance.GetTextValue ("0602") + " " + SmartLocalization.LanguageManager.Instance.GetTextValue ("0573");
			break;
		case "Right Shift":
			keyString = SmartLocalization.LanguageManager.Instance.GetTextValue ("0603") + " " + SmartLocalization.LanguageManager.Instance.GetTextValue ("0573");
			break;
		case "Left Control":
			keyString = SmartLocalization.LanguageManager.Instance.GetTextValue ("0602") +  " " + SmartLocalization.LanguageManager.Instance.GetTextValue ("0574");
			break;
		case "Right Control":
			keyString = SmartLocalization.LanguageManager.Instance.GetTextValue ("0603") +  " " + SmartLocalization.LanguageManager.Instance.GetTextValue ("0574");
			break;
		case "Left Alt":
			keyString = SmartLocalization.LanguageManager.Instance.GetTextValue ("0602") + " " + SmartLocalization.LanguageManager.Instance.GetTextValue ("0575");
			break;
		case "Right Alt":
			keyString = SmartLocalization.LanguageManager.Instance.GetTextValue ("0603") + " " + SmartLocalization.LanguageManager.Instance.GetTextValue ("0575");
			break;
		case "Home":
			keyString = SmartLocalization.LanguageManager.Instance.GetTextValue ("0576");
			break;
		case "Delete":
			keyString = SmartLocalization.LanguageManager.Instance.GetTextValue ("0577");
			break;
		case "End":
			keyString = SmartLocalization.LanguageManager.Instance.GetTextValue ("0578");
			break;
		case "Page Up":
			keyString = SmartLocalization.LanguageManager.Instance.GetTextValue ("0579");
			break;
		case "Page Down":
			keyString = SmartLocalization.LanguageManager.Instance.GetTextValue ("0580");
			break;
		case "Insert":
			keyString = SmartLocalization.LanguageManager.Instance.GetTextValue ("0581");
			break;
		case "Print Screen":
			keyString = SmartLocalization.LanguageManager.Instance.GetTextValue ("0582");
			break;
		case "Pause":
			keyString = SmartLocalization.LanguageManager.Instance.GetTextValue ("0600");
			break;
		case "Numlock":
			keyString = SmartLocalization.LanguageManager.Instance.GetTextValue ("0601");
			break;
		default:
			break;
		}
		return keyString.ToUpper();
	}
}
