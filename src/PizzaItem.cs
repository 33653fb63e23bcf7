/*
 * Defines a pickup that reacts to trigger contact with a collider under the pizza man's root. It
 * plays an optional 2D sound, applies an effect chosen by ItemType to
 * PizzaManController.ThePizzaMan, and destroys itself. Ingredient types and BagOfRolls first lie
 * as physics objects, then after a delay lose their Rigidbody, become triggers and fly toward the
 * camera. It implements ISpawnable with a fixed ID, a runtime spacing check, and empty or null
 * answers for the other members.
 */
using UnityEngine;
using UnityEngine.Audio;

public class PizzaItem : MonoBehaviour, ISpawnable
{
    public enum Types
    {
        Toppings,
        Cheese,
        Sauce,
        Crust,
        PizzaCutter,
        Machinegun,
        Shotgun,
        ShotgunAmmoSmall,
        ShotgunAmmoLarge,
        MachinegunAmmoSmall,
        MachinegunAmmoLarge,
        BagOfRolls,
        BowlOfRolls,
        Health,
        NoPickUp
    }
    /// <summary>
    /// Seconds of physics before an item starts flying to the player; Start lowers it to 0.5 for
    /// BagOfRolls.
    /// </summary>
    float DelayBeforePickup = 2;
    float timer;
    float PickupSpeed = 20;
    Rigidbody myRB;
    SphereCollider Col;
    public Types ItemType;
    public AudioMixerGroup Mixer;
    public AudioClip PickUpClip;
    public bool nosuck; //don't suck if this is true
    protected bool collected;
	// Use this for initialization
	void Start () {
        myRB = GetComponent<Rigidbody>();
        Col = GetComponent<SphereCollider>();
        if (ItemType == Types.BagOfRolls)
            DelayBeforePickup = 0.5f;

	}
	
	// Update is called once per frame
	void Update () {
        // Values below 4 are Toppings, Cheese, Sauce and Crust, so only these and BagOfRolls get
        // pulled toward the player.
        if ((int)ItemType < 4 || ItemType==Types.BagOfRolls)
            {
            timer += Time.deltaTime;
            if (timer > DelayBeforePickup)
            {
                // Runs once, because after the Rigidbody is destroyed Unity's null check treats
                // myRB as null on later frames. The collider becomes a trigger so OnTriggerEnter
                // can collect the item as it reaches the camera.
                if (myRB != null)
                {
                    Destroy(myRB.GetComponent<GravityModifier>());
                    Destroy(myRB);
                    Col.isTrigger = true;
                    gameObject.layer = LayerNumber.World;
                }
                if (!nosuck)
                    transform.position = Vector3.MoveTowards(transform.position, PizzaManController.ThePizzaMan.myCamera.mainCamera.transform.position, PickupSpeed*Time.deltaTime);
            }
        }
	}
    private void OnTriggerEnter(Collider col)
    {
        // Guards against a second trigger contact before the deferred Destroy takes effect.
        if (collected)
            return;
        if (ItemType == Types.NoPickUp)
            return;
        if (col.transform.root.gameObject == PizzaManController.ThePizzaMan.gameObject)
        {
            TryPlayAudio();
            switch (ItemType)
            {
                case Types.Toppings:

                    PizzaManController.ThePizzaMan.Toppings++;
                break;
                case Types.Cheese:
                    PizzaManController.ThePizzaMan.Cheese += 3;
                break;
                case Types.Sauce:
                    PizzaManController.ThePizzaMan.Sauce += 2;
                break;
                case Types.Crust:
                    PizzaManController.ThePizzaMan.Crust += 2;
                break;
                case Types.PizzaCutter:
                    PizzaManController.ThePizzaMan.Events.AddItem.Try("PizzaCutter", 1);
                    PizzaManController.ThePizzaMan.Events.SetWeaponByName.Try("PizzaCutter");
                    PizzaManController.ThePizzaMan.Dialogue.SetText(1);
                    // Picking up the cutter opens the exit door of the first room set up by
                    // PizzaExitController.
                    PizzaExitController.FirstRoom.ExitDoor.DOPlay();
                    break;
                case Types.Machinegun:
                    PizzaManController.ThePizzaMan.Events.AddItem.Try("Machinegun", 1);
                    PizzaManController.ThePizzaMan.Events.SetWeaponByName.Try("Machinegun");
                    break;
                case Types.Shotgun:
                    PizzaManController.ThePizzaMan.Events.AddItem.Try("Shotgun", 1);
                    PizzaManController.ThePizzaMan.Events.SetWeaponByName.Try("Shotgun");
                    break;
                case Types.MachinegunAmmoSmall:
                    // Ammo is kept by index: Machinegun ammo pickups add to slot 0 and Shotgun
                    // ammo pickups add to slot 2.
                    PizzaManController.ThePizzaMan.WeaponAmmo[0] += 10;
                    break;
                case Types.MachinegunAmmoLarge:
                    PizzaManController.ThePizzaMan.WeaponAmmo[0] += 25;
                    break;
                case Types.ShotgunAmmoSmall:
                    PizzaManController.ThePizzaMan.WeaponAmmo[2] += 10;
                    break;
                case Types.ShotgunAmmoLarge:
                    PizzaManController.ThePizzaMan.WeaponAmmo[2] += 25;
                    break;
                case Types.BagOfRolls:
                    PizzaManController.ThePizzaMan.Bags++;
                    break;
                case Types.BowlOfRolls:
                    PizzaManController.ThePizzaMan.ConsumeRolls();
                    break;
                case Types.Health:
                    PizzaManController.ThePizzaMan.MyHealth.sendHealth(15);
                    break;
            }
            collected = true;
            Destroy(this.gameObject);
        }
    }
    void TryPlayAudio()
    {
        if (PickUpClip!=null)
        {
            // spatialBlend 0 plays the pickup sound in 2D, so its level does not depend on where
            // the item was.
            AudioSource Played = Strafe_Utils.PlayAudioAt(PickUpClip, transform.position, 1, 5, 0, Mixer);
            Played.spatialBlend = 0;
        }
    }

    public GameObject SpawnableType
    {
        get
        {
            return gameObject;
        }
    }

    public string SpawnID
    {
        get
        {
            return "Barrel Spawn";
        }
    }

    /// <summary>
    /// Rejects every spawn type passed in.
    /// </summary>
    public bool AcceptableSpawntype(SpawnType type)
    {
        return false;
    }

    public ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 Node, Spawner1 spawn)
    {
        return null;
    }

    public void PlacedByGeneration(ValidSpawn VS)
    {
    }

    public bool RuntimeSpawnTest(ValidSpawn Spawn, GameObject G)
    {
        // Without an octree the spawn is always accepted; with one it needs 10 units clear of
        // SpawnableCBarrel, SpawnableShrub and other PizzaItem objects.
        PointOctree<GameObject> Octree = Spawn.Owner.myOctree;
        Vector3 Position = Spawn.GetPositionInRoom();
        if (Octree != null)
        {
            if (!Spawn.Owner.HasSufficientSpace(Position, new[] { typeof(SpawnableCBarrel), typeof(SpawnableShrub), typeof(PizzaItem) }, new[] { 10f, 10f, 10f }))
                return false;

        }
        return true;
    }

    public void StoreBakedData(System.Collections.Generic.List<ValidSpawn> Spawns)
    {
    }

    public ValidSpawn SuggestSpawn(System.Collections.Generic.List<RoomWithRelevantSpawner> RoomsAndSpawners)
    {
        return null;
    }
}
