/*
 * Scrap-to-credits vending machine driven by where the player looks. In Idle or Converstion,
 * DoConversions casts from the camera each frame and shows the price and overlay of the button
 * being looked at. On Interact with enough scrap, it removes the scrap, creates a hidden Credits
 * object and opens the drawer in Crown state. AE_Opened schedules the scrap prop, its sounds and
 * the drawer closing, and AE_Closed reveals the credits and returns to Idle. The spawnable members
 * take part only at runtime, placing the machine against a wall with clearance from other objects.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScrapLord : MonoBehaviour, ISpawnable
{

  /// <summary>
  /// Signature for CreditsDispensedCallback, fired after each successful purchase.
  /// </summary>
  public delegate void CreditsDispensed();

  /// <summary>
  /// The ordinals double as indexes into Anims: Idle 0, Converstion 1, Crown 2.
  /// </summary>
  public enum ScreenState
  {
    Idle,
    Converstion,
    Crown
  };
  public Collider[] Buttons;
  public GameObject[] Overlays;
  public Renderer[] Anims;

  public GameObject Scrap;
  /// <summary>
  /// Prices pair with Buttons and Overlays by index; purchases clamp the index to 0–2.
  /// </summary>
  public int[] ScrapPrices;
  public int[] CreditPrices;

  /// <summary>
  /// Seconds the look may stay off the buttons before the screen falls back to Idle.
  /// </summary>
  public float ConverstionBufferTime = 0.2f;
  /// <summary>
  /// -1 means no button is being looked at.
  /// </summary>
  protected int CurrentButton = -1;
  private ScreenState myScreenState;
  protected Animator myAnim;
  protected bool Open;
  protected float ConversionTimer;

  //Pressing Button
  public AudioClip drawerOpen;
  public AudioClip drawerClose;
  public AudioClip singleClick;
  public AudioClip measureSound;
  public AudioClip[] rolloverSFX;
  public List<AudioClip> clickSFX;
  public List<AudioClip> ScrapSFX;
  public UnityEngine.Audio.AudioMixerGroup group;
  public GameObject Credits;

  protected GameObject Spawned;
  public Transform Exit;

  //TextMeshs
  public TextMesh ScrapIn;
  public TextMesh CreditsOut;

  public CreditsDispensed CreditsDispensedCallback;

  // Use this for initialization
  void Start()
  {
    myAnim = GetComponent<Animator>();
    Scrap.SetActive(false);
  }

  // Update is called once per frame
  void Update()
  {
    // The timer is reset on each frame a button is looked at, so it only passes the buffer after
    // 0.2 s of looking elsewhere.
    ConversionTimer += Time.deltaTime;

    // Crown is left out, so looking around during a purchase changes nothing until AE_Closed sets
    // Idle.
    if (myScreenState == ScreenState.Idle || myScreenState == ScreenState.Converstion)
    {
      DoConversions();
      if (ConversionTimer > ConverstionBufferTime)
      {
        ConversionTimer = 0;
        myScreenState = ScreenState.Idle;
        CurrentButton = -1;
      }
    }

    SetAnimation(myScreenState);
    myAnim.SetBool("Open", Open);
  }
  private void DoConversions()
  {
    // Looks 3 units along the player's camera.
    Ray ray = new Ray(StrafeMan_Controller.playerComponent.myCamera.transform.position, StrafeMan_Controller.playerComponent.CameraForward);
    RaycastHit Hit;
    // Kept to detect a change of button for the rollover sound. After a timeout resets
    // CurrentButton to -1, looking back at the same button plays the sound again.
    int lastbutton = CurrentButton;
    if (Physics.Raycast(ray, out Hit, 3))
    {
      int index = -1;
      bool changed = false;
      for (int i = 0; i < Buttons.Length; i++)
      {
        if (Hit.collider == Buttons[i])
        {
          index = i;
          CurrentButton = i;
          changed = true;

          myScreenState = ScreenState.Converstion;
          ScrapIn.text = ScrapPrices[i].ToString();
          CreditsOut.text = CreditPrices[i].ToString();
          for (int x = 0; x < Overlays.Length; x++)
          {
            if (x == i)
            {
              Overlays[x].SetActive(true);
            }
            else
            {
              Overlays[x].SetActive(false);
            }
          }
        }
      }
      if (changed)
      {
        if (lastbutton != CurrentButton)
        {
          Strafe_Utils.PlayAudioAt(rolloverSFX[CurrentButton], transform.position, 0.35f, 1f, 0f, group, true, 0.99f, 1.01f);
        }
        ConversionTimer = 0;
      }
      // A hit on something other than a button hides all overlays; a ray that hits nothing leaves
      // them as they were.
      if (!changed)
      {
        for (int x = 0; x < Overlays.Length; x++)
        {
          Overlays[x].SetActive(false);
        }
      }

      if (StrafeMan_Controller.playerComponent.myInput.AllowInteract && UnityEngine.Input.GetButtonDown("Interact") && changed)
      {
        // Clamped to 0–2, so any button beyond the third buys at the third's prices.
        index = Mathf.Clamp(index, 0, 2);
        var stats = StrafeMan_Controller.playerComponent.myEventHandler;
        // Without an event handler the count stays 0.
        int ScrapCount = 0;
        if (stats != null)
        {
          ScrapCount = stats.GetItemCount.Send("Scrap");
        }
        if (ScrapCount >= ScrapPrices[index])
        {
          stats.RemoveItem.Try("Scrap", ScrapPrices[index]);
          Strafe_Utils.PlayAudioAt(clickSFX[index], transform.position, 0.4f, 1f, 0f, group, true, 1f, 1.001f);
          Strafe_Utils.PlayAudioAt(singleClick, transform.position, 0.7f, 1f, 0f, group, true, 0.95f, 1.05f);

          // The credits are created at Exit but kept inactive until AE_Closed reveals them.
          Spawned = Instantiate(Credits, Exit.position, Exit.rotation) as GameObject;
          Credits c = Spawned.GetComponent<Credits>();
          // Writes the price into the slot for this index before SetValue picks that slot.
          c.CreditValues[index] = CreditPrices[index];
          c.SetValue(index);
          Spawned.SetActive(false);
          // Drives the Animator's Open bool in Update.
          Open = true;

          Strafe_Utils.PlayAudioAt(drawerOpen, transform.position + transform.up * 0.75f, 0.5f, 1f, 0f, group, true, 0.95f, 1.05f);

          // Crown stops DoConversions from running until AE_Closed.
          myScreenState = ScreenState.Crown;

          if (CreditsDispensedCallback != null)
          {
            CreditsDispensedCallback();
          }
        }
      }
    }
  }
  void SetAnimation(ScreenState state)
  {
    for (int i = 0; i < Anims.Length; i++)
    {
      if (i == (int)state)
      {
        Anims[i].gameObject.SetActive(true);
      }
      else
      {
        Anims[i].gameObject.SetActive(false);
      }
    }
  }
  /// <summary>
  /// Returns the entry of Anims at the state's ordinal, or null when Anims is shorter.
  /// </summary>
  Renderer GetAnimation(ScreenState state)
  {
    for (int i = 0; i < Anims.Length; i++)
    {
      if (i == (int)state)
      {
        return Anims[i];
      }
    }
    return null;
  }
  void AE_Opened()
  {
    // After 0.5 s shows the scrap prop with a random scrap sound. At 1.3 s it sets Open to false,
    // which closes the drawer.
    vp_Timer.In(0.5f, () =>
    {
      Scrap.SetActive(true);
      Strafe_Utils.PlayAudioAt(vp_Utility.RandomObject<AudioClip>(ScrapSFX), transform.position + transform.up * 0.75f, 0.7f, 1f, 0f, group, true, 0.9f, 1.1f);
    });

    vp_Timer.In(1.3f, () =>
   {
     Open = false;
     Strafe_Utils.PlayAudioAt(drawerClose, transform.position + transform.up * 0.75f, 0.5f, 1f, 0f, group, true, 0.95f, 1.05f);
     Strafe_Utils.PlayAudioAt(measureSound, transform.position + transform.up * 0.75f, 0.5f, 1f, 0f, group, true, 0.999f, 1.001f);
   });
  }
  void AE_Closed()
  {
    Scrap.SetActive(false);
    myScreenState = ScreenState.Idle;
    // Reveals the credits created in DoConversions and drops the reference to them.
    Spawned.SetActive(true);
    Spawned = null;
  }
  //Bakeable Spawnable
  public GameObject SpawnableType
  {
    get { return gameObject; }
  }
  public string SpawnID
  {
    // A constant ID rather than the object's name.
    get { return "UpgradeMachineSpawnable"; }
  }
  /// <summary>
  /// Never accepted for a baked spawn type; BakedPlacementTest and SuggestSpawn also return null.
  /// </summary>
  public bool AcceptableSpawntype(SpawnType type)
  {
    return false;
  }
  public ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 Node, Spawner1 Spawner)
  {
    return null;
  }
  public void PlacedByGeneration(ValidSpawn VS)
  {
    // Moves back one unit against its facing.
    transform.position -= transform.forward;
  }

  /// <summary>
  /// Checks spacing one unit above the spawn point, then needs a solid wall within 1.5 behind at
  /// the center and 1 unit to each side. A hit on a KeyDoor root, a ScriptedMovement or a
  /// GenericBreakable rejects the spot.
  /// </summary>
  public bool RuntimeSpawnTest(ValidSpawn Spawn, GameObject G)
  {

    Vector3 forw = Spawn.GetRotationInRoom() * Vector3.forward;
    Vector3 right = Spawn.GetRotationInRoom() * Vector3.right;

    Vector3 pos = Spawn.GetPositionInRoom(G);
    pos += Vector3.up;
    PointOctree<GameObject> myOctree = Spawn.Owner.myOctree;
    // A Bench must be 10 units away, the other listed types 5.
    if ((myOctree != null) &&
        !(Spawn.Owner.HasSufficientSpace(pos, new System.Type[] { typeof(Bench), typeof(ScrapCrate), typeof(TestKeyCard), typeof(BigFire), typeof(SparkSpawnable), typeof(UpgradeSpawnable)
      },
      new float[] { 10, 5, 5, 5, 5, 5 })))
    {
      return false;
    }

    Ray ray = new Ray(pos - right, -forw);
    Ray ray2 = new Ray(pos, -forw);
    Ray ray1 = new Ray(pos + right, -forw);

    RaycastHit Hit;

    if (!Physics.Raycast(ray, out Hit, 1.5f))
    {
      return false;
    }
    if (Hit.collider.transform.root.GetComponent<KeyDoor>() != null)
    {
      return false;
    }
    if (Hit.collider.transform.GetComponent<ScriptedMovement>() != null)
    {
      return false;
    }
    if (Hit.collider.transform.GetComponent<GenericBreakable>() != null)
    {
      return false;
    }

    if (!Physics.Raycast(ray2, out Hit, 1.5f))
    {
      return false;
    }
    if (Hit.collider.transform.root.GetComponent<KeyDoor>() != null)
    {
      return false;
    }
    if (Hit.collider.transform.GetComponent<ScriptedMovement>() != null)
    {
      return false;
    }
    if (Hit.collider.transform.GetComponent<GenericBreakable>() != null)
    {
      return false;
    }

    if (!Physics.Raycast(ray1, out Hit, 1.5f))
    {
      return false;
    }
    if (Hit.collider.transform.root.GetComponent<KeyDoor>() != null)
    {
      return false;
    }
    if (Hit.collider.transform.GetComponent<ScriptedMovement>() != null)
    {
      return false;
    }
    if (Hit.collider.transform.GetComponent<GenericBreakable>() != null)
    {
      return false;
    }
    // Parents to whatever lies within 4 units below. With nothing there the spawn still passes,
    // unparented.
    if (Physics.Raycast(new Ray(pos, Vector3.down), out Hit, 4f))
    {
      G.transform.parent = Hit.collider.transform;
    }

    return true;
  }
  public void StoreBakedData(List<ValidSpawn> Spawns)
  {

  }
  public ValidSpawn SuggestSpawn(List<RoomWithRelevantSpawner> RoomsAndSpawners)
  {
    return null;
  }
}
