/*
 * Spawns one weapon pickup from a weighted pool. Start raises item weights for drops unlocked by
 * the current zone. PickPossibilities draws three distinct candidates, and once the player has a
 * primary weapon, Update either spawns the first candidate that does not duplicate that primary's
 * family or, in the AnyWeaponAnyZone mod, resets the weights, redraws and spawns. The component
 * then removes itself, so it acts only once. The spawned pickup can be handed to a nearby monster
 * closet.
 */
using UnityEngine;
using System.Collections.Generic;


public class RandomGunPickUp : MonoBehaviour {

    /// <summary>
    /// ItemIndex indexes the sibling WeightedRandom's PossibleObjects, and Weight is added to that
    /// entry once the zone is reached.
    /// </summary>
    [System.Serializable]
    public struct ZoneGated
    {
        public int ItemIndex;
        public LevelGenManager.eCurrentZone Zone;
        public int Weight;
    }
    public ZoneGated[] ZoneGatedDrops;
    protected WeightedRandom random;
    protected bool startRan;

	// Use this for initialization
	void Start () {
        // The guard matters because PickPossibilities may call Start first; running it twice would
        // add the zone weights twice.
        if (startRan)
            return;
        startRan = true;
        random = GetComponent<WeightedRandom>();
        if (LevelGenManager.TheLevelGenManager != null)
            for (int i = 0; i < ZoneGatedDrops.Length; i++)
            {
                // This compares enum values, so a drop gated at a given zone also applies in every
                // higher-valued zone; for example, an entry with Weight 5 adds 5 to its item once
                // the run reaches that zone.
                if (LevelGenManager.CurrentZone >= ZoneGatedDrops[i].Zone)
                    random.PossibleObjects[ZoneGatedDrops[i].ItemIndex].Weight += ZoneGatedDrops[i].Weight;
            }
	}
    public LevelNode1 myNode;
    List<GameObject> Possiblities = new List<GameObject>();
    public void PickPossibilities()
    {
        if (random == null)
            Start();

        // Duplicate draws are thrown away, so the loop ends only after three different objects
        // have come out of the weighted pool.
        while (this.Possiblities.Count < 3)
        {
            GameObject objB = random.RandomObject(LevelGenManager.Random.NextDouble()) as GameObject;
            if (!(this.Possiblities.Contains(objB)))
            {
                this.Possiblities.Add(objB);
            }
        }
    }

    void Update()
    {
        // Spawning waits until the candidates exist and the player has chosen a primary weapon.
        if (Possiblities.Count == 3 && StrafeMan_Controller.playerComponent.PrimaryWeapon != StrafeMan_Controller.primaryGun.UnChoosen)
        {
            if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.AnyWeaponAnyZone)
            {
                UnlockAllGuns();
            }
            else
            {
                CreatePowerUp();
                Destroy(this);
            }
        }
    }
    public void CreatePowerUp()
    {
        // The loop walks the candidates from the start, skipping two gun names for each primary.
        // With a Shotgun primary and candidates [StrafeGenericShotgun, StrafeNailgun,
        // StrafeGenericRailgun], index stops at 1 and the nailgun spawns.
        int index = 0;
        string pickupName = this.Possiblities[index].GetComponentInChildren<gunPickUp>().gunName;
        bool avail = true;
        while(avail)
        {
            pickupName = this.Possiblities[index].GetComponentInChildren<gunPickUp>().gunName;
            if(pickupName == "StrafeGenericShotgun" && StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.Shotgun)
            {
                index++;
            }
            else if (pickupName == "StrafeGrenadeLauncher" && StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.Shotgun)
            {
                index++;
            }
            else if (pickupName == "StrafeGenericMachinegun" && StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.Machinegun)
            {
                index++;
            }
            else if (pickupName == "StrafeNailgun" && StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.Machinegun)
            {
                index++;
            }
            else if (pickupName == "StrafeGenericSpinfusor" && StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.Railgun)
            {
                index++;
            }
            else if (pickupName == "StrafeGenericRailgun" && StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.Railgun)
            {
                index++;
            }
            else
                avail = false;
        }
        // In the AllPrimariesNothingElse, GunGame and QuarterBack mods, the method returns here,
        // so no pickup is instantiated.
        if(LevelGenManager.CurrentMod == LevelGenManager.RunMod.AllPrimariesNothingElse 
            || LevelGenManager.CurrentMod == LevelGenManager.RunMod.GunGame 
            || LevelGenManager.CurrentMod == LevelGenManager.RunMod.QuarterBack)
        {
            if (LevelGenManager.CurrentMod != LevelGenManager.RunMod.AnyWeaponAnyZone)
                return;
        }
        GameObject pickup = (GameObject)Instantiate(this.Possiblities[index], base.transform.position, base.transform.rotation);
        if (myNode != null)
        {
            // Each DeathOrPickup closet in this node that is within 30 units and has an empty
            // DieOrPickup list gets this pickup as its condition and is disarmed.
            MonsterCloset[] mcs = myNode.GetComponentsInChildren<MonsterCloset>();
            foreach (MonsterCloset mc in mcs)
            {
                if(mc.TypeOfTrigger == LevelMonsterClosetSpawner.ClosetTypes.DeathOrPickup && mc.DieOrPickup.Count == 0 && Vector3.Distance(mc.transform.position, transform.position) < 30)
                {
                    mc.DieOrPickup.Add(pickup);
                    mc.Armed = false;
                    Debug.Log("Addeed Pickup to MC", mc.gameObject);
                }
            }
        }
    }

    private void UnlockAllGuns()
    {
        if (LevelGenManager.TheLevelGenManager != null)
            for (int i = 0; i < ZoneGatedDrops.Length; i++)
            {
                // This sets weights rather than adding, applying every entry gated at or below
                // Complex (the third zone) whatever the current zone.
                if (LevelGenManager.eCurrentZone.Complex >= ZoneGatedDrops[i].Zone)
                    random.PossibleObjects[ZoneGatedDrops[i].ItemIndex].Weight = ZoneGatedDrops[i].Weight;
            }
        // The old candidates are cleared so that PickPossibilities draws three new ones under the
        // overwritten weights.
        Possiblities.Clear();
        PickPossibilities();
        CreatePowerUp();
        Destroy(this);
    }

}
