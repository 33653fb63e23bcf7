/*
 * Runs an Icarus or Complex merchant, where items hang from MerchantItemHolder hangers and are
 * bought through matching computers. Computers, ItemHangers and CompCols are paired by index.
 * After level generation, SetItems picks one unowned, zone-eligible, non-box item per computer
 * from the shared seeded random, has the hanger spawn it and prints the adjusted price. On
 * Interact, Update raycasts 2.5 units from the player camera. A hit on a computer's box collider
 * passes its index to PerformClick, which charges credits and starts the hanger's purchase, or
 * flashes red when credits fall short.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;
using ProceduralLevelGenerator.Unity;
using ExtensionMethods;

public class MerchantPOS : MonoBehaviour {

	public enum Zone{
		Icarus,
		Complex
	};
	public Zone zone;
	public GameObject[] Computers;
	public MerchantItemHolder[] ItemHangers;
	protected Collider[] CompCols;
	public AudioClip MerchantSuccess;
	public AudioClip MerchantFailed;
	public AudioMixerGroup Mixer;
	public bool AngryOnStart = false;
	STRAFESave save;
	void Start () {
		// Captured once so a purchase clears only anger present when the counter spawned.
		AngryOnStart = Merchant_Controller.Angry;
		save = STRAFESave.GetCachedSave();
		LevelGenManager.TheLevelGenManager.DoneGenerating += SetItems;
		for(int i = 0;i < ItemHangers.Length;i++){
			ItemHangers[i].Movement.requireSpecialScripting = true;
		}
		CompCols = new Collider[Computers.Length];
		for(int i = 0;i < Computers.Length;i++){
			CompCols[i] = Computers[i].GetComponent<BoxCollider>();
		}
	}

	void Update () {
		RaycastHit hit;
		if(Input.GetButtonDown("Interact")){
			if(Physics.Raycast(new Ray(StrafeMan_Controller.playerComponent.myCameraComponent.transform.position, StrafeMan_Controller.playerComponent.myCameraComponent.transform.forward), out hit,2.5f)){
				for(int i = 0;i < CompCols.Length;i++){
					if(CompCols[i] == hit.collider){
						PerformClick(i);
					}
				}
			}
		}
	}
	
	protected void SetItems(){
		LevelGenManager.TheLevelGenManager.DoneGenerating -= SetItems;
		if(this == null) return;   // unloaded with a level that was left before it was done
		StrafeMan_Controller.itemPool.CheckAllOwned();
		List<ItemsPool.StoreItems> possibleItems = new List<ItemsPool.StoreItems>();
		for(int i = 0;i < StrafeMan_Controller.itemPool.storeItems.Length;i++){
			if((zone == Zone.Icarus && StrafeMan_Controller.itemPool.storeItems[i].CanSpawnInIcarus || (zone == Zone.Complex && StrafeMan_Controller.itemPool.storeItems[i].CanSpawnInComplex))&&
		    !StrafeMan_Controller.itemPool.storeItems[i].alreadyOwned && !StrafeMan_Controller.itemPool.storeItems[i].OnlySpawnsInBoxes){
				possibleItems.Add(StrafeMan_Controller.itemPool.storeItems[i]);
			}
		}
		// Shuffled once, then each computer draws a seeded pick and removes it so no item repeats.
		possibleItems.SeededRandomizeList(MerchantItemSpawner.ItemSeedRandom.NextInt());
		for(int i = 0;i < Computers.Length;i++){
			// Clears the price text and marks the hanger bought, so later clicks on that computer
			// do nothing.
			if(possibleItems.Count == 0){
				TextMesh text = Computers[i].GetComponentInChildren<TextMesh>();
				text.text = string.Empty;
				ItemHangers[i].BeenPurchased = true;
				continue;
			}
			ItemsPool.StoreItems item;
			if(i == 0 && !save.teleporterParts[0] && zone == Zone.Icarus){
				// The fixed item is also removed from the pool if it is in it, so it cannot appear
				// twice.
				item = StrafeMan_Controller.itemPool.storeItems[13];
			} else {
				item = possibleItems.GetSeededRandom(MerchantItemSpawner.ItemSeedRandom.NextDouble());
			}
			possibleItems.Remove(item);
			SetItem(item,i);
		}
	}
	
	public void PerformClick(int i){
		// Compares against Item.cost, already adjusted by SetItem, and refuses a second purchase.
		if(StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send("Credit") >= ItemHangers[i].Item.cost && !ItemHangers[i].BeenPurchased){
			if(AngryOnStart){
				Merchant_Controller.Angry = false;
			}
			StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try("Credit", ItemHangers[i].Item.cost);
			ItemHangers[i].Purchase();
			Strafe_Utils.PlayAudioAt(MerchantSuccess,CompCols[i].transform.position,1,1,0,Mixer,true);
			// The screen tints green after 0.1 s. At 0.25 s its renderer, text and animator are
			// destroyed so it goes blank.
			vp_Timer.In(0.1f,()=>{
			CompCols[i].GetComponentInChildren<NickAnimator>().GetComponent<MeshRenderer>().material.SetColor("_TintColor",Color.green);});
			vp_Timer.In(0.25f,()=>{
				Destroy(CompCols[i].GetComponentInChildren<NickAnimator>().GetComponent<MeshRenderer>()); 
				Destroy(CompCols[i].GetComponentInChildren<TextMesh>());
				Destroy(CompCols[i].GetComponentInChildren<NickAnimator>());});
		} else {
			// A click on a bought computer is ignored. Otherwise it tints red, then returns to
			// half-transparent white at 0.25 s.
			if(!ItemHangers[i].BeenPurchased){
				Strafe_Utils.PlayAudioAt(MerchantFailed,CompCols[i].transform.position,1,1,0,Mixer,true);
				vp_Timer.In(0.1f,()=>{
				CompCols[i].GetComponentInChildren<NickAnimator>().GetComponent<MeshRenderer>().material.SetColor("_TintColor",Color.red);});
				vp_Timer.In(0.25f,()=>{CompCols[i].GetComponentInChildren<NickAnimator>().GetComponent<MeshRenderer>().material.SetColor("_TintColor",new Color(1,1,1,0.5f));});
			}
		}
	}

	public void SetItem(ItemsPool.StoreItems item, int MachineIndex){
		ItemHangers[MachineIndex].SetItem(item);
		TextMesh text = Computers[MachineIndex].GetComponentInChildren<TextMesh>();
		// Same RPG discount as the spawner. The hanger already holds the item, so only the price
		// text and purchase check see the change.
		if(LevelGenManager.CurrentMod == LevelGenManager.RunMod.RPG){
			item.cost = (int)(item.cost*(1f-0.05f*StrafeMan_Controller.playerComponent.Charisma));
			item.cost = Mathf.Clamp(item.cost,1,1000);
		}
		if(Merchant_Controller.Angry){
			item.cost = (int)(item.cost*Merchant_Controller.PunishmentPrice);
			Computers[MachineIndex].GetComponentInChildren<TextMesh>().GetComponent<MeshRenderer>().material.SetColor("_Color",Color.red);
			text.color = Color.red;
		}
		text.text = item.cost.ToString();
	}
}
