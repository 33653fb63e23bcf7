using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The Going Home secret level's manager: inventory of carried items, the prompt text, the current
/// voice line, queued music, the three ambience beds and the rain.
/// </summary>
public class GoingHome : MonoBehaviour {

	public static GoingHome TheGoingHome;

	[System.Serializable]
	public class Item {
		public string Name;
		public Sprite Sprite;
		public string Description;
	}

	// Every item the level can hand out, looked up by name when picked up.
	public Item[] Items;
	public List<Item> Inventory = new List<Item>();
	public bool InventoryOpen;
	public bool OutOfIntro;
	public float IntroLength = 5f;

	public AudioMixerGroup Mixer;
	public AudioSource MusicPlayer;
	public AudioSource[] Ambience = new AudioSource[3];
	public AudioSource Rain;
	public float AmbienceFadeSpeed = 0.25f;
	public Behaviour Blur;
	public Text PromptText;
	public string PickupStringKey;

	private Queue<AudioClip> songQueue = new Queue<AudioClip>();
	private float[] ambienceTargets = new float[3];
	private float rainTarget = -1f;
	private AudioSource currentDialogue;
	private bool dialogueStarted;
	private float textTimer;

	public bool Paused {
		get { return InventoryOpen || Time.timeScale == 0f; }
	}

	// The voice line now holding the floor; it lets go once it has played to its end.
	public AudioSource CurrentDialogue {
		get { return currentDialogue; }
		set { currentDialogue = value; dialogueStarted = false; }
	}

	public bool HasCurrentDialogue() {
		return currentDialogue != null;
	}

	void Awake() {
		TheGoingHome = this;
		for (int i = 0; i < Ambience.Length && i < ambienceTargets.Length; i++) {
			ambienceTargets[i] = Ambience[i] != null ? Ambience[i].volume : 0f;
		}
	}

	IEnumerator Start() {
		yield return new WaitForSeconds(IntroLength);
		OutOfIntro = true;
	}

	void OnDestroy() {
		if (TheGoingHome == this) TheGoingHome = null;
	}

	void Update() {
		if (currentDialogue != null) {
			if (currentDialogue.isPlaying) dialogueStarted = true;
			else if (dialogueStarted && !Paused) currentDialogue = null;
		}

		if (MusicPlayer != null && !Paused && !MusicPlayer.isPlaying && songQueue.Count > 0) {
			MusicPlayer.clip = songQueue.Dequeue();
			MusicPlayer.Play();
		}

		float step = AmbienceFadeSpeed * Time.deltaTime;
		for (int i = 0; i < Ambience.Length && i < ambienceTargets.Length; i++) {
			if (Ambience[i] != null) Ambience[i].volume = Mathf.MoveTowards(Ambience[i].volume, ambienceTargets[i], step);
		}
		if (Rain != null && rainTarget >= 0f) Rain.volume = Mathf.MoveTowards(Rain.volume, rainTarget, step);

		if (textTimer > 0f) {
			textTimer -= Time.deltaTime;
			if (textTimer <= 0f && PromptText != null) PromptText.text = string.Empty;
		}

		if (OutOfIntro && !InventoryOpen && (Input.GetKeyDown(KeyCode.Tab) || Input.GetKeyDown(KeyCode.I))) {
			OpenInventory();
		}
	}

	// Pauses the voice and music and shows the inventory; GHInventoryScreen.ExitInventory undoes it.
	public void OpenInventory() {
		InventoryOpen = true;
		if (Blur != null) Blur.enabled = true;
		if (HasCurrentDialogue()) CurrentDialogue.Pause();
		if (MusicPlayer != null) MusicPlayer.Pause();
		if (MenuManager.Instance != null) MenuManager.Instance.EnterGHInventory();
	}

	// New target volumes for the three ambience beds; a negative value leaves that bed as it is.
	public void ChangeAmbience(float ambience1, float ambience2, float ambience3) {
		float[] volumes = { ambience1, ambience2, ambience3 };
		for (int i = 0; i < volumes.Length; i++) {
			if (volumes[i] >= 0f) ambienceTargets[i] = volumes[i];
		}
	}

	public void AdjustRain(float amount) {
		rainTarget = Mathf.Clamp01(amount);
	}

	public void ClearMusic() {
		songQueue.Clear();
		if (MusicPlayer != null) MusicPlayer.Stop();
	}

	public void AddSongToQueue(AudioClip song) {
		if (song != null) songQueue.Enqueue(song);
	}

	// A two-dimensional voice line with its subtitle; it becomes the current dialogue.
	public void PlayPickup(AudioClip clip, AudioMixerGroup mixer, float delay, string subtitle) {
		if (clip == null) return;
		Vector3 at = StrafeMan_Controller.playerComponent != null ? StrafeMan_Controller.playerComponent.transform.position : transform.position;
		// PlayAudioAt takes its delay in samples, at the usual 44.1 kHz output.
		ulong delaySamples = (ulong)Mathf.Max(0f, delay * 44100f);
		AudioSource source = Strafe_Utils.PlayAudioAt(clip, at, 1f, 1f, 0f, mixer, true, 1f, 1.01f, delaySamples);
		if (source == null) return;
		source.spatialBlend = 0f;
		CurrentDialogue = source;
		if (SubtitlesController.TheSubtitlesController != null) SubtitlesController.TheSubtitlesController.SetText(subtitle, source, 0, 0);
	}

	public void AddItem(string itemName) {
		Item found = null;
		for (int i = 0; Items != null && i < Items.Length; i++) {
			if (Items[i].Name == itemName) found = Items[i];
		}
		Inventory.Add(found ?? new Item { Name = itemName, Description = string.Empty });
		TransitionText(itemName + " " + SmartLocalization.LanguageManager.Instance.GetTextValue(PickupStringKey), 2f);
	}

	// Shows a prompt; a duration of -1 keeps it up until StopText is called with the same text.
	public void TransitionText(string text, float duration) {
		if (PromptText == null) return;
		PromptText.text = text;
		textTimer = duration;
	}

	public void StopText(string text) {
		if (PromptText != null && PromptText.text == text) {
			PromptText.text = string.Empty;
			textTimer = 0f;
		}
	}
}
