/*
 * A discard bin for the GoingHome inventory that does nothing until Usable is set. While the
 * player has it selected, a prompt is shown. Pressing Interact with no dialogue open and a
 * non-empty inventory throws away the first item: it activates that item's prop in the bin, plays
 * the next shuffled voice line and a random fall-in sound, then removes the item. Once the player
 * has selected the bin at least once and the inventory is empty, the door animation plays and the
 * club low-pass filter opens up.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.Audio;

public class GHGarbageBin : MonoBehaviour {

	private bool ShowingText,DoorOpen;
	public GameObject BerryBowl,Champagne,Chocolate,Crystal,Flowers,Shell,Napkin;
	public string ActionString,DiscardString;
	public DOTweenAnimation Door;
	public AudioMixerGroup SFXMixer;
	public AudioLowPassFilter ClubFilter;

	[System.Serializable]
	public struct Discard
	{
		public AudioClip VO;
		public string Subtitle;
	}

	public List<Discard> DiscardVO;
	public AudioClip[] DiscardSFX;
	int CurrentDiscard;
	[HideInInspector]
	public bool Usable;
	bool LookedAtOnce = false;


	// Use this for initialization
	void Start () 
	{

		// The list is shuffled once at start, so the discard lines come in a random order and only
		// repeat after the list wraps.
		vp_Utility.RandomizeList (DiscardVO);
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (!Usable) return;
		if (StrafeMan_Controller.playerComponent.selectedButton == gameObject) 
		{
			LookedAtOnce = true;
		}
		//If we're not looking at it turn off the text
		if (StrafeMan_Controller.playerComponent.selectedButton != gameObject || GoingHome.TheGoingHome.Inventory.Count == 0) {
			if (ShowingText) {
				ShowingText = false;
				GoingHome.TheGoingHome.StopText (SmartLocalization.LanguageManager.Instance.GetTextValue (ActionString));
			}
			// LookedAtOnce keeps the door shut until the player has aimed at the bin, even if the
			// inventory is already empty. DoorOpen makes this happen only once.
			if (!DoorOpen && LookedAtOnce && GoingHome.TheGoingHome.Inventory.Count == 0)
			{
				if (Door != null) Door.DOPlay ();
				DoorOpen = true;
				StartCoroutine (LerpFilter());
			}

			return;
		}

		//If we're looking at it and the text is off, turn it on
		if (StrafeMan_Controller.playerComponent.selectedButton == gameObject) {

			if (!ShowingText) {
				GoingHome.TheGoingHome.TransitionText (SmartLocalization.LanguageManager.Instance.GetTextValue (ActionString), -1);
				ShowingText = true;
			}
		}

		//cannot throw away with dialogue open or empty inventory
		if (Input.GetButtonDown ("Interact") && !GoingHome.TheGoingHome.HasCurrentDialogue()  && GoingHome.TheGoingHome.Inventory.Count > 0) 
		{
			if (GoingHome.TheGoingHome.Inventory[0].Name == "berries") BerryBowl.SetActive (true);
			if (GoingHome.TheGoingHome.Inventory[0].Name == "champagne") Champagne.SetActive (true);
			if (GoingHome.TheGoingHome.Inventory[0].Name == "chocolate") Chocolate.SetActive (true);
			if (GoingHome.TheGoingHome.Inventory[0].Name == "cave crystal") Crystal.SetActive (true);
			if (GoingHome.TheGoingHome.Inventory[0].Name == "flower crown") Flowers.SetActive (true);
			if (GoingHome.TheGoingHome.Inventory[0].Name == "sea shell") Shell.SetActive (true);
			if (GoingHome.TheGoingHome.Inventory[0].Name == "cocktail napkin") Napkin.SetActive (true);
			// The index is advanced before it is used, so the first discard plays entry 1, or
			// entry 0 when the list has one entry.
			CurrentDiscard++;
			if (CurrentDiscard >= DiscardVO.Count) CurrentDiscard = 0;
			GoingHome.TheGoingHome.PlayPickup (DiscardVO [CurrentDiscard].VO, GoingHome.TheGoingHome.Mixer, 0f, DiscardVO [CurrentDiscard].Subtitle);
			GoingHome.TheGoingHome.TransitionText (GoingHome.TheGoingHome.Inventory [0].Name + " " + SmartLocalization.LanguageManager.Instance.GetTextValue (DiscardString), 2f);

			AudioSource FallIn = Strafe_Utils.PlayAudioAt(DiscardSFX[UnityEngine.Random.Range(0,DiscardSFX.Length)], transform.position, 1, 1, 0, SFXMixer, true, 1f, 1.01f, 0);
			FallIn.spatialBlend = 0f;
			GoingHome.TheGoingHome.Inventory.RemoveAt (0);

		}

	}

	IEnumerator LerpFilter()
	{
		// Each fixed step raises the cutoff by 600 times the step time until it passes 22000.
		// Starting from 500, this takes about 36 seconds.
		while (ClubFilter.cutoffFrequency < 22000)
		{
			ClubFilter.cutoffFrequency += Time.deltaTime * 600;
			yield return new WaitForFixedUpdate();
		}
	}
}
