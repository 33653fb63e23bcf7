/*
 * Builds and tears down procedurally generated levels for a run. The level number picks a zone,
 * BuildStepOrder turns that zone into an ordered list of GenerationTask steps, and Update runs
 * those steps a few milliseconds per frame until FinishLevel settles culling, tubes and per-level
 * settings and fires DoneGenerating. Unloading is paced the same way: Update steps an enumerator
 * that destroys the old level's nodes and every root object not on the static WhiteList, then
 * unloads empty scenes. Most run state is static (level number, mod set, seeded Random,
 * whitelist). Seeding in SetUpSeed has to come before BuildStepOrder, which reseeds Random from
 * UsedSeed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Pathfinding;
using SharpNeat.Utility;
using Debug = UnityEngine.Debug;
using Stopwatch = System.Diagnostics.Stopwatch;
/// <summary>
/// Only one instance is meant to exist. OnEnable registers the first one in TheLevelGenManager and
/// logs an error for any later one. The static fields outlive the instance, and OnEnable resets
/// part of them at the start of each run.
/// </summary>
public class LevelGenManager : MonoBehaviour
{
    #region Statics

    public delegate void ManagerDelegate();
    public const float Gameversion = 1.4f;
    /// <summary>
    /// Set only by the first OnEnable. The static step-subscription helpers, the step lists'
    /// FinishLevel entries and the quick-restart hooks all go through this reference, not through
    /// whichever instance is calling.
    /// </summary>
    public static LevelGenManager TheLevelGenManager = null;
    public static bool NeedsToReloadMainGame = false;
    public static bool WonWeltelix = false;
    /// <summary>
    /// Zero makes BuildStepOrder run the full speed-zone generation and save the room data. Any
    /// other value rebuilds the level from that saved data instead.
    /// </summary>
    public static int SpeedZoneRun = 0;
    /// <summary>
    /// When not -1, OnEnable starts the run at this level instead of StartLevel.
    /// </summary>
    public static int forcedLevel = -1;
    public static bool DemoBuild = false;
    public static bool AllowDos = true;
    protected static bool _lowPerf = false;
    /// <summary>
    /// Shared seeded generator. SetUpSeed creates it from the chosen seed, and BuildStepOrder
    /// creates it again from UsedSeed before every level, so for one seed each level's generation
    /// starts from the same random state.
    /// </summary>
    public static FastRandom Random;
    // Generation passes made for the current level; generators start over every fifth one.
    public int AttemptsAtCurrentGeneration;
    public Difficulty DifficultyOfGenerator = Difficulty.Normal;
    // The room the key-card generators grow their first stage from (null: any placed room).
    public LevelGridLayout gridLyout = new LevelGridLayout();
    // Where the player starts: "FREE_SPAWN" at the named room, else the default spawn.
    public string playerStart = string.Empty;
    public string playerStartNode = string.Empty;

    public class LevelGridLayout
    {
        public LevelNode1 TopNode;
    }

    // A pick from the seeded level random, so the same seed picks the same item.
    public static T PickRandomFromList<T>(List<T> list)
    {
        // The index is drawn from [0, Count), so the list must hold at least one item. An empty
        // list has no valid index at all.
        return list[Random.Next(0, list.Count)];
    }
    

    /// <summary>
    /// Bullet time per level, read by FinishLevel at index CurrentLevel - 1 for levels 1 to 13.
    /// Level 1 gets 120, level 5 gets 80, and levels 10 to 13 all get 30.
    /// </summary>
    public int[] BulletTimeLengths = { 120, 110, 100, 90, 80, 70, 60, 50, 40, 30, 30, 30, 30 };

    /// <summary>
    /// Text form of the seed. SetUpSeed uses a whole number as it is, hashes any other non-empty
    /// text, and falls back to a time-based seed when the text is empty.
    /// </summary>
    public string Seed = string.Empty;
    /// <summary>
    /// Measures the per-frame work budget for both the unload enumerator and the generation steps
    /// in Update. It is reset and restarted before each budgeted loop.
    /// </summary>
    protected Stopwatch Timer = new Stopwatch();
    public int StartLevel = 1;
    /// <summary>
    /// Loading-bars object created by Internal_UnloadLevel and whitelisted so the sweep keeps it.
    /// FinishLevel takes it off the whitelist and then destroys it or hides part of it.
    /// </summary>
    protected GameObject unloadingIcon; 
    #region Events

    //Subscription
    public ManagerDelegate StartGenerating;
    /// <summary>
    /// FinishLevel calls each subscriber separately inside its own try block. One-shot handlers
    /// such as FinishQuickRestart and FinishQuickSaveLoad remove themselves when they run.
    /// </summary>
    public ManagerDelegate DoneGenerating;
    /// <summary>
    /// Invoked by both UnloadLevel and UnloadLevelForTeleport before their enumerator takes its
    /// first step.
    /// </summary>
    public ManagerDelegate OnStartUnload;
    /// <summary>
    /// The per-level arrays from here on are indexed by CurrentLevel - 1, so they need an entry for
    /// every level whose step list refers to them. ZoneGunGenerators is the exception: it is
    /// indexed by the zone's enum value.
    /// </summary>
    public AstarPath[] PathFinding;
    public LevelGeoGenerator[] GeoGenerator;
    public LevelNavGenerator[] NavGenerator;
    public LevelEnemySpawning[] EnemySpawner;
    public LevelMonsterClosetSpawner[] MonsterClosetGenerator;
    public LevelEarlySpawner[] EarlySpawnablesForPathing;
    public ExperimentalGunGenerator[] ZoneGunGenerators;
    public LevelBloodMapGenerator BloodGenerator;
    public ReGeneratorController RegenController;
    #endregion

    #region LocalGameObjectVariables
    public UnityEngine.Audio.AudioMixerSnapshot mixReset;
    #endregion


    public enum RunMod
    {
        BigHead,
        SmallEnemies,
        LowGrav,
        HyperDrive,
        AnyWeaponAnyZone,
        AllPrimariesNothingElse,
        EnemiesUpCloseOnly,
        InstaGib,
        EndlessRunner,
        Copter,
        RocketArena,
        IAmJoby,
        Vampire,
        ScrambledEnemies,
        GunGame,
        ToughAndRich,
        QuarterBack,
        Condensed,
        ExtraGib,
        HardCore,
        StandardFPS,
        SuperUserHot,
        TakeTurns,
        PunchOut,
        RPG,
        Seed,
        LockAndLoad,
        ShortGame,
    }

    /// <summary>
    /// Each zone's numeric value indexes ZoneGameObjects and ZoneGunGenerators, so reordering these
    /// members shifts those lookups.
    /// </summary>
    public enum eCurrentZone
    {
        Icarus,
        Canyon,
        Cave,
        Complex,
        SpeedZone,
        Murderzone,
        Pete,
    }

    public delegate IEnumerator ExternalTask();

    #endregion

    #region Instance Variables

    /// <summary>
    /// The integer seed actually in effect. SetUpSeed or SetSeed writes it, and BuildStepOrder
    /// reads it to reseed Random.
    /// </summary>
    protected int UsedSeed;
    [HideInInspector]
    public int intSeed;

    /// <summary>
    /// Step list for the level being built. Each BuildStepOrder call replaces it, and currentStep
    /// indexes into it.
    /// </summary>
    protected GenerationTask[] LevelGenSteps;
    protected int currentStep = 0;
    /// <summary>
    /// OnEnable and ResetGravity restore this value. SetMod scales from whatever Physics.gravity
    /// holds when it runs, and OnEnable has set that to this value.
    /// </summary>
    readonly public Vector3 RegularGravity = Vector3.up * -9.81f;
    /// <summary>
    /// Gravity as it stands after SetMod's changes, stored so ReApplyGravity can bring it back when
    /// the player returns from a secret.
    /// </summary>
    public Vector3 CurrentModifiedGravity { get; protected set; }

    protected bool _GeneratingLevel;
    protected bool unloading = false;
    protected IEnumerator UnloadingEnumer;
    /// <summary>
    /// Set by WaitFrame. Update's budgeted loops check it before every step; when it is set they
    /// clear it and stop work for that frame.
    /// </summary>
    protected bool _WaitFrame;

    #endregion
    /// <summary>
    /// Any root object whose position lies inside these bounds survives both unload sweeps.
    /// OnEnable resets it to a new, empty Bounds.
    /// </summary>
    public static Bounds ForceStayWhenUnloadingBounds = new Bounds();

    protected vp_Timer GamesVPTimer;
    public GameObject[] ZoneGameObjects;
    /// <summary>
    /// Room-usage history for the whole run. RecordLevelUseID and RecordLevelUsedByName fill it,
    /// and AdjustValidNodes reads it to favour rooms that have been used less.
    /// </summary>
    public List<LevelUse> LevelsUsed;
    /// <summary>
    /// Copy of LevelsUsed taken in BuildStepOrder, before the new level's rooms are recorded.
    /// </summary>
    public List<LevelUse> BackUpOfLevelsUsedForMidSave;
    /// <summary>
    /// Unscaled seconds without a key press, counted only in demo builds. Once it passes 60, Update
    /// loads scene 0.
    /// </summary>
    protected float InactiveTimer;

    #region Properties
    
    /// <summary>
    /// Start clears it. While it is true, Easy reads false, and FinishLevel and StartLevelTimer
    /// skip the save tube and the mid save.
    /// </summary>
    public static bool isStrafeZone = false;
    public bool isWhiteListed(GameObject go)
    {
        return WhiteList.Contains(go);
    }

    public int WhiteListSize { get { return WhiteList.Count; } }

    public static bool lowPerf
    {
        get
        {
            return _lowPerf;
        }
        set
        {
            _lowPerf = value;
        }
    }

    protected static bool _Easy = false;
    /// <summary>
    /// Reads false from level 14 upward and inside a strafe zone, whatever was stored. Below that
    /// it returns the stored flag.
    /// </summary>
    public static bool Easy
    {
        get
        {
            if (CurrentLevel >= 14)
                return false;
            
            if (isStrafeZone)
                return false;

            return _Easy;
        }
        set
        {
            _Easy = value;
        }
    }

    /// <summary>
    /// If this is set when OnEnable runs, the mod set and audio volume are kept. Start then
    /// rebuilds the seed under the Seed mod, re-arms the weapon, and hooks FinishQuickRestart onto
    /// DoneGenerating.
    /// </summary>
    public static bool QuickRestart = false;
    /// <summary>
    /// Gun handed back by setWeaponOnQuickRestart and setWeaponOnQuickSaveLoad. Any value other
    /// than the three guns leaves the player on fists.
    /// </summary>
    public static StrafeMan_Controller.primaryGun QuickWeapon = StrafeMan_Controller.primaryGun.UnChoosen;
    /// <summary>
    /// Enemies grouped by their exact runtime type. BuildStepOrder replaces it with an empty
    /// dictionary for every level.
    /// </summary>
    public static Dictionary<System.Type, List<Enemy_Controller>> enemyDict = new Dictionary<System.Type, List<Enemy_Controller>>();
    /// <summary>
    /// Milliseconds of generation or unload work that Update allows per frame. Internal_UnloadLevel
    /// lowers it to 1 while it runs and puts the old value back at the end.
    /// </summary>
    public static int GenerationStepLength = 5;
    public static bool DebugUnloading = false;

    /// <summary>
    /// GetType gives the exact runtime class, so a subclass gets its own list rather than joining
    /// its base type's list. The list for a type is created the first time that type is added, and
    /// adding the same enemy twice stores it twice.
    /// </summary>
    public static void AddEnemyToArray(Enemy_Controller type)
    {
        System.Type et = type.GetType();
        if (!enemyDict.ContainsKey(et))
        {
            enemyDict.Add(et, new List<Enemy_Controller>());
        }
        enemyDict[et].Add(type);
    }

    /// <summary>
    /// Only stores UsedSeed. Random keeps its current state until BuildStepOrder reseeds it from
    /// this value.
    /// </summary>
    public void SetSeed(int seed)
    {
        UsedSeed = seed;
    }

    /// <summary>
    /// One flag per zone achievement checked in CurrentZone. Each flag stops its unlock call from
    /// repeating while the process runs.
    /// </summary>
    public static bool[] tryUnlock = new bool[4];
    public static string lastSeed = "00000000"; 
    /// <summary>
    /// The active run modifiers. OnEnable resets them unless a quick restart or a quick-save load
    /// is under way, and SetUpSeed replaces them with a command-line mod whose modset is not zero.
    /// </summary>
    public static ModSet CurrentMod = new ModSet();

    /// <summary>
    /// Applies the active mod to physics, the inventory, the camera and the player model. The
    /// inventory changes go through the player's event handler, so the player object must already
    /// exist.
    /// </summary>
    public void SetMod()
    {
        vp_FPPlayerEventHandler eh = StrafeMan_Controller.playerComponent.myEventHandler;

        #region Mod Application
        // Starting from (0, -9.81, 0), scaling by 0.8 gives y = -7.848, and then x is set to 25.
        // The player is pushed along x while falling more slowly.
        if (CurrentMod == RunMod.HyperDrive)
        {
            Physics.gravity *= .8f;
            Physics.gravity = new Vector3(25f, Physics.gravity.y, Physics.gravity.z);
        }

        // Halves every axis, so -9.81 on y becomes -4.905.
        if (CurrentMod == RunMod.LowGrav)
        {
            Physics.gravity = Physics.gravity / 2;
        }

        // Stored after both gravity mods so that returning from a secret restores the modded value
        // rather than the regular one.
        CurrentModifiedGravity = Physics.gravity;

        // Entering a secret sets normal gravity, and returning sets CurrentModifiedGravity again.
        // The handlers are added each time SetMod runs with one of these mods.
        if (CurrentMod == RunMod.HyperDrive || CurrentMod == RunMod.LowGrav)
        {
            StrafeMan_Controller.OriginalStrafeman.PlayerReturningFromSecret += ReApplyGravity;
            StrafeMan_Controller.OriginalStrafeman.PlayerEnteringSecret += ResetGravity;
        }

        // Strips the three guns and the fists, then gives, equips and loads BugPickUp with
        // int.MaxValue of each. PrimaryWeapon is set to Railgun.
        if (CurrentMod == RunMod.QuarterBack)
        {
            StrafeMan_Controller.playerComponent.PrimaryWeapon = StrafeMan_Controller.primaryGun.Railgun;
            eh.RemoveItem.Try(new object[] { "StrafeMachineGun", 1 });
            eh.RemoveItem.Try(new object[] { "StrafeRailgun", 1 });
            eh.RemoveItem.Try(new object[] { "StrafeShotgun", 1 });
            eh.RemoveItem.Try(new object[] { "MeleeFists", 1 });
            eh.AddItem.Try(new object[] { "BugPickUp", int.MaxValue });
            eh.SetWeaponByName.Try("BugPickUp");
            eh.SetLoadedAmmo.Try(new object[] { "BugPickUp", int.MaxValue });
        }

        if (CurrentMod == RunMod.RPG)
        {
            StrafeMan_Controller.playerComponent.SetRPGStats();
        }

        // Adds and equips the bazooka before removing the other weapons, and sets PrimaryWeapon to
        // UnChoosen.
        if (CurrentMod == RunMod.RocketArena)
        {
            StrafeMan_Controller.playerComponent.PrimaryWeapon = StrafeMan_Controller.primaryGun.UnChoosen;
            eh.AddItem.Try(new object[] { "StrafeBazooka", 1 });
            eh.SetWeaponByName.Try("StrafeBazooka");
            eh.RemoveItem.Try(new object[] { "StrafeMachineGun", 1 });
            eh.RemoveItem.Try(new object[] { "StrafeRailgun", 1 });
            eh.RemoveItem.Try(new object[] { "StrafeShotgun", 1 });
            eh.RemoveItem.Try(new object[] { "MeleeFists", 1 });
        }

        // Turning off the flash's FadeOut leaves a fixed translucent red overlay (alpha 0.3). The
        // wipe camera is enabled, and the fists become the only weapon.
        if (CurrentMod == RunMod.PunchOut)
        {
            StrafeMan_Controller.playerComponent.PrimaryWeapon = StrafeMan_Controller.primaryGun.Fists;
            StrafeMan_Controller.playerComponent.superhotText.whiteFlash.color = new Color(1, .1f, .1f, .3f);
            StrafeMan_Controller.playerComponent.superhotText.whiteFlash.GetComponent<FadeOut>().enabled = false;
            StrafeMan_Controller.playerComponent.superhotText.whiteFlash.enabled = true;
            StrafeMan_Controller.playerComponent.DoomWipeCam.enabled = true;
            eh.AddItem.Try(new object[] { "MeleeFists", 1 });
            eh.SetWeaponByName.Try("MeleeFists");
            eh.RemoveItem.Try(new object[] { "StrafeMachineGun", 1 });
            eh.RemoveItem.Try(new object[] { "StrafeRailgun", 1 });
            eh.RemoveItem.Try(new object[] { "StrafeShotgun", 1 });
        }

        // Adds all three guns and the fists without removing anything.
        if (CurrentMod == RunMod.AllPrimariesNothingElse)
        {
            eh.AddItem.Try(new object[] { "StrafeMachineGun", 1 });
            eh.AddItem.Try(new object[] { "StrafeRailgun", 1 });
            eh.AddItem.Try(new object[] { "StrafeShotgun", 1 });
            eh.AddItem.Try(new object[] { "MeleeFists", 1 });
        }

        // Layers 14 and 15 get a cull distance of 6, so the camera draws objects on them only
        // within 6 units. Assigning the array back is what applies it, and Update repeats the same
        // change every frame.
        if (CurrentMod == RunMod.EnemiesUpCloseOnly)
        {
            float[] layerDistances = StrafeMan_Controller.playerComponent.myCameraComponent.layerCullDistances;
            for (int i = 0; i < layerDistances.Length; ++i)
            {
                if (i == 14 || i == 15)
                {
                    layerDistances[i] = 6;
                }
            }
            StrafeMan_Controller.playerComponent.myCameraComponent.layerCullDistances = layerDistances;
        }

        // Scales the player to 0.6 and loads the JobyHands texture onto skinned meshes whose
        // shared material is named "hands". Null renderers and renderers without a shared material
        // are skipped.
        if (CurrentMod == RunMod.IAmJoby)
        {
            //Scale player way down
            StrafeMan_Controller.playerComponent.gameObject.transform.localScale = Vector3.one * .6f;
            //Get all skinned meshes as rather than the renderers (we don't want to cast the skinned meshes to mesh renderers!)
            SkinnedMeshRenderer[] renderers = StrafeMan_Controller.playerComponent.GetComponentsInChildren<SkinnedMeshRenderer>(true);

            foreach (SkinnedMeshRenderer r in renderers)
            {
                if (r == null)
                    continue;
                if (r.sharedMaterial == null)
                    continue;
                if (r.sharedMaterial.name == "hands")
                {
                    r.material.mainTexture = Resources.Load("JobyHands") as Texture;
                }
            }
        }

        // Needs a TempHealthAnimator in the scene; FindObjectOfType returns the first one it
        // finds.
        if (CurrentMod == RunMod.Vampire)
        {
            FindObjectOfType<TempHealthAnimator>().StartVamp();
        }
        #endregion
    }
    public static string[] textDecals = { "door_sign_to_teleporter", "door_sign_to_weapons", "fragile_decal", "poster_beshot", "poster_justchill", "poster_justchill_small", "poster_prosecuted", "poster_staycalm", "poster_staycalm_small", "poster_staycalm_var", "sign_caution_slippery", "sign_warning_rad" };
    public static string[] textWithArrows = { "sign_exit_left", "sign_exit_right" };

    #endregion

    #region Static Variables

    /// <summary>
    /// 1-based level number for the run. The zone, zoneLevel and every per-level array lookup are
    /// derived from it.
    /// </summary>
    public static int CurrentLevel = 1;

    //save variables
    public static bool LoadQuickSave = false;

    /// <summary>
    /// Objects the unload sweeps never destroy. OnEnable creates a new set, which drops anything
    /// added during an earlier run.
    /// </summary>
    protected static HashSet<GameObject> WhiteList = new HashSet<GameObject>();
    /// <summary>
    /// Lengths of finished levels in unscaled seconds, appended by StopLevelTimer and summed by
    /// TotalPlayTime.
    /// </summary>
    public static List<float> LevelLength = new List<float>();
    /// <summary>
    /// OnEnable resets it to true. While it is true, Internal_UnloadLevel strips the node and
    /// sector components from the old end room.
    /// </summary>
    public static bool DestroyPreviousLevelEndComponent = true;

    #endregion

    public int loops;
    public bool isGenerating { get { return GeneratingLevel; } }
    public static bool _SpeedZone = false;

    /// <summary>
    /// Zone that the player is in
    /// </summary>
    public static eCurrentZone CurrentZone
    {
        // Maps the level to a zone: 1–3 Icarus, 4–6 Canyon, 7–9 Cave, 10–13 Complex, 14–17
        // SpeedZone, 18–25 Murderzone, 26 and up Pete. Reading it has side effects, covered below.
        get
        {
            // Each zone achievement fires on the first read made while the level is 4, 7, 10 or
            // 13. The matching tryUnlock flag stops it from firing again.
            if (CurrentLevel == 4 && !tryUnlock[0])
            {
                AchievementManager.UnlockAchievement(AchievementManager.AchievementId.WALKIN_ON_THE_SUN);
                tryUnlock[0] = true;
            }

            if (CurrentLevel == 7 && !tryUnlock[1])
            {
                AchievementManager.UnlockAchievement(AchievementManager.AchievementId.CANT_GET_ENOUGH_OF_YOU_BABY);
                tryUnlock[1] = true;
            }

            if (CurrentLevel == 10 && !tryUnlock[2])
            {
                AchievementManager.UnlockAchievement(AchievementManager.AchievementId.HOME);
                tryUnlock[2] = true;
            }
            if (CurrentLevel == 13 && !tryUnlock[3])
            {
                AchievementManager.UnlockAchievement(AchievementManager.AchievementId.WHY_CANT_WE_BE_FRIENDS);
                tryUnlock[3] = true;
            }
            if (CurrentLevel <= 3)
            {
                return eCurrentZone.Icarus;
            }

            if (CurrentLevel >= 4 && CurrentLevel < 7)
            {
                return eCurrentZone.Canyon;
            }

            if (CurrentLevel > 6 && CurrentLevel < 10)
            {
                // In a demo build, reading the zone on levels 7 to 9 loads scene 0 from inside
                // this getter.
                if (DemoBuild)
                    Application.LoadLevel(0);
                return eCurrentZone.Cave;
            }

            if (CurrentLevel >= 14 && CurrentLevel <= 17)
            {
                return eCurrentZone.SpeedZone;
            }

            if (CurrentLevel >= 18 && CurrentLevel < 26)
            {
                return eCurrentZone.Murderzone;
            }

            if (CurrentLevel >= 26)
            {
                return eCurrentZone.Pete;
            }

            // Only levels 10 to 13 reach this line, since every other level is matched above; for
            // example, level 12 gives Complex.
            return eCurrentZone.Complex;
        }
    }

    /// <summary>
    /// 1,2 or 3
    /// </summary>
    public static int zoneLevel
    {
        // Gives the position inside a three-level block. Level 5 gives (4 % 3) + 1 = 2, level 13
        // gives 1, and level 14 gives 2.
        get
        {
            return ((CurrentLevel - 1) % 3) + 1;
        }
    }



    /// <summary>
    /// The seed that is being used
    /// </summary>
    public int InUseSeed { get { return UsedSeed; } }

    /// <summary>
    /// Only valid after BuildStepOrder has filled LevelGenSteps. Together with GetCurrentStep it
    /// shows how far generation has got.
    /// </summary>
    public int GetTotalSteps { get { return LevelGenSteps.Length; } }
    public int GetCurrentStep { get { return currentStep; } }

    protected bool GeneratingLevel
    {
        get { return _GeneratingLevel; }
        set { _GeneratingLevel = value; }
    }

    public bool isUnloading { get { return unloading; } }

    protected int _SecretsInThisLevel;

    public int SecretsInThisLevel
    {
        get { return _SecretsInThisLevel; }
        // Negative values clamp to 0, so setting -2 stores 0.
        set
        {
            if (value < 0)
            {
                _SecretsInThisLevel = 0;
            }
            else
            {
                _SecretsInThisLevel = value;
            }
        }
    }

    /// <summary>
    /// Both properties index by CurrentLevel - 1, so level 1 reads element 0.
    /// </summary>
    public LevelGeoGenerator CurrentGeoGenerator { get { return GeoGenerator[CurrentLevel - 1]; } }
    public LevelEnemySpawning CurrentEnemyGenerator { get { return EnemySpawner[CurrentLevel - 1]; } }

    protected float _Time = -1f;
    /// <summary>
    /// -1 marks a stopped timer. StartLevelTimer sets 0 and StopLevelTimer sets -1 again.
    /// </summary>
    public bool TimerStarted { get { return (_Time != -1f); } }

    /// <summary>
    /// Destroyed by BuildStepOrder on a zone's second or third level, and by FinishLevel after
    /// level 1. Murderzone, SpeedZone and Pete keep it in both places.
    /// </summary>
    public GameObject Hub;
    public int SecretsFoundThisLevel = 0;
    protected static bool _AllowGlitchMerchantThisLevel = true;
    public static bool AllowGlitchMerchantThisLevel
    {
        get
        {
            // Murderzone forbids the glitch merchant whatever value was stored.
            if (CurrentZone == eCurrentZone.Murderzone)
                return false;
            return _AllowGlitchMerchantThisLevel;
        }
        set { _AllowGlitchMerchantThisLevel = value; }
    }

    #region Unity Monobehaviours

    //Singleton-ish
    public void OnEnable()
    {
        // Puts the shared static state back to a fresh run: gravity, merchant count, upgrade RNG,
        // tip text, merchant anger, canyon door and the keep-bounds. Only after that does it
        // register the singleton.
        Physics.gravity = RegularGravity;
        TravelingMerchant.Count = 0;
        UpgradeSpawnable.ResetRNG();
        loops = 0;
        AllowGlitchMerchantThisLevel = true;
        TipTextController.usedText = new List<string>();
        Merchant_Controller.Angry = false;
        CanyonLoader.doorClosed = false;
        DestroyPreviousLevelEndComponent = true;
        ForceStayWhenUnloadingBounds = new Bounds();

        // A quick restart or a quick-save load keeps the mod set and the volume from the run being
        // replaced.
        if (!QuickRestart && !LoadQuickSave)
        {
            AudioListener.volume = 1;
            CurrentMod = new ModSet();
        }

        ResetTrackingDataStructures();

        Resources.UnloadUnusedAssets();

        // The whitelist starts with the StrafeManager object and this object's root, so unloading
        // never removes either of them.
        WhiteList = new HashSet<GameObject>();
        WhiteList.Add(StrafeManager._Instantiate());
        LevelsUsed = new List<LevelUse>();
        BackUpOfLevelsUsedForMidSave = new List<LevelUse>();
        WhiteList.Add(gameObject.transform.root.gameObject);
        // forcedLevel, when set, takes priority over the inspector's StartLevel.
        CurrentLevel = StartLevel;
        if (forcedLevel != -1)
        {
            CurrentLevel = forcedLevel;
        }
        // A second manager does not replace the first one; it only logs an error and carries on
        // with the rest of OnEnable.
        if (TheLevelGenManager == null)
        {
            TheLevelGenManager = this;
        }
        else
        {
            Debug.LogError("You Shouldn't have two levelgenManagers in your scene!? or is something calling start on this?");
        }

        // If loading the quick save fails, LoadQuickSave is cleared. Start then hooks no save-load
        // finish, and FinishLevel spawns no load tube.
        if (LoadQuickSave)
        {
            if (!STRAFESave.LoadQuickSaveLevelGen())
                LoadQuickSave = false;
        }
    }

    /// <summary>
    /// Runs after OnEnable. It restores quick-restart or quick-save state, creates the shared pool
    /// once, seeds Random, builds the step list, and then may start generating.
    /// </summary>
    public void Start()
    {
        //Reset checkpoints and enemies
        Enemy_Controller.UnFreeze();

        //Quick Restart Stuff
        if (QuickRestart)
        {
            //Keep our Seed, in whatever type the public on is set to
            if (CurrentMod == RunMod.Seed)
            {
                // Rebuilds the seed from the mod machine. Each ModType from index 25 onward
                // contributes the ConvertFromPKHex result of its fourth child's text, and the
                // joined string is parsed as hexadecimal. For example, parts joining to "1F" give
                // Seed "31" before SetUpSeed runs.
                string modsetString = string.Empty;
                ModMachine m = FindObjectOfType<ModMachine>();
                ModType[] mods = m.GetComponentsInChildren<ModType>(true);
                for (int i = 25; i < mods.Length; ++i)
                {
                    ModType mod = mods[i];
                    string decoded = Strafe_Utils.ConvertFromPKHex(mod.transform.GetChild(3).GetComponentInChildren<UnityEngine.UI.Text>().text);
                    modsetString += decoded;
                }
                TheLevelGenManager.Seed = int.Parse(modsetString,System.Globalization.NumberStyles.HexNumber).ToString();
                TheLevelGenManager.SetUpSeed();
            }
            Debug.Log("quick restarting ");  
            // The weapon is given 0.1 s later through a vp_Timer, and FinishQuickRestart runs once
            // generation is done.
            setWeaponOnQuickRestart();
            TheLevelGenManager.DoneGenerating += FinishQuickRestart;
        }

        //If we are saving load it back up,
        if (LoadQuickSave)
        {
            Debug.Log("Loading a quicksave");
            setWeaponOnQuickSaveLoad();
            TheLevelGenManager.DoneGenerating += FinishQuickSaveLoad;
        }

        isStrafeZone = false;


        #region WhiteList Maintainance and magic object resetting

        // The pool reference is static, so the pool is created once and reused across later
        // enables. It is whitelisted and moved into the STRAFE1 scene.
        if (ms_ufpsPool == null)
        {
            ms_ufpsPool = Instantiate(Resources.Load("UFPS Pool", typeof(GameObject))) as GameObject;
            WhiteList.Add(ms_ufpsPool);
            
            UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(ms_ufpsPool, UnityEngine.SceneManagement.SceneManager.GetSceneByName("STRAFE1"));
        }

        #endregion

        LevelLength = new List<float>();

        try
        {
            mixReset.TransitionTo(.5f);
        }
        catch (System.Exception e)
        {
            Debug.LogError("Mix reset issue?" + e);
        }
        GameObject DOTweenObject = GameObject.Find("[DOTween]");
        GameObject ControllerHolder = GameObject.Find("Controllers(Clone)");
        WhiteList.Add(ControllerHolder);
        WhiteList.Add(DOTweenObject);
        // Has to run before BuildStepOrder, because that method reseeds Random from the UsedSeed
        // set here.
        SetUpSeed();
        Debug.Log(UsedSeed + " Current seed");
        BloodMapUtil.InitializeSplatStampPools();
        BuildStepOrder();

        #region Error Checking

        if (GeoGenerator == null)
        {
            Debug.LogError("No GeoGenerator Set Up Connect GeoGenerator to GenManager!");
        }

        if (EnemySpawner == null)
        {
            Debug.LogError("No EnemySpawner Set Up Connect EnemySpawner to GenManager!");
        }

        #endregion

        // Generation starts here only when MainMenuController.LoadCount is above 1. Otherwise the
        // level waits for a later GenerateLevel call.
        if (MainMenuController.LoadCount > 1)
        {
            GenerateLevel();
        }
    }

    /// <summary>
    /// Per-frame driver. It re-applies the close-range culling, counts demo idle time, looks for
    /// the vp_Timer and advances the level timer. It then spends up to GenerationStepLength ms on
    /// the unload if one is running, and on generation steps otherwise.
    /// </summary>
    public void Update()
    {
        if (CurrentMod == RunMod.EnemiesUpCloseOnly)
        {
            float[] layerDistances = StrafeMan_Controller.playerComponent.myCameraComponent.layerCullDistances;
            for (int i = 0; i < layerDistances.Length; ++i)
            {
                if (i == 14 || i == 15)
                {
                    layerDistances[i] = 6;
                }
            }
            StrafeMan_Controller.playerComponent.myCameraComponent.layerCullDistances = layerDistances;
        }

        // Idle time counts only in demo builds, outside generation, and once the level timer has
        // run or the player is past level 1.
        bool timeToStopCountingSecretsHasComeHasItNo
            = !TheLevelGenManager.isGenerating
            && (_Time != -1f || CurrentLevel > 1)
            && DemoBuild;

        if (timeToStopCountingSecretsHasComeHasItNo)
        {
            InactiveTimer += Time.unscaledDeltaTime;
        }

        // Any key press resets idle time, so the 60-second return to the menu needs a full minute
        // without input.
        if (Input.anyKeyDown)
        {
            InactiveTimer = 0f;
            
        }

        if (InactiveTimer > 60f)
        {
             Application.LoadLevel(0);
        }

        // The vp_Timer object is whitelisted on the first frame it is found, so unload sweeps keep
        // it.
        if (GamesVPTimer == null)
        {
            GamesVPTimer = FindObjectOfType<vp_Timer>();
            if (GamesVPTimer != null)
                AddToWhiteList(GamesVPTimer.gameObject);
        }
        UpdateLevelTimer();

        // While unloading, generation waits. The enumerator is stepped until the budget runs out,
        // until a WaitFrame request ends the frame, or until it finishes, which clears unloading.
        // Each yield in the unload enumerators is one MoveNext here, not a wait for the next
        // frame.
        if (unloading)
        {
            Timer.Reset();
            Timer.Start();
            while (Timer.ElapsedMilliseconds < GenerationStepLength)
            {
                if (_WaitFrame)
                {
                    _WaitFrame = false;
                    break;
                }
                if (!UnloadingEnumer.MoveNext())
                {
                    unloading = false;
                    UnloadingEnumer = null;
                    break;
                }
            }
            return;
        }
        else 
            if (CurrentLevel != 1)
                RTAreaLightSystem.DangerousForceClear();

        // Reaching this line means no unload is running, and on levels after the first
        // RTAreaLightSystem has just been force-cleared. Nothing more happens until GenerateLevel
        // sets GeneratingLevel.
        if (!GeneratingLevel)
        {
            return;
        }

        Timer.Reset();
        Timer.Start();

        // When PerformStep returns false, the step counts as done. currentStep moves on and the
        // frame's work stops, so each new step starts on a fresh frame. FinishLevel, the last
        // step, clears GeneratingLevel.
        if (currentStep < LevelGenSteps.Length)
        {
            while (Timer.ElapsedMilliseconds < GenerationStepLength)
            {
                if (_WaitFrame)
                {
                    _WaitFrame = false;
                    break;
                }
                if (!LevelGenSteps[currentStep].PerformStep())
                {
                    ++currentStep;
                    Debug.Log("new Build Step");
                    Debug.Log(currentStep);
                    break;
                }
            }
        }

    }

    #endregion

    /// <summary>
    /// Last generation step. It settles the SECTR culling data, spawns the save and load tubes,
    /// applies per-level settings and fires DoneGenerating. The WaitFrame calls scattered through
    /// it end Update's current batch, which spreads the heavy passes over several frames.
    /// </summary>
    private IEnumerator FinishLevel()
    {
        //Any Last Level Specific Needs

        LevelNode1[] Nodes = FindObjectsOfType<LevelNode1>();
        // Every LevelNode1 in the scene is baked, not only those of the current generator.
        foreach (LevelNode1 node in Nodes)
        {
            node.StaticBake();
        }


        // No save tube in a strafe zone or the speed zone. The load tube appears only when a quick
        // save is being loaded.
        if (!isStrafeZone && CurrentZone != eCurrentZone.SpeedZone)
        {
            SpawnSaveTube();
        }
        if (LoadQuickSave)
        {
            SpawnLoadTube();
        }
        //Below Fixes the issue of the portals breaking after quick restarts.

        SECTR_Portal[] ports = FindObjectsOfType<SECTR_Portal>();

        yield return new YieldInstruction();

        // Disabling and then enabling each portal reruns its enable logic. Entries destroyed since
        // the search compare equal to null and are skipped.
        foreach (SECTR_Portal p in ports)
        {
            if (p == null) continue;
            p.enabled = false;
            p.enabled = true;
            yield return new YieldInstruction();
        }
        yield return new YieldInstruction();

        #region Portal Man
        if (StrafeMan_Controller.playerComponent != null)
        {
            StrafeMan_Controller.playerComponent.TurnOffHudLight();
        }
        yield return new YieldInstruction();

        // The renderer-to-spawner map is cleared first, so each armed SectrSpawner's renderer is
        // registered once for this level.
        SECTR_CullingCamera.RendererToSectrSpawner.Clear();
        SectrSpawner[] sectrSpawners = FindObjectsOfType<SectrSpawner>();
        foreach (SectrSpawner st in sectrSpawners)
        {
            if (st == null) continue;
            st.Arm();
            Renderer r = st.gameObject.GetComponent<Renderer>();
            SECTR_CullingCamera.RendererToSectrSpawner.Add(r, st);
            yield return new YieldInstruction();
        }
        SECTR_ChildMember[] childMembers = FindObjectsOfType<SECTR_ChildMember>();

        #region Culling Cam Hax
        // A member that throws is logged and the loop goes on, so one bad member does not stop the
        // rest of the pass.
        foreach (SECTR_ChildMember children in childMembers)
        {
            try
            {
                if (children != null)
                {
                    children.ForceUpdate(true);
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }
            yield return new YieldInstruction();
        }

        yield return new YieldInstruction();
        SECTR_Occluder[] Occluders = FindObjectsOfType<SECTR_Occluder>();
        foreach (SECTR_Occluder occ in Occluders)
        {
            if (occ == null) continue;
            occ.enabled = false;
            occ.enabled = true;
            try
            {
                occ.Member.ForceUpdate(true);
            }
            catch(System.Exception e)
            {
                Debug.LogError(e);
            }
            yield return new YieldInstruction();
        }

        // The member and occluder passes run a second time. On the second occluder pass, each
        // member's bounds mode is then fixed to Static.
        foreach (SECTR_ChildMember children in childMembers)
        {
            try
            {
                if (children != null)
                {
                    children.ForceUpdate(true);
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }
            yield return new YieldInstruction();
        }
        foreach (SECTR_Occluder occ in Occluders)
        {
            if (occ == null) continue;
            occ.enabled = false;
            occ.enabled = true;
            try
            {
                occ.Member.ForceUpdate(true);
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }
            occ.Member.BoundsUpdateMode = SECTR_Member.BoundsUpdateModes.Static;
            WaitFrame();
            yield return new YieldInstruction();
        }

        // Each sector is refreshed under Movement bounds mode and then fixed to Static. The
        // WaitFrame before each one limits Update to one sector per batch.
        SECTR_Sector[] Sectrs = FindObjectsOfType<SECTR_Sector>();
        foreach (SECTR_Sector s in Sectrs)
        {
            if (s == null) continue;
            WaitFrame();
            yield return new YieldInstruction();
            s.BoundsUpdateMode = SECTR_Member.BoundsUpdateModes.Movement;
            try
            {
                s.ForceUpdate(true);
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }
            s.BoundsUpdateMode = SECTR_Member.BoundsUpdateModes.Static;
        }
        #endregion

        yield return new YieldInstruction();
        #endregion Portal Man

        //Deal With clipping Lights
        CaveLightBreakable.CheckAllCaveLights();
        
        Light[] lights = FindObjectsOfType<Light>();
        yield return new YieldInstruction();
        // Turns off active lights on objects whose name contains "closet" and whose colour has red
        // above 0.95 and blue exactly 0.
        foreach (Light l in lights)
        {
            if (l == null) continue;
            if (l.color.r > .95f && l.color.b == 0 && l.gameObject.name.Contains("closet") && l.isActiveAndEnabled)
            {
                l.gameObject.SetActive(false);
            }
        }
        yield return new YieldInstruction();

        // After the refreshes, sectors cull their children as a group.
        foreach (SECTR_Sector s in Sectrs)
        {
            if (s == null) continue;
            s.ChildCulling = SECTR_Member.ChildCullModes.Group;
        }


        WaitFrame();
        yield return new YieldInstruction();


        #region Fixing stuff after Unloading
        yield return new YieldInstruction();
        // CheckOcclusion runs as a real Unity coroutine, so its end-of-frame waits are actual
        // frames, separate from the step slicing in Update.
        StartCoroutine(CheckOcclusion());
        #endregion

        MatchNodeSizeForWater.ResetWaters();
        MatchNodeSizeForWater.SetDampingValue();
        MatchNodeSizeForWater.MatchTextureScale(new Vector3(6f, 2f));
        BuildPoolingCushion();
        BuildLowPerformanceSkybox();



        SecretsFoundThisLevel = 0;
        #region Generation Done




        // Each subscriber is called from the array GetInvocationList returns. Handlers that
        // unsubscribe themselves, such as FinishQuickRestart, do not disturb the loop, and one
        // that throws is logged while the rest still run.
        if (DoneGenerating != null)
        {
            foreach (ManagerDelegate call in DoneGenerating.GetInvocationList())
            {
                try
                {
                    call();
                }
                catch (System.Exception e)
                {
                    Debug.LogError("Error in level complete delegate" + e);
                }
            }

            // The Hub is destroyed only inside this block, after the subscribers have run, and
            // only when DoneGenerating has subscribers. Level 1, Murderzone, SpeedZone and Pete
            // keep it.
            if (Hub != null && CurrentLevel != 1 && CurrentZone != eCurrentZone.Murderzone && CurrentZone != eCurrentZone.SpeedZone && CurrentZone != eCurrentZone.Pete)
            {
                yield return new YieldInstruction();
                Destroy(Hub);
            }
        }

        // A portal under a root scaled below -0.5 on x or z is detached with its world pose kept,
        // and its scale is reset to one.
        foreach (SECTR_Portal p in ports)
        {
            if (p == null) continue;
            if (p.transform.root.localScale.z < -.5f || p.transform.root.localScale.x < -.5f)
            {
                p.transform.SetParent(null, true);
                // After detaching, the portal is its own root, so this tests the scale it carried
                // over from the mirrored parent; a z-flip turns the portal 180 degrees about up.
                if (p.transform.root.localScale.z < -.5f)
                    p.transform.localRotation *= Quaternion.AngleAxis(180, Vector3.up);
                p.transform.localScale = Vector3.one;
            }
        }
        // Audio sources without a mixer group are routed to the player's ambience mixer.
        foreach (AudioSource source in FindObjectsOfType<AudioSource>())
        {
            if (source.outputAudioMixerGroup == null)
            {
                source.outputAudioMixerGroup = StrafeMan_Controller.playerComponent.sounds.AmbienceMixer;
            }
        }
        GeneratingLevel = false;

        // Levels 1 to 13 refill bullet time to that level's maximum. From level 14 up, the
        // previous values stay.
        if (CurrentLevel < 14)
        {
            StrafeMan_Controller.playerComponent.MaxBulletTime = BulletTimeLengths[CurrentLevel - 1];
            StrafeMan_Controller.playerComponent.BulletTimeLeft = StrafeMan_Controller.playerComponent.MaxBulletTime;
        }

        #region Spawner1 Safety
        // Outside Murderzone, every Spawner1 component is removed except those under the current
        // generator's end node.
        if (CurrentZone != eCurrentZone.Murderzone)
        {
            foreach (LevelNode1 node in FindObjectsOfType<LevelNode1>())
            {
                if (node == null) continue;
                if (node == CurrentGeoGenerator.EndNode)
                {
                    continue;
                }

                foreach (Spawner1 spawner in node.GetComponentsInChildren<Spawner1>())
                {
                    if (spawner == null) continue;
                    Destroy(spawner);
                }
            }
        }
        #endregion

        // Taking the icon off the whitelist lets a later sweep destroy it. It is destroyed now if
        // it has no tip text or the tip has been shown longer than MinTime; otherwise only child 1
        // is hidden.
        if (unloadingIcon != null)
        {
            RemoveFromWhiteList(unloadingIcon);
            TipTextController tipText = unloadingIcon.GetComponentInChildren<TipTextController>();
            if (tipText == null)
            {
                Destroy(unloadingIcon);
            }
            else if (tipText.timer > tipText.MinTime)
            {
                Destroy(unloadingIcon);
            }
            else
            {
                unloadingIcon.transform.GetChild(1).gameObject.SetActive(false);
            }
        }

        #endregion Generation Done
    }
    /// <summary>
    /// Starts two frames after FinishLevel launches it, then walks every SECTR member, one per
    /// frame. Members the camera did not cull last frame have their children hidden and are marked
    /// as culled. The first placed room's sector is shown instead, except in SpeedZone. The pizza
    /// man's camera replaces the player's when he exists.
    /// </summary>
    private IEnumerator CheckOcclusion()
    {
        
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();


        List<SECTR_Sector> sectors = new List<SECTR_Sector>();
        SECTR_Sector.GetContaining(ref sectors, StrafeMan_Controller.playerComponent.transform.position);
        if(PizzaManController.ThePizzaMan != null)
        {
            sectors.Clear();
            SECTR_Sector.GetContaining(ref sectors, PizzaManController.ThePizzaMan.transform.position);
        }

        SECTR_CullingCamera cullingCam = StrafeMan_Controller.playerComponent.myCameraComponent.GetComponent<SECTR_CullingCamera>();
        if(PizzaManController.ThePizzaMan != null)
        {
            cullingCam = PizzaManController.ThePizzaMan.GetComponentInChildren<SECTR_CullingCamera>();
        }

        yield return new WaitForEndOfFrame();

        // The count is fixed before the loop, so members added during the walk are not visited.
        int numMembers = SECTR_Member.All.Count;
        cullingCam.ClearPrev();

        yield return new WaitForEndOfFrame();

        int memberIndex = 0;
        while (memberIndex < numMembers)
        {
            yield return new WaitForEndOfFrame();

            SECTR_Member member = SECTR_Member.All[memberIndex];
            bool previouslyCulled = cullingCam.WasCulledLastFrame(member);
            // The first placed node of the first placement list is taken as the starting room.
            bool memberIsWelcomeRoom = member == TheLevelGenManager.CurrentGeoGenerator.PlacedNodes[0][0].mySector;
            if (memberIsWelcomeRoom && CurrentZone == eCurrentZone.SpeedZone)
            {
                memberIsWelcomeRoom = false;
            }
            if (memberIsWelcomeRoom)
            {
                SECTR_CullingCamera.SetChildrenEnabled(member, true);
            }
            else if (!previouslyCulled)
            {
                SECTR_CullingCamera.SetChildrenEnabled(member, false);
                cullingCam.AddCulledLastFrame(member);
            }
            memberIndex++;
        }

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
    }

    //needs to cover stuff under ground, or the pool will pop in
    private void BuildPoolingCushion()
    {
        // For example, graph bounds with centre (0, 10, 0) and size (100, 20, 100) give a trigger
        // centred at (0, -10, 0) with size (125, 10, 125). It covers y from -15 to -5, under the
        // graph and wider than it on x and z.
        Bounds b = new Bounds();
        RecastGraph graph = AstarPath.active.graphs[0] as RecastGraph;
        b = graph.forcedBounds;
        GameObject cushion = new GameObject("Pooling Cushion");
        BoxCollider c = cushion.AddComponent<BoxCollider>();
        c.isTrigger = true;
        cushion.AddComponent<PoolObjectsOnEnter>();
        c.center = b.center;
        c.size = b.size;
        c.center += Vector3.down * c.size.y; ;
        c.size = new Vector3(c.size.x * 1.25f, c.size.y * .5f, c.size.z * 1.25f);
    }
    public void BuildLowPerformanceSkybox()
    {
        return;
    }
    /// <summary>
    /// Adds unscaled frame time, so time-scale changes do not slow the clock. A stopped timer (-1)
    /// stays stopped.
    /// </summary>
    protected void UpdateLevelTimer()
    {
        if (_Time == -1f)
            return;

        _Time += Time.unscaledDeltaTime;
    }

    /// <summary>
    /// Subscribe to a certain generation step
    /// </summary>
    /// <param name="StepToSubscribeTo">the step you are looking for</param>
    /// <param name="MyCallBack">the function you want to call</param>
    public static void SubscribeToStep(string StepToSubscribeTo, ManagerDelegate MyCallBack)
    {
        // Attaches to the first step with that name in the current list; an unknown name does
        // nothing. BuildStepOrder creates new GenerationTask objects, so subscriptions have to be
        // made again after every rebuild.
        var query = from l in TheLevelGenManager.LevelGenSteps
                    where l.StepName == StepToSubscribeTo
                    select l;
        if (query == null)
        {
            return;
        }

        var step = query.FirstOrDefault();

        if (step != null)
            step.Finished += MyCallBack;
    }

    /// <summary>
    /// Unsubscribe from a certain generation step
    /// </summary>
    /// <param name="StepToUnsubscribe">the step you are dependent on</param>
    /// <param name="MyCallBack">the function you want to no longer call</param>
    public static void UnsubscribeFromStep(string StepToUnsubscribe, ManagerDelegate MyCallBack)
    {
        // Same lookup as SubscribeToStep: it removes the callback only from the step object in the
        // current list.
        var query = from l in TheLevelGenManager.LevelGenSteps
                    where l.StepName == StepToUnsubscribe
                    select l;
        if (query == null)
        {
            return;
        }

        var step = query.FirstOrDefault();

        if (step != null)
            step.Finished -= MyCallBack;
    }

    /// <summary>
    /// Decides the integer seed, creates Random from it, writes it into the hidden Seedtext object,
    /// and may replace CurrentMod with the command-line mod.
    /// </summary>
    public void SetUpSeed()
    {
        //Reset RNG for new seed
        MerchantItemSpawner.ItemSeedRandom = null;
        //Grab SeedText and make sure nobody tries to unload it
        GameObject seedText = GameObject.Find("Seedtext");
        WhiteList.Add(seedText);
        // A Seedtext object has to exist. For the seed, a command-line value fills an empty Seed;
        // otherwise, if the seed file exists, a random entry from it replaces Seed even when one
        // was already set.
        GUIText gui = seedText.GetComponent<GUIText>();

        //If we didn't get a seed from the command line we grab one from seedFile list if possible
        //Used for debugging or friend challenges, just types the seeds you want to play into ".\blackbox\data\Seedlist.txt"
        if (string.IsNullOrEmpty(Seed) && CommandLineParser.Seed != null) Seed = CommandLineParser.Seed.Value.ToString();
        else if (SeedFileList.DoesSeedFileExist) Seed = SeedFileList.RandomSeedFromList;
        // A command-line mod with a non-zero modset replaces the mod set, including one kept
        // through a quick restart.
        if (CommandLineParser.mod != null && CommandLineParser.mod.modset != 0)
        {
            CurrentMod = CommandLineParser.mod;
        }
        // Speed-zone runs use today's date text as the seed. Because that text is not a plain
        // number it gets hashed, which gives every speed-zone run on the same day the same seed.
        if (_SpeedZone)
        {
            Seed = System.DateTime.Today.ToString();
        }
        //this is just how things are done
        int _UsedSeed;
        // Example: "4821" parses to 4821, and "apple" fails to parse and becomes
        // Animator.StringToHash("apple"). An empty Seed takes the low 32 bits of the current tick
        // count, so it differs from run to run.
        if (string.IsNullOrEmpty(Seed))
        {
            _UsedSeed = (int)System.DateTime.Now.Ticks;
            Random = new FastRandom(_UsedSeed);
        }
        else
        {
            if (int.TryParse(Seed, out _UsedSeed))
            {
                Random = new FastRandom(_UsedSeed);
            }
            else
            {
                _UsedSeed = Animator.StringToHash(Seed);
                Random = new FastRandom(_UsedSeed);
            }
        }

        UsedSeed = _UsedSeed;
        //set gui
        gui.text = _UsedSeed.ToString();
        //if we are speedzone we want obvious texting
        if (_SpeedZone)
        {
            // The speed zone shows the date as day/month/year instead of the number.
            gui.text = System.DateTime.Today.Day.ToString() + "/" + System.DateTime.Today.Month.ToString() + "/" + System.DateTime.Today.Year;
        }
        //make sure it's hidden
        if (seedText != null) seedText.GetComponent<GUIText>().enabled = false;
    }

    /// <summary>
    /// A mid save is removed on quit. Any other quick save is removed only when quitting during
    /// generation past level 1.
    /// </summary>
    public void OnApplicationQuit()
    {
        Debug.Log("Application Closed");
        if (STRAFESave.GetCachedSave().quickSave != null)
        {
            if (STRAFESave.GetCachedSave().quickSave.MidSave == true)
            {
                Debug.Log("midsave removed");
                STRAFESave.GetCachedSave().quickSave = null;
                STRAFESave.SaveCachedSave();
            }
            else
            {
                if (isGenerating && CurrentLevel > 1)
                {
                    STRAFESave.GetCachedSave().quickSave = null;
                    STRAFESave.SaveCachedSave();
                }

                Debug.Log("save was not a midsave");
            }
        }
        else
        {
            Debug.Log("no save to remove");
        }
    }
    ///Setup the level generation depending on the zone the player is in.
    protected void BuildStepOrder()
    {
        // Resets per-level global state, reseeds Random, activates the zone's objects and chooses
        // the step list for CurrentZone. It must run before GenerateLevel so that the steps match
        // the new level.
        Sprinkler.On = false;
        Enemy_Controller.UnFreeze();

        SECTR_CullingCamera.LockedSectr.Clear();
        SECTR_Portal.ControlledRooms.Clear();

        // Every level starts from the same seeded state, so a given seed and level produce the
        // same random sequence.
        Random = new FastRandom(UsedSeed);

        EnableCurrentZone();

        // Keeps the Hub only on a zone's first level, and always in Murderzone, SpeedZone and
        // Pete.
        if (zoneLevel != 1 && CurrentZone != eCurrentZone.Murderzone && CurrentZone != eCurrentZone.SpeedZone && CurrentZone != eCurrentZone.Pete)
        {
            if (TheLevelGenManager.Hub != null)
                Destroy(TheLevelGenManager.Hub);
        }
        enemyDict = new Dictionary<System.Type, List<Enemy_Controller>>();
        // With no active A* graph, only the geometry step is queued and the method returns.
        // Otherwise the graph takes the zone's recast settings first.
        if (AstarPath.active != null)
        {
            AdjustPathSettings();
        }
        else
        {
            LevelGenSteps = new GenerationTask[]
            {
            new GenerationTask("Generate Geo", GeoGenerator[CurrentLevel - 1].GenerateLevelGEO)
            };
            return;
        }
        // The snapshot is taken before this level's generation records its rooms.
        BackUpOfLevelsUsedForMidSave = Strafe_Utils.CloneList(LevelsUsed);

        // Icarus waits for the main menu to close before spawning enemies, after the graph scan.
        if (CurrentZone == eCurrentZone.Icarus)
        {
            LevelGenSteps = new GenerationTask[]
            {
            new GenerationTask("Generate Geo", GeoGenerator[CurrentLevel - 1].GenerateLevelGEO)
            , new GenerationTask("Sam's King Bloodmap",BloodGenerator.Internal_GenerateBloodMap)
            , new GenerationTask("Break and flicker Lights",GeoGenerator[CurrentLevel - 1].Internal_LightPick)
            , new GenerationTask("PickMonsterClosets",MonsterClosetGenerator[CurrentLevel - 1].Internal_DoMonsterClosets)
            , new GenerationTask("SetUpPointGraph",NavGenerator[CurrentLevel - 1].Internal_SetUpPointGraphData)
            , new GenerationTask("ExperimentalWeapon", ZoneGunGenerators[(int)CurrentZone].Internal_CreateExperimental)
            , new GenerationTask("ScanGraph OverTime",PathFinding[CurrentLevel-1].ScanLoopForGenerator)
            , new GenerationTask("Wait For Difficulty",TheLevelGenManager.WaitForMenuClose)
            , new GenerationTask("SpawnEnemies", EnemySpawner[CurrentLevel - 1].Internal_SpawnEnemies)
            , new GenerationTask("FinalizeLevel", TheLevelGenManager.FinishLevel)
            };
        }


        // When no pizza man exists, he is spawned as the first step and placed through
        // DoneGenerating. Later Pete levels skip both.
        if (CurrentZone == eCurrentZone.Pete)
        {
            LevelGeoGeneratorPizza generator = GeoGenerator[CurrentLevel - 1] as LevelGeoGeneratorPizza;
            if (PizzaManController.ThePizzaMan == null)
            {
                LevelGenSteps = new GenerationTask[]
                {
                new GenerationTask("Spawn Pizza Man",generator.Internal_SpawnPizzaMan),
                new GenerationTask("Generate Geo", GeoGenerator[CurrentLevel - 1].GenerateLevelGEO)
                , new GenerationTask("SetUpPointGraph",NavGenerator[CurrentLevel - 1].Internal_SetUpPointGraphData)
                , new GenerationTask("ScanGraph OverTime",PathFinding[CurrentLevel-1].ScanLoopForGenerator)
                , new GenerationTask("SpawnEnemies", EnemySpawner[CurrentLevel - 1].Internal_SpawnEnemies)
                , new GenerationTask("FinalizeLevel", TheLevelGenManager.FinishLevel)
                };
                TheLevelGenManager.DoneGenerating += generator.Internal_PlacePizzaMan;
            }
            else
            {
                LevelGenSteps = new GenerationTask[]
                {
                
                new GenerationTask("Generate Geo", GeoGenerator[CurrentLevel - 1].GenerateLevelGEO)
                , new GenerationTask("SetUpPointGraph",NavGenerator[CurrentLevel - 1].Internal_SetUpPointGraphData)
                , new GenerationTask("ScanGraph OverTime",PathFinding[CurrentLevel-1].ScanLoopForGenerator)
                , new GenerationTask("SpawnEnemies", EnemySpawner[CurrentLevel - 1].Internal_SpawnEnemies)
                , new GenerationTask("FinalizeLevel", TheLevelGenManager.FinishLevel)
                };
            }

        }

        // Murderzone has no monster closets or experimental weapon, and it picks lights after the
        // graph scan.
        if (CurrentZone == eCurrentZone.Murderzone)
        {
            LevelGenSteps = new GenerationTask[]
                {
                
                new GenerationTask("Generate Geo", GeoGenerator[CurrentLevel - 1].GenerateLevelGEO)
                , new GenerationTask("Sam's King Bloodmap",BloodGenerator.Internal_GenerateBloodMap)
                , new GenerationTask("SetUpPointGraph",NavGenerator[CurrentLevel - 1].Internal_SetUpPointGraphData)
                , new GenerationTask("ScanGraph OverTime",PathFinding[CurrentLevel-1].ScanLoopForGenerator)
                , new GenerationTask("Break and flicker Lights",GeoGenerator[CurrentLevel - 1].Internal_LightPick)
                , new GenerationTask("SpawnEnemies", EnemySpawner[CurrentLevel - 1].Internal_SpawnEnemies)
                , new GenerationTask("FinalizeLevel", TheLevelGenManager.FinishLevel)
                };
        }

        // A speedzonerun of -1 is normalised to 0. Runs after the first rebuild from the saved
        // room data, respawn enemies, clean the lift meshes and skip the graph scan.
        if (CurrentZone == eCurrentZone.SpeedZone)
        {
            if (EnemySpawner[CurrentLevel - 1].speedzonerun == -1)
                EnemySpawner[CurrentLevel - 1].speedzonerun = 0;

            if (SpeedZoneRun == 0)
            {
                LevelGenSteps = new GenerationTask[]
                {
                new GenerationTask("Generate Geo", GeoGenerator[CurrentLevel - 1].GenerateLevelGEO)
                , new GenerationTask("Save Data", RegenController.SaveRoomData)
                , new GenerationTask("Sam's King Bloodmap",BloodGenerator.Internal_GenerateBloodMap)
                , new GenerationTask("Break and flicker Lights",GeoGenerator[CurrentLevel - 1].Internal_LightPick)
                , new GenerationTask("SetUpPointGraph",NavGenerator[CurrentLevel - 1].Internal_SetUpPointGraphData)
                , new GenerationTask("ScanGraph OverTime",PathFinding[CurrentLevel-1].ScanLoopForGenerator)
                , new GenerationTask("SpawnEnemies", EnemySpawner[CurrentLevel - 1].Internal_SpawnEnemies)
                , new GenerationTask("FinalizeLevel", TheLevelGenManager.FinishLevel)
                };
            }
            else
            {
                LevelGenSteps = new GenerationTask[]
                {
                new GenerationTask("Rebuild Level", RegenController.BuildLevelWithCurrentData)
                , new GenerationTask("Sam's King Bloodmap",BloodGenerator.Internal_GenerateBloodMap)
                , new GenerationTask("Break and flicker Lights",GeoGenerator[CurrentLevel - 1].Internal_LightPick)
                , new GenerationTask("SetUpPointGraph",NavGenerator[CurrentLevel - 1].Internal_SetUpPointGraphData)
                , new GenerationTask("SpawnEnemies", EnemySpawner[CurrentLevel - 1].Internal_ReSpawnEnemies)
                , new GenerationTask("Clean Lifts", TheLevelGenManager.CleanUpLiftMeshes)
                , new GenerationTask("FinalizeLevel", TheLevelGenManager.FinishLevel)
                };
            }


        }

        // Canyon and Cave spawn their early spawnables before monster closets and pathing, and
        // pick lights after the scan.
        if (CurrentZone == eCurrentZone.Canyon)
        {
            LevelGenSteps = new GenerationTask[]
            {
            new GenerationTask("Generate Geo", GeoGenerator[CurrentLevel - 1].GenerateLevelGEO)
                , new GenerationTask("Sam's King Bloodmap",BloodGenerator.Internal_GenerateBloodMap)
                , new GenerationTask("Early Spawnable",EarlySpawnablesForPathing[CurrentLevel-1].Internal_SpawnEnemies)
                , new GenerationTask("PickMonsterClosets",MonsterClosetGenerator[CurrentLevel-1].Internal_DoMonsterClosets)
                ,new GenerationTask("SetUpPointGraph",NavGenerator[CurrentLevel - 1].Internal_SetUpPointGraphData)
                , new GenerationTask("ExperimentalWeapon", ZoneGunGenerators[(int)CurrentZone].Internal_CreateExperimental)
                ,new GenerationTask("ScanGraph OverTime",PathFinding[CurrentLevel-1].ScanLoopForGenerator)
                , new GenerationTask("Break and flicker Lights",GeoGenerator[CurrentLevel - 1].Internal_LightPick)
                , new GenerationTask("SpawnEnemies", EnemySpawner[CurrentLevel - 1].Internal_SpawnEnemies)
                , new GenerationTask("FinalizeLevel", TheLevelGenManager.FinishLevel)
            };
        }
        if (CurrentZone == eCurrentZone.Cave)
        {
            LevelGenSteps = new GenerationTask[]
            {
            new GenerationTask("Generate Geo", GeoGenerator[CurrentLevel - 1].GenerateLevelGEO)
                , new GenerationTask("Sam's King Bloodmap",BloodGenerator.Internal_GenerateBloodMap)
                , new GenerationTask("Early Spawnable",EarlySpawnablesForPathing[CurrentLevel-1].Internal_SpawnEnemies)
                , new GenerationTask("PickMonsterClosets",MonsterClosetGenerator[CurrentLevel - 1].Internal_DoMonsterClosets)
                ,new GenerationTask("SetUpPointGraph",NavGenerator[CurrentLevel - 1].Internal_SetUpPointGraphData)
                , new GenerationTask("ExperimentalWeapon", ZoneGunGenerators[(int)CurrentZone].Internal_CreateExperimental)
                ,new GenerationTask("ScanGraph OverTime",PathFinding[CurrentLevel-1].ScanLoopForGenerator)
                , new GenerationTask("Break and flicker Lights",GeoGenerator[CurrentLevel - 1].Internal_LightPick)
                , new GenerationTask("SpawnEnemies", EnemySpawner[CurrentLevel - 1].Internal_SpawnEnemies)
                , new GenerationTask("FinalizeLevel", TheLevelGenManager.FinishLevel)
            };
        }

        // Level 13 builds geometry, blood map and pathing only, with no closets, lights or
        // enemies.
        if (CurrentZone == eCurrentZone.Complex)
        {

            if (CurrentLevel == 13)
            {
                LevelGenSteps = new GenerationTask[]
                {
                new GenerationTask("Generate Geo", GeoGenerator[CurrentLevel - 1].GenerateLevelGEO)
                    , new GenerationTask("Sam's King Bloodmap",BloodGenerator.Internal_GenerateBloodMap)
                    , new GenerationTask("SetUpPointGraph",NavGenerator[CurrentLevel - 1].Internal_SetUpPointGraphData)
                    , new GenerationTask("ScanGraph OverTime",PathFinding[CurrentLevel-1].ScanLoopForGenerator)
                    , new GenerationTask("FinalizeLevel", TheLevelGenManager.FinishLevel)
                };
            }
            else
            {
                LevelGenSteps = new GenerationTask[]
                {
                new GenerationTask("Generate Geo", GeoGenerator[CurrentLevel - 1].GenerateLevelGEO)
                    , new GenerationTask("Sam's King Bloodmap",BloodGenerator.Internal_GenerateBloodMap)
                    , new GenerationTask("PickMonsterClosets",MonsterClosetGenerator[CurrentLevel-1].Internal_DoMonsterClosets)
                    ,new GenerationTask("SetUpPointGraph",NavGenerator[CurrentLevel - 1].Internal_SetUpPointGraphData)
                    ,new GenerationTask("ScanGraph OverTime",PathFinding[CurrentLevel-1].ScanLoopForGenerator)
                    , new GenerationTask("Break and flicker Lights",GeoGenerator[CurrentLevel - 1].Internal_LightPick)
                    , new GenerationTask("SpawnEnemies", EnemySpawner[CurrentLevel - 1].Internal_SpawnEnemies)
                    , new GenerationTask("FinalizeLevel", TheLevelGenManager.FinishLevel)
                };
            }
        }

        //Lock and load stuff      

        bool moddedEnough = CurrentLevel > 1 && CurrentMod == RunMod.LockAndLoad;
        // From level 2 onward under LockAndLoad, LoadAllData is added to DoneGenerating each time
        // the step list is built.
        if (moddedEnough)
        {
            DoneGenerating += LockAndLoadController.Instance.LoadAllData;
        }
    }
    /// <summary>
    /// Rebuild step for the speed zone: it yields once, then removes the temporary raster helpers
    /// from every scripted movement of the current generator.
    /// </summary>
    protected IEnumerator CleanUpLiftMeshes()
    {
        yield return new YieldInstruction();
        ScriptedMovement[] movements = TheLevelGenManager.CurrentGeoGenerator.movements;
        foreach (ScriptedMovement move in movements)
        {
            move.RemoveTempRasterHelpers();
        }
    }
    /// <summary>
    /// Yields while the main menu object is active in the hierarchy. With no menu controller it
    /// ends at once.
    /// </summary>
    protected IEnumerator WaitForMenuClose()
    {
        YieldInstruction wait = new YieldInstruction();
        if (MainMenuController.TheMainMenuController != null)
        {
            while (MainMenuController.TheMainMenuController.gameObject.activeInHierarchy)
            {
                yield return wait;
            }
        }
    }
    /// <summary>
    /// Deactivates every zone object, then activates the one at the zone's index. That entry must
    /// be set for the current zone.
    /// </summary>
    protected void EnableCurrentZone()
    {
        int zone = (int)CurrentZone;
        for (int i = 0; i < ZoneGameObjects.Length; ++i)
        {
            if (ZoneGameObjects[i] != null)
                ZoneGameObjects[i].SetActive(false);
        }

        ZoneGameObjects[zone].SetActive(true);
    }

    /// <summary>
    /// Copies the recast settings from the zone's PathSettings onto the first A* graph. useTiles is
    /// forced to true after the copy, whatever the zone's settings say.
    /// </summary>
    protected void AdjustPathSettings()
    {
        int zone = (int)CurrentZone;
        RecastGraph graph = (RecastGraph)AstarPath.active.graphs[0];
        RecastGraph castSettings = ZoneGameObjects[zone].GetComponent<PathSettings>().RecastGraphSettings;

        graph.cellSize = castSettings.cellSize;
        graph.cellHeight = castSettings.cellHeight;
        graph.useTiles = castSettings.useTiles;
        graph.walkableClimb = castSettings.walkableClimb;
        graph.walkableHeight = castSettings.walkableHeight;
        graph.characterRadius = castSettings.characterRadius;
        graph.maxSlope = castSettings.maxSlope;
        graph.rasterizeColliders = castSettings.rasterizeColliders;
        graph.rasterizeMeshes = castSettings.rasterizeMeshes;
        graph.rasterizeTerrain = castSettings.rasterizeTerrain;
        graph.useTiles = true;
        ZoneGameObjects[zone].SetActive(true);
    }

    /// <summary>
    /// Arms the Update loop. StartGenerating fires first, trackers and level stats are cleared, and
    /// currentStep goes back to 0; the steps themselves then run from Update.
    /// </summary>
    public void GenerateLevel()
    {
        if (StartGenerating != null)
        {
            StartGenerating();
        }

        ResetTrackingDataStructures();

        currentStep = 0;

        GeneratingLevel = true;

        ResetLevelStats();
    }

    public static int ZoneNumber()
    {
        return (int)CurrentZone;
    }

    /// <summary>
    /// A second call during an unload logs an error and returns. Otherwise the unload starts, and
    /// Update drives the rest of it.
    /// </summary>
    public void UnloadLevel()
    {
        if (unloading)
        {
            Debug.LogError("alreadyUnloading");
            return;
        }
        unloading = true;
        if (OnStartUnload != null)
            OnStartUnload();
        UnloadingEnumer = Internal_UnloadLevel();
        // This first MoveNext runs up to the first yield right away: the icon, the 1 ms budget and
        // the end-room whitelisting are in place before this method returns.
        UnloadingEnumer.MoveNext();
    }
    static GameObject ms_ufpsPool = null;
    /// <summary>
    /// Only acts when a pool exists: it takes the old pool off the whitelist, destroys it and
    /// whitelists a new instance.
    /// </summary>
    public void ResetPool()
    {
        if (ms_ufpsPool != null)
        {
            RemoveFromWhiteList(ms_ufpsPool);
            Destroy(ms_ufpsPool);
            ms_ufpsPool = Instantiate(Resources.Load("UFPS Pool", typeof(GameObject))) as GameObject;
            WhiteList.Add(ms_ufpsPool);
        }
    }

    /// <summary>
    /// Ignored without a message while an unload is running. aggressive also unloads every scene
    /// that is not the active one.
    /// </summary>
    public void UnloadLevelForTeleport(bool aggressive = false)
    {
        if (unloading)
        {
            return;
        }
        unloading = true;
        if (OnStartUnload != null)
            OnStartUnload();
        UnloadingEnumer = Internal_UnloadLevelForShortcut(aggressive);
        UnloadingEnumer.MoveNext();
    }


    /// <summary>
    /// Tears down the level in order. First the level nodes except the last node of branch 0, then
    /// two sweeps of root objects, then the vp pool and unused assets, then the old end room's
    /// components, and last the leftover scenes.
    /// </summary>
    protected IEnumerator Internal_UnloadLevel()
    {
        if (unloadingIcon == null)
        {
            unloadingIcon = Instantiate(StrafeMan_Controller.OriginalStrafeman.GetComponent<StrafeMan_Controller>().LoadingBars);
            AddToWhiteList(unloadingIcon);
        }
        int cachedTimer = GenerationStepLength;
        GenerationStepLength = 1;
        LevelGeoGenerator currentGeoGenerator = GeoGenerator[CurrentLevel - 1];
        // The level end is the last node of branch 0 of the current generator. Whitelisting it
        // keeps it through the sweeps below.
        LevelNode1 LevelEnd = currentGeoGenerator.GetBranch(0)[currentGeoGenerator.GetBranch(0).Count - 1];
        List<LevelNode1> nodes = CurrentGeoGenerator.CurrentlyPlacedNodes;
        AddToWhiteList(LevelEnd.gameObject);

        // Destroy all level nodes
        yield return new YieldInstruction();
        for (int i = 0; i < nodes.Count; ++i)
        {
            LevelNode1 ln = nodes[i];
            if (ln != LevelEnd)
            {
                WaitFrame();
                yield return new YieldInstruction();
                if (ln != null && ln.gameObject != null)
                {
                    GameObject go = ln.gameObject;
                    int c = 0;
                    List<GameObject> childGos = new List<GameObject>();
                    for (int childNum = 0; childNum < go.transform.childCount; ++childNum)
                    {
                        childGos.Add(go.transform.GetChild(childNum).gameObject);

                    }
                    // A yield with WaitFrame follows every sixth destroyed child (once c passes
                    // 5), which spreads big rooms over several frames.
                    for (int z = 0; z < childGos.Count; ++z)
                    {
                        if (childGos[z] != null)
                        {
                            Destroy(childGos[z]);
                            c++;
                        }
                        if (c > 5)
                        {
                            WaitFrame();
                            yield return new YieldInstruction();
                            c = 0;
                        }

                    }
                }
                if (ln != null)
                {
                    Destroy(ln.gameObject);
                    WaitFrame();
                    yield return new YieldInstruction();
                }
                else
                {
                    Debug.Log("node is being destroyed? by what?");
                }
            }
            yield return new YieldInstruction();
        }

        // Destroy anything left over
        for (int i = 0; i < 2; ++i)
        {
            // Each of the two sweeps takes a fresh list of all transforms. A root, or a direct
            // child of the pool, is destroyed unless it is whitelisted, is the player's root or
            // the pizza man's root, or lies inside ForceStayWhenUnloadingBounds.
            int DestroyCount = 0;
            Transform[] allTransforms = FindObjectsOfType<Transform>();


            for (int c = 0; c < allTransforms.Length; ++c)
            {
                if (allTransforms[c] != null)
                {
                    if ((allTransforms[c].transform.parent == null || allTransforms[c].transform.parent == ms_ufpsPool.transform))
                    {

                        if (!WhiteList.Contains(allTransforms[c].gameObject)
                            && StrafeMan_Controller.playerComponent.transform.root.gameObject != allTransforms[c].gameObject)
                        {
                            if (PizzaManController.ThePizzaMan != null && PizzaManController.ThePizzaMan.transform.root.gameObject == allTransforms[c].gameObject)
                            {
                                continue;
                            }
                            if (!ForceStayWhenUnloadingBounds.Contains(allTransforms[c].position))
                            {
                                vp_Utility.Destroy(allTransforms[c].gameObject);
                                DestroyCount++;
                            }
                            else
                            {
                                if (DebugUnloading)
                                {
                                    Debug.Log(allTransforms[c].gameObject + " wasn't unloaded becauseo of bounds");
                                }
                            }
                        }
                        else
                        {
                            if (DebugUnloading)
                            {
                                Debug.Log(allTransforms[c].gameObject + " wasn't unloaded because of whitelist or contains player");
                            }
                        }
                    }
                    else
                    {
                        if (DebugUnloading)
                        {
                            Debug.Log(allTransforms[c].gameObject + " wasn't unloaded because im not a root");
                        }
                    }
                }
                // Every transform costs one yield, and after six destroys a WaitFrame ends the
                // batch.
                if (DestroyCount > 5)
                {
                    WaitFrame();
                    DestroyCount = 0;
                }
                yield return new YieldInstruction();
            }

        }

        vp_PoolManager.Instance.CleanPool();
        WaitFrame();
        yield return new YieldInstruction();

        // The asset unload is polled once per MoveNext until isDone, so it never blocks a frame.
        AsyncOperation ao = UnityEngine.Resources.UnloadUnusedAssets();
        while (!ao.isDone)
        {
            yield return new YieldInstruction();
        }

        // After this, the old end room keeps its geometry but loses its SECTR sector and
        // LevelNode1 component, so later node searches no longer find it; so does a room the
        // generator hung under it (the key-card generators' vendor room, the complex's end cap).
        if (DestroyPreviousLevelEndComponent)
        {
            WhiteList.Remove(LevelEnd.gameObject);
            foreach (LevelNode1 end in LevelEnd.GetComponentsInChildren<LevelNode1>(true))
            {
                if (end.nodeClass == LevelNode1.NodeClass.E) continue;   // not a room: the slide's pieces the player rides on
                Destroy(end.gameObject.GetComponent<SECTR_Sector>());
                Destroy(end);
            }
        }

        // Marks scenes with no roots, scenes whose single root is inactive, and scenes whose roots
        // are all inactive.
        List<UnityEngine.SceneManagement.Scene> ScenesToUnload = new List<UnityEngine.SceneManagement.Scene>();
        for (int i = 0; i < UnityEngine.SceneManagement.SceneManager.sceneCount; ++i)
        {
            yield return new YieldInstruction();
            UnityEngine.SceneManagement.Scene scene = UnityEngine.SceneManagement.SceneManager.GetSceneAt(i);
            if (scene.rootCount == 0)
            {
                ScenesToUnload.Add(scene);
            }
            else if (scene.rootCount == 1)
            {
                GameObject rootGO = scene.GetRootGameObjects()[0];
                if (!rootGO.activeInHierarchy)
                {
                    ScenesToUnload.Add(scene);
                }
                else
                {
                    MapRoomController map = rootGO.GetComponent<MapRoomController>();
                    if (map != null)
                    {
                        // An active single-root map room counts as leftover once its first data
                        // entry no longer has a door node root.
                        if (map.Data[0].DoorNodeRoot == null)
                        {
                            ScenesToUnload.Add(scene);
                        }
                    }
                }
            }
            else
            {
                GameObject[] gos = scene.GetRootGameObjects();
                bool active = false;
                foreach (GameObject go in gos)
                {
                    if (go.activeInHierarchy)
                    {
                        active = true;
                    }
                }
                if (!active)
                {
                    ScenesToUnload.Add(scene);
                }

            }

        }
        for (int i = 0; i < ScenesToUnload.Count; ++i)
        {
            yield return new YieldInstruction();
            UnityEngine.SceneManagement.SceneManager.UnloadScene(ScenesToUnload[i]);
        }
        // The pool is replaced and the budget restored last, so the whole unload runs on the 1 ms
        // budget.
        ResetPool();
        GenerationStepLength = cachedTimer;
    }
    /// <summary>
    /// Works like Internal_UnloadLevel but with no node pass, end-room handling or pool reset, and
    /// with the budget left unchanged. It does two sweeps using the same whitelist, player and
    /// bounds tests, without the pizza man exemption, with a WaitFrame after every 26 destroys, and
    /// then unloads assets and scenes.
    /// </summary>
    protected IEnumerator Internal_UnloadLevelForShortcut(bool aggressive)
    {
        // Destroy anything left over
        for (int i = 0; i < 2; ++i)
        {
            int DestroyCount = 0;
            Transform[] allTransforms = FindObjectsOfType<Transform>();

            for (int c = 0; c < allTransforms.Length; ++c)
            {
                if (allTransforms[c] != null)
                {
                    if ((allTransforms[c].transform.parent == null || allTransforms[c].transform.parent == ms_ufpsPool.transform))
                    {
                        if (!WhiteList.Contains(allTransforms[c].gameObject)
                            && StrafeMan_Controller.playerComponent.transform.root.gameObject != allTransforms[c].gameObject
                            && !ForceStayWhenUnloadingBounds.Contains(allTransforms[c].position))
                        {
                            vp_Utility.Destroy(allTransforms[c].gameObject);
                            DestroyCount++;

                        }
                    }
                }
                if (DestroyCount > 25)
                {
                    WaitFrame();
                    DestroyCount = 0;
                }
                yield return new YieldInstruction();
            }

        }

        AsyncOperation ao = UnityEngine.Resources.UnloadUnusedAssets();
        while (!ao.isDone)
        {
            yield return new YieldInstruction();
        }

        List<UnityEngine.SceneManagement.Scene> ScenesToUnload = new List<UnityEngine.SceneManagement.Scene>();
        for (int i = 0; i < UnityEngine.SceneManagement.SceneManager.sceneCount; ++i)
        {
            yield return new YieldInstruction();
            UnityEngine.SceneManagement.Scene scene = UnityEngine.SceneManagement.SceneManager.GetSceneAt(i);
            // aggressive marks every scene except the active one. Otherwise a scene is marked when
            // it has no roots, or when its single root is inactive.
            if (scene.rootCount == 0 || aggressive)
            {
                if (scene != UnityEngine.SceneManagement.SceneManager.GetActiveScene())
                {
                    ScenesToUnload.Add(scene);
                }
                
            }
            else if (scene.rootCount == 1 && !scene.GetRootGameObjects()[0].activeInHierarchy)
            {
                ScenesToUnload.Add(scene);
            }
        }
        for (int i = 0; i < ScenesToUnload.Count; ++i)
        {
            yield return new YieldInstruction();
            UnityEngine.SceneManagement.SceneManager.UnloadScene(ScenesToUnload[i]);
        }
    }



    /// <summary>
    /// Moves to the next level, applying the mod-based skips below. It then resets the new level's
    /// generator and the pathing, rebuilds the step list and starts generating.
    /// </summary>
    public void BuildNextLevel()
    {
        CurrentLevel++;
        if (CurrentMod == RunMod.ShortGame)
        {
            // Levels 3, 6, 9 and 12 are skipped, so from level 2 the next level is 4.
            if (CurrentLevel == 3 || CurrentLevel == 6 || CurrentLevel == 9 || CurrentLevel == 12)
            {
                CurrentLevel++;
            }
        }
        if (CurrentMod == RunMod.Condensed)
        {
            // A level strictly between two listed levels jumps to the upper one: 2 becomes 4 and 8
            // becomes 10. Level 14 and above is left alone because no pair brackets it.
            int[] levelsToSkip = { 1, 4, 7, 10, 13 };
            for (int i = 0; i < levelsToSkip.Length - 1; ++i)
            {
                if (CurrentLevel > levelsToSkip[i] && CurrentLevel < levelsToSkip[i + 1])
                {
                    CurrentLevel = levelsToSkip[i + 1];
                    break;
                }
            }
        }

        // CurrentGeoGenerator already refers to the new level here, so it is that level's
        // generator that gets reset.
        if (!_SpeedZone)
        {
            CurrentGeoGenerator.Reset();
        }

        AstarPath.active.DangerouslyResetAllPathing();
        // Levels 5 to 7 begin with the canyon door flag set. OnEnable clears it again for a new
        // run.
        if (CurrentLevel == 5 || CurrentLevel == 6 || CurrentLevel == 7)
        {
            CanyonLoader.doorClosed = true;
        }

        SecretsInThisLevel = 0;

        BuildStepOrder();
        GenerateLevel();
    }

    /// <summary>
    /// Regenerates the current level without changing the level number; the seed is the same, so
    /// Random starts from the same state.
    /// </summary>
    public void RebuildLevel()
    {
        TheLevelGenManager.CurrentGeoGenerator.Reset();
        ResetTrackingDataStructures();
        BuildStepOrder();
        GenerateLevel();
    }

    /// <summary>
    /// Only raises the flag; the Update loop that is running ends its batch before it calls the
    /// next step.
    /// </summary>
    public void WaitFrame()
    {
        _WaitFrame = true;

    }

    public static void AddToWhiteList(GameObject G)
    {
        WhiteList.Add(G);
    }

    /// <summary>
    /// Returns whether the object was on the whitelist.
    /// </summary>
    public static bool RemoveFromWhiteList(GameObject G)
    {
        if (WhiteList.Contains(G))
        {
            WhiteList.Remove(G);
            return true;
        }
        return false;
    }




    #region NEW STATS

    /// <summary>
    /// Zeroes the player's per-level shot, headshot, hit, kill and scrap counters.
    /// </summary>
    public void ResetLevelStats()
    {
        vp_FPPlayerEventHandler eh = StrafeMan_Controller.playerComponent.myEventHandler;
        eh.BulletsShotThisLevel.Set(0);
        eh.CurrentLevelHeadshots.Set(0);
        eh.HitsThisLevel.Set(0);
        eh.KillsThisLevel.Set(0);
        eh.ScrapGottenThisLevel.Set(0);

    }

    //Leveltimer
    public void StartLevelTimer()
    {
        // Starting the timer is also when the mid save is made, outside a strafe zone and the
        // speed zone. OnlySTRAFEing is raised here so StopLevelTimer can award the achievement if
        // it is still true.
        _Time = 0f;
        if (!isStrafeZone && CurrentZone != eCurrentZone.SpeedZone)
        {
            CreateMidSave();
        }

        StrafeMan_Controller.playerComponent.OnlySTRAFEing = true;
    }

    /// <summary>
    /// Skips Murderzone, skips a quick save that already matches this level and seed, and skips
    /// level 13. Past level 1 it writes a quick save; on level 1 it saves only under StandardFPS.
    /// </summary>
    public void CreateMidSave()
    {
        if (CurrentZone == eCurrentZone.Murderzone)
        {
            return;
        }

        if (STRAFESave.GetCachedSave().quickSave != null)
        {
            // Avoids writing a second save for the same level and seed, for example when the timer
            // is restarted.
            if (STRAFESave.GetCachedSave().quickSave.CurrentLevel == LevelGenManager.CurrentLevel
            && STRAFESave.GetCachedSave().quickSave.Seed == LevelGenManager.TheLevelGenManager.InUseSeed)
            {
                return;
            }
        }

        if (CurrentLevel == 13)
        {
            return;
            //since 13 has a save tube imediantly.
        }


        if (CurrentLevel > 1)
        {
            STRAFESave.CreateQuickSave(true, true);
        }
        else
        {
            if (CurrentMod == RunMod.StandardFPS)
            {
                STRAFESave.CreateLevel1QuickSave();
            }
        }
    }

    /// <summary>
    /// Records the time only when the timer was running, and awards the achievement if
    /// OnlySTRAFEing is still set. Calling it twice records once.
    /// </summary>
    public void StopLevelTimer()
    {

        if (_Time != -1f)
        {
            LevelLength.Add(_Time);
            if (StrafeMan_Controller.playerComponent.OnlySTRAFEing)
            {
                AchievementManager.UnlockAchievement(AchievementManager.AchievementId.THAT_WAS_REALLY_DUMB);
            }
        }
        _Time = -1f;
    }

    /// <summary>
    /// With recorded lengths [30, 45] and a running timer at 10, the result is 85. With no lengths
    /// and no timer it is 0.
    /// </summary>
    public float TotalPlayTime()
    {
        if (LevelLength.Count == 0 && _Time == -1f)
        {
            return 0f;
        }

        if (LevelLength.Count == 0 && _Time != -1f)
        {
            return _Time;
        }

        if (_Time == -1f)
        {
            return LevelLength.Sum();
        }

        return LevelLength.Sum() + _Time;
    }

    /// <summary>
    /// The running time takes priority while the timer is on; otherwise the last recorded length is
    /// returned.
    /// </summary>
    public float MostRecentTime()
    {
        if (LevelLength.Count == 0 && _Time == -1f)
        {
            return 0f;
        }

        if (_Time != -1f)
        {
            return _Time;
        }

        if (_Time == -1f)
        {
            return LevelLength[LevelLength.Count - 1];
        }
        return 0f;
    }
    #endregion

    /// <summary>
    /// Adds an entry with zero uses the first time a room index is seen. Later calls with the same
    /// index change nothing, even when they pass another name or class.
    /// </summary>
    public void RecordLevelUseID(int i, string s, LevelNode1.NodeClass nodeclass)
    {
        var query = from l in LevelsUsed
                    where l.LevelIndex == i
                    select l;

        if (query.FirstOrDefault() == null)
        {
            LevelsUsed.Add(new LevelUse(i, 0, s, nodeclass));
        }
    }

    /// <summary>
    /// Increments the first entry with that name. A name that was never recorded only logs an
    /// error.
    /// </summary>
    public void RecordLevelUsedByName(string s)
    {
        var query = from l in LevelsUsed
                    where l.Name == s
                    select l;
        if (query.FirstOrDefault() != null)
        {
            LevelUse l = query.First();
            l.TimesUsed++;
        }
        else
        {
            Debug.LogError("Something is not set up properly.  You should always record leveluse ids" +
                " before you try to record the level was used");
        }

    }

    /// <summary>
    /// Picks candidate rooms, favouring those used less. Rooms never recorded or with zero uses go
    /// in directly. If that already exceeds TotalRoomsInLevel, the list is returned as it is;
    /// otherwise it is topped up from used rooms until it holds TotalRoomsInLevel + 3, and the
    /// unused B-class rooms are appended again.
    /// </summary>
    public List<int> AdjustValidNodes(List<int> validNodes, int TotalRoomsInLevel)
    {


        List<int> rt = new List<int>();
        List<LevelUse> usedRooms = new List<LevelUse>();
        List<int> deadEnds = new List<int>();
        foreach (int i in validNodes)
        {
            var query = from l in LevelsUsed
                        where l.LevelIndex == i
                        select l;
            if (query.FirstOrDefault() == null)
            {
                //we add because we have never included this room in a level
                rt.Add(i);
            }
            else if (query.First().TimesUsed == 0)
            {
                if (query.First().NodeClass == LevelNode1.NodeClass.B)
                {
                    //we like to force these to be a part of the level, but they will be added twice.
                    deadEnds.Add(i);
                }
                rt.Add(i);
            }
            else
            {
                usedRooms.Add(query.First());
            }
        }
        // This early return skips the second copy of the dead ends.
        if (rt.Count > TotalRoomsInLevel)
        {
            return rt;
        }

        // Example: with TotalRoomsInLevel 3 and three fresh rooms, draws from the used rooms
        // continue until the list holds 6. Each draw uses the seeded Random, so the same seed
        // repeats the same picks.
        while (rt.Count < TotalRoomsInLevel + 3)
        {
            LevelUse u = SeededRandom.GetSeededRandom(usedRooms, Random.NextDouble());
            float random = 1;
            // The acceptance chance halves per use and is clamped to [0.2, 1]. One use gives 0.5,
            // two give 0.25, and three give 0.125, which is raised to 0.2. Rooms already in the
            // list are not added again.
            for (int i = 0; i < u.TimesUsed; ++i)
            {
                random = random / 2;
            }
            random = Mathf.Clamp(random, .2f, 1);
            if (Random.NextDouble() < random)
            {
                if (!rt.Contains(u.LevelIndex))
                {
                    rt.Add(u.LevelIndex);
                }
            }
        }
        // Unused B-class rooms are now in the list twice, which gives them a second chance of
        // being chosen.
        rt.AddRange(deadEnds);
        return rt;
    }
    /// <summary>
    /// Clears the static enemy lists and drops dead health-handler entries before a new level is
    /// built.
    /// </summary>
    protected void ResetTrackingDataStructures()
    {
        Enemy_Controller.enemies.Clear();
        Enemy_Controller.EnemiesInLevel.Clear();
        CleanHealthHandlers();
    }

    /// <summary>
    /// Rebuilds the handler dictionary without entries whose key compares equal to null.
    /// </summary>
    public static void CleanHealthHandlers()
    {
        HealthHandler.Handlers = HealthHandler.Handlers.Where(h => h.Key != null)
                              .ToDictionary(h => h.Key, h => h.Value);
    }

    /// <summary>
    /// Stops Update from running further steps. currentStep and the step list are left as they are,
    /// and GenerateLevel starts again from step 0.
    /// </summary>
    public void ForceStopLevelGen()
    {
        GeneratingLevel = false;
    }

    /// <summary>
    /// Runs once after a quick restart's generation, because it removes itself first. It plays the
    /// wipe, teleports the player, disables the teleporter's collider, pops the controller
    /// restriction and clears QuickRestart.
    /// </summary>
    public void FinishQuickRestart()
    {
        TheLevelGenManager.DoneGenerating -= FinishQuickRestart;
        FindObjectOfType<DoomStyleWipe>().DoIt(-1);
        teleportActions action = FindObjectOfType<teleportActions>();
        action.teleport();

        FindObjectOfType<teleportActions>().GetComponent<Collider>().enabled = false;
        ControllerMapManager.PopRestriction();
        QuickRestart = false;
    }

    /// <summary>
    /// Runs once after a quick-save load's generation. It restores the player and position, applies
    /// the mod, and then decides whether the quick save survives.
    /// </summary>
    public void FinishQuickSaveLoad()
    {
        TheLevelGenManager.DoneGenerating -= FinishQuickSaveLoad;
        STRAFESave.LoadQuickSavePlayer();
        FindObjectOfType<DoomStyleWipe>().DoIt(-1);
        FindObjectOfType<teleportActions>().SetPlayerPosFromSave();
        SetMod();
        ControllerMapManager.PopRestriction();
        if (CurrentMod == RunMod.StandardFPS)
        {
            if (STRAFESave.GetCachedSave().quickSave != null)
            {
                // Under StandardFPS, a save made with another modifier is cleared; a matching one
                // is kept and marked as a mid save. With any other mod the quick save is cleared.
                if (new ModSet() { modset = STRAFESave.GetCachedSave().quickSave.Modifier } != RunMod.StandardFPS)
                {
                    STRAFESave.ClearQuickSave();
                }
                else
                {

                    STRAFESave.GetCachedSave().quickSave.MidSave = true;
                    STRAFESave.SaveCachedSave();
                }
            }
        }
        else
        {
            STRAFESave.ClearQuickSave();
        }
        LoadQuickSave = false;
    }

    /// <summary>
    /// Places the save tube and its terminal under the current end node, using fixed offsets for
    /// each zone and zoneLevel. Pressing the terminal plays the tube animation.
    /// </summary>
    public void SpawnSaveTube()
    {

        GameObject tube = null;
        GameObject terminal = null;
        tube = Instantiate(Resources.Load("Save Tube/save_tube")) as GameObject;
        SaveTubeController saveTubeController = tube.GetComponent<SaveTubeController>();
        if (CurrentZone == eCurrentZone.Icarus)
        {
            terminal = Instantiate(Resources.Load("Save Tube/save_terminal")) as GameObject;
        }
        else
        {
            terminal = Instantiate(Resources.Load("Save Tube/save_terminal1")) as GameObject;
        }
        tube.transform.SetParent(TheLevelGenManager.CurrentGeoGenerator.EndNode.transform);
        terminal.transform.SetParent(tube.transform.parent);
        // The terminal is parented to the end node beside the tube, not to the tube itself.
        terminal.GetComponent<StrafeButton>().onPressed += tube.GetComponent<SaveTubeController>().ActivateTubeAnim;
        if (CurrentZone == eCurrentZone.Icarus)
        {
            saveTubeController.assumeLoadingTriggered = true;
            tube.transform.localPosition = new Vector3(44.25f, 126.13f, -8.73f);
            tube.transform.localRotation = Quaternion.Euler(0, 90, 0);
            
            terminal.transform.localPosition = new Vector3(39f, 128f, .94f);
            terminal.transform.localRotation = Quaternion.Euler(0, 90, 0);

            // In Icarus, the three cardboard boxes in the end room are hidden.
            foreach (Transform child in tube.transform.parent)
            {
                if (child.name == "cardboardbox_01" || child.name == "cardboardbox_02" || child.name == "cardboardbox_03")
                {
                    child.gameObject.SetActive(false);
                }
            }
        }
        if (CurrentZone == eCurrentZone.Canyon)
        {
            saveTubeController.assumeLoadingTriggered = true;
            if (zoneLevel == 1)
            {
                tube.transform.localPosition = new Vector3(2.1f, -10.5f, -18.844f);
                tube.transform.localRotation = Quaternion.Euler(352.263f, 0, 0);
                terminal.transform.localPosition = new Vector3(-4.33f, -7.85f, -22.11f);
                terminal.transform.localRotation = Quaternion.Euler(277.67f, 180, 180);
                
            }
            if (zoneLevel == 2)
            {
                tube.transform.localPosition = new Vector3(-12.203f, 14.718f, -4.28f);
                tube.transform.localRotation = Quaternion.Euler(0, 180, 0);
                //end Is at -7.5 17.19 -7.135
                terminal.transform.localPosition = new Vector3(-7.5f, 17.19f, -7.135f);
                terminal.transform.localRotation = Quaternion.Euler(270, 0, 0);
            }
            // && binds tighter than ||, so this branch covers zoneLevel 3, and zoneLevel 2 under
            // ShortGame, overriding the zoneLevel 2 placement set just above.
            if (zoneLevel == 3 || CurrentMod == RunMod.ShortGame && zoneLevel == 2)
            {
                tube.transform.localPosition = new Vector3(-25.157f, 3.45f, 80f);
                tube.transform.localRotation = Quaternion.Euler(0, 0, 0);
                terminal.transform.localPosition = new Vector3(-30.26f, 6f, 82.78f);
                terminal.transform.localRotation = Quaternion.Euler(270, 180, 0);
            }
        }
        if (CurrentZone == eCurrentZone.Cave)
        {
            saveTubeController.assumeLoadingTriggered = false;
            tube.transform.localPosition = new Vector3(15.63f, .25f, 7f);
            tube.transform.localRotation = Quaternion.Euler(0, 0, 0);
            terminal.transform.localPosition = new Vector3(15.02f, 2.42f, 0);
            terminal.transform.localRotation = Quaternion.Euler(270, 0, 0);
        }
        if (CurrentZone == eCurrentZone.Complex)
        {
            saveTubeController.assumeLoadingTriggered = false;
            if (zoneLevel != 3)
            {
                tube.transform.localPosition = new Vector3(3.5f, 7.16f, 25f);
                tube.transform.localRotation = Quaternion.Euler(0, 270, 0);
                terminal.transform.localPosition = new Vector3(0.34f, 9.5f, 25.68f);
                terminal.transform.localRotation = Quaternion.Euler(270, 180, 0);
                // Complex gets no save tube on zoneLevel 3, and none on zoneLevel 2 under
                // ShortGame.
                if (zoneLevel == 2 && CurrentMod == RunMod.ShortGame)
                {
                    Destroy(tube);
                    Destroy(terminal);
                }
            }
            else
            {
                Destroy(tube);
                Destroy(terminal);
            }
        }
    }
    /// <summary>
    /// Places the arrival tube under the current start node. Its offsets must stay in step with
    /// getLoadTubePosition; several of them repeat the save-tube offsets of the previous zone
    /// level.
    /// </summary>
    public void SpawnLoadTube()
    {
        GameObject tube = null;
        tube = Instantiate(Resources.Load("Save Tube/save_tube_loading_in")) as GameObject;
        tube.transform.SetParent(TheLevelGenManager.CurrentGeoGenerator.StartNode.transform);

        if (CurrentZone == eCurrentZone.Icarus)
        {
            
            if (zoneLevel == 2)
            {
                tube.transform.localPosition = new Vector3(11.07f, -2f, -43.7f);
                tube.transform.localRotation = Quaternion.Euler(0, 90, 0);
            }

            if (zoneLevel == 3)
            {
                tube.transform.localPosition = new Vector3(-10.5f, 6f, 23.75f);
                tube.transform.localRotation = Quaternion.Euler(0, 270, 0);
            }
        }
        if (CurrentZone == eCurrentZone.Canyon)
        {
            if (zoneLevel != 1)
            {
                // On Canyon levels after the first, the canyon loader is told that loading is
                // complete.
                tube.transform.parent.GetComponentInChildren<CanyonLoader>().SetLoadingAsComplete();
            }
            if (zoneLevel == 1)
            {
                tube.transform.localPosition = new Vector3(-27.18f, -11.6f, -34.2f);
                tube.transform.localRotation = Quaternion.Euler(354.92f, 171.1f, 2.2f);
            }
            if (zoneLevel == 2)
            {
                tube.transform.localPosition = new Vector3(2.1f, -10.5f, -18.85f);
                tube.transform.localRotation = Quaternion.Euler(352.263f, 0, 0);
            }
            if (zoneLevel == 3)
            {
                tube.transform.localPosition = new Vector3(-12.203f, 14.718f, -4.28f);
                tube.transform.localRotation = Quaternion.Euler(0, 180, 0);
            }
        }
        if (CurrentZone == eCurrentZone.Cave)
        {
            if (zoneLevel == 1)
            {
                tube.transform.localPosition = new Vector3(36.27f, -11.5f, -37.2f);
                tube.transform.localRotation = Quaternion.Euler(0, 0, 0);
                // On Cave level 1 the start room's Trashcan is hidden.
                foreach (Transform child in tube.transform.parent)
                {
                    if (child.name == "Trashcan")
                    {
                        child.gameObject.SetActive(false);
                    }
                }
            }
            if (zoneLevel == 2)
            {
                tube.transform.localPosition = new Vector3(1.04f, 7.98f, 60f);
                tube.transform.localRotation = Quaternion.Euler(0, 180, 0);
                FindObjectOfType<CaveLoader>().SetLightsForZonelevel2();
                tube.transform.parent.GetChild(0).gameObject.SetActive(true);
            }
            if (zoneLevel == 3)
            {
                tube.transform.localPosition = new Vector3(19.75f, 5.25f, 10.25f);
                tube.transform.localRotation = Quaternion.Euler(0, 270, 0);
                tube.transform.parent.GetChild(0).gameObject.SetActive(true);
            }
        }
        if (CurrentZone == eCurrentZone.Complex)
        {
            if (zoneLevel == 1)
            {
                tube.transform.localPosition = new Vector3(4.854f, 2.5f, -14.03f);
                tube.transform.localRotation = Quaternion.Euler(0, 0, 0);
            }
            if (zoneLevel == 2)
            {
                tube.transform.localPosition = new Vector3(79.98f, 20.16f, -115f);
                tube.transform.localRotation = Quaternion.Euler(0, 0, 0);
            }
            if (zoneLevel == 3)
            {
                tube.transform.localPosition = new Vector3(25.8f, -4.5f, 16.7f);
                tube.transform.localRotation = Quaternion.Euler(0, 0, 0);
            }
        }
    }
    /// <summary>
    /// Returns the same offsets SpawnLoadTube uses, relative to the start node. It returns null for
    /// Icarus zoneLevel 1 and for zones with no table.
    /// </summary>
    public Tuple<Vector3, Quaternion> getLoadTubePosition()
    {
        if (CurrentZone == eCurrentZone.Icarus)
        {
            if (zoneLevel == 2)
            {
                Vector3 pos = new Vector3(11.07f, -2f, -43.7f);
                Quaternion rot = Quaternion.Euler(0, 90, 0);
                return new Tuple<Vector3, Quaternion>(pos, rot);
            }
            if (zoneLevel == 3)
            {
                Vector3 pos = new Vector3(-10.5f, 6f, 23.75f);
                Quaternion rot = Quaternion.Euler(0, 270, 0);
                return new Tuple<Vector3, Quaternion>(pos, rot);
            }

        }
        if (CurrentZone == eCurrentZone.Canyon)
        {
            if (zoneLevel == 1)
            {
                Vector3 pos = new Vector3(-27.18f, -11.6f, -34.2f);
                Quaternion rot = Quaternion.Euler(354.92f, 171.1f, 2.2f);
                return new Tuple<Vector3, Quaternion>(pos, rot);
            }
            if (zoneLevel == 2)
            {
                Vector3 pos = new Vector3(2.1f, -10.5f, -18.85f);
                Quaternion rot = Quaternion.Euler(352.263f, 0, 0);
                return new Tuple<Vector3, Quaternion>(pos, rot);
            }
            if (zoneLevel == 3)
            {
                Vector3 pos = new Vector3(-12.203f, 14.718f, -4.28f);
                Quaternion rot = Quaternion.Euler(0, 180, 0);
                return new Tuple<Vector3, Quaternion>(pos, rot);
            }
        }
        if (CurrentZone == eCurrentZone.Cave)
        {
            if (zoneLevel == 1)
            {
                Vector3 pos = new Vector3(36.27f, -11.5f, -37.2f);
                Quaternion rot = Quaternion.Euler(0, 0, 0);
                return new Tuple<Vector3, Quaternion>(pos, rot);
            }
            if (zoneLevel == 2)
            {
                Vector3 pos = new Vector3(1.04f, 7.98f, 60f);
                Quaternion rot = Quaternion.Euler(0, 180, 0);
                return new Tuple<Vector3, Quaternion>(pos, rot);
            }
            if (zoneLevel == 3)
            {
                Vector3 pos = new Vector3(19.75f, 5.25f, 10.25f);
                Quaternion rot = Quaternion.Euler(0, 270, 0);
                return new Tuple<Vector3, Quaternion>(pos, rot);
            }
        }
        if (CurrentZone == eCurrentZone.Complex)
        {
            if (zoneLevel == 1)
            {
                Vector3 pos = new Vector3(4.854f, 2.5f, -14.03f);
                Quaternion rot = Quaternion.Euler(0, 0, 0);
                return new Tuple<Vector3, Quaternion>(pos, rot);
            }
            if (zoneLevel == 2)
            {
                Vector3 pos = new Vector3(79.98f, 20.16f, -115f);
                Quaternion rot = Quaternion.Euler(0, 0, 0);
                return new Tuple<Vector3, Quaternion>(pos, rot);
            }
            if (zoneLevel == 3)
            {
                Vector3 pos = new Vector3(25.8f, -4.5f, 16.7f);
                Quaternion rot = Quaternion.Euler(0, 0, 0);
                return new Tuple<Vector3, Quaternion>(pos, rot);
            }
        }
        return null;
    }

    /// <summary>
    /// Called when the player enters a secret under HyperDrive or LowGrav.
    /// </summary>
    private void ResetGravity()
    {
        Physics.gravity = RegularGravity;
    }

    /// <summary>
    /// Called when the player returns from a secret, restoring the modded gravity stored in SetMod.
    /// </summary>
    private  void ReApplyGravity()
    {
        Physics.gravity = CurrentModifiedGravity;
    }
    
    /// <summary>
    /// After 0.1 s, gives and equips QuickWeapon and sets it as the primary. Any other value only
    /// sets fists as the primary. It also turns off mouse updates on the first vp_FPWeapon found.
    /// </summary>
    void setWeaponOnQuickRestart()
    {
        vp_Timer.In(.1f, delegate()
        {
            switch (QuickWeapon)
            {
                case StrafeMan_Controller.primaryGun.Machinegun:

                    StrafeMan_Controller.playerComponent.myEventHandler.AddItem.Try(new object[] { "StrafeMachineGun", 1 });
                    StrafeMan_Controller.playerComponent.myEventHandler.SetWeaponByName.Try("StrafeMachineGun");
                    StrafeMan_Controller.playerComponent.PrimaryWeapon = StrafeMan_Controller.primaryGun.Machinegun;
                    StrafeMan_Controller.playerComponent.UpgradeWeaponType = StrafeMan_Controller.playerComponent.GetComponentInChildren<UpgradeWeaponTypes>();

                    // Disabling and then enabling the first secondary fire reruns its enable logic
                    // on the newly equipped gun.
                    StrafeMan_Controller.playerComponent.UpgradeWeaponType.SecondaryFires[0].enabled = false;
                    StrafeMan_Controller.playerComponent.UpgradeWeaponType.SecondaryFires[0].enabled = true;

                    break;

                case StrafeMan_Controller.primaryGun.Shotgun:

                    StrafeMan_Controller.playerComponent.myEventHandler.AddItem.Try(new object[] { "StrafeShotgun", 1 });
                    StrafeMan_Controller.playerComponent.myEventHandler.SetWeaponByName.Try("StrafeShotgun");
                    StrafeMan_Controller.playerComponent.PrimaryWeapon = StrafeMan_Controller.primaryGun.Shotgun;
                    StrafeMan_Controller.playerComponent.UpgradeWeaponType = StrafeMan_Controller.playerComponent.GetComponentInChildren<UpgradeWeaponTypes>();

                    StrafeMan_Controller.playerComponent.UpgradeWeaponType.SecondaryFires[0].enabled = false;
                    StrafeMan_Controller.playerComponent.UpgradeWeaponType.SecondaryFires[0].enabled = true;

                    break;
                case StrafeMan_Controller.primaryGun.Railgun:

                    StrafeMan_Controller.playerComponent.myEventHandler.AddItem.Try(new object[] { "StrafeRailgun", 1 });
                    StrafeMan_Controller.playerComponent.myEventHandler.SetWeaponByName.Try("StrafeRailgun");
                    StrafeMan_Controller.playerComponent.PrimaryWeapon = StrafeMan_Controller.primaryGun.Railgun;
                    StrafeMan_Controller.playerComponent.UpgradeWeaponType = StrafeMan_Controller.playerComponent.GetComponentInChildren<UpgradeWeaponTypes>();

                    StrafeMan_Controller.playerComponent.UpgradeWeaponType.SecondaryFires[0].enabled = false;
                    StrafeMan_Controller.playerComponent.UpgradeWeaponType.SecondaryFires[0].enabled = true;

                    break;

                // UnChoosen and Fists both land here. No item is added, only the primary is
                // changed.
                default:
                    StrafeMan_Controller.playerComponent.PrimaryWeapon = StrafeMan_Controller.primaryGun.Fists;
                    break;
            }
            vp_FPWeapon weapon = StrafeMan_Controller.playerComponent.GetComponentInChildren<vp_FPWeapon>();
            if (weapon != null)
            {
                weapon.shouldUpdateMouse = false;
            }
        });
    }

    /// <summary>
    /// Same timed weapon restore as setWeaponOnQuickRestart, used when loading a quick save; a
    /// change to one of them needs the same change in the other.
    /// </summary>
    void  setWeaponOnQuickSaveLoad()
    {
        vp_Timer.In(.1f, delegate()
        {
            switch (QuickWeapon)
            {
                case StrafeMan_Controller.primaryGun.Machinegun:

                    StrafeMan_Controller.playerComponent.myEventHandler.AddItem.Try(new object[] { "StrafeMachineGun", 1 });
                    StrafeMan_Controller.playerComponent.myEventHandler.SetWeaponByName.Try("StrafeMachineGun");
                    StrafeMan_Controller.playerComponent.PrimaryWeapon = StrafeMan_Controller.primaryGun.Machinegun;
                    StrafeMan_Controller.playerComponent.UpgradeWeaponType = StrafeMan_Controller.playerComponent.GetComponentInChildren<UpgradeWeaponTypes>();

                    StrafeMan_Controller.playerComponent.UpgradeWeaponType.SecondaryFires[0].enabled = false;
                    StrafeMan_Controller.playerComponent.UpgradeWeaponType.SecondaryFires[0].enabled = true;

                    break;

                case StrafeMan_Controller.primaryGun.Shotgun:

                    StrafeMan_Controller.playerComponent.myEventHandler.AddItem.Try(new object[] { "StrafeShotgun", 1 });
                    StrafeMan_Controller.playerComponent.myEventHandler.SetWeaponByName.Try("StrafeShotgun");
                    StrafeMan_Controller.playerComponent.PrimaryWeapon = StrafeMan_Controller.primaryGun.Shotgun;
                    StrafeMan_Controller.playerComponent.UpgradeWeaponType = StrafeMan_Controller.playerComponent.GetComponentInChildren<UpgradeWeaponTypes>();

                    StrafeMan_Controller.playerComponent.UpgradeWeaponType.SecondaryFires[0].enabled = false;
                    StrafeMan_Controller.playerComponent.UpgradeWeaponType.SecondaryFires[0].enabled = true;

                    break;
                case StrafeMan_Controller.primaryGun.Railgun:

                    StrafeMan_Controller.playerComponent.myEventHandler.AddItem.Try(new object[] { "StrafeRailgun", 1 });
                    StrafeMan_Controller.playerComponent.myEventHandler.SetWeaponByName.Try("StrafeRailgun");
                    StrafeMan_Controller.playerComponent.PrimaryWeapon = StrafeMan_Controller.primaryGun.Railgun;
                    StrafeMan_Controller.playerComponent.UpgradeWeaponType = StrafeMan_Controller.playerComponent.GetComponentInChildren<UpgradeWeaponTypes>();

                    StrafeMan_Controller.playerComponent.UpgradeWeaponType.SecondaryFires[0].enabled = false;
                    StrafeMan_Controller.playerComponent.UpgradeWeaponType.SecondaryFires[0].enabled = true;

                    break;

                default:
                    StrafeMan_Controller.playerComponent.PrimaryWeapon = StrafeMan_Controller.primaryGun.Fists;
                    break;
            }
            vp_FPWeapon weapon = StrafeMan_Controller.playerComponent.GetComponentInChildren<vp_FPWeapon>();
            if (weapon != null)
            {
                weapon.shouldUpdateMouse = false;
            }
        });
    }
    
}
