/*
 * Runs a typed command prompt on a UI Text. Text comes either from the player's keys or, after
 * SetText, from another Text that is typed out letter by letter once any existing text has been
 * erased. Update merges both sources into finalText, writes it in uppercase and moves the cursor
 * after it. Enter, or ToggleEnterCommand, passes the uppercased text to CommandLineActions, which
 * matches it against controller.PossibleCommands. CommandResponse then clones prompt and response
 * lines into the scrolling list, lifts older lines, hides those past the top and resets the typing
 * state.
 */
using UnityEngine;
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine.UI;

public class CommandLineText : MonoBehaviour {
	public DOSMenuController controller;
	[HideInInspector]
	public int lastLetter = 0;
	[HideInInspector]
	public Text targetText;
	[HideInInspector]
	public Text text;
	[HideInInspector]
	public string finalText = string.Empty;
	private bool erase = false;
	[HideInInspector]
	public float currentLetter = 0;
	public RectTransform cursor;
	private TextBlink cursorBlink;
	public float letterSize;
	[HideInInspector]
	public bool manualText = true;
	public GameObject previousCommandLine;
	public GameObject responseObj;
	public List<RectTransform> lines = new List<RectTransform>();
	public List<RectTransform> dirInfo = new List<RectTransform>();
	private RectTransform myRect;
	private int dirPos;
	protected bool waitingPassword;
	public float lettersPerSecond;
	public AudioClip[] typingSFX;
	public UnityEngine.Audio.AudioMixerGroup mixer;
	void Start() {
		myRect = GetComponent<RectTransform>();
		text = GetComponent<Text> ();
		cursorBlink = cursor.GetComponent<TextBlink> ();
	}
	
	/// <summary>
	/// Animated mode starts only for a different target. If the prompt already shows text, erase
	/// first runs currentLetter down to zero, then the target is typed in.
	/// </summary>
	public void SetText(Text target){
		if (target != targetText && text != null) {
			targetText = target;
			manualText = false;
			if(text.text.Length > 0){
				erase = true;
			}
		}
	}
	
	/// <summary>
	/// Acts only while animated text is showing; in manual mode, Enter is handled in Update
	/// instead.
	/// </summary>
	public void ToggleEnterCommand (string name) {
		if (!manualText) {
			CommandLineActions (name.ToUpper());
		}
	}
	void Update(){
		// Any key press ends the animation. The visible text is adopted as finalText, so typing
		// continues from what is on screen, and the target is dropped.
		if (Input.inputString != string.Empty) {
			if (!manualText) {
				finalText = text.text;
			}
			// Backspace removes one character and manual Enter submits. Any other input is
			// appended only while the text is shorter than 30 characters.
			if (Input.inputString == "\b"){
				if(finalText != string.Empty){
					finalText = finalText.Substring(0, finalText.Length - 1);
					LetterTyped();
				}
			}
			else if(manualText && Input.GetKeyDown(KeyCode.Return) && finalText != string.Empty){
				CommandLineActions(finalText.ToUpper());
			}
			else if(finalText.Length < 30){
				finalText = finalText +  Input.inputString;
				LetterTyped();
            }
			if(!manualText){
				manualText = true;
				targetText = null;
			}
		}
		if(manualText == false && targetText != null){
			if(erase){
				if(currentLetter > 0){
					// Erasing runs at twice the typing rate. For example, at 20 lettersPerSecond
					// and 0.05 s frames, two letters go per frame. Unscaled time keeps it moving
					// when Time.timeScale is zero.
					currentLetter -= (lettersPerSecond * Time.unscaledDeltaTime) * 2;
				}else{
					currentLetter = 0;
					erase = false;
				}
				// Whenever the floored letter count changes, LetterTyped restarts the cursor blink
				// so the cursor stays lit. Here it fires on a drop; in the typing branch it fires
				// on a rise.
				if(Mathf.FloorToInt(currentLetter) < lastLetter){
					LetterTyped();
				}
				lastLetter = Mathf.FloorToInt(currentLetter);
				if(Mathf.FloorToInt(currentLetter) > 0){
					// Erasing trims the prompt's own text, clamped to its length, while typing
					// takes a prefix of the target's text.
					finalText = text.text.Substring(0, Mathf.Min(Mathf.FloorToInt(currentLetter), text.text.Length));
				}else{
					finalText = string.Empty;
				}
			}else{
				if(currentLetter < targetText.text.Length){
					// currentLetter is fractional and capped at the target length; its floor is
					// the number of letters shown.
					currentLetter = Mathf.Min(currentLetter + (lettersPerSecond * Time.unscaledDeltaTime), targetText.text.Length);
				}else{
					currentLetter = targetText.text.Length;
				}
				if(Mathf.FloorToInt(currentLetter) > lastLetter){
					LetterTyped();
				}
				lastLetter = Mathf.FloorToInt(currentLetter);
				if(Mathf.FloorToInt(currentLetter) > 0 && targetText != null && targetText.text != string.Empty){
					finalText = targetText.text.Substring(0, Mathf.FloorToInt(currentLetter));
				}else{
					finalText = string.Empty;
				}
			}
		}
		text.text = finalText.ToUpper();
		// The cursor x is 141 units plus one letterSize per character, so each character is
		// counted as the same width.
		cursor.localPosition = new Vector3(141f + (text.text.Length * letterSize), cursor.localPosition.y, cursor.localPosition.z);
	}
	
	private void LetterTyped(){
		cursorBlink.blinkTimer = 0;
		cursorBlink.text.enabled = true;
	}
	
