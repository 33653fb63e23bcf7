/*
 * A pickable teleporter part lying in the level; its battery drains only while it is not held, and
 * it explodes when the battery runs out. TryInteract screens the player's state and, on success,
 * makes this the player's interactable and calls PickUp, which hides the world object and switches
 * the player to the in-hand part weapon handled by TeleporterPartController. That controller later
 * calls Reset or ResetRuin to bring the object back or remove it. Every frame the part also
 * attaches itself to moving platforms beneath it and toggles a hint text when the player is near.
 */
using UnityEngine;
using UnityEngine.Audio;

public class TeleporterPartGrab : vp_Interactable
{

    public float batteryLifeInSeconds = 60f;
    public bool FirstInteraction = true;
    public GameObject acid;
    public MeshRenderer acidRend;
    private float startingBattery;
    private Vector3 startingScale;
    private Exploder exploder;
    public bool grabbed = false;
    public string prevWeapon;
    protected float lifeTime = 0;
    public int PartID;

    protected Ray ElevatorCheck;
    protected RaycastHit Hit;
    
    public AudioMixerGroup Mixer;

    public void Update()
    {
        if (!grabbed)
        {
            batteryLifeInSeconds -= Time.deltaTime;
            // The gauge height is the remaining fraction itself, not a multiple of the starting y
            // scale. With 60 seconds at start, 15 seconds unheld leaves 45, so the acid's y scale
            // and y texture tiling both become 0.75.
            acid.transform.localScale = new Vector3(startingScale.x, batteryLifeInSeconds / startingBattery, startingScale.z);
            acidRend.material.mainTextureScale = new Vector2(1, batteryLifeInSeconds / startingBattery);
            if(batteryLifeInSeconds <= 0)
            {
                ResetRuin();
            }
        }

        lifeTime += Time.deltaTime;
        ElevatorCheck.origin = transform.position;
        // Checks up to 1 unit straight down on the World layer. Landing on a ScriptedMovement
        // makes the part its child so it rides the platform; TryInteract unparents it again.
        if(Physics.Raycast(ElevatorCheck, out Hit, 1, Strafe_Utils.OnlyTheseLayers(new int[] { LayerNumber.World })))
        {
            ScriptedMovement platform = Hit.collider.GetComponent<ScriptedMovement>();
            if (platform != null)
            {
                transform.parent = Hit.collider.transform;
            }
        }

        if (Vector3.Distance(transform.position, StrafeMan_Controller.playerComponent.transform.position) < 14f)
        {
            Ray ray = new Ray(StrafeMan_Controller.playerComponent.myCameraComponent.transform.position - StrafeMan_Controller.playerComponent.CameraForward, StrafeMan_Controller.playerComponent.CameraForward);
            // Within 10 units, before the first pickup and with neither key cards nor a part in
            // hand, description text "0010" is shown. Between 10 and 14 units it is withdrawn, and
            // beyond 14 nothing changes.
            if (Vector3.Distance(transform.position, StrafeMan_Controller.playerComponent.transform.position) < 10f && FirstInteraction && StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send("HeadKeyCards") == 0 && StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send("TeleporterPartInHand") == 0)
            {
                StrafeMan_Controller.playerComponent.MyDescriptionText.ShowText("0010", false);
            }
            else
            {
                StrafeMan_Controller.playerComponent.MyDescriptionText.StopShowingMyText("0010");
            }
        }
    }

    protected override void Start()
    {
        base.Start();
        startingScale = acid.transform.localScale;
        startingBattery = batteryLifeInSeconds;
        exploder = GetComponent<Exploder>();
        ElevatorCheck = new Ray(transform.position, Vector3.down);
        acidRend = acid.GetComponent<MeshRenderer>();
    }

