/*
 * Holds the store catalogue: each item's cost, per-area spawn flags with offsets, teleporter part
 * number and an alreadyOwned flag. Awake loads the cached save, computes every owned flag with
 * CheckAllOwned, and caches the player. CheckOwned marks single non-consumables by name during
 * play, as InventoryItem does after a pickup.
 */
using UnityEngine;


public class ItemsPool : MonoBehaviour {

    STRAFESave mainSave;

    //to reference up top for items
    StrafeMan_Controller controller;

    [System.Serializable]
    public struct StoreItems
    {
        public string name;
        public GameObject obj;
        public int cost;

        public bool CanSpawnInIcarus;
        public Vector3 IcarusPositionalOffset;
        public Vector3 IcarusRotationalOffset;
        public float IcarusScaleOffset;
       
        public bool CanSpawnInCanyon;
        public Vector3 CanyonPositionalOffset;
        public Vector3 CanyonRotationalOffset;
        public float CanyonScaleOffset;
       
        public bool CanSpawnInBurbs;
        public Vector3 BurbsPositionalOffset;
        public Vector3 BurbsRotationalOffset;
        public float BurbsScaleOffset;
        
        public bool CanSpawnInComplex;
        public Vector3 ComplexPositionalOffset;
        public Vector3 ComplexRotationalOffset;
        public float ComplexScaleOffset;
       
        public bool CanSpawnInMurderzone;
        public Vector3 MurderzonePositionalOffset;
        public Vector3 MurderzoneRotationalOffset;
        public float MurderzoneScaleOffset;

        public bool CanSpawnInBoxes;
        public bool OnlySpawnsInBoxes;
        public Vector3 BoxPositionalOffset;
        public Vector3 BoxRotationalOffset;
        public float BoxScaleOffset;

        [HideInInspector]
        public bool alreadyOwned;

        public int teleporterPart;
        public bool consumable;
    }

    public StoreItems[] storeItems;

    public void Awake()
    {
        // Must run before CheckAllOwned, which reads teleporterParts from this save.
        mainSave = STRAFESave.GetCachedSave();

        CheckAllOwned();

        if (controller == null)
        {
            controller = StrafeMan_Controller.playerComponent;
        }
    }

    public void CheckOwned(string name)
    {
        //in order to prevent store version of item from spawning, update store data when picked up

        for(int i=0;i<storeItems.Length;i++)
        {
            // Every entry with the name is marked, and consumables are never marked.
            if (storeItems[i].name == name && storeItems[i].consumable == false)
            {
                storeItems[i].alreadyOwned = true;
            }
        }

    }

    public void CheckAllOwned()
    {
        for (int i = 0; i < storeItems.Length; i++)//only check for non consumables
        {
            // Each flag is cleared first, so the pass rebuilds from the save and inventory instead
            // of adding to earlier results.
            storeItems[i].alreadyOwned = false;
     

            // teleporterPart is a 1-based index into the save array, and 0 means not a part. For
            // example, part 3 reads teleporterParts[2]. Parts 4, 8 and 12 also count as owned
            // while flags 2, 6 and 10 are unset. Failing all of these, a non-consumable the player
            // holds counts as owned, checked only once an event handler exists.
            if (storeItems[i].teleporterPart != 0 && mainSave.teleporterParts[storeItems[i].teleporterPart - 1] == true)
            {
                storeItems[i].alreadyOwned = true;
            }
            else if (storeItems[i].teleporterPart == 4 && mainSave.teleporterParts[2] == false)//actual
            {
                storeItems[i].alreadyOwned = true;
            }
            else if (storeItems[i].teleporterPart == 8 && mainSave.teleporterParts[6] == false)//second decoy
            {
                storeItems[i].alreadyOwned = true;
            }
            else if (storeItems[i].teleporterPart == 12 && mainSave.teleporterParts[10] == false)//third decoy
            {
                storeItems[i].alreadyOwned = true;
            }
            else if (StrafeMan_Controller.playerComponent.myEventHandler != null && StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send(storeItems[i].name) >= 1 && storeItems[i].consumable == false)
            {
                storeItems[i].alreadyOwned = true;
            }
        }
    }
}