	/// <summary>
	/// Matching is by exact uppercase string, and only the first match runs. A numeric
	/// SuccessResponse other than 910727 is used as a localization key, and its text is shown
	/// followed by the command; any other response is shown as literal text.
	/// </summary>
	private void CommandLineActions(string command){
		bool found = false;
		for(int i = 0; i < controller.PossibleCommands.Length; i++){
			if(command == controller.PossibleCommands[i].InputString){
				if(controller.PossibleCommands[i].Unlocked){
					int responseNumber;
					if(int.TryParse(controller.PossibleCommands[i].SuccessResponse,out responseNumber) && responseNumber != 910727){
						CommandResponse(SmartLocalization.LanguageManager.Instance.GetTextValue(controller.PossibleCommands[i].SuccessResponse) + " " + command.ToUpper() + "...", command);
					}else{
						// The command 910727 prints a response and fires its Event only while
						// waitingPassword is set; otherwise nothing is printed and the prompt is
						// not reset. A response of ENTER PASSWORD: turns waitingPassword on, a
						// matched 910727 leaves it set, and any other matched command clears it.
						if((command == "910727" && waitingPassword)||command != "910727"){
							CommandResponse(controller.PossibleCommands[i].SuccessResponse, command);
						}
						if(controller.PossibleCommands[i].SuccessResponse == "ENTER PASSWORD:"){
							waitingPassword = true;
						}else{
							if(waitingPassword && command == "910727"){
							}else{
								waitingPassword = false;
								
							}
						}
					}
					if(command == "910727" && !waitingPassword){ }else{ 
						controller.PossibleCommands[i].Event.Invoke();
					}
				}else{
					// A locked command shows the localized text for key 0453 and does not fire its
					// Event.
					CommandResponse(SmartLocalization.LanguageManager.Instance.GetTextValue("0453"), command);
				}
				found = true;
				break;
			}
		}
		// Unmatched input prints INCORRECT LOGIN while a password is awaited, otherwise the 0454
		// text with the command in quotes. Either way the password wait ends.
		if(!found){
			if(waitingPassword){
				CommandResponse("INCORRECT LOGIN", command);
			}else{
				CommandResponse(SmartLocalization.LanguageManager.Instance.GetTextValue("0454") + ": \""+ 
				                                command + "\"", command);
			}
			waitingPassword = false;
		}
	}
	
	/// <summary>
	/// dirPos counts responses since the last listing. Every third response also reprints the
	/// header and each active dirInfo entry as non-interactive copies, with an extra blank line
	/// before the last two entries.
	/// </summary>
	private void CommandResponse(string response, string command){
		dirPos++;
		AddTextLine(previousCommandLine, command);
		AddTextLine(responseObj, response);
		AddEmptyLine(2);
		if(dirPos > 2){
			AddTextLine(responseObj,SmartLocalization.LanguageManager.Instance.GetTextValue("0444") +"...");
			AddEmptyLine(2);
			AddEmptyLine(1);
			RectTransform head = AddTextLine((dirInfo[0]).gameObject, string.Empty, true);
			// Listing copies are set to y -588, then lifted with every other line by the
			// AddEmptyLine calls that follow.
			head.localPosition = new Vector3(head.localPosition.x, -588, head.localPosition.z);
			AddEmptyLine(1);
			for(int i = 1; i < dirInfo.Count; i++){
				if(dirInfo[i].gameObject.activeSelf){
					RectTransform rect = dirInfo[i];
					rect = AddTextLine(rect.gameObject, string.Empty, true);
					rect.localPosition = new Vector3(rect.localPosition.x, -588, rect.localPosition.z);
					AddEmptyLine(1);
				}
				if(i == dirInfo.Count - 3){
					AddEmptyLine(1);
				}
			}
			dirPos = 0;
		}
		AddEmptyLine(2);
		RefreshActives();
		// Clearing all typing fields returns the prompt to empty manual input.
		text.text = string.Empty;
		finalText = string.Empty;
		manualText = true;
		targetText = null;
		currentLetter = 0;
		lastLetter = 0;
	}

	/// <summary>
	/// Clones obj under this prompt's grandparent, at obj's world position and at scale 0.85. Plain
	/// lines write text into the last Text child; header copies lose Header interaction and their
	/// EventTrigger. Each copy is recorded in lines so later scrolling moves it.
	/// </summary>
	private RectTransform AddTextLine(GameObject obj, string text, bool header = false){
		GameObject copy;
		copy = (GameObject)Instantiate(obj);
		copy.SetActive(true);
		copy.transform.SetParent(transform.parent.parent);
		RectTransform rect = copy.GetComponent<RectTransform>();
		rect.position = obj.GetComponent<RectTransform>().position;
		rect.localRotation = myRect.localRotation;
		rect.localScale = new Vector3(0.85f, 0.85f, 1);
		if (!header) {
			Text[] texts = copy.GetComponentsInChildren<Text>();
			texts[texts.Length - 1].text = text;
		} else {
			Header head = copy.GetComponent<Header>();
			if(head != null){
				head.Controllable = false;
				head.ForceToggle(false);
				head.OnSubmit= null;
				Destroy(copy.GetComponent<UnityEngine.EventSystems.EventTrigger>());
			}
		}
		lines.Add(rect);
		return rect;
	}
	
	/// <summary>
	/// Scrolls by moving every recorded line up 38 units per amount, so the newest lines sit
	/// lowest.
	/// </summary>
	private void AddEmptyLine(int amount = 1){
		for(int i = 0; i < lines.Count; i++){
			RectTransform rect = lines[i];
			rect.localPosition += new Vector3(0, 38 * amount, 0);
		}
	}

	/// <summary>
	/// Lines above y 362 are deactivated, but they stay in lines and keep being moved.
	/// </summary>
	private void RefreshActives () {
		for(int i = 0; i < lines.Count; i++){
			RectTransform rect = lines[i];
			if(rect.localPosition.y > 362){
				rect.gameObject.SetActive(false);
			}
		}
	}
}