    public override bool TryInteract(vp_FPPlayerEventHandler player)
    {
        // lifeTime restarts at zero on spawn and in Reset, so a part cannot be picked up in its
        // first two seconds, which keeps a just-dropped part from being grabbed straight back.
        if(lifeTime < 2f)
        {
            return false;
        }

        if (m_Player == null)
        {
            m_Player = player;
        }

        if (player == null)
        {
            return false;
        }

        if (m_Controller == null)
        {
            m_Controller = m_Player.GetComponent<vp_FPController>();
        }

        if (m_Controller == null)
        {
            return false;
        }

        if (m_Camera == null)
        {
            m_Camera = m_Player.GetComponentInChildren<vp_FPCamera>();
        }

        if (m_Camera == null)
        {
            return false;
        }

        if (m_WeaponHandler == null)
        {
            m_WeaponHandler = m_Player.GetComponentInChildren<vp_FPWeaponHandler>();
        }

        // The checks from here on refuse the pickup while anything else occupies the player's
        // hands: another interactable, key cards, a held part, a barrel, any of the listed
        // weapons, or the StrafeJoby item.
        if(m_Player.Interactable.Get() != null)
        {
            return false;
        }
        if(m_Player.GetItemCount.Send("HeadKeyCards") > 0)
        {
            return false;
        }
        if (m_Player.GetItemCount.Send("TeleporterPartInHand") > 0)
        {
            return false;
        }
        if (m_Player.GetItemCount.Send("BarrelThrow") > 0)
        {
            return false;
        }
        if(m_Player.CurrentWeaponName.Get() == "BarrelThrow")
        {
            return false;
        }
        string sal = m_Player.CurrentWeaponName.Get();
        if(sal == "Superhot")
        {
            return false;
        }

        if(sal == "StrafeGibHard")
        {
            return false;
        }

        if (sal == "StrafeSkeletor")
        {
            return false;
        }

        if (sal == "SeriousCannon")
        {
            return false;
        }

        if (sal == "DevilDagger")
        {
            return false;
        }


        if (m_Player.GetItemCount.Send("StrafeJoby") > 0)
        {
            return false;
        }

        if (m_Player.Interactable.Get() != null)
        {
            return false;
        }

        if (!grabbed)
        {
            m_Player.Interactable.Set(this);
            PickUp();
        }
        else
        {
            m_Player.Interactable.Set(this);
        }

        transform.parent = null;

        if (FirstInteraction)
        {
            FirstInteraction = false;
        }

        return true;
    }

    private void PickUp()
    {
        grabbed = true;

        if (StrafeMan_Controller.consumableController.holdingConsumable)
        {
            // When a consumable is in hand, the weapon held before it is stored, so the later
            // switch back skips the consumable.
            prevWeapon = StrafeMan_Controller.consumableController.prevWeaponName;
        }
        else
        {
            prevWeapon = m_Player.CurrentWeaponName.Get();
        }

        StrafeMan_Controller.playerComponent.myEventHandler.AddItem.Try("TeleporterPartInHand", 1);
        StrafeMan_Controller.playerComponent.myEventHandler.SetLoadedAmmo.Try("TeleporterPartInHand", 1);
        StrafeMan_Controller.playerComponent.myEventHandler.SetWeaponByName.Try("TeleporterPartInHand");


        Renderer[] rends = GetComponentsInChildren<Renderer>();
        for(int i = 0; i < rends.Length; i++)
        {
            rends[i].enabled = false;
        }
        GetComponent<Collider>().enabled = false;
        Rigidbody rb = GetComponent<Rigidbody>();
        if (rb != null)
        {
            // Kinematic so the hidden part neither falls nor gets pushed while carried.
            rb.isKinematic = true;
        }
    }

    public void Reset()
    {
        grabbed = false;
        lifeTime = 0;
        Renderer[] rends = GetComponentsInChildren<Renderer>();
        for (int i = 0; i < rends.Length; i++)
        {
            rends[i].enabled = true;
        }
        GetComponent<Collider>().enabled = true;
        Rigidbody rb = GetComponent<Rigidbody>();
        if (rb != null)
        {
            rb.isKinematic = false;
            // Clearing velocity stops the part from resuming motion it had before it was made
            // kinematic.
            rb.velocity = Vector3.zero;
        }
    }

    public void ResetRuin()
    {
        Reset();
        // An empty battery hides the part and explodes it through the Exploder found in Start;
        // with battery left, the object is destroyed outright.
        if(batteryLifeInSeconds <= 0)
        {
            Renderer[] rends = GetComponentsInChildren<Renderer>();
            for (int i = 0; i < rends.Length; i++)
            {
                rends[i].enabled = false;
            }
            exploder.Explode();
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
