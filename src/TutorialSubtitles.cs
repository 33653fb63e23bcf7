/*
 * Shows tutorial subtitles one after another in a single Text, each localized by key and
 * upper-cased. CurrentTime restarts when a subtitle appears and when it is cleared. StartTime is
 * therefore measured from when the previous subtitle was cleared, and TimeOnScreen from when it
 * appeared.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class TutorialSubtitles : MonoBehaviour {

	[HideInInspector]
	public Text MyText;

	public float CurrentTime;
	[System.Serializable]
	public struct Subtitles {
		public string Description;
		public string Key;
		public bool RequiresTrigger;
		public float StartTime;
		public float TimeOnScreen;
		public bool Played;

        public bool PlayNow;
	}
	public Subtitles[] MySubtitles;
	
	/// <summary>
	/// Static reference set in Start, so it holds the instance that started most recently.
	/// </summary>
	public static TutorialSubtitles Subs;

	public int CurrentSubtitle;

	// Use this for initialization
	void Start () {
		Subs = this;
		MyText = GetComponentInChildren<Text>();
	}
	


	// Update is called once per frame
	void Update () {
		// Text is hidden by alpha, not cleared, when subtitles are off in English or the game is
		// paused, so the sequence keeps running.
		if ((!SettingsController.Subtitles && SettingsController.LanguageString == "en") || Time.timeScale == 0) {
			MyText.color = new Color(1,1,1,0);
		} else {
			MyText.color = new Color(1,1,1,1);
		}
		CurrentTime += Time.deltaTime;
		if (CurrentSubtitle < MySubtitles.Length) {
			// A trigger-gated subtitle waits for PlayNow; time still builds up meanwhile, so it
			// can appear on the frame PlayNow is set.
			if (!MySubtitles[CurrentSubtitle].Played && (!MySubtitles[CurrentSubtitle].RequiresTrigger || MySubtitles[CurrentSubtitle].PlayNow))
			{
				if (CurrentTime >= MySubtitles[CurrentSubtitle].StartTime)
				{
					MyText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(MySubtitles[CurrentSubtitle].Key).ToUpper();
					MySubtitles[CurrentSubtitle].Played = true;
					CurrentTime = 0;
				}
			}
			// For example, StartTime 2 and TimeOnScreen 3 show the text 2 s after the previous one
			// cleared and remove it 3 s later.
			if (MySubtitles[CurrentSubtitle].Played && CurrentTime >= MySubtitles[CurrentSubtitle].TimeOnScreen)
			{
				MyText.text = string.Empty;
				
				CurrentSubtitle ++;
				
				CurrentTime = 0;
			}
		}
	}
}
