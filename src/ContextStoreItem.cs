using System;
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;

/// <summary>
/// Fills a crate with one random store item valid for the current zone, forcing a booster battery
/// when its part is found and the run is at the battery level.
/// </summary>
public class ContextStoreItem : MonoBehaviour {

	private List <ItemsPool.StoreItems> items = new List<ItemsPool.StoreItems>();
	public AudioClip spawnAudio;
	public AudioClip pickupAudio;
	public AudioMixerGroup mixer;
	public GameObject Spawned;

	private void Start () {
		STRAFESave save = STRAFESave.GetCachedSave();
		// Ownership flags must be refreshed before the alreadyOwned filter below reads them.
		StrafeMan_Controller.itemPool.CheckAllOwned ();
		StrafeMan_Controller player = StrafeMan_Controller.playerComponent;
		StrafeMan_Controller.Zone zone = StrafeMan_Controller.CurrentZone;
		foreach (var i in StrafeMan_Controller.itemPool.storeItems) {
			if (StrafeMan_Controller.SpeedzoneRoom != null) {
				// These items are skipped in a speed zone room; the rest of the pool is still considered.
				if (i.name == "Steroids" || i.name == "DoubleJumpBoots") continue;
			}

			if (zone == StrafeMan_Controller.Zone.Icarus && i.CanSpawnInIcarus || zone == StrafeMan_Controller.Zone.Canyon && i.CanSpawnInCanyon || 
				zone == StrafeMan_Controller.Zone.Cave && i.CanSpawnInBurbs || zone == StrafeMan_Controller.Zone.Complex && i.CanSpawnInComplex) {
				if (!i.alreadyOwned) {
					if(i.CanSpawnInBoxes)
                        items.Add(i);
				}
			}
		}

		ItemsPool.StoreItems item;
		
		// Batteries appear only at zone level 3, or level 2 in a short game.
		int desiredZoneLevel = 3;
		if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.ShortGame)
			desiredZoneLevel = 2;
		
		// Handle the unlocking of the booster batteries
		if (items.Contains(StrafeMan_Controller.itemPool.storeItems[16])) {
			// If part not found, or battery still active, or not in middle room:
			if (save.teleporterParts[3] || !save.teleporterParts[2] || player.batteriesSpawned[0] || LevelGenManager.zoneLevel != desiredZoneLevel  ) {
				items.Remove(StrafeMan_Controller.itemPool.storeItems[16]);
			}
		}
		if (items.Contains(StrafeMan_Controller.itemPool.storeItems[17])) {
			// If part not found, or battery still active, or not in middle room:
			if (save.teleporterParts[7] || !save.teleporterParts[6] || player.batteriesSpawned[1] || LevelGenManager.zoneLevel != desiredZoneLevel ) {
				items.Remove(StrafeMan_Controller.itemPool.storeItems[17]);
			}
		}
		if (items.Contains(StrafeMan_Controller.itemPool.storeItems[18])) {
			// If part not found, or battery still active, or not in middle room:
			if (save.teleporterParts[11] || !save.teleporterParts[10] || player.batteriesSpawned[2] || LevelGenManager.zoneLevel != desiredZoneLevel  ) {
				items.Remove(StrafeMan_Controller.itemPool.storeItems[18]);
			}
		}

		// Drawn after the battery entries are pruned, so a disallowed battery cannot be the
		// result; the forcing and registration below follow that.
		item =SeededRandom.GetSeededRandom (items, MerchantItemSpawner.ItemSeedRandom.NextDouble ());

		// If Icarus battery part found, and the battery hasn't spawned, and it is where we want it to be, then force it:
		if (!save.teleporterParts[3] && save.teleporterParts[2] && !player.batteriesSpawned[0] && LevelGenManager.zoneLevel == desiredZoneLevel && LevelGenManager.CurrentZone == LevelGenManager.eCurrentZone.Icarus ) {
			item = StrafeMan_Controller.itemPool.storeItems[16]; // forcing Booster battery "A" to spawn.
		}		
		// If Cave battery part found, and the battery hasn't spawned, and it is where we want it to be, then force it:
		if (!save.teleporterParts[7] && save.teleporterParts[6] && !player.batteriesSpawned[1] && LevelGenManager.zoneLevel == desiredZoneLevel && LevelGenManager.CurrentZone == LevelGenManager.eCurrentZone.Canyon ) {
			item = StrafeMan_Controller.itemPool.storeItems[17]; // forcing Booster battery "B" to spawn.
		}				
		// If Complex battery part found, and the battery hasn't spawned, and it is where we want it to be, then force it:
		if (!save.teleporterParts[11] && save.teleporterParts[10] && !player.batteriesSpawned[2] && LevelGenManager.zoneLevel == desiredZoneLevel && LevelGenManager.CurrentZone == LevelGenManager.eCurrentZone.Cave ) {
			item = StrafeMan_Controller.itemPool.storeItems[18]; // forcing Booster battery "C" to spawn.
		}		
		

		// Register if a booster battery is spawned
		if (item.obj == StrafeMan_Controller.itemPool.storeItems[16].obj) player.batteriesSpawned[0] = true;
		if (item.obj == StrafeMan_Controller.itemPool.storeItems[17].obj) player.batteriesSpawned[1] = true;
		if (item.obj == StrafeMan_Controller.itemPool.storeItems[18].obj) player.batteriesSpawned[2] = true;
		
		GameObject spawn = (GameObject) Instantiate(item.obj, transform.position, transform.rotation);
		Spawned = spawn;

		Strafe_Utils.PlayAudioAt(spawnAudio, transform.position, 1f, 1f, 0f, mixer);
		
		// The spawned prefab is assumed to hold an InventoryItem in its hierarchy.
		InventoryItem inv = spawn.GetComponentInChildren<InventoryItem> ();
		inv.usingIcarusRail = false;
		inv.PickUpSFX = pickupAudio;
		
		Rigidbody spawnBehaviour = GetComponent<Rigidbody>();
		Rigidbody mimicry = spawn.GetComponentInChildren<Rigidbody>();
		// Adds a Rigidbody when the prefab has none, so the crate's velocity can always be copied.
		if(mimicry == null) mimicry = spawn.AddComponent<Rigidbody>();
		spawn.transform.localScale = new Vector3 (0.75F, 0.75F, 0.75F);
		mimicry.velocity = spawnBehaviour.velocity;
		spawn.layer = LayerNumber.Static;
	}
}
