/*
 * A wall-mounted bench where the player spends Scrap items to buy ammo or armor, or strips
 * upgrades off the equipped gun. Each purchase creates an inactive scrap object in the purchases
 * queue. FixedUpdate releases these one at a time onto the left belt. Entries on the rumblers
 * queue drive the Rumble coroutine, which shakes the bench for two seconds and then spawns the
 * finished item on the right belt. Update drops destroyed items, runs the light and belts, and
 * highlights the button the player's camera is aimed at. The ISpawnable members let level
 * generation test wall positions for the bench.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;
using System.Collections.Generic;

public class Bench : MonoBehaviour, ISpawnable
{
  /// <summary>
  /// In the tutorial, each of the four purchase methods refuses a second purchase once its
  /// ButtonUsed slot is set.
  /// </summary>
  public bool InTutorial;
	/// <summary>
	/// Slots are 0 small ammo, 1 big ammo, 2 small armor, 3 big armor. A slot is set only after a
	/// successful purchase, never after a failed one.
	/// </summary>
	public bool[] ButtonUsed = new bool[4];
	
	public GameObject[] SmallAmmo;
  public GameObject[] BigAmmo;
  public GameObject SmallArmor;
  public GameObject BigArmor;
  public GameObject ScrapOutput;
  
  public GameObject SmallAmmoScrap;
  /// <summary>
  /// Inspector values act as base prices. Start snapshots them, then overwrites these fields with
  /// the modified, zone-raised prices that the buttons display and the purchases charge.
  /// </summary>
  public int SmallAmmoCost;
  public GameObject BigAmmoScrap;
  public int BigAmmoCost;
  public GameObject SmallArmorScrap;
  public int SmallArmorCost;
  public GameObject BigArmorScrap;
  public int BigArmorCost;
  
  /// <summary>
  /// Snapshot of the inspector prices, so AdjustCosts always scales from the base and never
  /// compounds the modifier on an already scaled price.
  /// </summary>
  int SmallAmmoStartingCost;
  int BigAmmoStartingCost;
  int SmallArmorStartingCost;
  int BigArmorStartingCost;
  
  public GameObject dropPoint;
  public GameObject birthPoint;
  
  public textureAnimator Light;
  public textureAnimator Gears;
  public textureAnimator LeftConveyor;
  public textureAnimator RightConveyor;
    
  public Light TopLight;
  
  /// <summary>
  /// Rest position used to undo the rumble shake. It is the world position when the bench has no
  /// parent and the local position otherwise, matching how Rumble writes it.
  /// </summary>
  protected Vector3 startPos;
  protected bool Rumbling;
  /// <summary>
  /// Largest horizontal offset for each shake step in Rumble.
  /// </summary>
  public float rumble = 0.05f;
  protected bool SpinningLight;

  /// <summary>
  /// Seconds the right belt has stayed empty while its animator exists; at 2 the belt is switched
  /// off.
  /// </summary>
  protected float AutoRightBeltShutOffTimer = 0f;
	
	public AudioMixerGroup mixer;
    
	public AudioClip BenchBuilding;
	protected AudioSource	BenchBuildingSource;

	public AudioClip ConveyorBelt;
	protected AudioSource ConveyorBeltSource;

	public AudioClip ItemFinish;
	protected AudioSource ItemFinishSource;

	public AudioClip ItemScrollClick;
	protected AudioSource ItemScrollClickSource;

	public AudioClip ItemSelect;
	protected AudioSource ItemSelectSource;

	public AudioClip ItemSelectTooPoor;
	protected AudioSource ItemSelectTooPoorSource;
	
	public List<AudioClip> ScrapDrop = new List<AudioClip>();
	protected AudioSource ScrapDropSource;

	/// <summary>
	/// Last button the aim passed over, so the scroll click plays only when the aim moves to a
	/// different button. It is cleared once no button has been aimed at for 0.2 s.
	/// </summary>
	protected BenchButton previousSelectedButton;
  
  /// <summary>
  /// Counts FixedUpdate steps between releases from purchases. Starting at 100 and releasing only
  /// below zero gives one release every 101 steps.
  /// </summary>
  protected int PurchaseTimer = 100;
  /// <summary>
  /// Bought items waiting, inactive, to be released onto the left belt.
  /// </summary>
  public Queue<ScrapForBench> purchases = new Queue<ScrapForBench>();
  public Queue<ScrapForBench> LeftBelt = new Queue<ScrapForBench>();
  /// <summary>
  /// Jobs waiting for Rumble. Each Rumble run dequeues exactly one, and a non-empty queue keeps the
  /// top light spinning.
  /// </summary>
  public Queue<ScrapForBench> rumblers = new Queue<ScrapForBench>();
  /// <summary>
  /// Finished items on the output belt; Update drops destroyed entries from the head.
  /// </summary>
  public Queue<GameObject> RightBelt = new Queue<GameObject>();

  public Collider QuestionMark;
  public Collider UndoGunCol;
  protected List<BenchButton> buttons = new List<BenchButton>();
  public TextMesh[] Text;
  public BenchTexture[] TexturesToSwap;
  
  /// <summary>
  /// Number of bought items still waiting for FixedUpdate to release them.
  /// </summary>
  public int purchaseCount{
    get{
      return purchases.Count;
    }
  }

  protected bool setLatePrice = false;
  /// <summary>
  /// Order matters here. Audio sources must exist before TurnOffGears stops the building sound, and
  /// IndexSwitches must fill buttons before SetCosts looks buttons up by name.
  /// </summary>
  void Start()
  {
	  BuildAudioSources();
    if (transform.parent == null) {
      startPos = this.transform.position;
    }
    else {
      startPos = this.transform.localPosition;
    }
    TurnOffLight();
    TurnOffGears();
  
    IndexSwitches();
    
    SmallAmmoStartingCost = SmallAmmoCost;
    BigAmmoStartingCost = BigAmmoCost;
    SmallArmorStartingCost = SmallArmorCost;
    BigArmorStartingCost = BigArmorCost;
    
    // AdjustCosts scales the snapshot by the player's cost modifier, and the zone increase is
    // added afterwards, so the modifier never scales the zone increase.
    AdjustCosts();
    
    IncreasePricesByZone();
    
    SetCosts();
    
    TrySetTexture();
  }
  
  /// <summary>
  /// -1 means use the level's zone; any other value forces that texture index.
  /// </summary>
  public int ForcedZone = -1;
  /// <summary>
  /// Takes the zone index from ForcedZone when it is not -1, otherwise from LevelGenManager when
  /// one exists, and falls back to 0. Every ZoneTextures array therefore needs at least n+1
  /// entries. Zones above 0 also turn the price text white.
  /// </summary>
  void TrySetTexture(){
    int n = ForcedZone;
    if(n == -1 && LevelGenManager.TheLevelGenManager != null){
      n = LevelGenManager.ZoneNumber();
    }

    if(n == -1){
      n = 0;
    }
    
    for(int i=0; i<TexturesToSwap.Length; i++){
      TexturesToSwap[i].Renderer.material.mainTexture = TexturesToSwap[i].ZoneTextures[n];
    }
    
    if(n > 0){
      for(int i=0; i<Text.Length; i++){
        Text[i].GetComponent<MeshRenderer>().material.color = Color.white;
      }
    }
  }
  
  [System.Serializable]
  public struct BenchTexture{
    public MeshRenderer Renderer;
    public Texture2D[] ZoneTextures;
  }

  /// <summary>
  /// Adds a flat increase of n * 1000 to each big item and half that to each small item. Example:
  /// zone 2 in a HardCore run with 1 loop gives n = 2 + 2 + 1 = 5, so big prices rise by 5000 and
  /// small prices by 2500. Zones above 3 count as 0 before the HardCore and loop additions. The
  /// amount is always a multiple of 1000, so amount/2 loses nothing.
  /// </summary>
  void IncreasePricesByZone()
  {
    int n = LevelGenManager.ZoneNumber();
    if (n > 3)
    {
        n = 0;
    }

    if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.HardCore)
    {
        n += 2;
    }

    if (LevelGenManager.TheLevelGenManager != null)
    {
        n += LevelGenManager.TheLevelGenManager.loops;
    }

    int amount = n * 1000;
    Debug.Log(amount);

    SmallAmmoCost = SmallAmmoCost + amount/2;
    BigAmmoCost = BigAmmoCost + amount;
    SmallArmorCost = SmallArmorCost + amount/2;
    BigArmorCost = BigArmorCost + amount;
  }
  
  /// <summary>
  /// FloorToInt rounds down: a base of 150 with a modifier of 0.9 gives 135, and 155 * 0.9 = 139.5
  /// becomes 139.
  /// </summary>
  void AdjustCosts(){
    SmallAmmoCost = Mathf.FloorToInt(SmallAmmoStartingCost * StrafeMan_Controller.benchCostModifier);
    BigAmmoCost =   Mathf.FloorToInt(BigAmmoStartingCost * StrafeMan_Controller.benchCostModifier);
    SmallArmorCost = Mathf.FloorToInt(SmallArmorStartingCost * StrafeMan_Controller.benchCostModifier);
    BigArmorCost = Mathf.FloorToInt(BigArmorStartingCost * StrafeMan_Controller.benchCostModifier);
    SetCosts();
  }
  
  /// <summary>
  /// Writes the four current prices onto the TextMesh under each named button. It returns without
  /// writing if the top-left button, its switch or its text is missing; the other three names are
  /// then looked up without those checks.
  /// </summary>
  void SetCosts(){
    BenchButton button = getButton("Button TopLeft");
    if(button == null){return;}
    if(button.mySwitch == null){return;}
    if(button.mySwitch.GetComponentInChildren<TextMesh>()==null){return;}
    button.mySwitch.GetComponentInChildren<TextMesh>().text = SmallAmmoCost.ToString();
    button = getButton("Button TopRight");
    button.mySwitch.GetComponentInChildren<TextMesh>().text = SmallArmorCost.ToString();
    button = getButton("Button BottomLeft");
    button.mySwitch.GetComponentInChildren<TextMesh>().text = BigAmmoCost.ToString();
    button = getButton("Button BottomRight");
    button.mySwitch.GetComponentInChildren<TextMesh>().text = BigArmorCost.ToString();
  }
  
  /// <summary>
  /// Each source is created through PlayAudioAt and stopped at once, so it exists ready to replay,
  /// and parenting keeps it at the bench. Only the building and belt sounds loop, because they run
  /// for as long as the gears or belts move. ScrapDrop needs at least one clip.
  /// </summary>
  void BuildAudioSources()
  {
	  BenchBuildingSource = Strafe_Utils.PlayAudioAt(BenchBuilding, transform.position, 0.75f, 4.0f, 1.0f, mixer, false, 1.0f, 1.01f); //initial play
	  BenchBuildingSource.loop = true;
	  BenchBuildingSource.spatialBlend = 1.0f;
	  BenchBuildingSource.Stop();
		BenchBuildingSource.transform.parent = transform;
	  
	  ConveyorBeltSource = Strafe_Utils.PlayAudioAt(ConveyorBelt, transform.position, 0.6f, 5.0f, 1.0f, mixer, false, 1.0f, 1.01f); //initial play
	  ConveyorBeltSource.loop = true;
	  ConveyorBeltSource.spatialBlend = 1.0f;
	  ConveyorBeltSource.Stop();
		ConveyorBeltSource.transform.parent = transform;

	  ItemFinishSource = Strafe_Utils.PlayAudioAt(ItemFinish, transform.position, 1.5f, 5.0f, 1.0f, mixer, false, 1.0f, 1.01f); //initial play
	  ItemFinishSource.spatialBlend = 1.0f;
	  ItemFinishSource.Stop();
		ItemFinishSource.transform.parent = transform;

	  ItemScrollClickSource = Strafe_Utils.PlayAudioAt(ItemScrollClick, transform.position, 1.0f, 0.9f, 1.0f, mixer, false, 1.0f, 1.01f); //initial play
	  ItemScrollClickSource.spatialBlend = 1.0f;
	  ItemScrollClickSource.Stop();
		ItemScrollClickSource.transform.parent = transform;

	  ItemSelectSource = Strafe_Utils.PlayAudioAt(ItemSelect, transform.position, 0.45f, 3.0f, 1.0f, mixer, false, 1.0f, 1.01f); //initial play
	  ItemSelectSource.spatialBlend = 1.0f;
	  ItemSelectSource.Stop();
		ItemSelectSource.transform.parent = transform;

	  ItemSelectTooPoorSource = Strafe_Utils.PlayAudioAt(ItemSelectTooPoor, transform.position, 1.0f, 1.2f, 1.0f, mixer, false, 1.0f, 1.01f); //initial play
	  ItemSelectTooPoorSource.spatialBlend = 1.0f;
	  ItemSelectTooPoorSource.Stop();
		ItemSelectTooPoorSource.transform.parent = transform;

	  ScrapDropSource = Strafe_Utils.PlayAudioAt(ScrapDrop[0], transform.position, 0.5f, 3.0f, 1.0f, mixer, false, 1.0f, 1.01f); //initial play
	  ScrapDropSource.spatialBlend = 1.0f;
	  ScrapDropSource.Stop();
		ScrapDropSource.transform.parent = transform;
  }

  void Update()
  {
    // On level 1 of a HardCore run, the zone increase is applied once more on top of the one from
    // Start and the labels are refreshed. setLatePrice limits this to once per bench.
    if(LevelGenManager.CurrentLevel == 1 )
    {
        if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.HardCore)
        {
            if (setLatePrice == false)
            {
                setLatePrice = true;
                IncreasePricesByZone();
                SetCosts();
            }
        }
    }
  
    // The SpinningLight check keeps a second SpinLight coroutine from starting every frame while
    // jobs are waiting.
    if(rumblers.Count == 0)
    {
      TurnOffLight();
    }
    else if(!SpinningLight)
    {
      TurnOnLight();
    }
    
    // Destroyed Unity objects compare equal to null, so a removed head item is dropped here, at
    // most one per queue per frame.
    if(RightBelt.Count > 0 && RightBelt.Peek() == null)
    {
      RightBelt.Dequeue();
    }
    
    if(rumblers.Count > 0 && rumblers.Peek() == null)
    {
      rumblers.Dequeue();
    }
    
    // RightConveyor in this condition is Unity's existence test on the animator.
    if(RightBelt.Count == 0 && RightConveyor){
      AutoRightBeltShutOffTimer += Time.deltaTime;
    }
    else{
      AutoRightBeltShutOffTimer = 0f;
    }
    if(AutoRightBeltShutOffTimer >= 2f){
      TurnOffRightConveyor();
    }

    // The aiming logic runs only while the player is within 10 units. Outside that range, button
    // frames and timers are left unchanged.
    if(Vector3.Distance(StrafeMan_Controller.playerComponent.transform.position, this.transform.position) < 10f)
    {
      Ray myRay = new Ray(StrafeMan_Controller.playerComponent.myCameraComponent.transform.position, StrafeMan_Controller.playerComponent.myCameraComponent.transform.forward);
      RaycastHit hit;
    
      foreach(BenchButton b in this.buttons)
      {
        // A pressed button shows frame 1 for 0.1 s and returns to frame 0 once that runs out.
        if(b.justTurnedActive <= 0)
        {
          b.myAnimator.setFrame(0);
          b.justTurnedActive = 0.0f;
        }
        if(b.justTurnedActive > 0)
        {
          b.justTurnedActive -= Time.deltaTime;
        }
					b.playedSelectSound -= Time.deltaTime;
        // The highlight is cleared every frame and re-enabled below only for the button under the
        // aim, so it disappears as soon as the aim leaves.
        b.myRend.enabled = false;
      
        // The same ray is cast once per button, up to 3 units, through the World and Interactable
        // layers only.
        if (Physics.Raycast(myRay, out hit, 3f,Strafe_Utils.OnlyTheseLayers(new int[]{LayerNumber.World,LayerNumber.Interactable})))
        {
          if(hit.collider == QuestionMark){
            StrafeMan_Controller.playerComponent.MyDescriptionText.ShowText("0002",false);
            QuestionMark.GetComponentInChildren<textureAnimator>().GetComponent<Renderer>().enabled = true;
            QuestionMark.GetComponentInChildren<textureAnimator>().setFrame(0);
          }else{
            QuestionMark.GetComponentInChildren<textureAnimator>().GetComponent<Renderer>().enabled = false;
            StrafeMan_Controller.playerComponent.MyDescriptionText.StopShowingMyText("0002");
          }
          
          // Only the text keyed to the current primary weapon is shown or hidden.
          if(hit.collider == UndoGunCol){
            if(StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.Machinegun){
              StrafeMan_Controller.playerComponent.MyDescriptionText.ShowText("0003", false);
            }
            if(StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.Shotgun){
              StrafeMan_Controller.playerComponent.MyDescriptionText.ShowText("0004", false);
            }
            if(StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.Railgun){
              StrafeMan_Controller.playerComponent.MyDescriptionText.ShowText("0005", false);
            }
            if(StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.Fists){
              StrafeMan_Controller.playerComponent.MyDescriptionText.ShowText("0006", false);
            }
          }else{
            if(StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.Machinegun){
              StrafeMan_Controller.playerComponent.MyDescriptionText.StopShowingMyText("0003");
            }
            if(StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.Shotgun){
              StrafeMan_Controller.playerComponent.MyDescriptionText.StopShowingMyText("0004");
            }
            if(StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.Railgun){
              StrafeMan_Controller.playerComponent.MyDescriptionText.StopShowingMyText("0005");
            }
            if(StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.Fists){
              StrafeMan_Controller.playerComponent.MyDescriptionText.StopShowingMyText("0006");
            }
          }
          
          // myRend was just disabled above, so this test depends only on the hit.
          // playedSelectSound is renewed to 0.2 on every frame the button stays aimed at.
          if(hit.collider.gameObject == b.mySwitch.gameObject && (!b.myRend.enabled)){
            b.myRend.enabled = true;
						b.playedSelectSound = 0.2f;
            if(previousSelectedButton != b){
              ItemScrollClickSource.Play();
            }
            previousSelectedButton = b;
          }
        
        }else{
          if(StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.Machinegun){
            StrafeMan_Controller.playerComponent.MyDescriptionText.StopShowingMyText("0003");
          }
          if(StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.Shotgun){
            StrafeMan_Controller.playerComponent.MyDescriptionText.StopShowingMyText("0004");
          }
          if(StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.Railgun){
            StrafeMan_Controller.playerComponent.MyDescriptionText.StopShowingMyText("0005");
          }
          if(StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.Fists){
            StrafeMan_Controller.playerComponent.MyDescriptionText.StopShowingMyText("0006");
          }
          
          QuestionMark.GetComponentInChildren<textureAnimator>().GetComponent<Renderer>().enabled = false;
          StrafeMan_Controller.playerComponent.MyDescriptionText.StopShowingMyText("0002");
        }
      }
			// When no button has been aimed at within the last 0.2 s, the previous selection is
			// forgotten, so aiming back at the same button clicks again.
			int selectTicker = 0;
			foreach(BenchButton b in this.buttons){
				if(b.playedSelectSound > 0){
					selectTicker += 1;
				}
			}
			if(selectTicker == 0){
				previousSelectedButton = null;
			}
    }
  }
  
  /// <summary>
  /// Releases one queued purchase each time PurchaseTimer runs out. It activates the item,
  /// schedules a random drop sound 0.3 s later, moves the item to LeftBelt and starts the left
  /// conveyor. The timer keeps counting down while the queue is empty, so a purchase made after a
  /// long idle is released on the next step.
  /// </summary>
  void FixedUpdate()
  {
    if(purchases.Count > 0 && PurchaseTimer < 0)
    {
      ScrapForBench scraper = purchases.Dequeue();
      scraper.gameObject.SetActive(true);
      
      vp_Timer.In(
				0.3f,
				delegate() {
					ScrapDropSource.clip = vp_Utility.RandomObject(ScrapDrop);
					ScrapDropSource.Play();
				}
			);
      
      LeftBelt.Enqueue(scraper);
      
      TurnOnLeftConveyor();
      
      PurchaseTimer = 100;
    }
    
    PurchaseTimer -= 1;
  }
  
  /// <summary>
  /// Every StrafeButton under the bench becomes a BenchButton. Its animator and renderer are the
  /// first ones found in that switch's children. getButton later matches on the switch's GameObject
  /// name.
  /// </summary>
  void IndexSwitches()
  {
    StrafeButton[] switches = GetComponentsInChildren<StrafeButton>();
    
    foreach(var s in switches)
    {
      BenchButton b = new BenchButton();
      b.myAnimator = s.gameObject.GetComponentInChildren<textureAnimator>();
      b.myRend = s.gameObject.GetComponentInChildren<Renderer>();
      b.mySwitch = s;
      buttons.Add(b);
    }
  }
  
  /// <summary>
  /// The four Make methods share one flow: tutorial guard, press animation, Scrap check, charge,
  /// then an inactive scrap object at dropPoint tagged with the item type and queued for
  /// FixedUpdate. A failed check plays the too-poor sound and leaves the inventory and ButtonUsed
  /// untouched.
  /// </summary>
  public void MakeSmallAmmo()
  {
		if(InTutorial && ButtonUsed[0] == true){
			return;
		}
		
    BenchButton button = getButton("Button TopLeft");
    
    int itemCount = StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send("Scrap");
    
    // The press animation plays even when the purchase fails.
    button.myAnimator.setFrame(1);
    button.justTurnedActive = 0.1f;
    
    if(itemCount < SmallAmmoCost)
    {
      FailBuy();
      return;
    }
		ButtonUsed[0] = true;
    ItemSelectSource.Play();
    StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try("Scrap", SmallAmmoCost );
   
    var dropped = Instantiate(SmallAmmoScrap, dropPoint.transform.position, dropPoint.transform.rotation) as GameObject;
    var d = dropped.GetComponent<ScrapForBench>();
    d.myBench = this;
    d.itemType = "SmallAmmo";
    // Kept inactive until FixedUpdate releases it from purchases.
    dropped.SetActive(false);
    
    purchases.Enqueue(d);
    
    // Callbacks fire only after a successful purchase.
    if(SmallAmmoCreatedCallback != null){
      SmallAmmoCreatedCallback();
    }
  }
  
  /// <summary>
  /// Strips both fire upgrades from the equipped primary gun and gives the gun back later. Nothing
  /// happens unless the equipped weapon's name matches the primary gun name and at least one
  /// upgrade is non-zero. The press animation and sound play either way.
  /// </summary>
  public void UndoGun()
  {
    BenchButton button = getButton("UndoGun");
    
    button.myAnimator.setFrame(1);
    button.justTurnedActive = 0.1f;
    
    ItemSelectSource.Play();
    
    vp_FPPlayerEventHandler playerInventory = StrafeMan_Controller.playerComponent.myEventHandler;
    string GunName = StrafeMan_Controller.playerComponent.GetPrimaryGunName();
    
    vp_FPWeapon currentWeapon = playerInventory.CurrentWeapon.Get();
    if(currentWeapon.name != GunName){return;}
    
    UpgradeWeaponTypes upgrades = currentWeapon.GetComponent<UpgradeWeaponTypes>();
    if(upgrades.currentPrimaryFire == 0 && upgrades.currentSecondaryFire == 0){return;}
    
    // Removing the gun and selecting weapon 0 takes it out of the player's hands while its
    // upgrades are reset.
    playerInventory.RemoveItem.Try(GunName, 1);
    playerInventory.SetWeapon.TryStart(0);
    upgrades.SetPrimary(0);
    upgrades.SetSecondary(0);
    
    // A Scrap job is queued straight onto rumblers, skipping the belts, so Rumble produces
    // ScrapOutput on the right belt.
    ScrapForBench scrap = new ScrapForBench();
    scrap.myBench = this;
    scrap.itemType = "Scrap";
    
    rumblers.Enqueue(scrap);
    
    TurnOnGears();
    
    // The gun returns after 3.5 s, later than the 2 s rumble that produces the scrap.
    vp_Timer.In(
			3.5f,
			delegate() {
        playerInventory.AddItem.Try(GunName, 1);
        playerInventory.SetWeaponByName.Try(GunName);
			}
		);
  }

  /// <summary>
  /// Same flow as MakeSmallAmmo, using BigAmmoCost and ButtonUsed[1]. Only the itemType set on the
  /// scrap tells Rumble which item to make.
  /// </summary>
  public void MakeBigAmmo()
  {
		if(InTutorial && ButtonUsed[1] == true){
			return;
		}
		
    BenchButton button = getButton("Button BottomLeft");
    
    int itemCount = StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send("Scrap");
    
    button.myAnimator.setFrame(1);
    button.justTurnedActive = 0.1f;
    
    if(itemCount < BigAmmoCost)
    {
      FailBuy();
      return;
    }
		ButtonUsed[1] = true;
    ItemSelectSource.Play();
    StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try("Scrap", BigAmmoCost );
   
    var dropped = Instantiate(SmallAmmoScrap, dropPoint.transform.position, dropPoint.transform.rotation) as GameObject;
    var d = dropped.GetComponent<ScrapForBench>();
    d.myBench = this;
    d.itemType = "BigAmmo";
    dropped.SetActive(false);
    
    purchases.Enqueue(d);
    
    if(BigAmmoCreatedCallback != null){
      BigAmmoCreatedCallback();
    }
  }
  
  /// <summary>
  /// Same flow as MakeSmallAmmo, using SmallArmorCost and ButtonUsed[2], with itemType
  /// "SmallArmor".
  /// </summary>
  public void MakeSmallArmor()
  {
		if(InTutorial && ButtonUsed[2] == true){
			return;
		}
		
    BenchButton button = getButton("Button TopRight");
    
    int itemCount = StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send("Scrap");
    
    button.myAnimator.setFrame(1);
    button.justTurnedActive = 0.1f;
    
    if(itemCount < SmallArmorCost)
    {
      FailBuy();
      return;
    }
		ButtonUsed[2] = true;
    ItemSelectSource.Play();
    StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try("Scrap", SmallArmorCost );
   
    var dropped = Instantiate(SmallAmmoScrap, dropPoint.transform.position, dropPoint.transform.rotation) as GameObject;
    var d = dropped.GetComponent<ScrapForBench>();
    d.myBench = this;
    d.itemType = "SmallArmor";
    dropped.SetActive(false);
    
    purchases.Enqueue(d);
    
    if(SmallArmorCreatedCallback != null){
      SmallArmorCreatedCallback();
    }
  }
  
  /// <summary>
  /// Same flow as MakeSmallAmmo, using BigArmorCost and ButtonUsed[3], with itemType "BigArmor".
  /// </summary>
  public void MakeBigArmor()
  {
		if(InTutorial && ButtonUsed[3] == true){
			return;
		}
    BenchButton button = getButton("Button BottomRight");
    
    int itemCount = StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send("Scrap");
    
    button.myAnimator.setFrame(1);
    button.justTurnedActive = 0.1f;
    
    if(itemCount < BigArmorCost)
    {
      FailBuy();
      return;
    }
		ButtonUsed[3] = true;
    ItemSelectSource.Play();
    StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try("Scrap", BigArmorCost );
   
    var dropped = Instantiate(SmallAmmoScrap, dropPoint.transform.position, dropPoint.transform.rotation) as GameObject;
    var d = dropped.GetComponent<ScrapForBench>();
    d.myBench = this;
    d.itemType = "BigArmor";
    dropped.SetActive(false);
    
    purchases.Enqueue(d);
    
    if(BigArmorCreatedCallback != null){
      BigArmorCreatedCallback();
    }
  }
  
  /// <summary>
  /// Starts SpinLight, which keeps running until TurnOffLight clears SpinningLight.
  /// </summary>
  void TurnOnLight()
  {
    Light.fps = 12;
    TopLight.enabled = true;
    SpinningLight = true;
    StartCoroutine("SpinLight");
  }
  
  /// <summary>
  /// Only flags SpinLight to end; the coroutine exits at its next check.
  /// </summary>
  public void TurnOffLight()
  {
    Light.fps = 0;
    TopLight.enabled = false;
    SpinningLight = false;
  }
  
  /// <summary>
  /// Plays the building sound, animates the gears and starts one Rumble coroutine per call; each of
  /// these later dequeues one rumblers entry. startPos is captured only when the bench is not
  /// already rumbling, so a shaken position is never taken as the rest position. The left conveyor
  /// stops here if LeftBelt is empty.
  /// </summary>
  public void TurnOnGears()
  {
    BenchBuildingSource.Play();
    
    Gears.fps = 24;
    if (!Rumbling) {
    
    if (transform.parent == null) {
      startPos = this.transform.position;
    }
    else {
      startPos = this.transform.localPosition;
    }
    
    }
    StartCoroutine("Rumble");
    if(LeftBelt.Count == 0)
    {
      TurnOffLeftConveyor();
    }
    
    
    Rumbling = true;
  }
  void TurnOffGears()
  {
    BenchBuildingSource.Stop();

    Gears.fps = 0;
    Rumbling = false;
    
  }
  
  /// <summary>
  /// Both belts share one looping sound source.
  /// </summary>
  void TurnOnLeftConveyor()
  {
    ConveyorBeltSource.Play();

    LeftConveyor.fps = -12;
  }
  
  /// <summary>
  /// The shared belt sound stops only once both belts are at 0 fps.
  /// </summary>
  public void TurnOffLeftConveyor()
  {
    if(RightConveyor.fps == 0){
      ConveyorBeltSource.Stop();
    }
    LeftConveyor.fps = 0;
  }
  
  /// <summary>
  /// ItemFinish plays as each finished item starts out on the right belt.
  /// </summary>
  public void TurnOnRightConveyor()
  {
    ConveyorBeltSource.Play();
		ItemFinishSource.Play();
    RightConveyor.fps = -12;
  }

  public void TurnOffRightConveyor()
  {
    if(LeftConveyor.fps == 0){
      ConveyorBeltSource.Stop();
    }
    RightConveyor.fps = 0;
  }
  
  /// <summary>
  /// Shakes the bench for 2 s in 0.05 s steps, about 40 jitters of up to rumble units each. It then
  /// dequeues one job and spawns its finished item at birthPoint.
  /// </summary>
  protected IEnumerator Rumble()
  {
    float rumbleTime = 2.0f;
    float waitTime = 0.05f;
  
    Strafe_Utils.applyAudioAggro(transform.position, 40f, 7f);
    
    while(rumbleTime > 0)
    {
      yield return new WaitForSeconds(waitTime);
      
      rumbleTime -= waitTime;
      
      Vector3 randRumble = Random.insideUnitSphere * rumble;
      // y is zeroed so the shake never lifts or sinks the bench.
      randRumble.y = 0f;
      if (transform.parent == null) {
        transform.position = startPos + randRumble;
      }
      else {
        transform.localPosition = startPos + randRumble;
      }
    }
    
    // The job is dequeued only after the shake, so rumblers stays non-empty and the light keeps
    // spinning for the whole 2 s.
    ScrapForBench scrap = rumblers.Dequeue();
    
    TurnOnRightConveyor();
    
    // Each branch spawns the item, puts it on RightBelt and attaches ScriptedMovement and
    // BenchOutPut. It adds four points: point 1 at (-0.8, 0, 0) over 40 steps and point 2 at
    // (-0.5, 0, 0) over 15 steps, with points 2 and 3 needing activation. An itemType that matches
    // no branch spawns nothing.
    if(scrap.itemType == "SmallAmmo")
    {
      // The ammo prefab follows the player's current primary weapon.
      GameObject ammo =  getSmallAmmoPrefab();
      
      GameObject newAmmo = Instantiate(ammo, birthPoint.transform.position, birthPoint.transform.rotation) as GameObject;
      
      RightBelt.Enqueue(newAmmo);
      
      newAmmo.AddComponent<ScriptedMovement>();
      newAmmo.AddComponent<BenchOutPut>();
      ScriptedMovement sm = newAmmo.GetComponent<ScriptedMovement>();
      BenchOutPut output = newAmmo.GetComponent<BenchOutPut>();
      output.myBench = this;
      output.benchMovement = sm;
      sm.addPoint();
      sm.addPoint();
      sm.addPoint();
      sm.addPoint();
      sm.Points[1].position = new Vector3(-1f,0f,0f) * 0.8f;
      sm.Points[1].steps = 40;
      sm.Points[2].steps = 15;
      sm.Points[2].position = new Vector3(-1f,0f,0f) * 0.5f;
      sm.Points[2].requireActivation = true;
      sm.Points[3].requireActivation = true;
      sm.playOnStart = true;
    }
    
    if(scrap.itemType == "BigAmmo")
    {
      GameObject ammo =  getBigAmmoPrefab();
      
      GameObject newAmmo = Instantiate(ammo, birthPoint.transform.position, birthPoint.transform.rotation) as GameObject;
      
      RightBelt.Enqueue(newAmmo);
      
      newAmmo.AddComponent<ScriptedMovement>();
      newAmmo.AddComponent<BenchOutPut>();
      ScriptedMovement sm = newAmmo.GetComponent<ScriptedMovement>();
      BenchOutPut output = newAmmo.GetComponent<BenchOutPut>();
      output.myBench = this;
      output.benchMovement = sm;
      sm.addPoint();
      sm.addPoint();
      sm.addPoint();
      sm.addPoint();
      sm.Points[1].position = new Vector3(-1f,0f,0f) * 0.8f;
      sm.Points[1].steps = 40;
      sm.Points[2].steps = 15;
      sm.Points[2].position = new Vector3(-1f,0f,0f) * 0.5f;
      sm.Points[2].requireActivation = true;
      sm.Points[3].requireActivation = true;
      sm.playOnStart = true;
    }

    if(scrap.itemType == "SmallArmor")
    {      
      GameObject newArmor = Instantiate(SmallArmor, birthPoint.transform.position, birthPoint.transform.rotation) as GameObject;
      
      RightBelt.Enqueue(newArmor);
      
      newArmor.AddComponent<ScriptedMovement>();
      newArmor.AddComponent<BenchOutPut>();
      ScriptedMovement sm = newArmor.GetComponent<ScriptedMovement>();
      BenchOutPut output = newArmor.GetComponent<BenchOutPut>();
      output.myBench = this;
      output.benchMovement = sm;
      sm.addPoint();
      sm.addPoint();
      sm.addPoint();
      sm.addPoint();
      sm.Points[1].position = new Vector3(-1f,0f,0f) * 0.8f;
      sm.Points[1].steps = 40;
      sm.Points[2].steps = 15;
      sm.Points[2].position = new Vector3(-1f,0f,0f) * 0.5f;
      sm.Points[2].requireActivation = true;
      sm.Points[3].requireActivation = true;
      sm.playOnStart = true;
    }
    
    if(scrap.itemType == "BigArmor")
    {
      GameObject newArmor = Instantiate(BigArmor, birthPoint.transform.position, birthPoint.transform.rotation) as GameObject;
      
      RightBelt.Enqueue(newArmor);
      
      newArmor.AddComponent<ScriptedMovement>();
      newArmor.AddComponent<BenchOutPut>();
      ScriptedMovement sm = newArmor.GetComponent<ScriptedMovement>();
      BenchOutPut output = newArmor.GetComponent<BenchOutPut>();
      output.myBench = this;
      output.benchMovement = sm;
      sm.addPoint();
      sm.addPoint();
      sm.addPoint();
      sm.addPoint();
      sm.Points[1].position = new Vector3(-1f,0f,0f) * 0.8f;
      sm.Points[1].steps = 40;
      sm.Points[2].steps = 15;
      sm.Points[2].position = new Vector3(-1f,0f,0f) * 0.5f;
      sm.Points[2].requireActivation = true;
      sm.Points[3].requireActivation = true;
      sm.playOnStart = true;
    }
    
    
    if(scrap.itemType == "Scrap")
    {
      GameObject ammo =  ScrapOutput;
      
      GameObject newAmmo = Instantiate(ammo, birthPoint.transform.position, birthPoint.transform.rotation) as GameObject;
      
      RightBelt.Enqueue(newAmmo);
      
      newAmmo.AddComponent<ScriptedMovement>();
      newAmmo.AddComponent<BenchOutPut>();
      ScriptedMovement sm = newAmmo.GetComponent<ScriptedMovement>();
      BenchOutPut output = newAmmo.GetComponent<BenchOutPut>();
      output.myBench = this;
      output.benchMovement = sm;
      sm.addPoint();
      sm.addPoint();
      sm.addPoint();
      sm.addPoint();
      sm.Points[1].position = new Vector3(-1f,0f,0f) * 0.8f;
      sm.Points[1].steps = 40;
      sm.Points[2].steps = 15;
      sm.Points[2].position = new Vector3(-1f,0f,0f) * 0.5f;
      sm.Points[2].requireActivation = true;
      sm.Points[3].requireActivation = true;
      sm.playOnStart = true;
    }
    
    // Restores the rest position after the last jitter.
    if (transform.parent == null) {
      transform.position = startPos;
    }
    else {
      transform.localPosition = startPos;
    }

    // The gears and their sound stop only when rumblers is empty.
    if(rumblers.Count == 0)
    {
      TurnOffGears();
    }
  }
  
  /// <summary>
  /// Murderzone always uses the first prefab. Otherwise it returns the first prefab whose Ammo type
  /// equals the player's primary weapon, falling back to the first. Every prefab checked needs an
  /// Ammo component.
  /// </summary>
  public GameObject getSmallAmmoPrefab()
  {
    if(LevelGenManager.CurrentZone == LevelGenManager.eCurrentZone.Murderzone)
    {
      return SmallAmmo[0];
    }
    
    foreach(var Prefab in SmallAmmo)
    {
      var ammoScript = Prefab.GetComponent<Ammo>();
      
      if(ammoScript.AmmoType == StrafeMan_Controller.playerComponent.PrimaryWeapon)
      {
        return Prefab;
      }
    }
    
    return SmallAmmo[0];
  }
  
  /// <summary>
  /// Same rule as getSmallAmmoPrefab, applied to BigAmmo.
  /// </summary>
  public GameObject getBigAmmoPrefab()
  {
    if(LevelGenManager.CurrentZone == LevelGenManager.eCurrentZone.Murderzone)
    {
      return BigAmmo[0];
    }
  
    foreach(var Prefab in BigAmmo)
    {
      var ammoScript = Prefab.GetComponent<Ammo>();
      
      if(ammoScript.AmmoType == StrafeMan_Controller.playerComponent.PrimaryWeapon)
      {
        return Prefab;
      }
    }  
    
    return BigAmmo[0];
  }
  
  //spins the Light
  protected IEnumerator SpinLight()
  {
    // Adds 10 degrees of yaw per physics step, so the spin speed follows the fixed timestep.
    float spinDegrees = 10f;
    
    while(SpinningLight)
    {
      yield return new WaitForFixedUpdate();
      
      Vector3 rot = TopLight.transform.rotation.eulerAngles;
      rot.y += spinDegrees;
      TopLight.transform.rotation = Quaternion.Euler(rot);
    }
  }
  
  /// <summary>
  /// Linear search on the switch's GameObject name; returns the first match, or null when none
  /// matches.
  /// </summary>
  protected BenchButton getButton(string s)
  {
    foreach(var b in buttons)
    {
      if(b.mySwitch.name == s){
        return b;
      }
    }
    
    return null;
  }
  
  //Fail to Purchase
  protected void FailBuy()
  {
    ItemSelectTooPoorSource.Play();
  }
  
  /// <summary>
  /// Per-button state: justTurnedActive counts down the press frame, and playedSelectSound counts
  /// down the aim memory used for the scroll click.
  /// </summary>
  [System.Serializable]
  protected class BenchButton
  {
    public StrafeButton mySwitch;
    public Renderer myRend;
    public textureAnimator myAnimator;
    public float justTurnedActive;
		public float playedSelectSound;
  }
  
  public GameObject SpawnableType {
    get {
      return gameObject;
    }
  }
  
  public string SpawnID {
    get {
      return gameObject.name;
    }
  }
  
  /// <summary>
  /// The bench accepts only the Wall spawn type.
  /// </summary>
  public bool AcceptableSpawntype(SpawnType type)
  {
    if(type == SpawnType.Wall)
    {
      return true;
    }
    
    return false;
  }
  
  void OnDrawGizmos() 
  {
    
  }
  
  /// <summary>
  /// Tests a wall hit for bench placement and returns a ValidSpawn, or null on any failed check. It
  /// needs floor within 2 units below a point 0.5 out from the wall, even height 2.4 out, empty
  /// space in front, and the wall within 1 unit of a ray 2.5 above the floor. It also needs a clear
  /// capsule along the wall and no damage or water trigger below.
  /// </summary>
  public ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 Node, Spawner1 Spawner)
  {
    Vector3 point = Vector3.zero;
    
    Ray middleRay = new Ray(Hit.point + Hit.normal * 0.5f, Vector3.down);
    
    RaycastHit floorHit;
    if( Physics.Raycast(middleRay, out floorHit, 2.0f))
    {
      Vector3 wallPoint = floorHit.point;
      RaycastHit wallCheck = floorHit;
      wallCheck.point = floorHit.point + Hit.normal * 2.4f;
      if(Spawner1.DoesSurfaceBreakHeightVariance(wallCheck, middleRay.origin + Hit.normal * 2.2f, 2.3f))
      {
        return null;
      }
      floorHit.point = wallPoint;
      // The placement point is the floor point pulled 0.2 units toward the wall.
      point = floorHit.point - Hit.normal * 0.2f;
    }else
    {
      return null;
    }
    
    // The ray follows the direction from Position to the original hit, starting 2.5 up and 0.3 out
    // from the wall.
    Ray rayToWall = new Ray(point + Vector3.up * 2.5f + Hit.normal * 0.3f, (Hit.point - Position).normalized);
    if(Physics.CheckSphere(rayToWall.origin + Hit.normal * 1.4f, 1.0f) )
    {
      return null;
    }

    RaycastHit wallRayHit;
    if(Physics.Raycast(rayToWall, out wallRayHit, 1.0f))
    {
      if(Spawner1.DoesSurfaceBreakHeightVariance(wallRayHit, rayToWall.origin, 2.3f))
      {
        return null;
      }
      
      // The capsule runs 3 units to each side along the wall, 0.65 out and 1.1 up, with radius
      // 0.5; any overlap rejects the spot.
      if(Physics.CheckCapsule(point + wallRayHit.normal * 0.65f + Vector3.up * 1.1f + Quaternion.AngleAxis(90f, Vector3.up)*(wallRayHit.normal) * 3f, point + wallRayHit.normal * 0.65f + Vector3.up * 1.1f+ Quaternion.AngleAxis(-90f, Vector3.up)*(wallRayHit.normal) * 3f, 0.5f ) )
      {
        return null;
      }
      
      Ray floorHitYRay = new Ray(point + wallRayHit.normal * 0.65f + Vector3.up * 3.0f, Vector3.down);
      RaycastHit r;
      // Triggers are included so that PainTouch and water volumes are found.
      if(Physics.Raycast(floorHitYRay, out r, 10.0f, Strafe_Utils.AllLayersExcept(), QueryTriggerInteraction.Collide) )
      {
        if(r.collider.isTrigger)
        {
          if(r.collider.GetComponent<PainTouch>() != null)
          {
            return null;
          }
          if(r.collider.GetComponent<IxdaRen.DynamicWaterSystem.DynamicWater>() != null)
          {
            return null;
          }
        }
      }

      // The bench faces the wall normal turned 90 degrees about up, and its position sits 0.65 out
      // from the wall.
      ValidSpawn valid = new ValidSpawn(gameObject,Quaternion.LookRotation(wallRayHit.normal, Vector3.up) * Quaternion.AngleAxis(90f, Vector3.up),
      point + wallRayHit.normal * 0.65f, Node, Spawner);
      
      return valid;
    }else
    {
      return null;
    }
    
    
  }
  
  
  
  /// <summary>
  /// Re-checks a baked spot at runtime. It needs enough clearance from FoodDispenser objects when
  /// the room has an octree, and no damage or water trigger below. It also needs World-layer wall
  /// hits within 2 units at the centre and 2 units to either side along the bench, none of them
  /// moving geometry or an occupied MonsterCloset. On success G is parented to the floor found
  /// below, keeping its world position.
  /// </summary>
  public bool RuntimeSpawnTest(ValidSpawn Spawn, GameObject G)
  {
    // Rotation * -right points away from the wall, so rays cast along -wallFacing point into it.
    Vector3 wallFacing = Spawn.GetRotationInRoom() * - Vector3.right;
    Vector3 forward = Spawn.GetRotationInRoom() * Vector3.forward;
    Vector3 position = Spawn.GetPositionInRoom(G);
    PointOctree<GameObject> octree = Spawn.Owner.myOctree;
    if(octree != null)
    {
      // The 5f is the value paired with FoodDispenser in the HasSufficientSpace query.
      if(!Spawn.Owner.HasSufficientSpace(position, new System.Type[]{typeof(FoodDispenser)}, new float[]{5f}))
      {
        return false;
      }
    }
    
    Ray spawnRay = new Ray(position + Vector3.up * 4f, Vector3.down);
    RaycastHit r;
    if(Physics.Raycast(spawnRay, out r, 10.0f, Strafe_Utils.AllLayersExcept(), QueryTriggerInteraction.Collide) )
    {
      if(r.collider.isTrigger)
      {
        if(r.collider.GetComponent<PainTouch>() != null)
        {
          return false;
        }
        if(r.collider.GetComponent<IxdaRen.DynamicWaterSystem.DynamicWater>() != null)
        {
          return false;
        }
      }
    }
    
      Ray wallCheckMiddle = new Ray(position + Vector3.up * 0.5f, -wallFacing);
      RaycastHit wallMiddle;
      Transform myFloor=null;
      if(Physics.Raycast(wallCheckMiddle, out wallMiddle, 2f, Strafe_Utils.OnlyTheseLayers(new int[]{LayerNumber.World})))
      {
        if(wallMiddle.collider.gameObject.GetComponent<ScriptedMovement>())
        {
          return false;
        }
        MonsterCloset closet = wallMiddle.collider.gameObject.GetComponent<MonsterCloset>();
        if(closet != null)
        {
          if(closet.myInsides.Count > 0)
          {
            return false;
          }
        }
      }else
      {
        return false;
      }
      
      wallCheckMiddle = new Ray(position, Vector3.down);
      if(Physics.Raycast(wallCheckMiddle, out wallMiddle, 2f, Strafe_Utils.OnlyTheseLayers(new int[]{LayerNumber.World})))
      {
        if(wallMiddle.collider.gameObject.GetComponent<ScriptedMovement>())
        {
          return false;
        }
        // If no floor is hit, myFloor stays null and SetParent below detaches G instead.
        myFloor = wallMiddle.collider.transform;
      }

      
      wallCheckMiddle = new Ray(position + Vector3.up * 0.5f + forward * 2f, -wallFacing);
      RaycastHit rightWallMiddle;
      if(Physics.Raycast(wallCheckMiddle, out rightWallMiddle, 2f, Strafe_Utils.OnlyTheseLayers(new int[]{LayerNumber.World})))
      {
        if(rightWallMiddle.collider.gameObject.GetComponent<ScriptedMovement>())
        {
          return false;
        }
        MonsterCloset closet = rightWallMiddle.collider.gameObject.GetComponent<MonsterCloset>();
        if(closet != null)
        {
          if(closet.myInsides.Count > 0)
          {
            return false;
          }
        }
      }else
      {
        return false;
      }
      
      
      
      wallCheckMiddle = new Ray(position + Vector3.up * 0.5f + forward * -2f, -wallFacing);
      RaycastHit leftWallMiddle;
      if(Physics.Raycast(wallCheckMiddle, out leftWallMiddle, 2f, Strafe_Utils.OnlyTheseLayers(new int[]{LayerNumber.World})))
      {
        if(leftWallMiddle.collider.gameObject.GetComponent<ScriptedMovement>())
        {
          return false;
        }
        MonsterCloset closet = leftWallMiddle.collider.gameObject.GetComponent<MonsterCloset>();
        if(closet != null)
        {
          if(closet.myInsides.Count > 0)
          {
            return false;
          }
        }
      }else
      {
        return false;
      }

      G.transform.SetParent(myFloor,true);
      
      return true;
  }
  
  public void StoreBakedData(List<ValidSpawn> spawns)
  {
    
  }

  public void PlacedByGeneration(ValidSpawn VS)
  {
    
  }
  
  /// <summary>
  /// Returns null; the bench offers no suggested spawn of its own.
  /// </summary>
  public ValidSpawn SuggestSpawn(List<RoomWithRelevantSpawner> RoomsAndSpawners)
  {
    return null;
  }
  
  /// <summary>
  /// The Make methods invoke these after a successful purchase. Each may be null, which is checked
  /// before the call.
  /// </summary>
  public delegate void ItemCreated();
  public ItemCreated BigAmmoCreatedCallback;
  public ItemCreated SmallAmmoCreatedCallback;
  public ItemCreated BigArmorCreatedCallback;
  public ItemCreated SmallArmorCreatedCallback;
}
