/*
 * Handles one line of a merchant holo menu. Update highlights the line while the player's selected
 * button is this object, deselecting every other non-blinking line in sel.backgrounds. It keeps
 * sel.lookingAtScreen and sel.currentSelection in step. On Interact with enough credits it charges
 * costAmount, invokes myEvent and runs Blink. Blink flashes the line, then marks its
 * merchantSelections slot as bought and grays it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Audio;

public class MerchantLineSelector : MonoBehaviour {

	public MerchantSelections sel;
	bool selected;
	[HideInInspector]
	public bool blinking;
	[HideInInspector]
	public AudioClip buySound;
	[HideInInspector]
	public AudioClip selectSound;
	[HideInInspector]
	public AudioMixerGroup mixer;
	AudioSource audioSource;
	[HideInInspector]
	public int costAmount;
	[HideInInspector]
	public Text nameText;
	[HideInInspector]
	public Text cost;
	[HideInInspector]
	public Image image;
	[HideInInspector]
	public MerchantHoloEvents myEvent;
	StrafeMan_Controller player;
	int myID;
	
	void Start () {
		player = StrafeMan_Controller.playerComponent;
		// myID indexes the static merchantSelections array, so it must be a valid slot.
		myID = gameObject.GetComponent<MerchantSelectionsText>().selID;
		audioSource = gameObject.GetComponent<AudioSource>();
	}

	public void Selected(bool playAudio = true){
		// A bought line no longer highlights, but blinking bypasses every check so Blink can
		// toggle it.
		if((!StrafeMan_Controller.merchantSelections[myID] && !selected) || blinking){
			nameText.color = Color.black;
			cost.color = Color.black;
			image.color = new Color(1,1,1,1);
			selected = true;
			if(selectSound != null && playAudio){
				audioSource.clip = selectSound;
				audioSource.loop = false;
				audioSource.Play();
			}
		}
	}
	
	public void Deselected(){
		if((!StrafeMan_Controller.merchantSelections[myID] && selected) || blinking){
			nameText.color = Color.white;
			cost.color = Color.white;
			image.color = new Color(1,1,1,0);
			selected = false;
		}
	}

	public IEnumerator Blink(){
		// Three off/on cycles of 4 fixed steps each, 24 steps in all.
		for(int i=0;i<3;i++){
			Deselected();
			for(int j=0;j<4;j++){
				yield return new WaitForFixedUpdate();
			}
			Selected(false);
			for(int j=0;j<4;j++){
				yield return new WaitForFixedUpdate();
			}
		}
		Deselected();
		blinking = false;
		StrafeMan_Controller.merchantSelections[myID] = true;
		cost.color = Color.gray;
		nameText.color = Color.gray;
	}
	// Update is called once per frame
	void Update () {
	
		if(player.selectedButton == gameObject && !selected){
			foreach(MerchantLineSelector b in sel.backgrounds){
				if(!b.blinking){
					b.Deselected();
				}
			}
			if(!blinking){
				Selected();
				// Selected may refuse on a bought line, so the counter only rises when it took
				// effect.
				if(selected){
					sel.lookingAtScreen++;
				}
			}
			sel.currentSelection = myID;
		} else if(player.selectedButton != gameObject && selected && !blinking){
			Deselected();
			// Decrements only on a real deselect, balancing the increment above.
			sel.lookingAtScreen--;
		}

		if(selected && Input.GetButtonDown("Interact") && !StrafeMan_Controller.merchantSelections[myID] && StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send("Credit") >= costAmount){
			StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try("Credit", costAmount);	
			myEvent.Invoke();
			Deselected();
			if(buySound != null){
				audioSource.clip = buySound;
				audioSource.loop = false;
				audioSource.Play();
			}
			blinking = true;
			StartCoroutine(Blink());
		}
	}
}
