/*
 * Stocks a Canyon or Burbs merchant stall once level generation finishes. PlaceItems builds a pool
 * of zone-eligible, unowned, non-box, non-teleporter items. It gives each node one item, forcing a
 * fixed pool entry into node 0 while a given teleporter part is missing from the save. Each item
 * is spawned, placed and priced, then handed to the sign with that node's scene references. Nodes,
 * Signs, ItemCases, Lights and BuyZones are read by the same index, as is Hammers in the Burbs.
 * ItemSeedRandom is shared with MerchantPOS so choices follow the level seed.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;
using SharpNeat.Utility;
using UnityEngine.UI;
using DG.Tweening;

public class MerchantItemSpawner : MonoBehaviour {

	public enum zoneNames{
		Canyon,
		Burbs,
		Complex
	};

	public AudioClip buySound;
	public AudioClip failSound;
	public AudioMixerGroup mixer;

	public zoneNames zone;

	public GameObject[] Nodes;
	public MerchantItemSelect[] Signs;
	public GameObject[] ItemCases;
	public GameObject[] Lights;
	public PlayerTrigger[] BuyZones;
	public DOTweenAnimation[] Hammers;
	public GameObject merchant;
	public MerchantTriggers door;
	public PlayerTrigger stealArea;
	/// <summary>
	/// Lazily seeded from the level's InUseSeed on first read; setting it to null makes the next
	/// read reseed.
	/// </summary>
	public static FastRandom _ItemSeedRandom;
	public static FastRandom ItemSeedRandom{
		get{ 
			if(_ItemSeedRandom == null){
				_ItemSeedRandom = new FastRandom(LevelGenManager.TheLevelGenManager.InUseSeed);
			}
			return _ItemSeedRandom;}
		set{_ItemSeedRandom = value;}
	}

	void Start(){
		LevelGenManager.TheLevelGenManager.DoneGenerating += PlaceItems;
	}

	void PlaceItems(){
		// Unsubscribes itself so items are placed only once per stall.
		LevelGenManager.TheLevelGenManager.DoneGenerating -= PlaceItems;

		STRAFESave sav = STRAFESave.GetCachedSave();
		StrafeMan_Controller.itemPool.CheckAllOwned();
		List<ItemsPool.StoreItems> possibleItems = new List<ItemsPool.StoreItems>();
		foreach(ItemsPool.StoreItems v in StrafeMan_Controller.itemPool.storeItems){
			if((zone == zoneNames.Canyon && v.CanSpawnInCanyon || (zone == zoneNames.Burbs && v.CanSpawnInBurbs || zone == zoneNames.Complex && v.CanSpawnInComplex))){
				if(!v.alreadyOwned && !v.OnlySpawnsInBoxes && v.teleporterPart == 0){
					possibleItems.Add(v);
				}
			}
		}
		for(int i = 0;i < Nodes.Length;i++){
			Vector3 pos = Nodes[i].transform.position;
			ItemsPool.StoreItems item;
			var fixedItem = true;
			// A fixed item is not drawn from possibleItems, so it is never removed from it below.
			if(i == 0 && zone == zoneNames.Canyon && !sav.teleporterParts[4]){
				item = StrafeMan_Controller.itemPool.storeItems[14];
			} else if(i == 0 && zone == zoneNames.Burbs && !sav.teleporterParts[8]){
				item = StrafeMan_Controller.itemPool.storeItems[15];
			} else {
				// An empty pool leaves the node without an item and blanks and disables its sign.
				if(possibleItems.Count == 0){
					Signs[i].GetComponent<Text>().text = string.Empty;
					Signs[i].enabled = false;
					continue;
				}
				// Reshuffles on every node and takes the first entry, which is removed after setup
				// so no item repeats.
				possibleItems.SeededRandomizeList(ItemSeedRandom.NextInt());
				item = possibleItems[0];
				fixedItem = false;
			}
			GameObject ff = Instantiate(item.obj, pos,item.obj.transform.rotation) as GameObject;
			ff.isStatic = false;
			var interactable = ff.GetComponentInChildren<InventoryItem>();
			interactable.usingIcarusRail = false;
			interactable.pickUpRadius = 1.5f;
			if(zone == zoneNames.Canyon) {
				interactable.inGlassBox = true;
				// The offset is rotated by the stall root's rotation so placement follows the
				// stall's facing.
				ff.transform.Translate(Nodes[i].transform.root.rotation * item.CanyonPositionalOffset);
				if(item.CanyonScaleOffset == 0){item.CanyonScaleOffset = 1;}
				ff.transform.localScale = new Vector3(item.CanyonScaleOffset,item.CanyonScaleOffset,item.CanyonScaleOffset);
				ff.transform.Rotate(item.CanyonRotationalOffset + Nodes[i].transform.root.rotation.eulerAngles);
			} else if(zone == zoneNames.Burbs){
				interactable.canPickup = false;
				ff.transform.Translate(Nodes[i].transform.root.rotation*item.BurbsPositionalOffset);
				if(item.BurbsScaleOffset == 0){item.BurbsScaleOffset = 1;}
				ff.transform.localScale = new Vector3(item.BurbsScaleOffset,item.BurbsScaleOffset,item.BurbsScaleOffset);
				ff.transform.Rotate(item.BurbsRotationalOffset + Nodes[i].transform.root.rotation.eulerAngles);
			}
			ff.transform.parent = Nodes[i].transform.root;
			Rigidbody foo = ff.GetComponentInChildren<Rigidbody>();
			Destroy(foo);
			if(LevelGenManager.CurrentMod == LevelGenManager.RunMod.RPG){
				// RPG discount of 5% per Charisma point: cost 100 with Charisma 4 gives 80.
				// Charisma 20 would give 0, which the clamp raises to 1.
				item.cost = (int)(item.cost*(1f-0.05f*StrafeMan_Controller.playerComponent.Charisma));
				item.cost = Mathf.Clamp(item.cost,1,1000);
			}
			if(Merchant_Controller.Angry){
				// The angry markup is applied after the discount and is not clamped.
				item.cost = (int)(item.cost*Merchant_Controller.PunishmentPrice);
			}
			Signs[i].itemCost = item.cost;
			Signs[i].myItem = ff;
			Signs[i].glassCase = ItemCases[i];
			Signs[i].merchant = merchant;
			Signs[i].door = door;
			Signs[i].lights = Lights[i].GetComponentsInChildren<Light>();
			Signs[i].buyZone = BuyZones[i];
			Signs[i].zone = zone;
			Signs[i].buySound = buySound;
			Signs[i].failSound = failSound;
			Signs[i].mixer = mixer;
			// Only Burbs signs get a hammer and the steal area.
			if(zone == zoneNames.Burbs){
				Signs[i].hammer = Hammers[i];
				Signs[i].stealAreaNeeded = true;
				Signs[i].stealArea = stealArea;
			}
			if(!fixedItem){
				possibleItems.RemoveAt(0);
			}
		}
	}

}
