/*
 * Runs the Murderzone arena. It reads saved Murderzone experience to unlock perks, watches the
 * player's weapon until one of three starter guns is picked, and then alternates rest periods with
 * rounds. A round starts when ActiveRoundConnection is set, which bumps CurrentRound and fires
 * RoundChanged. RestUp raises the gun tubes, item tubes, bench and Duchess, and RestTimer lowers
 * them again and re-enables enemy spawning. Once CurrentRound reaches 10 the stage glows again and
 * the end trigger runs EndGame, which leads to the victory screen.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class MurderzoneController : MonoBehaviour
{
    public delegate void RoundChange();

    /// <summary>
    /// Static instance pointer that OnEnable overwrites with the newest enabled controller either
    /// way; only the first one also fetches MonsterClosetController.
    /// </summary>
    public static MurderzoneController TheMurderZoneController;

    public MeshRenderer StageLight;
    public MeshRenderer StageMarker;
    /// <summary>
    /// Drives the pulsing loop in StageGlowing and also guards against starting a second glow
    /// coroutine. Clearing it makes the running coroutine fade the light out.
    /// </summary>
    private bool GlowStage;

    [HideInInspector] public bool WonMurderzone;
    public float TimeStarted;
    public float TimeEnded;

    /// <summary>
    /// Set once, by the first RestTimer to finish, so the teleport and primary weapon detection run
    /// only after the opening rest.
    /// </summary>
    private bool GameStarted;

    [HideInInspector] public bool AbleToSpawnEnemies;
    [HideInInspector] public bool TimerRunning;
    public float GlowPulseSpeed = 16;
    public float GlowMagnitude = 0.2f;
    /// <summary>
    /// Length in seconds of the next rest. Update sets it to 10 for the opening rest, and RestTimer
    /// resets it to 30 afterwards.
    /// </summary>
    private float BetweenRoundsTimer = 30;
    /// <summary>
    /// Name of the weapon last seen in the player's hands. Empty means no starter gun has been
    /// picked yet, and Update uses that to start the game.
    /// </summary>
    private string CurrentWeapon = string.Empty;
    public GameObject GallonsText;

    public DOTweenAnimation[] GunTubes;
    public DOTweenAnimation[] ItemTubes;
    public DOTweenAnimation[] Workbench;
    public DOTweenAnimation[] GunDuchess;
    public DOTweenAnimation CenterPlatform;
    public CapsuleCollider[] GunColliders;
    public GameObject[] ItemNodes;

    private STRAFESave save;
    /// <summary>
    /// Perk flags filled by SetUsability from saved experience; each flag in this list needs one
    /// more met goal than the one before it.
    /// </summary>
    [HideInInspector] public bool BenchUsable;
    [HideInInspector] public bool XtraGun1;
    [HideInInspector] public bool Items;
    [HideInInspector] public bool Barrels;
    [HideInInspector] public bool GunDuchessUsable;
    [HideInInspector] public bool XtraGun2;
    [HideInInspector] public bool XtraItem;
    [HideInInspector] public bool XtraGun3;
    [HideInInspector] public bool BonusBoxes;
    [HideInInspector] public bool NoReload;

    /// <summary>
    /// Starts true so Update's weapon watcher is active during the opening gun choice.
    /// LowerGunTubes clears it, which stops the watcher until the tubes rise again.
    /// </summary>
    private bool TubesUp = true;
    private bool BenchCloseDoors;
    private bool DuchessCloseDoors;
    private bool ItemsUp;
    private bool DuchessUp;
    private bool BenchUp;
    /// <summary>
    /// Countdowns in seconds before Update closes the side doors of the bench or the Duchess, after
    /// that part's base animation has been reversed.
    /// </summary>
    private float BenchCloseTimer;
    private float DuchessCloseTimer;

    public GameObject[] SpawnableGuns;

    /// <summary>
    /// Items spawned on the current set of item tubes. The list is replaced on every RaiseItemTubes
    /// and used to toggle pickup on all of them at once.
    /// </summary>
    private List<InventoryItem> myItems = new List<InventoryItem>();
    public PlayerTrigger EndTrigger;

    /// <summary>
    /// Local pose for a spawned gun; SpawnGuns matches Name against the prefab's name.
    /// </summary>
    [System.Serializable]
    public struct GunPositions
    {
        public string Name;
        public Vector3 Position;
        public Vector3 Rotation;
        public Vector3 Scale;
    }

    public GunPositions[] GunPlacements;
    public GameObject[] GunNodes;
    public GameObject[] PrimaryGunNodes;
    /// <summary>
    /// Counts pickups since the item tubes last rose. ItemPickedUp lowers the tubes after the first
    /// pickup or, with XtraItem, after the second.
    /// </summary>
    private int ItemsPickedUp;

    [HideInInspector] public TestMonsterClosetController MonsterClosetController;

    [HideInInspector] public List<MurderzoneConnection> Connections = new List<MurderzoneConnection>();

    protected MurderzoneConnection _ActiveRoundConnection;

    public MurderzoneConnection ActiveRoundConnection
    {
        get { return _ActiveRoundConnection; }

        // Setting a non-null connection counts as starting a new round. Assigning null only clears
        // the field and leaves the round count and listeners untouched.
        set
        {
            _ActiveRoundConnection = value;

            if (_ActiveRoundConnection != null)
            {
                CurrentRound += 1;

                // Compares CurrentRound + 1, so the achievement unlocks when the round just set is
                // 4.
                if (CurrentRound + 1 == 5)
                {
                    AchievementManager.UnlockAchievement(AchievementManager.AchievementId.HALF_WAY_THERE);
                }

                if (RoundChanged != null)
                {
                    RoundChanged();
                }
            }
        }
    }

    /// <summary>
    /// In this class it changes only through the ActiveRoundConnection setter. StartInitialRound
    /// writes the backing field directly, so the opening round leaves this at 0, and the first
    /// assignment through the setter makes it 1.
    /// </summary>
    public int CurrentRound { get; protected set; }

    public RoundChange RoundChanged;

    private void ShowBanner()
    {
        // Skips round 0, so no banner shows before any round has been counted.
        if (CurrentRound < 1)
            return;

        StrafeMan_Controller.playerComponent.RoomCompleteBanner();
    }

    /// <summary>
    /// Fades the stage light's tint alpha up to 0.5 at one unit per second, pulses it while
    /// GlowStage stays true, then fades it to zero. With the defaults the alpha swings between 0.3
    /// and 0.7 (0.5 ± 0.2), and sin(t * 16) repeats about every 0.39 seconds.
    /// </summary>
    private IEnumerator StageGlowing()
    {
        // StartCoroutine runs a coroutine up to its first yield at once, so callers see GlowStage
        // true immediately. That stops Update from starting another copy on the next frame.
        GlowStage = true;
        var alpha = StageLight.material.GetColor("_TintColor").a;

        while (alpha < 0.5f)
        {
            alpha += Time.deltaTime;
            StageLight.material.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, alpha));
            yield return new WaitForFixedUpdate();
        }

        var sineTimer = 0f;
        while (GlowStage)
        {
            sineTimer += Time.deltaTime;
            StageLight.material.SetColor("_TintColor",
                new Color(0.5f, 0.5f, 0.5f, 0.5f + (Mathf.Sin(sineTimer * GlowPulseSpeed) * GlowMagnitude)));
            yield return new WaitForFixedUpdate();
        }

        // The fade starts from whatever alpha the pulse left, so the light does not jump when
        // GlowStage is cleared.
        alpha = StageLight.material.GetColor("_TintColor").a;

        while (alpha > 0.0f)
        {
            alpha -= Time.deltaTime;
            StageLight.material.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, alpha));
            yield return new WaitForFixedUpdate();
        }
    }

    /// <summary>
    /// Registers this room with the player and resets the player's health to 100 and both shields
    /// to 0. It also hides the main menu suns, loads perks from the cached save and starts the
    /// opening glow. EndGame is subscribed here and removed again in OnDisable or on victory.
    /// </summary>
    private void OnEnable()
    {
        StrafeMan_Controller.MurderzoneRoom = this;
        StrafeMan_Controller.playerComponent.ResetPlayer();

        if (TheMurderZoneController == null)
        {
            TheMurderZoneController = this;
            MonsterClosetController = GetComponent<TestMonsterClosetController>();
        }
        else
        {
            TheMurderZoneController = this;
            Debug.Log("There Shouldn't be two MurderZoneControllers");
        }

        StrafeMan_Controller.playerComponent.myEventHandler.Register(this);

        if (MainMenuController.TheMainMenuController != null &&
            MainMenuController.TheMainMenuController.TheSun != null)
        {
            MainMenuController.TheMainMenuController.TheSun.gameObject.SetActive(false);
            MainMenuController.TheMainMenuController.TheRealSun.gameObject.SetActive(false);
        }

        // SetUsability reads save, so the save has to be loaded before that call.
        save = STRAFESave.GetCachedSave();
        SetUsability();

        StrafeMan_Controller.playerComponent.hh.health = 100;
        StrafeMan_Controller.playerComponent.myEventHandler.Shield.Set(0);
        StrafeMan_Controller.playerComponent.GetComponent<PkShield>().shield = 0;
        EndTrigger.triggerCallbacks += EndGame;
        StartCoroutine(StageGlowing());
    }

    private void OnDisable()
    {
        if (StrafeMan_Controller.playerComponent != null)   // the player goes first when the scene unloads
            StrafeMan_Controller.playerComponent.myEventHandler.Unregister(this);
        EndTrigger.triggerCallbacks -= EndGame;
        StopAllCoroutines();
    }

    public void OnStop_SuccessFire()
    {
        // Acts only while the player still holds the cached starter gun: it adds 99 reserve ammo
        // and, with NoReload, sets the loaded ammo to 100.
        if (CurrentWeapon == StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeaponName.Get())
        {
            StrafeMan_Controller.playerComponent.myEventHandler.AddItem.Try("Ammo", 99);

            if (NoReload)
            {
                StrafeMan_Controller.playerComponent.myEventHandler.SetLoadedAmmo.Try(CurrentWeapon, 100);
            }
        }
    }

    public void EndGame()
    {
        // Before round 10 the end trigger does nothing, and the callback stays subscribed until a
        // call gets past this check.
        if (CurrentRound < 10)
            return;

        // EndGameTasks sets WonMurderzone before its first yield, so by the next Update the
        // round-10 glow restart is already blocked.
        StartCoroutine(EndGameTasks());
        StageMarker.enabled = false;
        GlowStage = false;
        AchievementManager.UnlockAchievement(AchievementManager.AchievementId.TYRANT);
        EndTrigger.triggerCallbacks -= EndGame;
    }

    /// <summary>
    /// Records TimeEnded and locks the player while the centre platform animation reverses, then
    /// shows the victory screen four seconds later. TimeStarted and TimeEnded are both Time.time
    /// values, so their difference is the time in seconds from the first starter gun to victory.
    /// </summary>
    private IEnumerator EndGameTasks()
    {
        WonMurderzone = true;
        StrafeMan_Controller.playerComponent.LockPlayer();
        CenterPlatform.DOPlayBackwards();
        TimeEnded = Time.time;
        yield return new WaitForSeconds(4);
        MenuManager.Instance.EnterVictoryScreen();
    }

    public void StartRoom()
    {
        StartCoroutine(RaisePlatform());
    }

    /// <summary>
    /// Starts the music, adding cave ambience for starting zone 2 or complex ambience for zone 3.
    /// After one second it raises the centre platform, frees the player and stops the opening glow
    /// three seconds later.
    /// </summary>
    private IEnumerator RaisePlatform()
    {
        JukeboxControl.Jukebox.StartFirstSong();

        if (JukeboxControl.Jukebox.StartingZone == 2)
        {
            MusicController.TheMusicController.PlayAmbience(MusicController.Zone.Cave, 0);
        }

        if (JukeboxControl.Jukebox.StartingZone == 3)
        {
            MusicController.TheMusicController.PlayAmbience(MusicController.Zone.Complex, 0);
        }

        yield return new WaitForSeconds(1);
        CenterPlatform.DOPlay();
        StrafeMan_Controller.playerComponent.UnlockPlayer();
        vp_Timer.In(3, () => GlowStage = false);
    }

    public void StartInitialRound()
    {
        // Opens the first round on the first connection without going through the setter, so
        // CurrentRound is not incremented. Connections needs at least one entry here, and
        // RoundChanged needs a listener because it is invoked without the setter's null check.
        _ActiveRoundConnection = Connections[0];
        RoundChanged();
    }

    private void Update()
    {
        // From round 10 until victory, shows the stage marker and restarts the glow; GlowStage
        // keeps this from firing every frame.
        if (CurrentRound >= 10 && !GlowStage && !WonMurderzone)
        {
            StageMarker.enabled = true;
            StartCoroutine(StageGlowing());
        }

        // The weapon watcher runs only while the gun tubes are up and the held weapon's name has
        // changed, and it reacts only to the three starter guns.
        if (TubesUp && CurrentWeapon != StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeaponName.Get())
        {
            if (StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeaponName.Get() == "StrafeShotgun" ||
                StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeaponName.Get() == "StrafeMachineGun" ||
                StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeaponName.Get() == "StrafeRailgun")
            {
                // The first starter gun picked starts the game: a 10 second opening rest, the
                // initial round and the start time.
                if (CurrentWeapon == string.Empty)
                {
                    BetweenRoundsTimer = 10;
                    StartCoroutine(RestTimer());

                    StartInitialRound();
                    TimeStarted = Time.time;
                }

                CurrentWeapon = StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeaponName.Get();

                // With the NoReload perk, the newly held gun gets 99 reserve ammo, a clip size of
                // 99 and a clip of 99.
                if (NoReload)
                {
                    StrafeMan_Controller.playerComponent.myEventHandler.AddItem.Try("Ammo", 99);
                    StrafeMan_Controller.playerComponent.myEventHandler.SetClipSize.Try(CurrentWeapon, 99);
                    StrafeMan_Controller.playerComponent.myEventHandler.SetLoadedAmmo.Try(CurrentWeapon, 99);
                }
            }
        }

        // Second stage of LowerBench: half a second after the bench base starts lowering, its two
        // door animations are reversed.
        if (BenchCloseDoors)
        {
            BenchCloseTimer -= Time.deltaTime;

            if (BenchCloseTimer <= 0)
            {
                Workbench[1].DOPlayBackwards();
                Workbench[2].DOPlayBackwards();
                BenchCloseDoors = false;
                BenchCloseTimer = 0;
            }
        }

        if (DuchessCloseDoors)
        {
            DuchessCloseTimer -= Time.deltaTime;

            if (DuchessCloseTimer <= 0)
            {
                GunDuchess[1].DOPlayBackwards();
                GunDuchess[2].DOPlayBackwards();
                DuchessCloseDoors = false;
                DuchessCloseTimer = 0;
            }
        }
    }

    public void OpenAllDoors()
    {
        // Forwarded to every connection; does nothing when the list is empty.
        for (int i = 0; i < Connections.Count; i++)
        {
            Connections[i].OpenRoom();
        }
    }

    public void CloseAllDoors()
    {
        for (int i = 0; i < Connections.Count; i++)
        {
            Connections[i].CloseRoom();
        }
    }

    /// <summary>
    /// Spends saved experience on the goals in order. Each goal met is subtracted and earns a
    /// point, and the first goal not met stops the count, so the most is 10 points. For example,
    /// with 250 experience and goals of 100 then 200: 100 is spent leaving 150, which is under 200,
    /// giving 1 point and only BenchUsable.
    /// </summary>
    private void SetUsability()
    {
        float SavedExp = save.MurderzoneEXP;
        float CurrentCount = SavedExp;
        int TotalPoints = 0;

        for (int i = 0; i < 10; i++)
        {
            if (CurrentCount >= MurderZoneMenuController.MyExpGoals[i])
            {
                CurrentCount -= MurderZoneMenuController.MyExpGoals[i];
                TotalPoints += 1;
            }
            else
            {
                break;
            }
        }

        // Unlocks are cumulative: n points set the first n flags below, in the order they appear.
        if (TotalPoints > 0) //Get bench
        {
            BenchUsable = true;
        }

        if (TotalPoints > 1) //Get XtraGun1
        {
            XtraGun1 = true;
        }

        if (TotalPoints > 2) //Get Items
        {
            Items = true;
        }

        if (TotalPoints > 3) //Get Barrels
        {
            Barrels = true;
        }

        if (TotalPoints > 4) //Get GunDuchess
        {
            GunDuchessUsable = true;
        }

        if (TotalPoints > 5) //Get XtraGun2
        {
            XtraGun2 = true;
        }

        if (TotalPoints > 6) //Get XtraItem
        {
            XtraItem = true;
        }

        if (TotalPoints > 7) //Get XtraGun3
        {
            XtraGun3 = true;
        }

        if (TotalPoints > 8) //Get BonusBoxes
        {
            BonusBoxes = true;
        }

        if (TotalPoints > 9) //Get NoReload
        {
            NoReload = true;
        }
    }

    /// <summary>
    /// Restarts the bench and Duchess animations from the beginning when those perks are unlocked.
    /// Each Duchess raise also gives the player one DuchessBlessings item.
    /// </summary>
    private void RaiseBenchAndDuchess()
    {
        if (BenchUsable)
        {
            Workbench[0].DORestart();
            Workbench[1].DORestart();
            Workbench[2].DORestart();
            BenchUp = true;
        }

        if (GunDuchessUsable)
        {
            GunDuchess[0].DORestart();
            GunDuchess[1].DORestart();
            GunDuchess[2].DORestart();
            DuchessUp = true;
            StrafeMan_Controller.playerComponent.myEventHandler.AddItem.Try("DuchessBlessings", 1);
        }
    }

    /// <summary>
    /// Runs at the end of a round. Rounds past 9 get nothing, and round 9 only gets the banner and
    /// stinger. Earlier rounds also raise the bench and Duchess, the extra gun tubes on odd rounds
    /// and the item tubes, then start a rest timer after three seconds. For example, after round 3
    /// with XtraGun1 and Items, tube 0 and the item tubes rise; after round 4 only the items do.
    /// </summary>
    public void RestUp()
    {
        if (CurrentRound > 9)
            return;

        StrafeMan_Controller.playerComponent.RoomCompleteBanner();
        var audio = Strafe_Utils.PlayAudioAt("MurderZone_RoomClearedStinger", transform.position, 1, 1, 0,
            StrafeMan_Controller.playerComponent.sounds.EnvironmentReactions);

        // A spatial blend of 0 plays the stinger as 2D sound, without distance attenuation from
        // the room's position.
        audio.spatialBlend = 0f;

        if (CurrentRound >= 9)
            return;

        RaiseBenchAndDuchess();

        // Hides every PrimaryGunNodes object; nothing in this class activates them again.
        for (int i = 0; i < PrimaryGunNodes.Length; i++)
        {
            PrimaryGunNodes[i].SetActive(false);
        }

        if (CurrentRound % 2 == 1)
        {
            if (XtraGun1)
                RaiseGunTubes(0);

            if (XtraGun2)
                RaiseGunTubes(1);

            if (XtraGun3)
                RaiseGunTubes(2);
        }

        if (Items)
        {
            RaiseItemTubes();
        }

        StartCoroutine(RestTimer(3));
    }

    /// <summary>
    /// Counts BetweenRoundsTimer seconds after an optional delay, and ends early if TimerRunning is
    /// cleared, hiding the UI timer in that case. Afterwards it re-enables enemy spawning, sets the
    /// next rest to 30 seconds, disables the gun colliders and lowers whatever is raised.
    /// </summary>
    private IEnumerator RestTimer(float delay = 0)
    {
        yield return new WaitForSeconds(delay);
        TimerRunning = true;
        var tempTimer = 0f;
        StrafeMan_Controller.playerComponent.MurderzoneUIElements.ShowTimer(BetweenRoundsTimer);

        while (TimerRunning && tempTimer < BetweenRoundsTimer)
        {
            yield return new WaitForFixedUpdate();
            tempTimer += Time.deltaTime;
        }

        if (!TimerRunning)
        {
            StrafeMan_Controller.playerComponent.MurderzoneUIElements.DisableTimer();
        }

        TimerRunning = false;
        AbleToSpawnEnemies = true;
        BetweenRoundsTimer = 30;

        for (int i = 0; i < GunColliders.Length; i++)
        {
            GunColliders[i].enabled = false;
        }

        // One-time setup after the opening rest. It teleports the player and sets the primary
        // weapon from the inventory, checking the shotgun, then the machine gun, then the railgun.
        // If none is held, PrimaryWeapon keeps its previous value.
        if (!GameStarted)
        {
            StrafeMan_Controller.playerComponent.OnTeleport();

            if (StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send("StrafeShotgun") >= 1)
            {
                StrafeMan_Controller.playerComponent.PrimaryWeapon = StrafeMan_Controller.primaryGun.Shotgun;
            }
            else if (StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send("StrafeMachineGun") >= 1)
            {
                StrafeMan_Controller.playerComponent.PrimaryWeapon = StrafeMan_Controller.primaryGun.Machinegun;
            }
            else if (StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send("StrafeRailgun") >= 1)
            {
                StrafeMan_Controller.playerComponent.PrimaryWeapon = StrafeMan_Controller.primaryGun.Railgun;
            }

            StrafeMan_Controller.playerComponent.UpgradeWeaponType = StrafeMan_Controller.playerComponent
                .GetComponentInChildren<UpgradeWeaponTypes>();

            GameStarted = true;
        }

        // Each lower call is guarded by its own flag, so parts that were not raised this rest are
        // not reversed.
        if (TubesUp)
            LowerGunTubes();

        if (ItemsUp)
            LowerItemTubes();

        if (BenchUp)
            LowerBench();

        if (DuchessUp)
            LowerDuchess();
    }

    /// <summary>
    /// Disables the gun pickups at once so nothing can be taken while the tubes sink, then destroys
    /// the pedestals three seconds later through vp_Timer.
    /// </summary>
    public void LowerGunTubes()
    {
        for (int i = 0; i < GunNodes.Length; i++)
        {
            if (GunNodes[i].transform.childCount > 0)
            {
                var gunPedestal = GunNodes[i].transform.GetChild(0);

                if (gunPedestal != null)
                {
                    var pickUp = gunPedestal.GetComponentInChildren<gunPickUp>();
                    pickUp.enabled = false;
                }
            }
        }

        vp_Timer.In(3, () =>
        {
            for (int i = 0; i < GunNodes.Length; i++)
            {
                if (GunNodes[i].transform.childCount > 0)
                {
                    var gunPedestal = GunNodes[i].transform.GetChild(0);

                    if (gunPedestal != null)
                    {
                        Destroy(gunPedestal.gameObject);
                    }
                }
            }
        });

        for (int i = 0; i < GunTubes.Length; i++)
        {
            // TubesUp is true whenever this runs from RestTimer, so every tube is reversed then;
            // the perk checks only matter when it is called with TubesUp false.
            if (TubesUp || (i == 0 && XtraGun1) || (i == 1 && XtraGun2) || (i == 2 && XtraGun3))
            {
                GunTubes[i].DOPlayBackwards();
            }
        }

        // Clearing TubesUp also turns off Update's weapon watcher.
        TubesUp = false;
    }

    /// <summary>
    /// A value of -1 raises every tube and fills every unlocked gun node.
    /// </summary>
    public void RaiseGunTubes(int b = -1)
    {
        // Locked extra slots are skipped inside SpawnGuns, but with -1 every tube animation is
        // still restarted below.
        if (b == -1)
        {
            for (int i = 0; i < GunNodes.Length; i++)
                SpawnGuns(i);
        }
        else
        {
            SpawnGuns(b);
        }

        for (int i = 0; i < GunTubes.Length; i++)
        {
            if (b == -1 || b == i)
                GunTubes[i].DORestart();
        }

        // Reactivates Update's weapon watcher, so switching to a starter gun during the rest
        // updates CurrentWeapon and reapplies NoReload.
        TubesUp = true;
    }

    /// <summary>
    /// Same two-step removal as LowerGunTubes: pickup and description are disabled now, and the
    /// pedestals are destroyed three seconds later.
    /// </summary>
    public void LowerItemTubes()
    {
        for (int i = 0; i < ItemNodes.Length; i++)
        {
            if (ItemNodes[i].transform.childCount > 0)
            {
                var itemPedestal = ItemNodes[i].transform.GetChild(0);

                if (itemPedestal != null)
                {
                    var item = itemPedestal.GetComponentInChildren<InventoryItem>();
                    item.canPickup = false;
                    item.allowDescription = false;
                }
            }
        }

        vp_Timer.In(3, () =>
        {
            for (int i = 0; i < ItemNodes.Length; i++)
            {
                if (ItemNodes[i].transform.childCount > 0)
                {
                    var itemPedestal = ItemNodes[i].transform.GetChild(0);

                    if (itemPedestal != null)
                    {
                        Destroy(itemPedestal.gameObject);
                    }
                }
            }
        });

        for (int i = 0; i < ItemTubes.Length; i++)
        {
            ItemTubes[i].DOPlayBackwards();
        }

        ItemsUp = false;
    }

    public void StartStageGlow()
    {
        if (!GlowStage)
            StartCoroutine(StageGlowing());
    }

    /// <summary>
    /// Spawns a fresh set of items, raises every item tube and resets the pickup count. The items
    /// stay locked until AllowItemPickup is called.
    /// </summary>
    public void RaiseItemTubes()
    {
        myItems = new List<InventoryItem>();
        SpawnItems();

        for (int i = 0; i < ItemTubes.Length; i++)
        {
            ItemTubes[i].DORestart();
        }

        ItemsUp = true;
        ItemsPickedUp = 0;
    }

    /// <summary>
    /// Reverses only the base now; Update closes the doors once BenchCloseTimer's half second runs
    /// out.
    /// </summary>
    private void LowerBench()
    {
        Workbench[0].DOPlayBackwards();
        BenchCloseDoors = true;
        BenchUp = false;
        BenchCloseTimer = 0.5f;
    }

    private void LowerDuchess()
    {
        GunDuchess[0].DOPlayBackwards();
        DuchessCloseDoors = true;
        DuchessUp = false;
        DuchessCloseTimer = 0.5f;
    }

    /// <summary>
    /// Fills each item node with a different random item drawn without replacement. Candidates are
    /// store items that are allowed in the Murderzone, not yet owned, not box-only and not
    /// teleporter parts. If the pool runs out, later nodes stay empty; for example, three nodes and
    /// two candidates fill two nodes.
    /// </summary>
    private void SpawnItems()
    {
        // Refreshes alreadyOwned on the store items before the filter below reads it.
        StrafeMan_Controller.itemPool.CheckAllOwned();
        var spawnable = new List<ItemsPool.StoreItems>();

        foreach (var item in StrafeMan_Controller.itemPool.storeItems)
        {
            if (item.CanSpawnInMurderzone && !item.alreadyOwned && !item.OnlySpawnsInBoxes &&
                item.teleporterPart == 0)
            {
                spawnable.Add(item);
            }
        }

        for (int i = 0; i < ItemNodes.Length; i++)
        {
            if (spawnable.Count <= 0)
                break;

            var spawnPosition = ItemNodes[i].transform.position;
            var selectedItem = SeededRandom.GetSeededRandom(spawnable, Random.value);
            var item1 = Instantiate(selectedItem.obj, spawnPosition, Quaternion.identity) as GameObject;

            // An unset scale offset of 0 is treated as 1, so the item is not scaled to nothing.
            if (selectedItem.MurderzoneScaleOffset == 0)
            {
                selectedItem.MurderzoneScaleOffset = 1f;
            }

            item1.transform.parent = ItemNodes[i].transform;
            item1.transform.localScale = Vector3.one * selectedItem.MurderzoneScaleOffset;
            item1.transform.localPosition = selectedItem.MurderzonePositionalOffset;
            item1.transform.localRotation = Quaternion.Euler(selectedItem.MurderzoneRotationalOffset);

            var inventoryItem = item1.GetComponentInChildren<InventoryItem>();
            myItems.Add(inventoryItem);

            inventoryItem.usingIcarusRail = false;
            inventoryItem.pickUpRadius = 1.25f;

            // Each spawned item reports its pickup to ItemPickedUp, which decides when the tubes
            // close.
            inventoryItem.OnPickedUp += ItemPickedUp;

            var floatAndSpin = item1.AddComponent<FloatAndSpin>();
            floatAndSpin.rotationSpeed = 0.00f;
            floatAndSpin.zRotation = 0;
            floatAndSpin.floatingSpeed = 0.3f;
            floatAndSpin.floatingVariance = 0.35f;
            floatAndSpin.UseLocal = true;

            spawnable.Remove(selectedItem);
        }

        // New items start locked, and AllowItemPickup is what unlocks them.
        for (int i = 0; i < myItems.Count; i++)
        {
            if (myItems[i] != null)
            {
                myItems[i].canPickup = false;
                myItems[i].allowDescription = false;
            }
        }
    }

    public void AllowItemPickup()
    {
        for (int i = 0; i < myItems.Count; i++)
        {
            if (myItems[i] != null)
            {
                myItems[i].canPickup = true;
                myItems[i].allowDescription = true;
            }
        }
    }

    public void ItemPickedUp()
    {
        ItemsPickedUp++;

        if (ItemsPickedUp > 1 || !XtraItem)
        {
            // Locks every remaining item and then lowers the tubes, which destroys the leftover
            // items three seconds later.
            for (int i = 0; i < myItems.Count; i++)
            {
                if (myItems[i] != null)
                {
                    myItems[i].canPickup = false;
                    myItems[i].allowDescription = false;
                }
            }

            LowerItemTubes();
            ItemsUp = false;
        }
    }

    public void SpawnGuns(int i)
    {
        // Slots 0, 1 and 2 need XtraGun1, XtraGun2 and XtraGun3; any higher slot always spawns.
        if ((i == 0 && !XtraGun1) || (i == 1 && !XtraGun2) || (i == 2 && !XtraGun3))
        {
            return;
        }

        var choices = SpawnableGuns.ToList();
        GunNodes[i].SetActive(true);

        if (GunNodes[i].transform.childCount > 0)
        {
            Destroy(GunNodes[i].transform.GetChild(0).gameObject);
        }

        // A gun that duplicates the player's primary weapon, or the homing shotgun while the saved
        // zone is 0, is removed from the choices, and a second draw is taken from the rest.
        var choice = SeededRandom.GetSeededRandom(choices, Random.value);

        if (choice.name == "Machinegun (Murderzone)" &&
            StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.Machinegun)
        {
            choices.Remove(choice);
        }
        else if (choice.name == "Railgun (Murderzone)" &&
                 StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.Railgun)
        {
            choices.Remove(choice);
        }
        else if (choice.name == "Shotgun (Murderzone)" &&
                 StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.Shotgun)
        {
            choices.Remove(choice);
        }
        else if (choice.name == "Homing Shotgun (Murderzone)" && MurderZoneMenuController.SavedCurrentZone == 0)
        {
            choices.Remove(choice);
        }

        // The choice is redrawn only when the first draw was removed above.
        if (!choices.Contains(choice))
        {
            choice = SeededRandom.GetSeededRandom(choices, Random.value);
        }

        var itemToSpawn = choice;

        var gun = Instantiate(itemToSpawn, GunNodes[i].transform.position, Quaternion.identity) as GameObject;
        gun.transform.SetParent(GunNodes[i].transform);

        // Looks up a pose by prefab name. A gun without an entry gets a zero offset, a fixed
        // 90/90/180 rotation and the prefab's own scale.
        int positionIndex = -1;

        for (int j = 0; j < GunPlacements.Length; j++)
        {
            if (GunPlacements[j].Name == itemToSpawn.name)
            {
                positionIndex = j;
                break;
            }
        }

        if (positionIndex != -1)
        {
            gun.transform.localPosition = GunPlacements[positionIndex].Position;
            gun.transform.localRotation = Quaternion.Euler(GunPlacements[positionIndex].Rotation);
            gun.transform.localScale = GunPlacements[positionIndex].Scale;
        }
        else
        {
            gun.transform.localPosition = Vector3.zero;
            gun.transform.localRotation = Quaternion.Euler(90, 90, 180);
            gun.transform.localScale = itemToSpawn.transform.localScale;
        }

        choices.Remove(choice);
    }
}
