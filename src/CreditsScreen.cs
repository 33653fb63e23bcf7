/*
 * Builds the credits as one rich-text block and plays them. A blocker slides away in eight steps,
 * then the text scrolls together with AsciiArt until it reaches a computed end height. If
 * UseEndSequence is set, it then fades the text and either awards end-of-game XP or loads scene 0.
 * Music fades up on its own each frame.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class CreditsScreen : MonoBehaviour {
	
	public bool UseEndSequence = false;
	
	public float TextScrollSpeed = 0;
	public Transform AsciiArt;
	public Transform Blocker;
	public float TimeToCompleteBlocker = 8;
	public float DelayBeforeUnblocking = 0;
	public float DelayAfterUnblocking = 1;
	
	public AudioSource Music;
	
	public enum TextType{Name, Title, SectionTitle, LargerText, NonBoldedTitle}
	
	[System.Serializable]
	public struct CreditsInfo{
		public TextType Type;
		public string Text;
		/// <summary>
		/// Number of blank lines added after this entry.
		/// </summary>
		public int EmptyLines;
	}
	
	public CreditsInfo[] CreditsText;
	
	private Text MyText;
	float EndPosition;
	bool Finished;
	
	bool Unblocked;
	
	// Use this for initialization
	void Start () {
		// Records the zone as the most exposed one unless it is the Murderzone or SpeedZone.
		if(LevelGenManager.CurrentZone != LevelGenManager.eCurrentZone.Murderzone && LevelGenManager.CurrentZone != LevelGenManager.eCurrentZone.SpeedZone){
			SettingsController.MostExposedZone = LevelGenManager.CurrentZone;
		}
		AudioListener.volume = 1f;
		
		MyText = GetComponent<Text>();
		MyText.text = string.Empty;
		for(int i = 0; i < CreditsText.Length; i++){
			// Title, SectionTitle and NonBoldedTitle treat Text as a localization key; Name and
			// LargerText print it as written.
			switch(CreditsText[i].Type){
				case TextType.Name:
					MyText.text += CreditsText[i].Text + "\n";
					break;
				case TextType.Title:
					MyText.text += "<size=36>" + SmartLocalization.LanguageManager.Instance.GetTextValue(CreditsText[i].Text) + "</size>\n";
					break;
				case TextType.SectionTitle:
					MyText.text += "<size=56><b>" + SmartLocalization.LanguageManager.Instance.GetTextValue(CreditsText[i].Text) + "</b></size>\n";
					break;
				case TextType.LargerText:
					MyText.text += "<size=30>" + CreditsText[i].Text + "</size>\n";
					break;
				case TextType.NonBoldedTitle:
					MyText.text += "<size=30>" + SmartLocalization.LanguageManager.Instance.GetTextValue(CreditsText[i].Text) + "</size>\n";
					break;
			}
			for(int k = 0; k < CreditsText[i].EmptyLines; k++){
				MyText.text += "\n";
			}
		}
		
		// The scroll stop point is the text's height plus 89, scaled by the x scale.
		EndPosition = (MyText.preferredHeight + 89) * transform.localScale.x;
		GetComponent<RectTransform>().sizeDelta = new Vector2(1200, MyText.preferredHeight);
		 
		StartCoroutine(WholeSequence());
	}
	
	void Update(){
		if(Music != null)
		if(Music.volume < 1){
			// Raises volume by one per second, so it reaches full volume from silence in about a
			// second.
			Music.volume += Time.deltaTime;
		}
	}
	
	IEnumerator WholeSequence(){
		yield return new WaitForSeconds(DelayBeforeUnblocking);
		int TimesMoved = 0;
		// Moves the blocker down 2.8 units eight times, 22.4 in total, with
		// TimeToCompleteBlocker/8 between moves (1 s each at the default 8).
		while(!Unblocked){
			Blocker.Translate(0, -2.8f, 0);
			TimesMoved++;
			if(TimesMoved >= 8)
				Unblocked = true;
			yield return new WaitForSeconds(TimeToCompleteBlocker / 8f);
		}
		Destroy(Blocker.gameObject);
		
		yield return new WaitForSeconds(DelayAfterUnblocking);
		
		while(!Finished){
			yield return new WaitForFixedUpdate();
			float AugmentedTextScrollSpeed = TextScrollSpeed;
			if(Input.anyKey){
				// Holding any key scrolls eight times faster.
				AugmentedTextScrollSpeed *= 8f;
			}
			transform.Translate(0, AugmentedTextScrollSpeed * Time.deltaTime, 0);
			AsciiArt.Translate(0, AugmentedTextScrollSpeed * Time.deltaTime, 0);
			
			// Clamps to EndPosition so the final frame lands exactly on the end point.
			if(transform.localPosition.y > EndPosition){
				transform.localPosition = new Vector3(0, EndPosition, 0);
				Finished = true;
			}
		}
		
		if(UseEndSequence){
			yield return new WaitForSeconds(2.5f);
			float timer = 1;
			// The alpha goes from 1 to 0 at half a unit per second, so the fade takes about two
			// seconds.
			while(timer > 0){
				timer -= Time.deltaTime * 0.5f;
				MyText.color = new Color(MyText.color.r, MyText.color.g, MyText.color.b, timer);
				yield return new WaitForFixedUpdate();
			}
			
			yield return new WaitForSeconds(1f);
			
			// With a player present it hands off to the stats screen's XP gain; otherwise it
			// returns to scene 0.
			if (StrafeMan_Controller.playerComponent != null)
			{
	            MenuManager.Instance.GetComponentInChildren<StatsScreenMenuController>(true).BeatTheGameXPGain();

            }
            else
			{
				SceneManager.LoadScene(0);
			}
		}
	}
}
