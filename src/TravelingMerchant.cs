/*
 * Runs a merchant that is placed in a corner by level generation and hands over one item plus food
 * once the room is clear. PlacedByGeneration picks the corner pose, the item seed and the room
 * volume. On enable, CheckForEnemies waits for generation and then for the room to be clear.
 * PresentItems then waits for the player to come close and for a pickup, which is flagged by
 * handlers that AE_SpawnItem and SetUpFood attach, and removes whatever is left in the other hand.
 * The AE_ methods play sounds and toggle the walkman, and the Animator bools Safe, PlayerClose and
 * ItemTaken mark each stage.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TravelingMerchant : MonoBehaviour, IHandlesHealth, ISpawnable
{   
    protected CharacterController CController;
    protected Animator myAnimator;
    /// <summary>
    /// Starts true, so a fresh merchant always begins in CheckForEnemies; only that coroutine sets
    /// it false.
    /// </summary>
    protected bool enemiesAround = true;
    /// <summary>
    /// Set by either pickup handler; once true, PresentItems finishes and clears the other hand.
    /// </summary>
    protected bool itemTaken = false;
    protected BoxCollider myBoxCollider;
    protected Vector3 extents;

    //Important Item Stuff
    static public int Count;
    public bool DebugItemTaken;
    public bool DebugEnemiesAround = true;
    public Transform ItemHand;
    public Transform FoodHand;
    public bool DebugSpawnItem;
    public GameObject HealthPack;
    public Transform gibs;

    protected HealthHandler myHealth;

    //Audio Fields
    public float PlayerDistanceRequired = 7f;
    public GameObject WalkMan;
    public AudioClip WalkmanClick;
    public AudioClip Music;
    public AudioClip Cowering;
    public AudioClip NoEnemies;
    public AudioClip OverHere;
    public AudioClip PullOutItems;
    public AudioClip ItemPicked;
    public AudioClip Dance;
    /// <summary>
    /// Counts AE_OverHere calls so the line is voiced only on every third call.
    /// </summary>
    protected int pumps = 0;
    protected AudioSource CoweringSource;
    public UnityEngine.Audio.AudioMixerGroup Mixer;

    /// <summary>
    /// Seeds the shuffle in AE_SpawnItem, so a given placement always offers the same item.
    /// </summary>
    int ItemSeed;
    void OnEnable()
    {
        // Re-enabling resumes the stage reached: the enemy wait, then the presentation, and
        // nothing once an item has been taken.
        if(enemiesAround)
            StartCoroutine(CheckForEnemies());
        else if(!itemTaken)
            StartCoroutine(PresentItems());

        // The box collider on the root object is the room volume searched for enemies; without it,
        // CheckEnemies reports the room clear.
        myBoxCollider = transform.root.GetComponent<BoxCollider>();
        if (myBoxCollider != null)
            SetExtents();
    }

    void SetExtents()
    {
        extents = myBoxCollider.bounds.extents;
        // Shrinks each half-size by 1.5 so the search stays inside the walls, e.g. extents (10, 4,
        // 10) become (8.5, 2.5, 8.5).
        extents = extents - Vector3.one * 1.5f;
    }

    void Start()
    {
        CController = GetComponent<CharacterController>();
        myAnimator = GetComponent<Animator>();
        myHealth = GetComponent<HealthHandler>();
        // Registers this object with its HealthHandler as the IHandlesHealth listener, so
        // handleDamage can react to lethal hits.
        myHealth.declareInterest(this);
    }

    IEnumerator CheckForEnemies ()
    {
        // Polls each frame until the level manager is gone or has finished generating, then allows
        // 8 more seconds before the first check.
        while (LevelGenManager.TheLevelGenManager != null && LevelGenManager.TheLevelGenManager.isGenerating == true)
        {
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForSeconds(8.0f);

        // Rechecks once per second; the loop ends on the first check that finds no enemies.
        while(enemiesAround)
        {
            yield return new WaitForSeconds(1.0f);
            enemiesAround = CheckEnemies();
        }
        myAnimator.SetBool("Safe", true);

        StartCoroutine(PresentItems());
    }
    IEnumerator PresentItems()
    {
        // Compares distance to the player every frame; with the default 7, presentation starts
        // once the player is within 7 units.
        while (Vector3.Distance(transform.position, StrafeMan_Controller.playerComponent.transform.position) > PlayerDistanceRequired)
        {
            yield return new WaitForEndOfFrame();
        }

        myAnimator.SetBool("PlayerClose", true);

        yield return new WaitForEndOfFrame();
        while (!itemTaken)
        {
            yield return new WaitForEndOfFrame();
        }
        // Whichever hand still holds something after the pickup loses its pickup script at once,
        // so it can't also be taken, then shrinks to zero over 1 second and is destroyed when the
        // timer fires.
        if (ItemHand.transform.childCount != 0)
        {
            InventoryItem script = ItemHand.GetChild(0).GetComponentInChildren<InventoryItem>();
            if (script != null)
            {
                script.enabled = false;
                Destroy(script);
            }
            ItemHand.transform.GetChild(0).DOScale(0, 1f);
            vp_Timer.In(1.0f, () => {
                Destroy(ItemHand.transform.GetChild(0).gameObject);
            });
        }
        if (FoodHand.transform.childCount != 0)
        {
            FoodPickUp script = FoodHand.GetChild(0).GetComponentInChildren<FoodPickUp>();
            if (script != null)
            {
                script.enabled = false;
                Destroy(script);
            }
            FoodHand.transform.GetChild(0).DOScale(0, 1f);
            vp_Timer.In(1.0f, () => {
                Destroy(FoodHand.transform.GetChild(0).gameObject);
            });
        }

        myAnimator.SetBool("ItemTaken", true);
    }
    bool CheckEnemies()
    {
        // With DebugEnemiesAround off, or with no room volume, the room counts as clear at the next check.
        if(!DebugEnemiesAround || myBoxCollider == null)
        {
            return false;
        }
        return Strafe_Utils.CheckEnemiesInArea(myBoxCollider.bounds.center, extents, myBoxCollider.transform.rotation);
    }

    /// <summary>
    /// An Active value of 1 shows the walkman; any other value hides it.
    /// </summary>
    void AE_Walkman(int Active)
    {
        bool state = Active == 1;
        WalkMan.SetActive(state);
    }
  
    void AE_Cower()
    {
        // Creates the looping 3D cower source only once; AE_EndCower and AE_StopHere destroy that
        // component, so a later AE_Cower builds a fresh one.
        if(CoweringSource == null)
        {
            CoweringSource = gameObject.AddComponent<AudioSource>();
            CoweringSource.clip = Cowering;
            CoweringSource.outputAudioMixerGroup = Mixer;
            CoweringSource.gameObject.name = "COWERING";
            CoweringSource.loop = true;
            CoweringSource.minDistance = 5f;
            CoweringSource.volume = 1f;
            CoweringSource.spread = 0f;
            CoweringSource.spatialBlend = 1f;
            CoweringSource.Play();
        }
    }

    void AE_EndCower()
    {
        Destroy(CoweringSource);
    }

    void AE_AllClear()
    {
        Strafe_Utils.PlayAudioAt(NoEnemies, transform.position, 1f, 8f, 0f, Mixer);
    }
    void AE_OverHere()
    {
        // The modulo keeps the count at 0..2, so the line plays on calls 1, 4, 7 and so on.
        pumps = pumps % 3;
        if (pumps == 0)
         Strafe_Utils.PlayAudioAt(OverHere, transform.position, 1f, 8f, 0f, Mixer);

        pumps++;
    }

    void AE_StopHere()
    {
        Destroy(CoweringSource);
    }

    void AE_Tada()
    {
        Strafe_Utils.PlayAudioAt(PullOutItems, transform.position, 1f, 3f, 0f, Mixer);
    }

    void AE_PutAway()
    {
        Strafe_Utils.PlayAudioAt(ItemPicked, transform.position, 1f, 3f, 0f, Mixer);
    }

    void AE_Click()
    {
        if (WalkmanClick != null)
            Strafe_Utils.PlayAudioAt(WalkmanClick, transform.position, 1f, 3f, 0f, Mixer);
    }

    void AE_StartMusic()
    {
        if (Music == null)
            return;

        // The music source is parented to the merchant so it follows him and is removed with him;
        // it is set to loop after it has been created.
        var source = Strafe_Utils.PlayAudioAt(Music, transform.position, 1f, 1f, 0f, Mixer, false);
        source.transform.parent = this.transform;
        source.loop = true;
    }
    void AE_SpawnItem()
    {
        STRAFESave save = STRAFESave.GetCachedSave();
        ItemsPool pool = StrafeMan_Controller.itemPool;
        pool.CheckAllOwned();
        StrafeMan_Controller player = StrafeMan_Controller.playerComponent;
        StrafeMan_Controller.Zone ThisZone = StrafeMan_Controller.CurrentZone;
        var storeItems = new List<ItemsPool.StoreItems>();
        // Builds the candidate list from the shared pool after CheckAllOwned has refreshed
        // ownership.
        foreach (var item in pool.storeItems)
        {
            // In a speed zone, two items are skipped by name.
            if (StrafeMan_Controller.SpeedzoneRoom != null)
            {
                if (item.name == "Steroids")
                {
                    continue;
                }
                if (item.name == "DoubleJumpBoots")
                {
                    continue;
                }
            }
            // Only unowned items allowed in boxes, and no teleporter parts. CheckAllOwned above
            // refreshes alreadyOwned first. If nothing passes, only the food is offered.
            if (item.alreadyOwned == false && item.CanSpawnInBoxes == true && item.teleporterPart == 0)
            {
                storeItems.Add(item);
            }
        }
        Vector3 pos = ItemHand.position;

        // Shuffles with ItemSeed, and the first entry after the shuffle is the item that is
        // offered.
        storeItems.SeededRandomizeList(ItemSeed);

        if (storeItems.Count == 0)
        {
            SetUpFood();
            return;
        }
        var itemToSpawn = storeItems[0];

        GameObject toSpawn = Instantiate(itemToSpawn.obj, pos, itemToSpawn.obj.transform.rotation) as GameObject; //InstantiateWithNoScaleError
        toSpawn.isStatic = false;
        var itemScript = toSpawn.GetComponentInChildren<InventoryItem>();

        // Taking the item sets itemTaken, which releases PresentItems; an item named AirBud also
        // clones the player's air bud, places it where the original is and activates it.
        itemScript.OnPickedUp += () =>
        {
            itemTaken = true;
            if (itemScript.ItemName == "AirBud")
            {
                GameObject newBud = Instantiate(StrafeMan_Controller.playerComponent.airBud.gameObject, StrafeMan_Controller.playerComponent.airBud.transform.position, StrafeMan_Controller.playerComponent.airBud.transform.rotation) as GameObject;
                newBud.transform.position = StrafeMan_Controller.playerComponent.airBud.transform.position;
                newBud.SetActive(true);
                newBud.name = "Current Air Bud";
            }
           
        };
        itemScript.usingIcarusRail = false;
        itemScript.allowDescription = true;
        itemScript.pickUpRadius = 1.0f;
        itemScript.InTravelingMerchantHand = true;
        toSpawn.transform.Translate(ItemHand.root.rotation * itemToSpawn.CanyonPositionalOffset);
        // A scale offset of 0 is read as 1 and written back to the pool entry, so later spawns see
        // 1.
        if (itemToSpawn.CanyonScaleOffset == 0)
        {
            itemToSpawn.CanyonScaleOffset = 1.0f;
        }
        toSpawn.transform.localScale = new Vector3(itemToSpawn.CanyonScaleOffset, itemToSpawn.CanyonScaleOffset, itemToSpawn.CanyonScaleOffset);
        toSpawn.transform.Rotate(itemToSpawn.CanyonRotationalOffset + ItemHand.root.rotation.eulerAngles);

        toSpawn.transform.parent = ItemHand;

        toSpawn.transform.localPosition = Vector3.zero;
        // Moves the pivot by its offset from the renderer's centre, so the visible centre lands on
        // the hand; e.g. a centre 0.2 above the pivot drops the object by 0.2.
        toSpawn.transform.position += toSpawn.transform.position - toSpawn.GetComponentInChildren<Renderer>().bounds.center;

        SetUpFood();

    }

    /// <summary>
    /// Only does anything when HealthPack is set; it then activates the inactive FoodPickUp under
    /// FoodHand and has its pickup set itemTaken as well.
    /// </summary>
    private void SetUpFood()
    {
        if(HealthPack != null)
        {
            var foodScript = FoodHand.GetComponentInChildren<FoodPickUp>(true);
            foodScript.gameObject.SetActive(true);
            foodScript.OnPickUp += () =>
            {
                itemTaken = true;
            };
        }
    }

    public GameObject SpawnableType
    {
        get
        {
            return gameObject;
        }
    }

    public virtual string SpawnID
    {
        get
        {
            return "WoodenCrate";
        }
    }

    /// <summary>
    /// The merchant may only be placed on the ground.
    /// </summary>
    public bool AcceptableSpawntype(SpawnType type)
    {
        return type == SpawnType.Ground;
    }

    public ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 Node, Spawner1 Spawner)
    {
        return null;
    }

    /// <summary>
    /// Accepts a spawn point only if it is in a corner: there must be no geometry at head height,
    /// level static ground within 5 units below, no ceiling within 2 units above, 5 units of
    /// clearance from crates, barrels, upgrades and benches, and two walls within 10 units that
    /// meet at a right angle.
    /// </summary>
    public bool RuntimeSpawnTest(ValidSpawn Spawn, GameObject G)
    {
        PointOctree<GameObject> myOctree = Spawn.Owner.myOctree;

        Vector3 spawnPos = G.transform.position;
        Vector3 newPos = Spawn.GetPositionInRoom(G);

        if (Physics.CheckSphere(newPos + Vector3.up * 1.5f, 0.6f, Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
        {
            return false;
        }
        RaycastHit hitinfo;
        if (Physics.Raycast(new Ray(newPos, Vector3.down), out hitinfo, 5f, Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
        {
            ScriptedMovement myScriptedMovement = hitinfo.collider.GetComponent<ScriptedMovement>();
            if (myScriptedMovement != null)
            {
                return false;
            }
            // A normal whose y is below 0.95 marks a slope of more than about 18 degrees.
            if (hitinfo.normal.y < 0.95)
            {
                Debug.Log("didn't spawn because of normal");
                return false;
            }
        }
        else
        {
            return false;
        }
        if(Physics.Raycast(newPos, Vector3.up, 2f, Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
        {
            Debug.Log("didn't spawn because of low ceiling");
            return false;
        }
        if (myOctree != null)
        {
            if (!Spawn.Owner.HasSufficientSpace(newPos, new System.Type[] { typeof(WoodenCrate), typeof(BarrelSpawn), typeof(UpgradeSpawnable), typeof(Bench) }, new float[] { 5, 5, 5, 5 }))
            {
                return false;
            }
        }

        RaycastHit[] hits = new RaycastHit[4] { new RaycastHit(), new RaycastHit(), new RaycastHit(), new RaycastHit() };
        Ray newRay = new Ray(newPos, Vector3.left);
        Physics.Raycast(newRay, out hits[0], 10f, Strafe_Utils.OnlyTheseLayers(LayerNumber.World, LayerNumber.LockedDoors));

        newRay.direction = Vector3.right;
        Physics.Raycast(newRay, out hits[1], 10f, Strafe_Utils.OnlyTheseLayers(LayerNumber.World, LayerNumber.LockedDoors));

        newRay.direction = Vector3.back;
        Physics.Raycast(newRay, out hits[2], 10f, Strafe_Utils.OnlyTheseLayers(LayerNumber.World, LayerNumber.LockedDoors));

        newRay.direction = Vector3.forward;
        Physics.Raycast(newRay, out hits[3], 10f, Strafe_Utils.OnlyTheseLayers(LayerNumber.World, LayerNumber.LockedDoors));

        // Rays that miss leave a default hit whose distance is 0, so this keeps only real walls,
        // ordered from nearest to farthest.
        RaycastHit[] hitsArray = hits.Where(n => n.distance != 0).OrderBy(n => n.distance).ToArray();

        if (hitsArray.Length < 2)
        {
            Debug.Log("Didn't spawn because of walls");
            return false;
        }

        // These four tests reject points where the two nearest walls face each other, left against
        // right or back against forward. For example, walls at 2 on the left and 3 on the right
        // are rejected, while 2 on the left and 3 ahead form a corner and pass.
        if (hitsArray[0].normal == hits[0].normal)
        {
            if (hitsArray[1].normal == hits[1].normal)
            {
                return false;
            }
        }
        if (hitsArray[0].normal == hits[1].normal)
        {
            if (hitsArray[1].normal == hits[0].normal)
            {
                return false;
            }
        }

        if (hitsArray[0].normal == hits[2].normal)
        {
            if (hitsArray[1].normal == hits[3].normal)
            {
                return false;
            }
        }
        if (hitsArray[0].normal == hits[3].normal)
        {
            if (hitsArray[1].normal == hits[2].normal)
            {
                return false;
            }
        }

        return true;
    }

    public void StoreBakedData(List<ValidSpawn> Spawns)
    {

    }

    public void PlacedByGeneration(ValidSpawn VS)
    {
        // Parents the merchant to the room and takes that room's root box collider as the enemy
        // search volume.
        transform.parent = VS.Owner.transform;
        myBoxCollider = transform.root.GetComponent<BoxCollider>();

        RaycastHit[] hits = new RaycastHit[4] { new RaycastHit(), new RaycastHit(), new RaycastHit(), new RaycastHit() };
        Ray newRay = new Ray(transform.position, Vector3.left);
        Physics.Raycast(newRay, out hits[0], 10f, Strafe_Utils.OnlyTheseLayers(LayerNumber.World, LayerNumber.LockedDoors));

        newRay.direction = Vector3.right;
        Physics.Raycast(newRay, out hits[1], 10f, Strafe_Utils.OnlyTheseLayers(LayerNumber.World, LayerNumber.LockedDoors));

        newRay.direction = Vector3.back;
        Physics.Raycast(newRay, out hits[2], 10f, Strafe_Utils.OnlyTheseLayers(LayerNumber.World, LayerNumber.LockedDoors));

        newRay.direction = Vector3.forward;
        Physics.Raycast(newRay, out hits[3], 10f, Strafe_Utils.OnlyTheseLayers(LayerNumber.World, LayerNumber.LockedDoors));

        RaycastHit[] hitsArray = hits.Where(n => n.distance != 0).OrderBy(n => n.distance).ToArray();
        if (hitsArray.Length > 1)
        {
            // Facing along the sum of the two nearest wall normals, snapped to cardinal
            // directions, turns the merchant diagonally out of the corner.
            Vector3 average = Strafe_Utils.RoundToCardinalDirXZ(hitsArray[0].normal);
            average += Strafe_Utils.RoundToCardinalDirXZ(hitsArray[1].normal);
            average.Normalize();
            transform.rotation = Quaternion.LookRotation(average, Vector3.up);

            float wall0dist = hitsArray[0].distance;
            float wall1dist = hitsArray[1].distance;


            Vector3 offsetVector;
            // Moves toward the farther wall by the difference, so both walls end up at the nearer
            // distance, e.g. 2 and 5 become 2 and 2. Then, if that distance is under 1.5, it
            // pushes forward out of the corner by the shortfall.
            if (wall0dist < wall1dist)
            {
                offsetVector = Strafe_Utils.RoundToCardinalDirXZ(-hitsArray[1].normal) * (wall1dist - wall0dist);
                if (wall0dist < (1.5f))
                {
                    offsetVector += transform.forward * (1.5f - wall0dist);
                }
            }
            else
            {
                offsetVector = Strafe_Utils.RoundToCardinalDirXZ(-hitsArray[0].normal) * (wall0dist - wall1dist);
                if (wall1dist < (1.5f))
                {
                    offsetVector += transform.forward * (1.5f - wall1dist);
                }
            }
            transform.position = transform.position + offsetVector;

            // Drops onto any surface within 2 units below; with nothing there, the merchant is
            // destroyed.
            if (Physics.Raycast(transform.position, Vector3.down, out hits[0], 2))
            {
                transform.position += Vector3.down * hits[0].distance;
                Debug.Log(hits[0].collider.name + " Merchant Hit ");
            }
            else
            {
                Destroy(gameObject);
            }
        }
        else
        {
            Debug.LogError("Could not spawn traveling merchant");
        }

        if (myBoxCollider != null)
            SetExtents();

        ItemSeed = MerchantItemSpawner.ItemSeedRandom.NextInt();

        if (Count == 0) {

            Count = 1;

            int[] validSpawn = { 4, 6, 7, 9, 10, 12 };
            // Picks one of the listed spawner numbers with the level's seeded random, and the list
            // is indexed from zero, hence index-1. That spawner's merchant task is then forced to
            // spawn exactly once.
            int index = validSpawn.GetSeededRandom(LevelGenManager.Random.NextDouble());
            var spawnTask = LevelGenManager.TheLevelGenManager.EnemySpawner[index-1].ToSpawnInLevel.Where(n => n.Spawnable != null && n.Spawnable.name.ToLower().Contains("merchantspawner")).FirstOrDefault();

            if(spawnTask != null)
            {
                spawnTask.Min = 1;
                spawnTask.Max = 1;
            }
        }
    }

    public ValidSpawn SuggestSpawn(List<RoomWithRelevantSpawner> RoomsAndSpawners)
    {
        return null;
    }

    public void handleDamage(ref HealthHandler.DamageInfo damageInfo)
    {
        // Only a hit that would take health to zero or below does anything: the gibs are detached
        // and shown, and the merchant is destroyed.
        if (myHealth.health - damageInfo.Damage <= 0)
        {
            gibs.SetParent(null);
            gibs.gameObject.SetActive(true);

            Destroy(gameObject);
        }
    }
}
