/*
 * Runs a pickup or key item that the player collects by walking close to it. In Update, a
 * description text is shown while the item is near the player and lies close to the player's line
 * of sight. When a Player-layer collider comes within a clamped radius, the item is added through
 * the player's event handler, its events fire, a sound plays, and the item or DestroyOverride is
 * destroyed. For an item on a rail, Start finds the joint, movement and holder, and Update
 * detaches the item once that movement has played and stopped. An AirBud pickup only hides itself,
 * then copies the player's airBud into the first clear space.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using DG.Tweening;

/// <summary>
/// used for Pickups and Key Items
/// </summary>

public class InventoryItem : MonoBehaviour
{
    //canPickup: set in Upgrades when you touch it, black cubes, caboot dog, 
    //maybe put canpickup  in player script instead so player can disable it too

    public GameObject DestroyOverride;
    /// <summary>
    /// Set only from code. While false, the Update pickup check fails the same way as for an item
    /// in a glass box.
    /// </summary>
    [HideInInspector] public bool canPickup = true;
    public bool allowDescription = true;
    /// <summary>
    /// When the player already owns at least one, a pickup adds 5 loaded rounds instead of adding
    /// the item again.
    /// </summary>
    public bool consumable;
    public int consumableQuantity;
    /// <summary>
    /// Set after an AirBud pickup. It skips the description and pickup block and turns on the
    /// spawn-when-clear check at the top of Update.
    /// </summary>
    private bool airBudPickedUp;
    public bool switchToWeapon;
    public string ItemName;

    public delegate void PickedUp();
    public event PickedUp OnPickedUp;
    /// <summary>
    /// Amount passed to AddItem on the non-consumable path, or when a consumable is not owned yet.
    /// </summary>
    public int Quantity;

    /// <summary>
    /// Clamped in Update to 2.25..8, or to 0..8 in a merchant's hand, so the default 1 becomes 2.25
    /// unless held by the merchant.
    /// </summary>
    public float pickUpRadius = 1f;
    public float DescriptionDistanceMax = 5f;
    /// <summary>
    /// Largest distance from the player's forward line at which the description shows. The code
    /// tests with a strict less-than against a non-negative length, so a value of 0 never shows it.
    /// </summary>
    public float DescriptionTriggerRadius;

    public string Description;
    public string secondaryDescription = "";//fore secret coopbots
    public bool usingIcarusRail=true;

    public AudioClip PickUpSFX;
    public AudioMixerGroup Mixer;

    [HideInInspector]
    public bool inGlassBox;

    protected ScriptedMovement MovementController; //has to be protected for upgrades green events
    /// <summary>
    /// Latches true the first time the rail movement plays, so detaching happens only after a run
    /// has finished and not before it starts.
    /// </summary>
    protected bool everPlayed;
    protected SpringJoint springJoint;
    protected disableCollision collisionDisabler;
    protected MerchantItemHolder ItemHolder;
    public bool playAudioWhenClose=false;
    public AudioClip proximityAudio;
    public AudioMixerGroup proximityMixer;
    private AudioSource closeAudio;
    private CapsuleCollider TubeCollider;

    public UnityEvent OptionalEvent;

    public bool InTravelingMerchantHand;

    void OnEnable()
    {
        // Every enabled item sets this static flag back to true.
        StopStealing.AllowStealing = true;
    }

    void OnDisable()
    {
        // Clears this item's text on disable or destroy so it is not left on screen. Both
        // references are checked because the player may already be gone.
        if(StrafeMan_Controller.playerComponent != null && StrafeMan_Controller.playerComponent.MyDescriptionText != null)
        {
            StrafeMan_Controller.playerComponent.MyDescriptionText.StopShowingMyText(this.Description);
        }
    }

	// Use this for initialization
	void Start ()
	{

        // A Gameboy while the player has no GameboyBattery uses the secondary text, as does any
        // item after the first loop, when it has one. The Gameboy test reads the player's event
        // handler, so the player must exist by Start.
        if ((ItemName == "Gameboy" && StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send("GameboyBattery") < 1)||(LevelGenManager.TheLevelGenManager.loops>0 && !string.IsNullOrEmpty(this.secondaryDescription)))
        {
            Description = this.secondaryDescription;
        }
        // The marker NLINE in authored text becomes a real line break.
        Description = Description.Replace("NLINE", "\n");

        if (playAudioWhenClose == true)
        {
            // The looping source is kept so that a pickup can destroy its GameObject.
            closeAudio = Strafe_Utils.PlayAudioAt(proximityAudio, transform.position, 5.0f, 1.0f, 0.0f, proximityMixer, true);
            closeAudio.loop = true;
            closeAudio.maxDistance = 15;
        }

        if (usingIcarusRail==true)
        {
            // Searches parents for a SpringJoint. Its connected body supplies the movement and
            // holder, and disableCollision comes from the joint's parents. Without a joint,
            // MovementController stays null and the rail block in Update is skipped.
            MovementController = null;

            this.springJoint = this.GetComponentInParent<SpringJoint>();
            if (this.springJoint != null && this.springJoint.connectedBody != null)
            {
                this.MovementController = this.springJoint.connectedBody.GetComponentInParent<ScriptedMovement>();
                this.ItemHolder = this.springJoint.connectedBody.GetComponent<MerchantItemHolder>();
                this.collisionDisabler = this.springJoint.GetComponentInParent<disableCollision>();
            }
        }
    }
	
	// Update is called once per frame
	void Update () {

        if (airBudPickedUp)
        {
            // Each frame after an AirBud pickup, tests a 1.5 radius around the player's airBud,
            // ignoring triggers and the listed layers. Only when nothing overlaps is an active
            // copy spawned at the same pose, and then this item is destroyed.
            if(Physics.OverlapSphere(StrafeMan_Controller.playerComponent.airBud.transform.position, 1.5f, Strafe_Utils.AllLayersExcept
                   (LayerNumber.DebrisBouncer, LayerNumber.Player, LayerNumber.Static, 26), QueryTriggerInteraction.Ignore).Length <= 0) //empty space?
            {
                GameObject newAirbud = (GameObject)Instantiate(StrafeMan_Controller.playerComponent.airBud.gameObject, StrafeMan_Controller.playerComponent.airBud.transform.position, StrafeMan_Controller.playerComponent.airBud.transform.rotation);
                newAirbud.transform.position = StrafeMan_Controller.playerComponent.airBud.transform.position;
                newAirbud.SetActive(true);
                newAirbud.name = "Current Air Bud";

                // so this guy can destroy itself on picked up
                if (DestroyOverride != null)
                {
                    Destroy(DestroyOverride);
                }
                else
                {
                    Destroy(this.gameObject);
                }

        }

        }

        // After the movement has played and stopped, any other MerchantItemHolder within 1 unit
        // re-enables collision and destroys the joint and this item's holder. The item's own
        // holder is excluded by comparison.
        if (usingIcarusRail == true && MovementController != null)
        {
            if (MovementController.isPlaying == true)
            {
                everPlayed = true;
            }

            if (everPlayed == true && MovementController.isPlaying == false)
            {

                Collider[] toCheck = Physics.OverlapSphere(transform.position, 1);
                foreach (Collider col in toCheck)
                {
                    if (col.GetComponent<MerchantItemHolder>() != null && col.GetComponent<MerchantItemHolder>() != ItemHolder)
                    {
                        collisionDisabler.ReenableCollision();
                        Destroy(springJoint);
                        Destroy(ItemHolder);
                    }
                }

            }
        } 
        

        // The description and pickup logic run only within 10 units, and never after an AirBud
        // pickup.
        if ((Vector3.Distance(this.transform.position, StrafeMan_Controller.playerComponent.transform.position) < 10)
            && airBudPickedUp == false)
        {
            //Description Text
            if (this.allowDescription == true &&
                Vector3.Distance(this.transform.position, StrafeMan_Controller.playerComponent.transform.position) < DescriptionDistanceMax)
            {
                // The player's forward is a unit vector, so the cross product's length is the
                // perpendicular distance of the item from that line. For example, an item 4 ahead
                // and 0.5 to the side gives 0.5. The dot product against camera forward must be
                // positive, so items behind the view are excluded.
                if (Vector3.Cross
            (StrafeMan_Controller.playerComponent.transform.forward,
            (this.transform.position - StrafeMan_Controller.playerComponent.myCamera.transform.position)
            ).magnitude < DescriptionTriggerRadius && Vector3.Dot(StrafeMan_Controller.playerComponent.myCamera.transform.forward, this.transform.position - StrafeMan_Controller.playerComponent.myCamera.transform.position) > 0)
                {
                    StrafeMan_Controller.playerComponent.MyDescriptionText.ShowText(this.Description, false);
                }
                else
                {
                    StrafeMan_Controller.playerComponent.MyDescriptionText.StopShowingMyText(this.Description);
                }
            }
            else
            {
                // Only this branch checks MyDescriptionText for null. The branch above calls it
                // directly.
                if (StrafeMan_Controller.playerComponent.MyDescriptionText != null)
                {
                    StrafeMan_Controller.playerComponent.MyDescriptionText.StopShowingMyText(this.Description);
                }
            }





            //Pickup Logic
            bool isThingClose = true;

            // isThingClose starts true, and each following check can only clear it. Pickup needs
            // every condition to hold.
            if (this.inGlassBox || this.canPickup == false)//in glass box or can't pick up due to cinematic
            {
                isThingClose = false;
            }
            
            // After loop 0 a Gameboy can never be picked up, whatever the battery count.
            if(ItemName=="Gameboy"&&LevelGenManager.TheLevelGenManager.loops>0)
            {
                isThingClose = false;//special case for can't pickup more gameboys without gameboy battery
            }

            // The merchant-hand case uses a lower bound of 0, so a small radius is kept as set.
            // Both checks only test the Player layer.
            if (this.InTravelingMerchantHand == false)
            {
                if (!Physics.CheckSphere(this.transform.position, Mathf.Clamp(this.pickUpRadius, 2.25f, 8), Strafe_Utils.OnlyTheseLayers
                    (Physics_Layers.Player)))
                {
                    isThingClose = false;
                }
            }
            else
            {

                if (!Physics.CheckSphere(this.transform.position, Mathf.Clamp(this.pickUpRadius, 0, 8), Strafe_Utils.OnlyTheseLayers
                    (Physics_Layers.Player)))
                {
                    isThingClose = false;
                }
            }
            


            if (isThingClose == true)
            {

                
                // Raised before the inventory changes, so subscribers still see the counts from
                // before the pickup.
                if (OnPickedUp != null)
                {
                    OnPickedUp();
                }


                //Quantity Added (use event handler)
                if (consumable == true && StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send(ItemName) > 0) //make sure it's a consumable
                {
                    // For example, 12 loaded rounds become 17. GetLoadedAmmo is read first and the
                    // sum is written back.
                    StrafeMan_Controller.playerComponent.myEventHandler.SetLoadedAmmo.Try(ItemName, StrafeMan_Controller.playerComponent.myEventHandler.GetLoadedAmmo.Send(ItemName) + 5); //add 5 rounds  
                }
                else
                {
                    StrafeMan_Controller.playerComponent.myEventHandler.AddItem.Try(ItemName, Quantity);
                }

                if(ItemName=="Gameboy")
                {
                    // Each Gameboy pickup takes one GameboyBattery.
                    StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try("GameboyBattery", 1);
                }

                if (switchToWeapon == true)
                {
                    // The weapon to return to is the consumable controller's prevWeapon while a
                    // consumable is held, otherwise the current weapon. The new weapon is then
                    // equipped by ItemName.
                    if (StrafeMan_Controller.consumableController.holdingConsumable)
                        StrafeMan_Controller.playerComponent.previousWeapon = StrafeMan_Controller.consumableController.prevWeapon;
                    else
                        StrafeMan_Controller.playerComponent.previousWeapon = StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeaponID.Get();

                    StrafeMan_Controller.playerComponent.myEventHandler.SetWeaponByName.Try(ItemName); //equipped newly picked up weapon
                }

                if (OptionalEvent != null)
                {
                    OptionalEvent.Invoke();
                }

                //Player Pickup Pulse
                StrafeMan_Controller.playerComponent.DoPickUpPulse();
                // Icons and the store's owned flags are refreshed only when no JumpMapController
                // exists.
                if (JumpMapController.TheController == null)
                {
                    StrafeMan_Controller.icons.CheckIcons();
                    StrafeMan_Controller.itemPool.CheckOwned(this.ItemName); //to update store/data
                }
                bool doAnnounce = false;
  
                if (ItemName == "LetterS")
                {                  
                    // Letter names map to indexes 0–6 in the order S, T, R, A, F, E, Registered.
                    StrafeLetters.Self.LetterPickup(0);
                    doAnnounce = true;
                }else if (ItemName == "LetterT")
                {                  
                    StrafeLetters.Self.LetterPickup(1);
                    doAnnounce = true;
                }
                else if (ItemName == "LetterR")
                {                  
                    StrafeLetters.Self.LetterPickup(2);
                    doAnnounce = true;
                }
                else if (ItemName == "LetterA")
                {                  
                    StrafeLetters.Self.LetterPickup(3);
                    doAnnounce = true;
                }
                else if (ItemName == "LetterF")
                {                 
                    StrafeLetters.Self.LetterPickup(4);
                    doAnnounce = true;
                }
                else if (ItemName == "LetterE")
                {                  
                    StrafeLetters.Self.LetterPickup(5);
                    doAnnounce = true;
                }
                else if (ItemName == "LetterRegistered")
                {
                    StrafeLetters.Self.LetterPickup(6);
                    doAnnounce = true;
                }


                if (this.PickUpSFX != null)
                {
                    // A spatialBlend of 0 plays the sound in 2D, at the same volume wherever the
                    // item was.
                    AudioSource PickupSFX = Strafe_Utils.PlayAudioAt(PickUpSFX, transform.position, 1f, 1f, 180, Mixer, true);
                    PickupSFX.spatialBlend = 0;
                }

                if (playAudioWhenClose == true)
                {
                    // Removes the looping proximity source created in Start.
                    Destroy(closeAudio.gameObject);
                }

                

                // An AirBud item is not destroyed here. Its BoxCollider and MeshRenderer are
                // removed and its child renderers hidden, so it stays alive for the spawn check at
                // the top of Update.
                if (this.ItemName != "AirBud") //don't destory airbud pickup
                {
                    // so this guy can destroy itself on picked up
                    if (DestroyOverride != null)
                    {
                        Destroy(DestroyOverride);
                    }
                    else
                    {
                        Destroy(this.gameObject);
                    }

                }
                else
                {
                    airBudPickedUp = true;
                    Destroy(this.GetComponent<BoxCollider>());
                    Destroy(this.GetComponent<MeshRenderer>());
                    Renderer[] children;
                    children = this.GetComponentsInChildren<Renderer>();
                    foreach (Renderer rend in children)
                    {
                        rend.enabled = false;
                    }
                }
            }
        }
    }
}
