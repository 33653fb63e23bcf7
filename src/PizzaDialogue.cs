/*
 * Plays scripted character dialogue in a UI panel while the game is frozen. SetText starts the
 * DrawText coroutine, which picks one of five dialogue sets and walks its steps in order. Each
 * step can type text, type a caption under an image, or wait for a button press, and can then
 * pause for a while. All timing uses unscaled time, because the game clock is stopped. A looping
 * talking sound and the character's animation speed follow the typing. When the set is finished,
 * the coroutine closes the panel and restarts time; for the bag check, it also ends the game as a
 * win or a loss.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PizzaDialogue : MonoBehaviour {
	public ImageAnimator PeterPocket;
	public GameObject DialogueGroup;
	public Text DialogueText;
	public Text ImageText;
	public Image ExampleImage;

	public enum TextAction {
		Text = 0,
		WaitForAction,
		Clear,
		CheckBags,
		Image
	}

	[System.Serializable]
	public struct Dialogue {
		public TextAction Action;
		public string Text;
		public string NegativeText;
		public Sprite Image;
		public float DelayAfter;
	}
	
	/// <summary>
	/// Set index 0 to 4 of SetText selects these in this order; any other index keeps whatever
	/// CurrentDialogue already held.
	/// </summary>
	public Dialogue[] IntroDialogue;
	public Dialogue[] PizzaCutterDialogue;
	public Dialogue[] EndOfLevel1Dialogue;
	public Dialogue[] EndOfLevel2Dialogue;
	public Dialogue[] CheckBags;
	
	public Dialogue[] CurrentDialogue;
	public int CurrentStep;
	
	/// <summary>
	/// Characters added per unscaled second while typing; holding Submit or Cancel multiplies it by
	/// 5.
	/// </summary>
	public float DialogueTypeSpeed = 1f;
	public float PeteTalkingSpeed = 10f;
	
	protected TranslationHook DialougeHook;
	protected TranslationHook TextHook;
	
	/// <summary>
	/// Formatted bag-count line; while it is non-empty, the Text case types it instead of the
	/// step's own text, then clears it.
	/// </summary>
	protected string TranslatedBagText = string.Empty;

	void Start () {
		DialougeHook = DialogueText.GetComponent<TranslationHook>();
		DialougeHook.Refresh();
		TextHook = ImageText.GetComponent<TranslationHook>();
		TextHook.Refresh();
	}
	
	/// <summary>
	/// Calls are not serialized: a second call while one is running starts another coroutine that
	/// shares CurrentDialogue, CurrentStep and the UI.
	/// </summary>
	public void SetText(int Set) {
		this.StartCoroutine(this.DrawText(Set));
	}
	
	void Update () {
	}
	
	IEnumerator DrawText (int Set) {
		// The talking sound is parented to the player, made 2D and looped; pitch 0 silences it
		// between typing runs, so it is never stopped and restarted.
		AudioSource PeteTalking = Strafe_Utils.PlayAudioAt("pete_talking", transform.position, 1f, 1f, 0f, PizzaManController.ThePizzaMan.PlayerMixer, false, 1f, 1.01f, 0ul);
		PeteTalking.transform.parent = PizzaManController.ThePizzaMan.transform;
		PeteTalking.spatialBlend = 0f;
		PeteTalking.loop = true;
		
		switch(Set){
			case 0:
				CurrentDialogue = IntroDialogue;
			break;
			
			case 1:
				CurrentDialogue = PizzaCutterDialogue;
			break;

			case 2:
				CurrentDialogue = EndOfLevel1Dialogue;
			break;

			case 3:
				CurrentDialogue = EndOfLevel2Dialogue;
			break;

			case 4:
				CurrentDialogue = CheckBags;
			break;
		}
		
		CurrentStep = 0;
		
		// Clears any leftover text and image and freezes the talking animation before the panel is
		// shown.
		DialogueText.text = string.Empty;
		ExampleImage.enabled = false;
		ImageText.text = string.Empty;
		
		PeterPocket.FPS = 0f;
		PeteTalking.pitch = 0f;

		DialogueGroup.SetActive(true);
		
		// An empty or null set skips the freeze and just hides the panel and removes the sound.
		if(CurrentDialogue != null && CurrentDialogue.Length > 0){
			// Pauses gameplay; the timeScale is set back to 1 only after the final button press
			// below.
			Time.timeScale = 0f;
			
			while(CurrentStep < CurrentDialogue.Length){
				// The game's own pause menu suspends dialogue without advancing any step.
				while(PizzaManController.ThePizzaMan.Paused == true){
					yield return new WaitForEndOfFrame();
				}
				
				float StringProgress = 0f;

				// A CheckBags step is rewritten to Text in the array itself, so the Text case
				// types the formatted line. With fewer than 10 bags (for example 7), NegativeText
				// is formatted with 7; with 10 or more, Text is used.
				if(CurrentDialogue[CurrentStep].Action == TextAction.CheckBags) {
					CurrentDialogue[CurrentStep].Action = TextAction.Text;
					if (PizzaManController.ThePizzaMan.Bags < 10)
						TranslatedBagText = string.Format(LocalizedStringManager.GetTextValue(CurrentDialogue[CurrentStep].NegativeText), PizzaManController.ThePizzaMan.Bags);
					else
						TranslatedBagText = string.Format(LocalizedStringManager.GetTextValue(CurrentDialogue[CurrentStep].Text), PizzaManController.ThePizzaMan.Bags);
				}
				
				// Text and Image type out a localized string character by character; WaitForAction
				// blocks until a fresh press.
				switch(CurrentDialogue[CurrentStep].Action) {
					case TextAction.Image:
						DialogueText.text = string.Empty;
						ExampleImage.sprite = CurrentDialogue[CurrentStep].Image;
						ExampleImage.enabled = true;
						ImageText.text = string.Empty;

						// Types the caption into ImageText under the sprite, leaving the main
						// dialogue text empty.
						while(StringProgress < LocalizedStringManager.GetTextValue(CurrentDialogue[CurrentStep].Text).Length) {
							while(PizzaManController.ThePizzaMan.Paused == true) {
								PeterPocket.FPS = 0f;
								PeteTalking.pitch = 0f;
								yield return new WaitForEndOfFrame();
							}
							
							// Holding a button speeds typing fivefold and doubles the animation
							// rate with a higher pitch. Example: speed 20 at 0.02 s per frame adds
							// 0.4 characters normally, 2 when held.
							if(Input.GetButton("Submit") || Input.GetButton("Cancel")){
								StringProgress += Time.unscaledDeltaTime * this.DialogueTypeSpeed * 5;
								PeterPocket.FPS = this.PeteTalkingSpeed * 2;
								PeteTalking.pitch = 1.5f;
							} else {
								StringProgress += Time.unscaledDeltaTime * this.DialogueTypeSpeed;
								PeterPocket.FPS = this.PeteTalkingSpeed;
								PeteTalking.pitch = 1f;
							}
							
							// The clamp keeps the Substring length within the string even when a
							// fast frame overshoots the end.
							StringProgress = Mathf.Clamp(StringProgress, 0f, LocalizedStringManager.GetTextValue(CurrentDialogue[CurrentStep].Text).Length);
							
							ImageText.text = LocalizedStringManager.GetTextValue(CurrentDialogue[CurrentStep].Text).Substring(0, Mathf.FloorToInt(StringProgress));
							
							yield return new WaitForEndOfFrame();
						}
						
						PeterPocket.FPS = 0f;
						PeteTalking.pitch = 0f;
					break;

					case TextAction.Text:
						DialogueText.text = string.Empty;
						ExampleImage.enabled = false;
						ImageText.text = string.Empty;

						if (string.IsNullOrEmpty(TranslatedBagText)){
							while (StringProgress < LocalizedStringManager.GetTextValue(CurrentDialogue[CurrentStep].Text).Length) {
								while(PizzaManController.ThePizzaMan.Paused == true) {
									PeterPocket.FPS = 0f;
									PeteTalking.pitch = 0f;
									yield return new WaitForEndOfFrame();
								}
								
								if(Input.GetButton("Submit") || Input.GetButton("Cancel")){
									StringProgress += Time.unscaledDeltaTime * this.DialogueTypeSpeed * 5;
									PeterPocket.FPS = this.PeteTalkingSpeed * 2;
									PeteTalking.pitch = 1.5f;
								} else {
									StringProgress += Time.unscaledDeltaTime * this.DialogueTypeSpeed;
									PeterPocket.FPS = this.PeteTalkingSpeed;
									PeteTalking.pitch = 1f;
								}
							
								StringProgress = Mathf.Clamp(StringProgress, 0f, LocalizedStringManager.GetTextValue(CurrentDialogue[CurrentStep].Text).Length);

								DialogueText.text = LocalizedStringManager.GetTextValue(CurrentDialogue[CurrentStep].Text).Substring(0, Mathf.FloorToInt(StringProgress));
							
								yield return new WaitForEndOfFrame();
							}
						}else{
							while (StringProgress < TranslatedBagText.Length) {
								while(PizzaManController.ThePizzaMan.Paused == true) {
									PeterPocket.FPS = 0f;
									PeteTalking.pitch = 0f;
									yield return new WaitForEndOfFrame();
								}
								
								if(Input.GetButton("Submit") || Input.GetButton("Cancel")){
									StringProgress += Time.unscaledDeltaTime * this.DialogueTypeSpeed * 5;
									PeterPocket.FPS = this.PeteTalkingSpeed * 2;
									PeteTalking.pitch = 1.5f;
								} else {
									StringProgress += Time.unscaledDeltaTime * this.DialogueTypeSpeed;
									PeterPocket.FPS = this.PeteTalkingSpeed;
									PeteTalking.pitch = 1f;
								}
							
								StringProgress = Mathf.Clamp(StringProgress, 0f, TranslatedBagText.Length);

								DialogueText.text = TranslatedBagText.Substring(0, Mathf.FloorToInt(StringProgress));
							
								yield return new WaitForEndOfFrame();
							}
							// Cleared so the next Text step falls back to its own localized text.
							TranslatedBagText = string.Empty;
						}
						
						PeterPocket.FPS = 0f;
						PeteTalking.pitch = 0f;
					break;
					
					case TextAction.WaitForAction:
						while(true) {
							while(PizzaManController.ThePizzaMan.Paused == true) {
								yield return new WaitForEndOfFrame();
							}
							
							// GetButtonDown needs a new press, so a button still held from fast
							// typing does not skip this wait.
							if(Input.GetButtonDown("Submit") || Input.GetButtonDown("Cancel")){
								break;
							}
							yield return new WaitForEndOfFrame();
						}
					break;
				}

				// The delay counts unscaled seconds and runs five times faster while a button is
				// held; a DelayAfter of 2 ends in about 0.4 s when held.
				if(CurrentDialogue[CurrentStep].DelayAfter > 0){	
					float timer = 0f;
					while(timer < CurrentDialogue[CurrentStep].DelayAfter){
						while(PizzaManController.ThePizzaMan.Paused == true) {
							yield return new WaitForEndOfFrame();
						}
						
						if(Input.GetButton("Submit") || Input.GetButton("Cancel")){
							timer += Time.unscaledDeltaTime * 5;
						} else {
							timer += Time.unscaledDeltaTime;
						}
						
						yield return new WaitForEndOfFrame();
					}
				}
				
				CurrentStep++;
			}
			
			// After the last step, the panel stays up until a fresh press.
			while(true) {
				while(PizzaManController.ThePizzaMan.Paused == true) {
					yield return new WaitForEndOfFrame();
				}
				
				if(Input.GetButtonDown("Submit") || Input.GetButtonDown("Cancel")){
					break;
				}
				yield return new WaitForEndOfFrame();
			}

			DialogueText.text = string.Empty;
			ExampleImage.enabled = false;
			ImageText.text = string.Empty;
			DialogueGroup.SetActive(false);
			
			// Destroy here removes the AudioSource component.
			if(PeteTalking != null){
				Destroy(PeteTalking);
			}
			
			Time.timeScale = 1f;

			// Comparing array references identifies the bag-check set; the win or loss rule
			// repeats the 10-bag threshold.
			if(CurrentDialogue == CheckBags) {
				if(PizzaManController.ThePizzaMan.Bags < 10) PizzaManController.ThePizzaMan.LoseGame();
				else PizzaManController.ThePizzaMan.WinGame();
			}
		} else {
			DialogueGroup.SetActive(false);
			Destroy(PeteTalking);
		}
	}
}
