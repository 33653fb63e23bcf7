/*
 * Runs one purchasable sign in a Canyon or Burbs stall; MerchantItemSpawner fills its hidden
 * fields. Update waits until buyZone and myItem are set, then hooks the trigger callbacks, shows
 * the price and finds the item's InventoryItem. After that it lights the sign while the player is
 * in the buy zone and aiming at it. On Interact it either takes the credits and runs Bought or
 * runs CantAfford; inSequence blocks input while either coroutine flashes the lights. In the
 * Canyon, losing the glass case frees the item as a physics object and alerts the merchant.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Audio;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.AI;

public class MerchantItemSelect : MonoBehaviour {

	[HideInInspector]
	public MerchantItemSpawner.zoneNames zone;
	[HideInInspector]
	public GameObject merchant;
	[HideInInspector]
	public MerchantTriggers door;
	[HideInInspector]
	public GameObject myItem;
	[HideInInspector]
	public GameObject glassCase;
	[HideInInspector]
	public int itemCost;
	[HideInInspector]
	public bool lookingAt;
	public PlayerTrigger buyZone;
	[HideInInspector]
	public Light[] lights;
	[HideInInspector]
	public bool stealAreaNeeded;
	[HideInInspector]
	public PlayerTrigger stealArea;
	[HideInInspector]
	public DOTweenAnimation hammer;
	[HideInInspector]
	public AudioClip buySound;
	[HideInInspector]
	public AudioClip failSound;
	[HideInInspector]
	public AudioMixerGroup mixer;
	/// <summary>
	/// Set and cleared by the buy zone's enter and exit callbacks.
	/// </summary>
	bool selectable;
	bool selected;
	bool inSequence;
	bool bought;
	bool unOpened = true;
	bool initialized;
	bool hammerSwung;
	InventoryItem item;
	Text text;

	/// <summary>
	/// Captured at Start so a purchase clears only anger present when this sign spawned.
	/// </summary>
	bool AngryOnStart = false;

	public void AllowSelection(){
		selectable = true;
	}

	public void  DisallowSelection(){
		selectable = false;
	}

	/// <summary>
	/// Alerts the merchant and marks him scared and no longer happy at the door.
	/// </summary>
	void TriggerMerchant(){
		merchant.GetComponent<CosmoAttackListener>().Trigger();
		Merchant_Controller.Scared = true;
		door.MerchantHappy = false;
	}

	public void AllowSteal(){
		item.canPickup = true;
	}

	public void DisallowSteal(){
		item.canPickup = false;
	}

	// Use this for initialization
	void Start () {
		AngryOnStart = Merchant_Controller.Angry;
	}
	// Update is called once per frame
	void Update () {
		if(!initialized){
			if(buyZone == null){return;}
			// These subscriptions sit before the item check, so each is removed first to keep it
			// from stacking on every frame that still has no item.
			buyZone.triggerCallbacks -= AllowSelection;
			buyZone.exitTriggerCallbacks -= DisallowSelection;
			buyZone.triggerCallbacks += AllowSelection;
			buyZone.exitTriggerCallbacks += DisallowSelection;
			if(myItem == null){return;}
			initialized = true;
			text = GetComponent<Text>();
			if(text != null){
				text.text = itemCost.ToString();
				// An angry merchant shows the price in red, on the mesh material as well as the
				// Text colour.
				if(Merchant_Controller.Angry){
					MeshRenderer foo = text.GetComponent<MeshRenderer>();
					if(foo != null && text != null){
						text.GetComponent<MeshRenderer>().material.SetColor("_Color",Color.red);
					}
					text.color = Color.red;
				}
			}
			// Steal callbacks are added once, only after initialization succeeds; they toggle the
			// item's canPickup.
			if(stealArea != null){
				stealArea.triggerCallbacks += AllowSteal;
				stealArea.exitTriggerCallbacks += DisallowSteal;
			}
			item = myItem.GetComponentInChildren<InventoryItem>();
		}

		if(zone == MerchantItemSpawner.zoneNames.Canyon){
			if(unOpened){
				// A destroyed case reads as null in Unity. The item then gets a 30-mass Rigidbody
				// and convex mesh colliders, since Unity requires convex colliders on
				// non-kinematic bodies. unOpened keeps this to a single run.
				if(glassCase == null){
					if(myItem != null){
						myItem.GetComponentInChildren<InventoryItem>().inGlassBox = false;
						var foo = myItem.AddComponent<Rigidbody>();
						foo.mass = 30;
						foo.drag = 0;
						var meshes = myItem.GetComponentsInChildren<MeshRenderer>();
						foreach(MeshRenderer me in meshes){
							var mc = me.gameObject.AddComponent<MeshCollider>();
							mc.convex = true;
						}
					}
					if(door != null && door.MerchantHappy){
						TriggerMerchant();
					}
					unOpened = false;
				}
			}
		}

		// Refreshed every frame, so a later change to itemCost shows on the sign.
		if(text != null){
			text.text = itemCost.ToString();
		}

		if(bought){
			foreach(Light light in lights){
				if(light != null){
					light.intensity = 0;
				}
			}
		} else {
			if(!inSequence){
				if(StrafeMan_Controller.playerComponent.selectedButton == gameObject){
					lookingAt = true;
				} else {
					lookingAt = false;
				}
				// Intensity 8 marks the highlighted sign and 3 the idle one. A deltaTime of 0
				// means the game is paused, which both blocks and drops the highlight.
				if(!selected && selectable && lookingAt && Time.deltaTime != 0){
					selected = true;
					foreach(Light light in lights){
						if(light != null){
							light.intensity = 8;
						}
					}
				} else if(selected){
					if(!selectable || !lookingAt || Time.deltaTime == 0){
						selected = false;
						foreach(Light light in lights){
							if(light != null){
								light.intensity = 3;
							}
						}
					}
				}

				if(selected && Input.GetButtonDown("Interact")){
					// Credits are checked before removal, so a short balance never reaches
					// RemoveItem.
					if(StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send("Credit") >= itemCost){
						StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try("Credit", itemCost);		
						StartCoroutine(Bought());
					} else {
						StartCoroutine(CantAfford());
					}
				}
			}
		}
	}

	public IEnumerator Bought(){
		if(AngryOnStart){
			Merchant_Controller.Angry = false;
		}
		inSequence = true;
		Strafe_Utils.PlayAudioAt(buySound,transform.position,1,1,0,mixer,true);
		foreach(Light light in lights){
			if(light != null){
				light.color = Color.green;
			}
		}
		// Four off/on cycles of 5 fixed steps each, 40 steps in all: 0.8 s at Unity's default 0.02
		// s step.
		for(int i=0;i<4;i++){
			foreach(Light light in lights){
				if(light != null){
					light.intensity = 0;
				}
			}
			for(int j=0;j<5;j++){
				yield return new WaitForFixedUpdate();
			}
			foreach(Light light in lights){
				if(light != null){
					light.intensity = 8;
				}
			}
			for(int j=0;j<5;j++){
				yield return new WaitForFixedUpdate();
			}
		}
		foreach(Light light in lights){
			if(light != null){
				light.intensity = 0;
			}
		}
		inSequence = false;
		bought = true;
		// Canyon stalls let the merchant throw the item. Burbs stalls swing the hammer, wait 7
		// fixed steps, then add physics to the item.
		if(zone == MerchantItemSpawner.zoneNames.Canyon){
			merchant.GetComponent<CanyonItemThrow>().ThrowItem(myItem);
			item.allowDescription = false;
		} else if(zone == MerchantItemSpawner.zoneNames.Burbs){
			hammer.DOPlay();
			for(int i=0;i<7;i++){
				yield return new WaitForFixedUpdate();
			}
			var rb = myItem.AddComponent<Rigidbody>();
			rb.mass = 30;
			rb.drag = 0;
			var meshes = myItem.GetComponentsInChildren<MeshRenderer>();
			foreach(MeshRenderer me in meshes){
				var mc = me.gameObject.AddComponent<MeshCollider>();
				mc.convex = true;
			}
			// Aims 1.2 units below the case centre and applies an impulse of 250 against the
			// item's 30 mass.
			var dir = (new Vector3(glassCase.transform.position.x,glassCase.transform.position.y-1.2f,glassCase.transform.position.z)- myItem.transform.position).normalized;
			rb.AddForce(dir*250,ForceMode.Impulse);
			glassCase.GetComponent<HingeJoint>().enableCollision = true;
			// Pickup opens after another 60 fixed steps (1.2 s at the default step), once the item
			// has flown free.
			for(int i=0;i<60;i++){
				yield return new WaitForFixedUpdate();
			}
			item.canPickup = true;
		}
	}

	void HammerSwung(){
		hammerSwung = true;
	}

	/// <summary>
	/// Same 40-step flash in red. It then restores white lights at idle intensity 3 and clears
	/// selected so the sign can highlight again.
	/// </summary>
	public IEnumerator CantAfford(){
		inSequence = true;
		Strafe_Utils.PlayAudioAt(failSound,transform.position,1,1,0,mixer,true);
		foreach(Light light in lights){
			if(light != null){
				light.color = Color.red;
			}
		}
		for(int i=0;i<4;i++){
			foreach(Light light in lights){
				if(light != null){
					light.intensity = 0;
				}
			}
			for(int j=0;j<5;j++){
				yield return new WaitForFixedUpdate();
			}
			foreach(Light light in lights){
				if(light != null){
					light.intensity = 8;
				}
			}
			for(int j=0;j<5;j++){
				yield return new WaitForFixedUpdate();
			}
		}
		foreach(Light light in lights){
			if(light != null){
				light.color = Color.white;
			}
		}
		foreach(Light light in lights){
			if(light != null){
				light.intensity = 3;
			}
		}
		inSequence = false;
		selected = false;
	}
}
