/*
 * Keeps the player's lasting progress, settings and a mid-run snapshot in one serializable object,
 * which BinaryFormatter writes to Save.STRAFE under Unity's persistent data path. Static helpers
 * share a single cached instance: GetCachedSave loads it on first use, and changes to it reach
 * disk only when SaveCachedSave or Save runs. Load reads the main file through a binder that
 * limits which types may be built, fills in collections that older files lack, updates the version
 * marker and writes a backup copy. If the main file fails, Load tries the backup, and otherwise
 * builds a fresh object. The quick-save methods copy run state from the live player, inventory and
 * level generator into a QuickSave, and the two restore halves copy it back: level generation
 * first, then the player.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// BinaryFormatter does not run constructors or field initializers when it reads a file back, so
/// any field missing from an older file comes back null or zero. That is why Load re-creates the
/// collections below.
/// </summary>
[Serializable]
public class STRAFESave
{
#pragma warning disable
	private const bool RomerosBitch = true;
	public float UnlockableXP;
	public int TotalCoinzAcquired;
	public int CurrentCoinz;
	public bool PlayedOnce;
	public int CrosshairColor;

	public MurderZoneMenuController.ZoneStats[] MurderzoneStats = new MurderZoneMenuController.ZoneStats[4];

	public bool MurderzonePopupSeen;
	public bool SpeedzonePopupSeen;
	public bool StrafezonePopupSeen;
	public int TotalPlays;
	public int TotalWins;
	public int TotalScrap;
	public int EnemiesKilled;
	public int BloodSpilled;
	public int TotalHeadshots;
	public int SecretsFound;
	public float LastTime;
	public int LastCredits;
	public int LastScrap;
	/// <summary>
	/// Has no initializer; GetStatsForLeaderboard creates the list the first time it finds it null.
	/// </summary>
	public List<OnlineData.SpeedzoneStats> SpeedZoneStats;
	public int crowns;
	public int ValueWins;
	public bool MurderzoneInitialized;
	public float MurderzoneEXP;
	public int Controls;
	public int AutoAim;
	public int ControllerLayout;
	public bool tutorialSkipped;
	public bool elevatorUsed;
	public bool mouseInvert;
	public bool Subtitles;
	public int JobiesKilled;
	public int PaintingsDestroyed;
	public int BarrelsBlownUp;
	public int SpeedzoneRunsShotgun;
	public int SpeedzoneRunsMachinegun;
	public int SpeedzoneRunsRailgun;
	public int StrafezoneEXP;
	/// <summary>
	/// Load replaces a null value with an empty list.
	/// </summary>
	public List<String> SpeedzoneQuotes = new List<String>();
	public int Language;
	public VideoController.VideoSettings videoSettings;
	public bool LowResMode;
	public bool LowSpecMode;
	/// <summary>
	/// Null when no run snapshot exists. ClearQuickSave sets it back to null, and both create
	/// methods replace it whole.
	/// </summary>
	public QuickSave quickSave;
	public float PreviousRun;
	public float PreviousBest;
	public int totalDeaths;
	public LevelGenManager.eCurrentZone mostExposedZone;

	bool ConvertBitCoinToDogeCoin;

	bool iddqd;
    private int ForcedGlitches = 420;
    private double RandomSongChance = .001;
    private string RandomSongPath = "/mp3/STRAFE/tubthumper.wav";

    public bool NGP_Pref;
    public bool looper;
    public int highestLoop;

    public bool ratsCompleted;
    public bool luftCompleted;
    public bool weltelixCompleted;
    public bool gungeonCompleted;
    public bool jumpMapCompleted;
    public bool goingHomeCompleted;
    public bool trappyCompleted;
    
    public bool jobyWin;
    public bool gameWonMG;
    public bool gameWonSG;
    public bool gameWonRG;

    public bool ngPopup;

    /// <summary>
    /// Load compares this with 1.4f.ToString() and overwrites it when they differ. A null value on
    /// a save with at least one win also sets looper.
    /// </summary>
    public string gameVersion;
    private bool GenerateEnemySouls = true;

#pragma warning restore

    /// <summary>
    /// Load sets this true after it reads the main file, and it is false on fresh objects. Its
    /// backing field is serialized too, so a save read from the backup keeps whatever value was
    /// stored there.
    /// </summary>
    public bool LoadedFromFile
	{
		get;
		private set;
	}

    /// <summary>
    /// The one instance every static helper reads and writes. It stays null until the first
    /// GetCachedSave. Deleting the file in ResetSave leaves it as it is.
    /// </summary>
    [NonSerialized]
    private static STRAFESave cachedSave;


	public string LastLevel = "";
	public string LastWeapon = "";
	public string LastKilledBy = "";
	public List<int> LastRunItems = new List<int>();

	/// <summary>
	/// Three entries. Load restores a three-entry array when the file holds null.
	/// </summary>
	public float[] GunUsage = new float[3];

	/// <summary>
	/// Twelve entries, restored at that size by Load when the file holds null.
	/// </summary>
	public int[] DOSUnlocks = new int[12];

	/// <summary>
	/// Load pads a shorter stored array with false up to 25 entries. A file holding 20 entries gets
	/// 5 false values appended.
	/// </summary>
	public bool[] ModUnlocks = new bool[25];

	public float mouseSensitivity = 5;
	/// <summary>
	/// A stored 0 is read back by Load as 5.
	/// </summary>
	public float mouseSensitivityY = 5;
	public float FOV = 88;
	public float weaponScale = .775f;
	public float HudSize = 9f;
	/// <summary>
	/// Load reads a stored 0 back as 1, and musicVolume below follows the same rule, so a volume of
	/// zero does not last past a reload.
	/// </summary>
	public float sfxVolume = 1f;
	public float musicVolume = 1f;
	public float voicePitch = 1f;
	public string gender = "Male";
	public float screenshakeModifier = 1f;
	public float brightness = 0.5f;
    public string MyName = "";
    public bool AutoSwitchGuns = true;
    public List<int> gravestoneBackers = new List<int>();

    /// <summary>
    /// Twelve entries, restored at that size by Load when the file holds null.
    /// </summary>
    public bool[] teleporterParts = new bool[12];


    /// <summary>
    /// Looks for the first entry whose Seed and WeaponUsed both match. If none exists, it adds one
    /// with just those two values and writes the whole save file at once. The object returned is
    /// the one held in the list, so later changes to it reach disk on the next SaveCachedSave.
    /// </summary>
    public static OnlineData.SpeedzoneStats GetStatsForLeaderboard(int seed, int WeaponUsed)
    {
        var save = GetCachedSave();

        if (save.SpeedZoneStats == null)
            save.SpeedZoneStats = new List<OnlineData.SpeedzoneStats>();

        var matching = save.SpeedZoneStats.Where(x => x.Seed == seed && x.WeaponUsed == WeaponUsed).FirstOrDefault();

        if (matching == null)
        {
            matching = new OnlineData.SpeedzoneStats();
            matching.Seed = seed;
            matching.WeaponUsed = WeaponUsed;
            save.SpeedZoneStats.Add(matching);
            SaveCachedSave();
        }

        return matching;
    }

    /// <summary>
    /// Loads from disk only while nothing is cached. Every later call returns the same object until
    /// the process ends.
    /// </summary>
    public static STRAFESave GetCachedSave()
    {
        if (cachedSave == null)
        {
            cachedSave = Load();
        }

        return cachedSave;
    }

    /// <summary>
    /// Writes the cached instance to the main file. If nothing is cached yet, Load runs first, so
    /// this can also create or restore the file.
    /// </summary>
    public static void SaveCachedSave()
    {
        var save = STRAFESave.GetCachedSave();

        Save(save);
    }

    /// <summary>
    /// Checks only the main file; the backup is checked by hasBackUp.
    /// </summary>
    public static bool HasSave()
    {
        return File.Exists(Application.persistentDataPath + "/Save.STRAFE");

    }

    public static bool hasBackUp()
    {
        return File.Exists(Application.persistentDataPath + "/Save_BackUp.STRAFE");
    }

    /// <summary>
    /// File.Create truncates an existing file or makes a new one. The file name is appended
    /// straight to the data path, so it must begin with a slash.
    /// </summary>
    public static void Save(STRAFESave save, string fileName = "/Save.STRAFE")
    {
        using (var file = File.Create(Application.persistentDataPath + fileName))
        {
            var bf = new BinaryFormatter();

            bf.Serialize(file, save);

            file.Close();
        }

    }

    /// <summary>
    /// When the main file exists, this only deletes it and writes nothing new. When it is absent,
    /// it writes a default save whose video settings come from the current screen width.
    /// GetCachedSave then returns the cached object if one exists, and otherwise loads the file
    /// just written.
    /// </summary>
    public static void ResetSave()
    {
        if (HasSave())
        {
            File.Delete(Application.persistentDataPath + "/Save.STRAFE");
        }
        else
        {
            var COPY = new STRAFESave()
            {
                LoadedFromFile = false,
                videoSettings = new VideoController.VideoSettings(Screen.currentResolution.width)
            };
            Save(COPY);
            STRAFESave.GetCachedSave();
        }
    }

    /// <summary>
    /// Reads back only the types that a save's own fields hold, and what those hold in turn; any
    /// other type in the file throws before it is built, so the file counts as malformed.
    /// </summary>
    sealed class SaveBinder : SerializationBinder
    {
        /// <summary>
        /// Built on the first BindToType call and shared by every binder instance after that.
        /// </summary>
        static HashSet<Type> allowed;

        /// <summary>
        /// Resolves the name BinaryFormatter stored, then rejects any type outside the allowed set.
        /// The exception aborts Deserialize, and Load's catch blocks handle it like any other
        /// unreadable file.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (allowed == null)
            {
                allowed = new HashSet<Type>();
                Allow(typeof(STRAFESave));
            }

            // Generic names arrive in full. A List<int> field, for example, resolves to that
            // closed type, which Allow added while walking LastRunItems.
            var type = Type.GetType(typeName + ", " + assemblyName);
            if (type == null || !allowed.Contains(type))
                throw new SerializationException("Not a type of the save: " + typeName);
            return type;
        }

        /// <summary>
        /// A second visit stops at once because Add returns false, which also ends cycles between
        /// types. Arrays add their element type, and generics add their arguments, so
        /// List&lt;LevelUse&gt; adds LevelUse. Only serializable types are walked further, through
        /// the instance fields (public and private) of the type and each base class. Fields marked
        /// NonSerialized are skipped, the same ones BinaryFormatter skips.
        /// </summary>
        static void Allow(Type type)
        {
            if (!allowed.Add(type))
                return;
            if (type.IsArray)
                Allow(type.GetElementType());
            foreach (var argument in type.GetGenericArguments())
                Allow(argument);
            if (!type.IsSerializable)
                return;
            for (var t = type; t != null; t = t.BaseType)
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!field.IsNotSerialized)
                        Allow(field.FieldType);
        }
    }

    /// <summary>
    /// Returns one of three results: the patched main file, the backup file, or a fresh default
    /// object. Only the main-file path patches nulls, updates the version and writes the backup.
    /// All paths end with the ModUnlocks padding.
    /// </summary>
    public static STRAFESave Load()
    {
        STRAFESave save = null;

        

        if (HasSave() )
        {
            try
            {
                // The copy is made only when no such file exists yet, so later loads never
                // overwrite it.
                if (!File.Exists(Application.persistentDataPath + "/Save_prebetacompatible.STRAFE"))
                {
                    File.Copy(Application.persistentDataPath + "/Save.STRAFE", Application.persistentDataPath + "/Save_prebetacompatible.STRAFE");
                }


                using (var file = File.Open(Application.persistentDataPath + "/Save.STRAFE", FileMode.Open))
                {
                    var bf = new BinaryFormatter { Binder = new SaveBinder() };
                    // If the root object is some other type, the as cast gives null. The next line
                    // then throws, and the catch below falls back to the backup.
                    save = bf.Deserialize(file) as STRAFESave;

                    // These null checks restore fields that the file had no value for, at the
                    // sizes their initializers use.
                    if (save.teleporterParts == null)
                        save.teleporterParts = new bool[12];

                    if (save.gravestoneBackers == null)
                        save.gravestoneBackers = new List<int>();

                    if(save.LastRunItems == null)
                        save.LastRunItems = new List<int>();

                    if (save.DOSUnlocks == null)
                        save.DOSUnlocks = new int[12];

                    if (save.ModUnlocks == null)
                        save.ModUnlocks = new bool[25];

                    if (save.GunUsage == null)
                        save.GunUsage = new float[3];

                    if (save.SpeedzoneQuotes == null)
                        save.SpeedzoneQuotes = new List<String>();
                    if(save.mouseSensitivityY == 0)
                    {
                        save.mouseSensitivityY = 5;
                    }

					save.LoadedFromFile = true;

					if (save.sfxVolume == 0)
					{
						save.sfxVolume = 1f;
					}

                    if(save.musicVolume == 0)
                    {
                        save.musicVolume = 1f;
                    }

					// A file with no gameVersion and TotalWins of 2 gets looper set to true. A
					// file carrying any other non-null version only has its marker replaced.
					if (save.gameVersion != 1.4f.ToString())
					{                      
						if(save.gameVersion == null && save.TotalWins >= 1)//convert new game plus skippers back
						{
                            save.looper = true;
						}
						save.gameVersion = 1.4f.ToString();
					}

                    // Runs after every successful read and patch, so the backup always mirrors the
                    // last good main file. An exception here also lands in the catch below.
                    Save(save, "/Save_BackUp.STRAFE");
                }
            }
            catch
            {
                // Any failure above, including a type the binder rejected, leads here.
                Debug.LogWarning("Malformed Save!");
   
                // Set true when no backup exists or reading it throws. True makes Load build a
                // fresh default save instead.
                var backupFound = false;

				try
				{
					if (hasBackUp())
					{
						using (var file = File.Open(Application.persistentDataPath + "/Save_BackUp.STRAFE", FileMode.Open))
						{
							var bf = new BinaryFormatter { Binder = new SaveBinder() };
							// A save read from the backup skips the null patching and version
							// update above. Only the ModUnlocks padding at the end applies to it.
							save = bf.Deserialize(file) as STRAFESave;

						}
					}
					else
					{

                        backupFound = true;
                    }
				}
				catch
				{
                    backupFound = true;
                }

                if (backupFound)
                {
					// Field initializers supply every default. Video settings are sized from the
					// current screen width.
					save = new STRAFESave() { };

					if (save.ModUnlocks == null)
						save.ModUnlocks = new bool[25];
					save.LoadedFromFile = false;
					save.videoSettings = new VideoController.VideoSettings(Screen.currentResolution.width);
				}
            }
        }
        else
        {
            // With no main file, the same backup-or-fresh logic runs, without the one-time copy or
            // a backup write.
            var backupFound = false;
			try
			{

				if (hasBackUp())
                {
                    using (var file = File.Open(Application.persistentDataPath + "/Save_BackUp.STRAFE", FileMode.Open))
                    {
                        var bf = new BinaryFormatter { Binder = new SaveBinder() };
                        save = bf.Deserialize(file) as STRAFESave;

                    }
                }
                else
                {

                    backupFound = true;
                }
			}
			catch
			{
				backupFound = true;
			}

			if (backupFound)
			{
				save = new STRAFESave() { };

				if (save.ModUnlocks == null)
					save.ModUnlocks = new bool[25];
				save.LoadedFromFile = false;
				save.videoSettings = new VideoController.VideoSettings(Screen.currentResolution.width);
			}
		}

        // A file holding 20 entries is copied into a list, then 5 false values are added to reach
        // 25.
        if(save.ModUnlocks.Length < 25)
        {
            var modUnlocks = new List<bool>();
            modUnlocks.AddRange(save.ModUnlocks);

            while(modUnlocks.Count < 25)
            {
                modUnlocks.Add(false);
            }

            save.ModUnlocks = modUnlocks.ToArray();
        }

        return save;
    }

    /// <summary>
    /// Copies the running game into a new QuickSave on the cached save, then writes the whole file.
    /// It returns true only when every step finishes; any exception is logged and gives false. If
    /// the write itself throws, the new snapshot is still held in memory.
    /// </summary>
    public static bool CreateQuickSave(bool LevelAlreadyUnloaded = true, bool midSave = false)
    {
        bool RonGoch = false;

        try
        {
            if (midSave)
            {
                UnityEngine.Debug.Log("Creating MidSave");
            }
            var save = GetCachedSave();

            QuickSave QS = new QuickSave()
            {
                CurrentLevel = LevelGenManager.CurrentLevel
            };
            // When the current level is still loaded, the snapshot records the next level instead.
            if (!LevelAlreadyUnloaded)
            {
                QS.CurrentLevel++;
                if(LevelGenManager.CurrentMod == LevelGenManager.RunMod.ShortGame)
                {
                    // In ShortGame, a next level of 3, 6, 9 or 12 moves one further. For example,
                    // current level 5 becomes 6, which then becomes 7.
                    if(QS.CurrentLevel == 3 || QS.CurrentLevel == 6 || QS.CurrentLevel == 9 || QS.CurrentLevel == 12 )
                    {
                        QS.CurrentLevel++;
                    }
                }
                
            }
            QS.Lives = LivesCounter.Lives;
            QS.MidSave = midSave;
            QS.Easy = LevelGenManager.Easy;

            QS.health = StrafeMan_Controller.playerComponent.hh.health;
            QS.Shield = StrafeMan_Controller.playerGameObject.GetComponent<PkShield>().shield;

            QS.Items = StrafeMan_Controller.playerGameObject.GetComponent<vp_SimpleInventory>().m_ItemTypes.CloneList();
            QS.Weapons = StrafeMan_Controller.playerGameObject.GetComponent<vp_SimpleInventory>().m_WeaponTypes.CloneList();
            QS.Seed = LevelGenManager.TheLevelGenManager.InUseSeed;

            // Mid saves take the generator's backup list of used levels rather than the live one.
            if (!midSave)
            {
                QS.Levels = LevelGenManager.TheLevelGenManager.LevelsUsed.CloneList();
            }
            else
            {
                QS.Levels = LevelGenManager.TheLevelGenManager.BackUpOfLevelsUsedForMidSave.CloneList();
            }


            QS.Primary = StrafeMan_Controller.playerComponent.PrimaryWeapon;

            // Both fire modes start at 0, and the loop below covers every UpgradeWeaponTypes,
            // inactive ones too. The last non-zero value found wins: upgraders holding primaries 0
            // then 2 give 2.
            QS.PrimaryFire = 0;
            QS.SecondaryFire = 0;

            QS.Accuracy = StrafeMan_Controller.playerComponent.myEventHandler.AccuracyStat.Get();
            QS.Capacity = StrafeMan_Controller.playerComponent.myEventHandler.CapacityStat.Get();
            QS.FireRate = StrafeMan_Controller.playerComponent.myEventHandler.FireRateStat.Get();
            QS.Damage = StrafeMan_Controller.playerComponent.myEventHandler.DamageStat.Get();

            QS.TotalKills = StrafeMan_Controller.playerComponent.myEventHandler.TotalKills.Get();
            QS.TotalScrap = StrafeMan_Controller.playerComponent.myEventHandler.TotalScrap.Get();
            QS.CurrentLevelHeadshots = StrafeMan_Controller.playerComponent.myEventHandler.CurrentLevelHeadshots.Get();
            QS.ScrapGottenThisLevel = StrafeMan_Controller.playerComponent.myEventHandler.ScrapGottenThisLevel.Get();
            QS.KillsThisLevel = StrafeMan_Controller.playerComponent.myEventHandler.KillsThisLevel.Get();
            QS.hitPercentage = StrafeMan_Controller.playerComponent.myEventHandler.hitPercentage.Get();
            QS.secretPercentage = StrafeMan_Controller.playerComponent.myEventHandler.secretPercentage.Get();
            QS.TotalBulletsShot = StrafeMan_Controller.playerComponent.myEventHandler.TotalBulletsShot.Get();
            QS.TotalHits = StrafeMan_Controller.playerComponent.myEventHandler.TotalHits.Get();
            QS.BulletsShotThisLevel = StrafeMan_Controller.playerComponent.myEventHandler.BulletsShotThisLevel.Get();
            QS.HitsThisLevel = StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel.Get();


            QS.RatsKilled = StrafeMan_Controller.playerComponent.RatsKilled;
            QS.Token = StrafeMan_Controller.playerComponent.Token;

            QS.Modifier = LevelGenManager.CurrentMod.modset;

            var Upgrader = StrafeMan_Controller.playerComponent.GetComponentsInChildren<UpgradeWeaponTypes>(true);
            for(int i = 0; i < Upgrader.Length; i++)
            {
                if (Upgrader[i].currentPrimaryFire != 0)
                {
                    QS.PrimaryFire = Upgrader[i].currentPrimaryFire;
                }
                if (Upgrader[i].currentSecondaryFire != 0)
                {
                    QS.SecondaryFire = Upgrader[i].currentSecondaryFire;
                }
            }

            QS.MerchantAngry = Merchant_Controller.Angry;

            QS.LevelLength = LevelGenManager.LevelLength;
            QS.loops = LevelGenManager.TheLevelGenManager.loops;
            save.quickSave = QS;

            SaveCachedSave();
            // Stamps the main file's creation time with the moment of this snapshot.
            File.SetCreationTime(Application.persistentDataPath + "/Save.STRAFE", System.DateTime.Now);
            RonGoch = true;
        }
        catch(Exception e)
        {
            UnityEngine.Debug.LogError(e);
            RonGoch = false;
        }

        return RonGoch;
    }

    /// <summary>
    /// Makes a start-of-run snapshot: the current level and lives, full health and shield, an empty
    /// level history and no level lengths, marked as a mid save. Stats and fire modes keep their
    /// zero defaults.
    /// </summary>
    public static bool CreateLevel1QuickSave()
    {
        bool RonGoch = true;

        try
        {
            var save = STRAFESave.GetCachedSave();

            QuickSave QS = new QuickSave()
            {
                CurrentLevel = LevelGenManager.CurrentLevel
            };
            if (!RonGoch)
            {
                QS.CurrentLevel++;
            }
            QS.Lives = LivesCounter.Lives;
            QS.Easy = LevelGenManager.Easy;

            QS.health = 100;
            QS.Shield = 100;

            QS.Items = StrafeMan_Controller.playerGameObject.GetComponent<vp_SimpleInventory>().m_ItemTypes.CloneList();
            QS.Weapons = StrafeMan_Controller.playerGameObject.GetComponent<vp_SimpleInventory>().m_WeaponTypes.CloneList();
            QS.Seed = LevelGenManager.TheLevelGenManager.InUseSeed;

            QS.Levels = new List<LevelUse>();


            QS.Primary = StrafeMan_Controller.playerComponent.PrimaryWeapon;

            QS.Modifier = LevelGenManager.CurrentMod.modset;
            QS.LevelLength = new List<float>();
            QS.MidSave = true;

            save.quickSave = QS;

            STRAFESave.SaveCachedSave();
            File.SetCreationTime(Application.persistentDataPath + "/Save.STRAFE", System.DateTime.Now);
            RonGoch = true;
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError(e);
            RonGoch = false;
        }

        return RonGoch;
    }

    public static bool LoadQuickSaveFully()
    {
        // The && stops the player from being restored when level generation fails, and makes level
        // generation run first.
        return LoadQuickSaveLevelGen() && LoadQuickSavePlayer();
    }

    /// <summary>
    /// Needs a non-null quickSave. Without one, the first access throws and the method returns
    /// false. Health and shield are each followed by SilenceNextIncrease before anything else
    /// changes them.
    /// </summary>
    public static bool LoadQuickSavePlayer()
    {
        bool RonGoch = false;
        try
        {
            var save = STRAFESave.GetCachedSave();
            var quickSave = save.quickSave;

            var shield = StrafeMan_Controller.playerComponent.GetComponent<PkShield>();

            StrafeMan_Controller.playerComponent.hh.health = quickSave.health;
            StrafeMan_Controller.playerComponent.GetComponentInChildren<TempHealthAnimator>().SilenceNextIncrease();
            shield.shield = quickSave.Shield;
            shield.SilenceNextIncrease();

            // A mid save in StandardFPS overrides the stored values with 100 for both health and
            // shield.
            if(quickSave.MidSave == true)
            {
                if(LevelGenManager.CurrentMod == LevelGenManager.RunMod.StandardFPS)
                {
                    StrafeMan_Controller.playerComponent.hh.health = 100f;
                    StrafeMan_Controller.playerComponent.GetComponentInChildren<TempHealthAnimator>().SilenceNextIncrease();
                    shield.shield = 100f;
                    shield.SilenceNextIncrease();
                }
            }

            StrafeMan_Controller.playerComponent.PrimaryWeapon = quickSave.Primary;
            LevelGenManager.QuickWeapon = quickSave.Primary;

            var inventory = StrafeMan_Controller.playerGameObject.GetComponent<vp_SimpleInventory>();
            inventory.m_ItemTypes = quickSave.Items.CloneList();
            inventory.m_WeaponTypes = quickSave.Weapons.CloneList();

            StrafeMan_Controller.playerComponent.myEventHandler.AccuracyStat.Set(quickSave.Accuracy);
            StrafeMan_Controller.playerComponent.myEventHandler.CapacityStat.Set(quickSave.Capacity);
            StrafeMan_Controller.playerComponent.myEventHandler.FireRateStat.Set(quickSave.FireRate);
            StrafeMan_Controller.playerComponent.myEventHandler.DamageStat.Set(quickSave.Damage);

            StrafeMan_Controller.playerComponent.myEventHandler.TotalKills.Set(quickSave.TotalKills);
            StrafeMan_Controller.playerComponent.myEventHandler.TotalScrap.Set(quickSave.TotalScrap);
            StrafeMan_Controller.playerComponent.myEventHandler.CurrentLevelHeadshots.Set(quickSave.CurrentLevelHeadshots);
            StrafeMan_Controller.playerComponent.myEventHandler.ScrapGottenThisLevel.Set(quickSave.ScrapGottenThisLevel);
            StrafeMan_Controller.playerComponent.myEventHandler.KillsThisLevel.Set(quickSave.KillsThisLevel);
            StrafeMan_Controller.playerComponent.myEventHandler.hitPercentage.Set(quickSave.hitPercentage);
            StrafeMan_Controller.playerComponent.myEventHandler.secretPercentage.Set(quickSave.secretPercentage);

            StrafeMan_Controller.playerComponent.myEventHandler.TotalBulletsShot.Set(quickSave.TotalBulletsShot);
            StrafeMan_Controller.playerComponent.myEventHandler.TotalHits.Set(quickSave.TotalHits);
            StrafeMan_Controller.playerComponent.myEventHandler.BulletsShotThisLevel.Set(quickSave.BulletsShotThisLevel);
            StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel.Set(quickSave.HitsThisLevel);

            inventory.m_ItemStatusDictionary = null;

            StrafeMan_Controller.icons.CheckIcons();
            StrafeMan_Controller.itemPool.Awake();

            StrafeMan_Controller.playerComponent.HudGameObject.GetComponent<HudAnimator>().SetInstantly();

            // Has its own try, so a failure creating the Air Bud copy is logged but does not fail
            // the load.
            try
            {
                if (StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send("AirBud") >= 1)
                {
                    // The copy is made from the player's airBud object at its position and
                    // rotation, then activated and renamed so it can be told apart.
                    var airBudPlayer = UnityEngine.Object.Instantiate(StrafeMan_Controller.playerComponent.airBud.gameObject,
                        StrafeMan_Controller.playerComponent.airBud.transform.position,
                        StrafeMan_Controller.playerComponent.airBud.transform.rotation) as GameObject;
                    airBudPlayer.transform.position = StrafeMan_Controller.playerComponent.airBud.transform.position;
                    airBudPlayer.SetActive(true);
                    airBudPlayer.name = "Current Air Bud";
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }


            // Fire modes are applied before RefreshWeaponStatus. The loops below then reset only
            // the shooters left enabled afterwards.
            var Upgrader = StrafeMan_Controller.playerComponent.GetComponentInChildren<UpgradeWeaponTypes>();
            if (Upgrader != null)
            {
                Upgrader.SetPrimary(quickSave.PrimaryFire);
                Upgrader.SetSecondary(quickSave.SecondaryFire);
            }

            inventory.RefreshWeaponStatus();

            if (Upgrader != null)
            {
                foreach (var shooter in Upgrader.PrimaryFires)
                {
                    if (shooter.enabled)
                    {
                        // Turning a Behaviour off and on makes Unity run its disable and enable
                        // handlers again.
                        shooter.enabled = false;
                        shooter.enabled = true;
                    }
                }
                foreach (var shooter in Upgrader.SecondaryFires)
                {
                    if (shooter.enabled)
                    {
                        shooter.enabled = false;
                        shooter.enabled = true;
                    }
                }
            }
            // Replaces the generator's list with the snapshot's own list object.
            LevelGenManager.LevelLength = quickSave.LevelLength;



            RonGoch = true;
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError(e);
            RonGoch = false;
        }
        return RonGoch;
    }

    /// <summary>
    /// Drops the snapshot and writes the file at once, so it cannot be loaded again.
    /// </summary>
    public static void ClearQuickSave()
    {
        var save = STRAFESave.GetCachedSave();

        save.quickSave = null;

        STRAFESave.SaveCachedSave();
    }

    /// <summary>
    /// Restores run-wide state: loops, difficulty, the rat count and token on the first
    /// StrafeMan_Controller found in the scene, modifiers, merchant mood, level, seed, used levels
    /// and lives. It returns false if anything throws, including a null quickSave.
    /// </summary>
    public static bool LoadQuickSaveLevelGen()
    {
        bool RonGoch = false;
        try
        {
            var CreationTime = File.GetCreationTime(Application.persistentDataPath + "/Save.STRAFE");
            var LastTime = File.GetLastWriteTime(Application.persistentDataPath + "/Save.STRAFE");


            var save = STRAFESave.GetCachedSave();
            var quickSave = save.quickSave;

            LevelGenManager.TheLevelGenManager.loops = quickSave.loops;
            LevelGenManager.Easy = quickSave.Easy;

            
            var Player = GameObject.FindObjectOfType<StrafeMan_Controller>();
            Player.RatsKilled = quickSave.RatsKilled;
            Player.Token = quickSave.Token;

            if (LevelGenManager.CurrentMod == null)
            {
                LevelGenManager.CurrentMod = new ModSet();
            }

            // Taken before modset is overwritten, so it reflects the mode that was active when the
            // load began.
            var isFPSLoad = false;

            if(LevelGenManager.CurrentMod != null)
            {
                isFPSLoad = LevelGenManager.CurrentMod == LevelGenManager.RunMod.StandardFPS;
            }


            LevelGenManager.CurrentMod.modset = quickSave.Modifier;

            Merchant_Controller.Angry = quickSave.MerchantAngry;

            LevelGenManager.CurrentLevel = quickSave.CurrentLevel;

            // In modes other than StandardFPS and Seed, the stored seed goes up by one and is
            // written at once. A snapshot holding 1000 builds from "1001", and loading it again
            // uses 1002.
            if(LevelGenManager.CurrentMod != LevelGenManager.RunMod.StandardFPS && LevelGenManager.CurrentMod != LevelGenManager.RunMod.Seed)
            {
                quickSave.Seed++;
                STRAFESave.SaveCachedSave();
            }

            LevelGenManager.TheLevelGenManager.Seed = quickSave.Seed.ToString();
            LevelGenManager.TheLevelGenManager.LevelsUsed = quickSave.Levels.CloneList();

            // An FPS load keeps the current lives and ignores the stored count.
            if (!isFPSLoad)
            {
                LivesCounter.Lives = quickSave.Lives;
            }

            RonGoch = true;
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError(e);
            RonGoch = false;
        }



        return RonGoch;
    }
}
/// <summary>
/// A snapshot of one run, held in STRAFESave.quickSave and serialized with it. It is built by the
/// create methods and read by the two restore halves.
/// </summary>
[Serializable]
public class QuickSave
{
    public int Seed;
    public int CurrentLevel;

    public float health;
    public float Shield;

    /// <summary>
    /// 0 means no upgrade was recorded; otherwise this holds the last non-zero value found across
    /// the upgraders.
    /// </summary>
    public int PrimaryFire;
    public int SecondaryFire;

    public int Lives;
    public bool Easy;
    public bool MerchantAngry;

    public List<vp_SimpleInventory.InventoryItemStatus> Items;
    public List<vp_SimpleInventory.InventoryWeaponStatus> Weapons;

    /// <summary>
    /// For mid saves, this holds the generator's backup list rather than its live list.
    /// </summary>
    public List<LevelUse> Levels;

    /// <summary>
    /// Restored both onto the player and into LevelGenManager.QuickWeapon.
    /// </summary>
    public StrafeMan_Controller.primaryGun Primary;
    public bool Token;
    public int RatsKilled;

    public int Accuracy;
    public int FireRate;
    public int Capacity;
    public int Damage;
    public int TotalHeadshots;

    public int TotalKills;
    public int TotalScrap;
    public int CurrentLevelHeadshots;
    public int ScrapGottenThisLevel;
    public int KillsThisLevel;
    public float hitPercentage;
    public float secretPercentage;

    public int TotalBulletsShot;
    public int TotalHits;
    public int BulletsShotThisLevel;
    public int HitsThisLevel;

    /// <summary>
    /// Taken from CurrentMod.modset and written back to it on load.
    /// </summary>
    public int Modifier;
    /// <summary>
    /// A mid save in StandardFPS refills health and shield to 100 on load.
    /// </summary>
    public bool MidSave;

    public int loops;
    /// <summary>
    /// Like the collections on STRAFESave, this initializer does not run when an older file is read
    /// back.
    /// </summary>
    public List<float> LevelLength = new List<float>();
}
