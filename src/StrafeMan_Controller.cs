/*
 * Runs the first-person player on top of the vp_FPController base. FixedUpdate runs the base
 * motor, jump and force steps, then the custom FixedMove, which moves the CharacterController and
 * detects ground and ceiling again. Update handles items, surfaces, bullet time, damage over time
 * and recovery after falling out of the map. Static fields such as playerComponent,
 * OriginalStrafeman and playerGameObject, plus the ability flags, let other code reach the current
 * player; OnEnable sets them, and the setter fires the secret enter and return callbacks. Start
 * stores the initial motor and physics values after base.Start, and ResetDefaultPhysicsStates
 * restores them every Update before surface and item effects apply again, so an override lasts
 * only while its condition holds. UpdateStats and BeatTheGame write run results to the cached
 * save.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using BloodMap;
using Rewired;
using Random = UnityEngine.Random;
using SmartLocalization;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Object = UnityEngine.Object;

/// <summary>
/// Implements IHandlesHealth through handleDamage. Start registers the instance with its own
/// HealthHandler through declareInterest.
/// </summary>
public class StrafeMan_Controller : vp_FPController, IHandlesHealth
{
	/// <summary>
	/// EZModePopupShown is static, so ShowEZPopup opens the popup at most once per program run,
	/// even across player instances. EZModePopupOn marks the popup as open; Update closes it on
	/// Submit, Jump or Cancel and unlocks the player.
	/// </summary>
	public GameObject EZModePopup;
	public bool EZModePopupOn;
	public static bool EZModePopupShown = false;

	public GameObject GroundPoundExplosion;
	/// <summary>
	/// Cleared by a Jump press made while grounded or while a double jump is available, and set
	/// again when Jump is released. So the press that starts a jump or double jump cannot also
	/// charge a ground pound.
	/// </summary>
	bool AllowGroundPound;
	bool GroundPounding = false;
	/// <summary>
	/// Seconds Jump must be held in the air before the pound fires. GroundPoundTimer builds toward
	/// it in LateUpdate and goes back to zero whenever the hold is broken.
	/// </summary>
	float GroundPoundBuildup = .5f;
	float GroundPoundTimer = 0f;
	float GroundPoundDamage = 20;
	float GroundPoundRadius = 6f;
	/// <summary>
	/// When the pound fires, the fall speed is set to GroundPoundSpeed × deltaTime × -60. At 60
	/// frames a second (deltaTime ≈ 0.0167) that gives a fall speed of about -2.
	/// </summary>
	float GroundPoundSpeed = 2f;
	Collider[] GroundPoundResults;

	/// <summary>
	/// A blend factor, not a clock. Update adds 1.5 × unscaled delta each frame and the
	/// InBulletTime setter resets it to 0, so each enter or exit blend reaches a lerp factor of 1
	/// after about 0.67 real seconds.
	/// </summary>
	float BulletTimer = 0f;
	/// <summary>
	/// Real seconds of bullet time left. Update drains it by unscaled delta while bullet time is
	/// active and floors it at 0; at 0 the toggle key is ignored until the value is raised again.
	/// </summary>
	public float BulletTimeLeft = 30f;
	public float MaxBulletTime = 30f;
	/// <summary>
	/// Target Time.timeScale that the enter blend approaches.
	/// </summary>
	float BulletTimeSpeed = 0.8f;

	public bool AllowBulletTime = true;
	bool ExitBulletTime = false;
	bool m_InBulletTime;
	/// <summary>
	/// Every assignment restarts the blend at 0 and sets ExitBulletTime to the opposite value.
	/// Turning it off starts the exit blend; turning it on cancels an exit in progress. Either way
	/// the blend starts from the effect values as they stand at that moment.
	/// </summary>
	public bool InBulletTime
	{
		get { return m_InBulletTime; }
		set
		{
			m_InBulletTime = value;
			ExitBulletTime = !value;
			BulletTimer = 0f;
		}
	}
	public ColorCorrectionCurves BulletTimeColors;
	public VignetteAndChromaticAberration BulletTimeAberration;
	public ContrastEnhance BulletTimeContrast;

	public bool AllowPause = true;
	public AudioListener MainAudioListener;

	private int _RatsKilled;
	public int TotalRats = 5;

	public bool InHub = true;
	public int RatsKilled
	{
		get { return _RatsKilled; }
		set { _RatsKilled = value; }
	}

	public bool LookingAtHUD;

	public SpeedzoneHUD SpeedzoneUIElements;
	public static GameObject SpeedzoneRoom;
	public MurderzoneHUD MurderzoneUIElements;
	public static MurderzoneController MurderzoneRoom;

	public GameObject RoomCompleteFab;
	public GameObject RoomCompletePos;

	/// <summary>
	/// Index into the save's GunUsage. It stays -1 until LateUpdate sees a chosen primary, then
	/// becomes 0 for machine gun, 1 for shotgun or 2 for railgun. Fists and wrench leave it at -1,
	/// so UpdateStats records no gun usage for them.
	/// </summary>
	private int GunStat = -1;
	public CaveWater inWater;
	public bool inGorePit;
	public AudioSource GorePitAudio;
	private bool GorePitAudioPlaying;

	/// <summary>
	/// UpdateStats stores this list as the save's LastRunItems, but only outside the speed zone and
	/// murder zone rooms.
	/// </summary>
	public List<int> AllRunItems = new List<int>();

	/// <summary>
	/// While true, the LockMovement coroutine applies the input and motor lock again every fixed
	/// step. UnlockPlayer clears it, which ends that loop.
	/// </summary>
	private bool RestrictMovement;
	private AudioSource SkateboardingSFX;
	public DoomStyleWipe DoomWipe;
	public Camera DoomWipeCam;
	/// <summary>
	/// stepTimer counts toward the next water splash while the player moves. fakeStepTimer measures
	/// time since the last splash, so a fresh start of movement plays a splash at once only if
	/// stepTimerDelay has passed.
	/// </summary>
	float stepTimer = 0f;
	public float stepTimerDelay = 0.2f;
	bool moving = false;
	float fakeStepTimer = 0f;
	/// <summary>
	/// Update counts this down by deltaTime every frame and lets it go negative. thrust sets it to
	/// thrustIFrames, which is 1 s by default.
	/// </summary>
	public float iFrames = 0f;
	public float thrustIFrames = 1f;
	/// <summary>
	/// superhotTimer counts unscaled seconds since the superhot weapon or mod became active. Below
	/// 1.5 the time scale is left alone; the random text only starts once it passes 2.
	/// </summary>
	float superhotTimer = 0f;
	float superhotTextTimer = 0f;
	float superhotNextText = 10f;
	/// <summary>
	/// superhotSlowdown is the time scale being approached: 1 while moving, falling toward 0 while
	/// still. superhotTranSpeed scales how fast it falls; a shot or jump sets it to 1.25, and
	/// moving sets it back to 1.
	/// </summary>
	float superhotSlowdown = 1f;
	float superhotTranSpeed = 1f;
	/// <summary>
	/// Counted in scaled time, so the 0.5 s gap between superhot shots takes longer in real time
	/// when time is slowed. At a time scale of 0.1 it takes 5 real seconds.
	/// </summary>
	float superhotShootDelay = 0.5f;
	public SuperhotTextEffect superhotText;

	/// <summary>
	/// Switched to 1 by a GamepadCheck press and back to 0 by any key or mouse button while the
	/// control menu is closed. It is loaded from the save's Controls field in Start and written
	/// back on every change.
	/// </summary>
	public int controlSetting = 0;
	public bool inControlMenu = false;

	protected bool InGlitchMerchant;
	protected bool FallingThroughMap = false;

	/// <summary>
	/// Set to (320, 240) while low-res mode is on or the DevilDagger weapon is held, and to (-1,
	/// -1) otherwise.
	/// </summary>
	public Vector2 lowerRes = new Vector2(-1f, -1f);
	GlobalFog fog;
	/// <summary>
	/// The fog state saved when the DevilDagger HUD-hide starts and restored when it ends.
	/// globalFogOn holds the camera GlobalFog component's enabled flag; the other three hold
	/// RenderSettings values.
	/// </summary>
	bool globalFogOn = false;
	bool fogOn = false;
	float fogDensity = 0.4f;
	Color fogColor = Color.black;
	public bool hudHidden = false;

	public int previousWeapon;
	public bool usingScrapCollector = false;
	public bool usingReloadBlast = false;
	public bool usingShoulderCannon = false;
	public bool usingTelefrag = false;

	public EmpathyDroneControl airBud;
	public float installing = 0f;
	public TeleporterInstallation installBar;
	public TeleporterPartController tele;

	public bool lookingAtStats = false;
	public static BarrelThrow barrelThrow;
	public Barrel barrelGrabbed;
	public float electroGlovesMaxDist = 50f;
	public float electroGlovesRadius = 2f;
	public float electroGlovesDelay = 1.5f;
	/// <summary>
	/// -1 when no pull countdown is running. A successful grab sets it to 0, and it counts down
	/// while Interact is held; once it reaches 0 or below, the barrel is set to fly to the player
	/// and to explode on its next collision.
	/// </summary>
	float barrelTimer = -1f;

	public bool[] batteriesSpawned = new bool[3];
	/// <summary>
	/// Cooldown left before the next telefrag. Update counts it down every frame and sets it to
	/// telefragCooldown after a target is taken.
	/// </summary>
	public float telefragTimer = 0f;
	public float telefragRadius = 2f;
	public float telefragDistance = 25f;
	public float telefragCooldown = 15f;
	/// <summary>
	/// Seconds the camera FOV keeps widening before the telefrag lands.
	/// </summary>
	float telefragDelay = 0.125f;
	public GameObject bloodExplosion;
	public GameObject[] telefragGibs;
	public ScreenShakeParams telefragScreenShake;
	public static ConsumableIconController consumableIcons;
	public static ConsumablesController consumableController;
	/// <summary>
	/// Starts at 4, so the first Update already runs the 40-unit interactable check; after that the
	/// check repeats every 0.2 s.
	/// </summary>
	float buttonCheckTimer = 4f;
	bool checkForButtons = false;
	public GameObject selectedButton;
	public ShoulderCannonControl shoulderCannon;

	public bool usingController = false;

	public static ItemIconController icons;
	public static ItemsPool itemPool;
	public PlayerSounds sounds;
	public bool hasUsedTeleporter = false;

	protected bool hasLowPerf;

	public int lvl = 1; //Current level 
	public bool allowMovement = true;
	/// <summary>
	/// Fixed-step countdowns for the static doubleJumped and goombaStomped flags. Each is -1 while
	/// idle and is started at 60 when its flag is first seen set.
	/// </summary>
	int doubleJumpTimer = -1;
	int goombaStompTimer = -1;

	/// <summary>
	/// Recomputed every Update from secondShieldTimer while the SecondShield item is held.
	/// handleDamage blocks a whole hit while this is true.
	/// </summary>
	public bool usingSecondShield = true;
	public float secondShieldCooldown = 60f;

	AudioSource floatSFX;
	/// <summary>
	/// While floating on the jetpack, UpdateForces replaces the fall speed with the negative of
	/// this value every fixed step, giving a slow, constant descent.
	/// </summary>
	public float floatSpeed = 0.05f;

	public float regenSpeed = 0.15f;
	float regenTimer;
	float lastHealth = 100f;

	public string roomName = "Unknown Room";
	float checkRoomTimer = 1f;
	bool _Token;
	public bool Token
	{
		get { return _Token; }
		set { _Token = value; }
	}

	public bool hasHealedOrGottenShield = false;
	public static GameObject playerGameObject;
	public int Charisma = 0;
	public int Luck = 0;
	public int Acrobatics = 0;
	ThrusterTick lastThrustTick;
	/// <summary>
	/// Raised on OriginalStrafeman by the playerComponent setter: the first when the original takes
	/// back over, the second when another instance takes over.
	/// </summary>
	public Action PlayerReturningFromSecret;
	public Action PlayerEnteringSecret;
	private static StrafeMan_Controller _PlayerComponent;
	/// <summary>
	/// Assigning the original instance raises its PlayerReturningFromSecret callback; assigning any
	/// other instance raises the original's PlayerEnteringSecret callback. Assigning the same
	/// non-original instance again raises the enter callback again, and neither fires while
	/// OriginalStrafeman is null.
	/// </summary>
	public static StrafeMan_Controller playerComponent
	{
		get { return _PlayerComponent; }
		set
		{
			_PlayerComponent = value;

			// HACK
			if (value == OriginalStrafeman && OriginalStrafeman != null && OriginalStrafeman.PlayerReturningFromSecret != null)
			{
				OriginalStrafeman.PlayerReturningFromSecret();
			}

			if (value != OriginalStrafeman && OriginalStrafeman != null && OriginalStrafeman.PlayerEnteringSecret != null)
			{
				OriginalStrafeman.PlayerEnteringSecret();
			}
		}
	}

	/// <summary>
	/// The first instance ever enabled. OnEnable sets it, and the code uses it to gate one-time
	/// setup and to raise the secret callbacks.
	/// </summary>
	public static StrafeMan_Controller OriginalStrafeman;
	public enum primaryGun { Shotgun, Machinegun, Railgun, UnChoosen, Fists, Wrench, WinGun }
	protected primaryGun _Primary = primaryGun.UnChoosen;

	public UpgradeWeaponTypes UpgradeWeaponType;

	public bool CanJump = true;
	protected bool takeOozeDamage = true;
	public int MinFallDamage = 8;
	public int MaxFallDamage = 20;
	float ponchoTimer;
	float secondShieldTimer;
	public HealthHandler hh;
	public GameObject DoubleJumpObj;
	/// <summary>
	/// Any chosen value re-sorts the weapon handler, orders the inventory weapon types with
	/// STRAFE_InventoryOrderInv and rebuilds the GunKeysUI groups. If any of that throws, the
	/// exception is logged and the new value is kept anyway. UnChoosen skips the re-sort.
	/// </summary>
	public primaryGun PrimaryWeapon
	{
		get { return _Primary; }
		set
		{
			_Primary = value;

			try
			{
				if (value != primaryGun.UnChoosen)
				{
					GetComponentInChildren<vp_FPWeaponHandler>().StrafeSort();
					IComparer comparer = new STRAFE_InventoryOrderInv();
					GetComponentInChildren<vp_SimpleInventory>().m_WeaponTypes.Sort((x, y) => comparer.Compare(x, y));
					FindObjectOfType<GunKeysUI>().BuildGroups();
				}

			}
			catch (Exception e)
			{
				Debug.LogError(e);
			}
		}
	}

	public enum Zone { Icarus, Canyon, Cave, Complex }
	public static Zone CurrentZone { get; set; }

	public enum hitDir { unknown, backLeft, backRight, left, right, bottom, top }

	protected vp_FPPlayerEventHandler myProtectedEventHandler;
	public vp_FPPlayerEventHandler myEventHandler;
	public vp_FPCamera myCamera;
	public vp_FPInput myInput;
	private GUIText roomTextObj;

	public TempHealthAnimator healthAnimator
	{
		get { return HealthAnimator; }
	}
	public bool isDead
	{
		get { return _Dead; }
	}

	public Camera myCameraComponent;
	public GameObject HeadLamp;
	public GameObject RainEffect;
	public GameObject HudDescriptionText;

	public int HealthUpgradeBars;
	public int CompletedHealthUpgrades;

	public bool waitingForWaterReset;
	vp_SurfaceIdentifier prevSurface;
	public int SecondaryUpgrades;

	/// <summary>
	/// Gravity modifier that noClip restores when it is turned off. It is recorded in both OnEnable
	/// and Start.
	/// </summary>
	public float defaultGravMod;

	/// <summary>
	/// Updated in every grounded Update outside the glitch merchant. PlayerFellThroughTheMapGoNuts
	/// puts the player one unit above this point.
	/// </summary>
	public Vector3 LastSafePosition;
	public Vector3 SavedPosition;
	public Quaternion SavedRotation;

	public Vector3 CameraForward
	{
		get { return myCamera.transform.forward; }
	}


	/// <summary>
	/// Seconds of airtime that count toward a fall out of the map. Past 8 s, or 2 s inside the
	/// glitch merchant, Update starts PlayerFellThroughTheMapGoNuts.
	/// </summary>
	public float _FallTimer;
	public LevelNode1 CurrentRoom;

	/// <summary>
	/// In the Copter mod, holding Jump adds JetPackAccel per second to the fall speed, and
	/// releasing Jump subtracts JetPackDecel per second.
	/// </summary>
	public float ThrusterCooldown = 2f;
	public float JetPackAccel = 1f;
	public float JetPackDecel = 1f;
	protected float JetPackForce;

	/// <summary>
	/// In the Copter mod this builds up while touching a ceiling or the ground and goes back to 0
	/// once it passes LavaTimer.
	/// </summary>
	protected float _LavaTimer = 0f;
	public float LavaTimer = 0.5f;
	public AudioClip SlidingNoise;
	protected AudioSource SlidingSource;
	public AudioClip stomachBurst;
	protected TempHealthAnimator HealthAnimator;
	public ScreenShaker PrimaryScreenShake;
	public ScreenShaker SecondaryScreenShake;
	public AudioClip HudLightSFX;
	public AudioMixerGroup HudLightMixer;

	protected float slippery;
	/// <summary>
	/// The Initial* values are read at the end of Start, and ResetDefaultPhysicsStates puts them
	/// back every Update. IncreaseStat and SetRPGStats change InitialMotorAcceleration and
	/// InitialJumpForce directly, so their changes survive that reset.
	/// </summary>
	protected float InitialForceDamping;
	protected float InitialSlopeSlideLimit;
	protected Vector3 InitialBobAmplitude;
	protected float InitialCharacterControllerSlopeLimit;

	protected float InitialJumpForce;
	
	public List<AudioClip> EarthQuakeSounds;
	public AudioMixerGroup EarthQuakeMixer;

	protected vp_SurfaceIdentifier CurrentSurface;
	protected float InitialMotorAcceleration;
	protected float InitialMotorDamping;
	protected float InitialMotoAirSpeed;


	/// <summary>
	/// _acidTimer builds up deltaTime. The blood-map check under the feet runs once it passes
	/// acidTimer while grounded, so roughly every 0.1 s.
	/// </summary>
	protected float _acidTimer;
	protected float acidTimer = 0.1f;
	protected bool _Dead;
	protected CharacterController myCharacterController;

	public GameObject HudGameObject;
	public GameObject HudCamera;



	/// <summary>
	/// The last three gun-game picks. GunGameSwap adds each new pick and drops the oldest when
	/// there are more than three.
	/// </summary>
	public Queue<string> RecentGuns = new Queue<string>();
	/// <summary>
	/// Set while surfing so CanStart_Jump allows a jump even with movement disabled, and hands the
	/// surf over to the harvester.
	/// </summary>
	protected bool forceAllowJump = false;

	public bool DoubleDamage = false;
	public bool Berzerk = false;

	public GameObject battery;

	public Scene ActiveScene;

	public DescriptionTextController MyDescriptionText;
	/// <summary>
	/// The first Forward/Up or Backward/Down button held in a frame with nonzero delta time clears
	/// this. Nothing in this class sets it back to true.
	/// </summary>
	public bool OnlySTRAFEing = false;

	string[] AcidSFX = new string[]
	{
		"AcidBurn_EndTail_01", "AcidBurn_EndTail_02", "AcidBurn_EndTail_03", "AcidBurn_EndTail_04", "AcidBurn_EndTail_05"
	};

	public StrafeWarp warpEffect;

	/// <summary>
	/// Armed again in every grounded Update and spent by doubleJump. It is also cleared in the air
	/// when the DoubleJumpBoots item is missing.
	/// </summary>
	protected bool CanUseDoubleJump;


	/// <summary>
	/// Forward push built up by air strafing in DoStrafeJump and kept between 0 and 10.
	/// </summary>
	protected float strafeSpeed;

	//Surfing on Armless Harvesters
	protected bool Surfing = false;
	/// <summary>
	/// SurfForce is the push left from the speed the player landed with, drained by SurfDamping per
	/// second. SurfDir is its horizontal direction, and SurfTransform is the root of the harvester
	/// being ridden.
	/// </summary>
	protected float SurfForce;
	protected Vector3 SurfDir;
	protected Transform SurfTransform;
	public float SurfDamping = 1f;
	public float SurfSpeedLinearMod = 1f;

	public bool isSurfing
	{
		get { return Surfing; }
	}

	/// <summary>
	/// Called in OnEnable right after base.OnEnable, before the static player references are set.
	/// </summary>
	public STRAFEMAN_CallBack onEnableCallBack;
	public GameObject LoadingBars;
	public GameObject LoadingBarsPS4;
	public GameObject LoadingBarsPS4Rev;

	protected bool[] UsedThrust = new bool[4];
	/// <summary>
	/// Real-time stamps of Forward, Left, Backward and Right presses, in that index order. Update
	/// adds them while gameplay input is allowed.
	/// </summary>
	protected Queue<float>[] KeyTimes = new Queue<float>[4] { new Queue<float>(), new Queue<float>(), new Queue<float>(), new Queue<float>() };

	//Knockback from attacks
	protected bool inKnockback = false;
	/// <summary>
	/// knockbackInAir records that the player has left the ground since Knockback was called.
	/// Together with knockbackLocKTime, 0.1 s after the hit, it gates EndKnockback, so knockback
	/// lasts until the player has been in the air and then lands or hits a surface.
	/// </summary>
	protected bool knockbackInAir = false;
	protected float knockbackLocKTime = 0.0f;

	// Audio
	[SerializeField]
	public AudioClip[] DeathSounds;
	[SerializeField]
	public AudioClip[] DeathSoundsFemale;
	[SerializeField]
	public AudioClip[] DeathSoundsJoby;

	[SerializeField]
	public Vector3 TargetDeathRotation;
	float timeOfDeath;

	// floorstamps
	[Serializable]
	struct FootStepProperties
	{
		[SerializeField]
		public float TimeInBloodToStartFootSteps;
		[SerializeField]
		public int NumOfFootSteps;
		[SerializeField]
		public float DistanceToSpawnNextFootStep;
		[SerializeField]
		public float FootStepOffset;
	}

	/// <summary>
	/// Default bloody footprint tuning: 2 s of built-up blood contact arms 20 prints, laid every 2
	/// units of horizontal travel and 0.4 units to either side of centre.
	/// </summary>
	[SerializeField]
	FootStepProperties FootStepProps = new FootStepProperties()
	{
		TimeInBloodToStartFootSteps = 2f,
		NumOfFootSteps = 20,
		DistanceToSpawnNextFootStep = 2f,
		FootStepOffset = 0.4f
	};


	/// <summary>
	/// Footprint state that changes at run time. Update fills timeAccumulatedInBlood and
	/// steppingInBlood from the blood map and, once the threshold is reached, sets the count and
	/// spacing. FixedMove spends them after the player steps out of the blood.
	/// </summary>
	struct FootStepTransientData
	{
		public float timeAccumulatedInBlood;
		public bool steppingInBlood;
		public bool leftFootNext;
		public int footStepsRemaining;
		public float distanceToNextFootStep;
	}

	FootStepTransientData footStepTransient = new FootStepTransientData();

	public int jobyHits = 4;

	protected float m_weaponScale;
	protected GunScale[] m_cachedGunScales;

	/// <summary>
	/// Clamped to 0.5–1 and pushed to every GunScale cached in Start; for example, 1.3 becomes 1.
	/// Before Start the value is stored, but no gun is updated.
	/// </summary>
	public float WeaponScale
	{
		get { return m_weaponScale; }
		set
		{
			m_weaponScale = Mathf.Clamp(value, 0.5f, 1f);
			if (m_cachedGunScales != null)
			{
				for (int i = 0; i < m_cachedGunScales.Length; i++)
				{
					m_cachedGunScales[i].SetScale(m_weaponScale);
				}
			}
		}
	}

	//RPG stats
	public enum RPGSTAT { Speed, Jump, Health, Charisma, Luck }

	/// <summary>
	/// Each setter stores the value and then passes it to its OnXStatChanged delegate, if that
	/// delegate has any subscriber.
	/// </summary>
	protected int OnValue_DamageStat
	{
		get { return m_damageStat; }
		set
		{
			m_damageStat = value;
			if (OnDamageStatChanged != null) OnDamageStatChanged(value);
		}
	}
	protected int OnValue_AccuracyStat
	{
		get { return m_accuracyStat; }
		set
		{
			m_accuracyStat = value;
			if (OnAccuracyStatChanged != null) OnAccuracyStatChanged(value);
		}
	}
	protected int OnValue_CapacityStat
	{
		get { return m_capacityStat; }
		set
		{
			m_capacityStat = value;
			if (OnCapacityStatChanged != null) OnCapacityStatChanged(value);
		}
	}
	protected int OnValue_FireRateStat
	{
		get { return m_fireRateStat; }
		set
		{
			m_fireRateStat = value;
			if (OnFireRateStatChanged != null) OnFireRateStatChanged(value);
		}
	}

	protected int OnValue_ShieldStat
	{
		get;
		set;
	}

	// =============================================================================
	//		PUBLIC DELEGATES
	// =============================================================================

	public delegate void OnStatChange(int newStat);

	public delegate void STRAFEMAN_CallBack();

	/// <summary>
	/// After the base Awake, turns on the child vp_FPCamera, its main camera and the vp_FPInput,
	/// whatever their saved enabled state was.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		vp_FPCamera fPCamera = this.GetComponentInChildren<vp_FPCamera>();
		Camera cam = fPCamera.mainCamera;
		vp_FPInput fPInput = GetComponent<vp_FPInput>();

		fPCamera.enabled = true;
		cam.enabled = true;
		fPInput.enabled = true;

	}

	/// <summary>
	/// Runs on every enable. The static references always switch to the instance being enabled. The
	/// original instance returns right after that on later enables, so component lookups,
	/// screen-shake assignment and the one-time input and translator setup run on the original's
	/// first enable and on every enable of other instances.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();
		if (onEnableCallBack != null)
			onEnableCallBack();
		DoomWipe = GetComponentInChildren<DoomStyleWipe>(true);
		// This assignment goes through the property setter, which raises the secret enter or
		// return callback on the original instance.
		playerComponent = this;
		playerGameObject = gameObject;

		if (OriginalStrafeman == this)
			return;

		myEventHandler = GetComponent<vp_FPPlayerEventHandler>();
		consumableController = GetComponent<ConsumablesController>();
		myCamera = GetComponentInChildren<vp_FPCamera>();
		myCameraComponent = myCamera.mainCamera;
		myInput = GetComponentInChildren<vp_FPInput>();

		// Only the first instance ever takes this path. It becomes the original, starts in the
		// Icarus zone, and either adopts an existing Rewired InputManager or creates one; it
		// always creates the translator. Both objects are kept in static fields, so they outlive
		// this instance.
		if (OriginalStrafeman == null)
		{
			CurrentZone = Zone.Icarus;
			OriginalStrafeman = this;
			barrelThrow = GetComponentInChildren<BarrelThrow>(true);
			itemPool = GetComponent<ItemsPool>();

			//initialize the rewired input manager in the scene
			var RewiredInputManager = FindObjectOfType<InputManager>();
			if (RewiredInputManager != null)
			{
				m_rewiredInputInstance = RewiredInputManager.gameObject;
			}
			else
			{
				m_rewiredInputInstance = Instantiate(RewiredInput, Vector3.zero, Quaternion.identity) as GameObject;

				
			}

			m_translatorInstance = Instantiate(Translator, Vector3.zero, Quaternion.identity) as GameObject;
		}

		// The shared input and translator objects are whitelisted with LevelGenManager on every
		// enable, including by later instances, which reuse the static objects.
		if(m_translatorInstance != null)
			LevelGenManager.AddToWhiteList(m_translatorInstance);

		if (m_rewiredInputInstance != null)
			LevelGenManager.AddToWhiteList(m_rewiredInputInstance);

		// Get the Language Manager singlteton
		m_LanguageManager = FindObjectOfType<LanguageManager>();
		if (m_LanguageManager != null)
			LevelGenManager.AddToWhiteList(m_LanguageManager.gameObject);
		
		// Takes the first two ScreenShaker children in hierarchy order as primary and secondary.
		// With fewer than two children this line throws.
		ScreenShaker[] ScreenShakes = GetComponentsInChildren<ScreenShaker>();
		PrimaryScreenShake = ScreenShakes[0];
		SecondaryScreenShake = ScreenShakes[1];

		defaultGravMod = PhysicsGravityModifier;
		fog = myCamera.mainCamera.GetComponent<GlobalFog>();
		ActiveScene = SceneManager.GetActiveScene();
	}

	public GameObject RewiredInput;
	/// <summary>
	/// Static, so all player instances share one input manager and one translator. Update creates
	/// either one again if it has been destroyed.
	/// </summary>
	private static GameObject m_rewiredInputInstance;

	public GameObject Translator;
	private static GameObject m_translatorInstance;
	private LanguageManager m_LanguageManager;

	/// <summary>
	/// Clears each static reference only if it still points at this instance, so destroying a
	/// secret-level player leaves the original's references in place. The HUD must be destroyed
	/// here because Start detached it from this hierarchy.
	/// </summary>
	void OnDestroy()
	{
		if (playerComponent == this)
		{
			playerComponent = null;
		}

		if (playerGameObject == gameObject)
		{
			playerGameObject = null;
		}

		if (HudGameObject != null)
		{
			Destroy(HudGameObject);
		}
	}

	/// <summary>
	/// Order matters. PrimaryWeapon is reset before base.Start, and the Initial* physics values are
	/// read after it, so they reflect the base setup; ResetDefaultPhysicsStates later restores
	/// exactly these values.
	/// </summary>
	protected override void Start()
	{
		try
		{
			// Only the original applies the right-stick curves and subscribes to
			// ControllerConnectedEvent, so other instances add no handlers of their own.
			if (OriginalStrafeman == this)
			{
				CurveSettings.ApplyCurvesToRightStick(null);
				ReInput.ControllerConnectedEvent += CurveSettings.ApplyCurvesToRightStick;
			}
		}
		catch
		{
			Debug.LogError("Problem applying settings to connected controllers");
		}

		// The first superhot text appears 5 to 20 unscaled seconds after the text timer starts
		// building.
		superhotNextText = Random.Range(5f, 20f);
		controlSetting = STRAFESave.GetCachedSave().Controls;

		airBud = GetComponentInChildren<EmpathyDroneControl>(true);
		installBar = GetComponentInChildren<TeleporterInstallation>();
		// Starting the timer at the full cooldown makes the second shield ready for the first hit.
		secondShieldTimer = secondShieldCooldown;

		sounds = GetComponent<PlayerSounds>();
		hh = HealthHandler.getHandler(gameObject);
		GameObject g = GameObject.Find("Room Name Text");

		// not everybody has a room name text object in thier scene.
		if (g != null)
		{
			roomTextObj = g.GetComponent<GUIText>();
		}
		else
		{
			roomTextObj = null;
		}

		defaultGravMod = PhysicsGravityModifier;
		MyDescriptionText = GetComponentInChildren<DescriptionTextController>();
		if (MyDescriptionText != null)
		{
			MyDescriptionText.InstantOff();
		}

		myCharacterController = GetComponent<CharacterController>();
		myCharacterController.enableOverlapRecovery = true;
		Debug.Log(myCharacterController);
		// Set before base.Start so every start begins with no primary chosen; for this value the
		// setter skips the weapon re-sort.
		PrimaryWeapon = primaryGun.UnChoosen;

		base.Start();

		// Both branches detach the HUD and put its camera under a child rotated 180° about Y. Only
		// the level-generation branch also whitelists the HUD, input and translator objects.
		if (LevelGenManager.TheLevelGenManager != null)
		{
			LevelGenManager.AddToWhiteList(HudGameObject);
			LevelGenManager.AddToWhiteList(m_rewiredInputInstance);
			LevelGenManager.AddToWhiteList(m_translatorInstance);

			HudGameObject.transform.parent = null;
			GameObject HudRot = new GameObject();
			HudRot.transform.parent = HudGameObject.transform;
			HudRot.transform.localRotation = Quaternion.Euler(0, 180, 0);
			HudRot.transform.localPosition = Vector3.zero;
			// SetParent with worldPositionStays true keeps the camera's world position and
			// rotation at the moment of reparenting, so only the parent's later motion is affected
			// by the 180° turn.
			HudCamera.transform.SetParent(HudRot.transform, true);
		}
		else
		{
			HudGameObject.transform.parent = null;
			GameObject HudRot = new GameObject();
			HudRot.transform.parent = HudGameObject.transform;
			HudRot.transform.localRotation = Quaternion.Euler(0, 180, 0);
			HudRot.transform.localPosition = Vector3.zero;
			HudCamera.transform.SetParent(HudRot.transform, true);
		}

		// Read after base.Start. These are the values that ResetDefaultPhysicsStates, EndSurf,
		// resetPortalPhysics and StartMotor restore.
		InitialForceDamping = PhysicsForceDamping;
		InitialSlopeSlideLimit = PhysicsSlopeSlideLimit;
		InitialBobAmplitude = myCamera.BobAmplitude;
		InitialMotorAcceleration = MotorAcceleration;
		InitialMotorDamping = MotorDamping;
		InitialMotoAirSpeed = MotorAirSpeed;
		InitialCharacterControllerSlopeLimit = myCharacterController.slopeLimit;
		InitialJumpForce = MotorJumpForce;
		HealthAnimator = GetComponent<TempHealthAnimator>();
		// Cached once for WeaponScale; guns added to the hierarchy after this point are not in the
		// array.
		m_cachedGunScales = GetComponentsInChildren<GunScale>();

		var healthScript = GetComponent<HealthHandler>();
		// On death, OnPlayerDeath writes the run's stats to the save.
		healthScript.DiedCallbacks += OnPlayerDeath;

		// CreateMenuManager waits 0.1 s only on the first load, while ApplyLateSettings always
		// waits 0.1 s before applying the view and input settings.
		StartCoroutine(CreateMenuManager());
		StartCoroutine(ApplyLateSettings());

		LevelGenManager.AddToWhiteList(gameObject.transform.root.gameObject);

		// Reset the bloodlevel so we're not using it for two secrets.
		BloodMapUtil._GallonsOfBloodSpilled = 0;

		// Registers this component as a damage handler with the player's own HealthHandler.
		gameObject.GetComponent<HealthHandler>().declareInterest(this);

	}

	// physics
	protected override void FixedMove()
	{
		// Replaces the base movement step. It builds the move from external force, motor throttle
		// and fall speed, moves the CharacterController by that amount scaled by Delta and
		// Time.timeScale, then works out grounded and head contact again with sphere casts.
		// prevPos gives the horizontal distance that footprints count down.
		Vector3 prevPos = Transform.position;
		m_MoveDirection = Vector3.zero;

		m_MoveDirection += m_ExternalForce;
		m_MoveDirection += m_MotorThrottle;
		m_MoveDirection.y += m_FallSpeed;

		m_CurrentAntiBumpOffset = 0;
		// While grounded and not moving up, the move is pushed down by the larger of the step
		// offset and the horizontal speed, keeping the controller pressed onto slopes and steps.
		// With a 0.3 step offset and 0.5 horizontal speed, it is pushed down 0.5. The push is
		// undone below if this step leaves the ground.
		if (m_Grounded && m_MotorThrottle.y <= 0.001f)
		{
			m_CurrentAntiBumpOffset = Mathf.Max(m_CharacterController.stepOffset, new Vector3(m_MoveDirection.x, 0, m_MoveDirection.z).magnitude);
			m_MoveDirection += (m_CurrentAntiBumpOffset * Vector3.down);
		}

		m_PredictedPos = Transform.position + vp_Utility.NaNSafeVector3(m_MoveDirection * Delta * Time.timeScale);
		// The player is first carried with a moving platform by stepping to the stored
		// platform-local point, and only then makes its own move.
		if (m_Platform != null && m_PositionOnPlatform != Vector3.zero)
		{
			m_CharacterController.Move(vp_Utility.NaNSafeVector3(m_Platform.TransformPoint(m_PositionOnPlatform) - m_Transform.position));
		}
		m_CharacterController.Move(vp_Utility.NaNSafeVector3(m_MoveDirection * Delta * Time.timeScale));

		// When dead, the input move vector is zeroed and the rest of the step is skipped,
		// including ground detection, stomp gibbing and footprints.
		if (Player.Dead.Active)
		{
			m_MoveVector = Vector2.zero;
			return;
		}

		// Ground is checked only when not moving up. A sphere the size of the controller's radius
		// is cast down from one radius above the feet over only the skin width plus 0.001, so only
		// touching contact counts.
		if (m_MoveDirection.y <= 0)
		{
			Physics.SphereCast(new Ray(Transform.position + (Vector3.up * m_CharacterController.radius), Vector3.down), m_CharacterController.radius, out m_GroundHit, m_SkinWidth + 0.001f, -1820327957);
			m_Grounded = m_GroundHit.collider != null;
		}
		else
		{
			m_Grounded = false;
		}

		//Head detection
		if (!m_Grounded && m_CharacterController.velocity.y > 0)
		{
			// Casts up from the feet over the controller's height minus radius plus skin, plus
			// 0.01, to find a ceiling. It runs only while the player is rising and off the ground.
			Physics.SphereCast(new Ray(Transform.position, Vector3.up), m_CharacterController.radius, out m_CeilingHit, (m_CharacterController.height - ((m_CharacterController.radius) - m_SkinWidth)) + 0.01f, -1820327957);
			m_HeadContact = (m_CeilingHit.collider != null);
		}
		else
		{
			m_HeadContact = false;
		}

		// Ground contact was lost this step. The platform's last movement becomes a force, and the
		// anti-bump push applied above is reversed, so walking off a ledge does not snap the
		// player downward.
		if (m_GroundHit.transform == null && m_LastGroundHit.transform != null)
		{
			if (m_Platform != null && m_PositionOnPlatform != Vector3.zero)
			{
				AddForce(m_Platform.position - m_LastPlatformPos);
				m_Platform = null;
			}
			if (m_CurrentAntiBumpOffset != 0)
			{
				m_CharacterController.Move((m_CurrentAntiBumpOffset * Vector3.up) * Delta * Time.timeScale);
				m_PredictedPos += vp_Utility.NaNSafeVector3((m_CurrentAntiBumpOffset * Vector3.up) * Delta * Time.timeScale);
				m_MoveDirection += (m_CurrentAntiBumpOffset * Vector3.up);
			}

		}




		if (!m_Grounded)
		{

			// Falling faster than 5 units a second: a sphere twice the controller's radius, on the
			// layer mask given here, looks for sleeping rigidbodies underfoot. A ChunksExploder
			// explodes itself; any other body is sprayed with gibs and destroyed.
			if (m_CharacterController.velocity.y < -5)
			{
				RaycastHit hit;
				hit = new RaycastHit();
				Ray wow = new Ray(Transform.position + (Vector3.up * m_CharacterController.radius), Vector3.down);
				if (Physics.SphereCast(wow, m_CharacterController.radius * 2, out hit, m_SkinWidth + 0.001f, 8388608))
				{
					Rigidbody rb = hit.collider.attachedRigidbody;

					if (rb != null && rb.IsSleeping())
					{
						ChunksExploder ce = hit.collider.GetComponent<ChunksExploder>();

						if (ce != null)
						{
							ce.TryExplode();
						}
						else
						{
							Transform victim = hit.collider.transform;
							Vector3 gibPoint = hit.point;
							Quaternion gibOrientation = Quaternion.FromToRotation(Vector3.forward, Vector3.up);

							// primary slap
							MeatChunkSpawnParams ChunkParams = new MeatChunkSpawnParams(gibPoint, gibOrientation, 4, false);
							// Spray settings for the slap at the hit point: 30° spread, spawn
							// velocity 5–12 and floor-slide deceleration 8–15.
							ChunkParams.AngleSpread = 30;
							ChunkParams.SpawnVelocityRange.x = 5;
							ChunkParams.SpawnVelocityRange.y = 12;
							ChunkParams.FloorSlideDecelRange.x = 8;
							ChunkParams.FloorSlideDecelRange.y = 15;

							//ground check
							wow.origin = gibPoint;
							wow.direction = Vector3.down;
							MeatChunkSpawnParams GroundImpact = new MeatChunkSpawnParams();
							// Ground within 2 units below the hit gets a second spray aligned to
							// the ground normal. Otherwise a spray at the hit point built with 0
							// in place of 8 is passed, so StompGib always gets both parameter
							// sets.
							if (Physics.Raycast(wow, out hit, 2f, 1))
							{
								GroundImpact = new MeatChunkSpawnParams(hit.point, Quaternion.FromToRotation(Vector3.up, hit.normal), 8, true);
								GroundImpact.FloorSlideDecelRange.x = 8;
								GroundImpact.FloorSlideDecelRange.y = 15;
							}
							else
							{
								GroundImpact = new MeatChunkSpawnParams(gibPoint, gibOrientation, 0, false);
							}

							UberGoreUtil.StompGib(ref GroundImpact, ref ChunkParams);

							// Climbs up to five parents while each is still on the Gibs layer, so
							// the object destroyed is the highest gib ancestor within that limit,
							// not only the hit collider's object.
							for (int i = 5; victim.parent != null && victim.parent.gameObject.layer == LayerNumber.Gibs && i > 0; victim = victim.parent, --i) { }
							vp_Utility.Destroy(victim.gameObject);

						}
					}
				}
			}

		}

		Vector3 newPos = Transform.position;

		// Prints are laid only after leaving blood, while on the ground and while prints remain.
		// Horizontal travel this step counts down the gap; with 0.7 units a step and a 2-unit gap,
		// a print lands on every third step, and the 0.1 overshoot carries into the next gap.
		if (!footStepTransient.steppingInBlood && m_Grounded && footStepTransient.footStepsRemaining > 0)
		{
			Vector3 deltaPosition = newPos - prevPos;
			deltaPosition.y = 0f;
			float distanceTraveled = deltaPosition.magnitude;

			footStepTransient.distanceToNextFootStep -= distanceTraveled;
			if (footStepTransient.distanceToNextFootStep <= 0f)
			{
				footStepTransient.distanceToNextFootStep += FootStepProps.DistanceToSpawnNextFootStep;

				// Rows 0–2 hold the stamp's right, forward and down axes, and row 3 its position:
				// a quarter unit up and FootStepOffset to the left or right of centre, depending
				// on which foot is next.
				Matrix4x4 mat = new Matrix4x4();
				mat.SetRow(3, Transform.position + Vector3.up * 0.25f + Transform.right * FootStepProps.FootStepOffset * ((footStepTransient.leftFootNext) ? -1f : 1f));
				mat.SetRow(2, Vector3.down);
				mat.SetRow(1, Transform.forward);
				mat.SetRow(0, Transform.right);
				byte[,] foottype = (footStepTransient.leftFootNext) ? BloodMapUtil.LeftFootStepStamp : BloodMapUtil.RightFootStepStamp;
				BloodMapUtil.Draw_Image(ref mat, foottype, null, BloodMapPixel.Blood);

				footStepTransient.leftFootNext = !footStepTransient.leftFootNext;
				footStepTransient.footStepsRemaining--;
			}
		}
	}

	/// <summary>
	/// Returns at once if the popup was already shown this run or is open now; otherwise it locks
	/// the player and marks the popup as both shown and open.
	/// </summary>
	public void ShowEZPopup()
	{
		if (EZModePopupShown == true || EZModePopupOn == true)
			return;
		LockPlayer();
		EZModePopup.SetActive(true);
		EZModePopupShown = true;
		EZModePopupOn = true;
	}

	static bool ms_firstLoad = true;

	/// <summary>
	/// ms_firstLoad is static, so only the very first player start waits 0.1 s before creating the
	/// menu manager; later starts create it at once. The manager is then whitelisted with
	/// LevelGenManager.
	/// </summary>
	IEnumerator CreateMenuManager()
	{
		if (ms_firstLoad)
		{
			ms_firstLoad = false;
			yield return new WaitForSeconds(0.1f);
		}
		MenuManager.Instantiate();
		LevelGenManager.AddToWhiteList(MenuManager.Instance.gameObject);
	}

	protected override void LateUpdate()
	{
		base.LateUpdate();
		cameraMovement = false;

		// Runs only while GunStat is still -1, so the first primary chosen is the one counted.
		// Fists, wrench and the win gun never set it.
		if (GunStat == -1 && PrimaryWeapon != primaryGun.UnChoosen)
		{
			if (PrimaryWeapon == primaryGun.Machinegun)
			{
				GunStat = 0;
			}
			else if (PrimaryWeapon == primaryGun.Shotgun)
			{
				GunStat = 1;
			}
			else if (PrimaryWeapon == primaryGun.Railgun)
			{
				GunStat = 2;
			}
		}

		// Ground pound, only with the GroundPound item. Charging needs the player in the air with
		// Jump held and the pound armed; after GroundPoundBuildup seconds a fixed downward fall
		// speed is set and the pound lasts until landing.
		if (myEventHandler.GetItemCount.Send("GroundPound") > 0)
		{
			if (!GroundPounding)
			{
				if (Grounded || CanUseDoubleJump)
				{
					if (Input.GetButtonDown("Jump"))
					{
						AllowGroundPound = false;
					}
				}

				if (!AllowGroundPound && Input.GetButtonUp("Jump"))
				{
					AllowGroundPound = true;
				}

				// If any of the conditions breaks (on the ground, Jump released, or not armed),
				// the charge goes back to zero, so the 0.5 s hold must be unbroken.
				if (!Grounded && Input.GetButton("Jump") && AllowGroundPound)
				{
					GroundPoundTimer += Time.deltaTime;
					if (GroundPoundTimer >= GroundPoundBuildup)
					{
						GroundPounding = true;
						setFallSpeed(GroundPoundSpeed * Time.deltaTime * -60f);
						GroundPoundTimer = 0f;
					}
				}
				else
				{
					GroundPoundTimer = 0f;
				}
			}
			else if (Grounded)
			{
				// Landing ends the pound. The explosion prefab, if set, is spawned at the player
				// and parented to them.
				GroundPounding = false;
				if (GroundPoundExplosion != null)
				{
					Instantiate(GroundPoundExplosion, transform.position, Quaternion.identity, transform);
				}
			}
		}
	}

	/// <summary>
	/// Applies the saved view and input settings 0.1 scaled seconds after Start.
	/// </summary>
	IEnumerator ApplyLateSettings()
	{
		yield return new WaitForSeconds(0.1f);
		SettingsController.ApplyViewSettings(true);
		SettingsController.ApplyInputSettings(true);
	}

	/// <summary>
	/// Power falls off linearly with distance and is zero at maxDistance or beyond. For example,
	/// maxPower 2, maxDistance 10 and distance 4 give 2 × (1 − 0.4) = 1.2. The vector sent to
	/// Earthquake is (power, power, length). maxDistance must be above zero.
	/// </summary>
	public void ScreenShake(Transform PointCauseingTheShake, float maxPower, float maxDistance, float length)
	{
		float distance = Vector3.Distance(PointCauseingTheShake.position, transform.position);
		distance = Mathf.Clamp(distance, 0f, maxDistance);
		float power = 1f - distance / maxDistance;
		power *= maxPower;
		Vector3 shake = new Vector3(power, power, length);
		myEventHandler.Earthquake.TryStart(shake);
	}

	[Tilde.ConsoleCommand(null, "NoClip Level Geo On or Off - 1/0")]
	public static void noClip(string[] args)
	{
		// Console command. "1" turns on free-fly, zero gravity and Player–World collision
		// ignoring; "0" restores all three, with gravity set back to defaultGravMod. Anything
		// else, or no argument, only logs a message.
		if (args.Length == 0)
		{
			Debug.Log("indicate On or Off with 1/0");
		}
		else
		{
			if (args[0] == "1")
			{
				playerComponent.MotorFreeFly = true;
				playerComponent.PhysicsGravityModifier = 0;
				Physics.IgnoreLayerCollision(LayerNumber.Player, LayerNumber.World, true);
			}
			else if (args[0] == "0")
			{
				playerComponent.MotorFreeFly = false;
				playerComponent.PhysicsGravityModifier = playerComponent.defaultGravMod;
				Physics.IgnoreLayerCollision(LayerNumber.Player, LayerNumber.World, false);
			}
			else
			{
				Debug.Log("invalid arg");
			}

		}
	}

	public static bool cameraMovement = false;

	public static int SpeedZone = 0;

	//Tutorial popup
	public static bool slideTutorial = false;

	//Ability Tracking
	public static bool doubleJumped = false;
	/// <summary>
	/// Static ability flags. doubleJumped and goombaStomped are cleared 60 fixed steps after being
	/// set; thrusting is cleared whenever a thrust becomes possible; floating is cleared on landing
	/// or on a Jump press while floating; ponchoing is cleared by the acid check.
	/// </summary>
	public static bool regenerating = false;
	public static bool thrusting = false;
	public static bool goombaStomped = false;
	public static bool ponchoing = false;
	public static bool floating = false;

	public static int foodDispenserBonus = 0;
	public static float benchCostModifier = 1f;

	public static bool[] merchantSelections = new bool[20];
	/// <summary>
	/// While this object is active and between 1 and 6 units in front of the main camera, Update
	/// ignores the scroll wheel.
	/// </summary>
	public static GameObject merchantHolo = null;

	public static int ZoneDash = 1;
	public static int TRAPPYMINESCORE = 10000;

	/// <summary>
	/// Caps every camera layer's cull distance at 50 and turns on distance fog with radial distance
	/// starting at 0. It then lowers quality: no shadows, no pixel lights, no anisotropic filtering
	/// or antialiasing, and a particle raycast budget of 50.
	/// </summary>
	public void SetLowPerf()
	{
		Debug.Log("Low Perf Set");
		LevelGenManager.lowPerf = true;

		int largestUncullable = 50;

		float[] layerCulls = myCameraComponent.layerCullDistances;

		for (int i = 0; i < layerCulls.Length; i++)
			layerCulls[i] = largestUncullable;

		myCameraComponent.layerCullDistances = layerCulls;

		GlobalFog fogScript = playerComponent.GetComponentInChildren<GlobalFog>(true);

		fogScript.enabled = true;
		fogScript.startDistance = 0;
		fogScript.distanceFog = true;
		fogScript.excludeFarPixels = false;
		fogScript.useRadialDistance = true;

		QualitySettings.particleRaycastBudget = 50;
		QualitySettings.shadowDistance = 0;
		QualitySettings.shadowCascades = 0;
		QualitySettings.shadowResolution = ShadowResolution.Low;
		QualitySettings.pixelLightCount = 0;
		QualitySettings.anisotropicFiltering = AnisotropicFiltering.Disable;
		QualitySettings.antiAliasing = 0;
	}

	/// <summary>
	/// Sets every layer's cull distance to 1071 instead of 50, then applies quality level 0 with
	/// expensive changes and asks the lighting adjuster to restore its normal settings.
	/// </summary>
	public void ResetLowPerf()
	{
		LevelGenManager.lowPerf = false;

		int largestUncullable = 1071;

		float[] layerCulls = myCameraComponent.layerCullDistances;
		for (int i = 0; i < layerCulls.Length; i++)
			layerCulls[i] = largestUncullable;

		myCameraComponent.layerCullDistances = layerCulls;

		GlobalFog fogScript = playerComponent.GetComponentInChildren<GlobalFog>();

		QualitySettings.SetQualityLevel(0, true);
		LightingSceneAdjuster.TheLightingSceneAdjuster.ResetToNormalSettings();
	}

	/// <summary>
	/// Fraction of max health; for example, 35 of 70 gives 0.5. MaxHealth must be nonzero.
	/// </summary>
	public float GetHealthPercentage()
	{
		return hh.health / hh.MaxHealth;
	}

	/// <summary>
	/// Returns false when the heal hit the cap and was clipped, true otherwise. Health 95 of 100
	/// healed by 10 ends at 100 and returns false; healed by 3 it ends at 98 and returns true.
	/// </summary>
	public bool Heal(float amount)
	{
		hh.health += amount;

		if (hh.health > hh.MaxHealth)
		{
			hh.health = hh.MaxHealth;
			return false;
		}

		return true;
	}

	/// <summary>
	/// Runs while usingTelefrag is true: widens the FOV, kills the target, throws gibs, moves the
	/// player onto the target's position, then narrows the FOV back.
	/// </summary>
	IEnumerator Telefrag(GameObject go)
	{
		usingTelefrag = true;
		// This local hides the cooldown field of the same name, so the wind-up countdown does not
		// touch the cooldown that Update manages.
		float telefragTimer = telefragDelay;
		float prevFov = myCameraComponent.fieldOfView;
		// Widens the FOV by 2 per frame for telefragDelay scaled seconds, so the total widening
		// depends on frame rate.
		while (telefragTimer > 0)
		{
			telefragTimer -= Time.deltaTime;
			myCameraComponent.fieldOfView += 2f;
			yield return new WaitForEndOfFrame();
		}
		HealthHandler[] healths = go.GetComponentsInChildren<HealthHandler>();
		for (int i = 0; i < healths.Length; i++)
		{
			// Each HealthHandler under the target receives 1000 Telefrag damage, sent from the
			// player.
			healths[i].sendDamage(gameObject, healths[i], "Telefrag", 1000);
		}
		List<Rigidbody> rbs = go.GetComponentsInChildren<Rigidbody>().ToList();
		List<GameObject> gibs = telefragGibs.ToList();
		vp_Utility.RandomizeList(gibs);
		// Exactly seven gibs come from the shuffled prefab list, so telefragGibs must hold at
		// least seven. Each gib gets a Rigidbody if it lacks one and joins the target's bodies for
		// the blast.
		for (int i = 0; i < 7; i++)
		{
			GameObject gib = Instantiate(gibs[i], go.transform.position + myCamera.transform.forward * 1.5f, UnityEngine.Random.rotation) as GameObject;
			Rigidbody rb = gib.GetComponent<Rigidbody>();
			if (rb == null)
				rb = gib.AddComponent<Rigidbody>();
			rbs.Add(rb);
		}

		for (int i = 0; i < rbs.Count; i++)
		{
			// Impulse of 15 from the target's position, with radius 3 and upward modifier 2.
			rbs[i].AddExplosionForce(15, go.transform.position, 3, 2, ForceMode.Impulse);
		}

		transform.position = go.transform.position;
		Instantiate(bloodExplosion, go.transform.position + myCamera.transform.forward * 2, Quaternion.identity);
		SecondaryScreenShake.LoadSettings(telefragScreenShake);
		SecondaryScreenShake.StartShake();
		// The FOV narrows by 0.4 per frame back toward the value it had before the wind-up, then
		// is set exactly, since the last step can go below it.
		while (myCameraComponent.fieldOfView > prevFov)
		{
			myCameraComponent.fieldOfView -= 0.4f;
			yield return new WaitForEndOfFrame();
		}
		myCameraComponent.fieldOfView = prevFov;
		usingTelefrag = false;
	}

	/// <summary>
	/// With the Regen item, adds 1 health while the floored health is below 50 and above 0, capped
	/// at 50. For example, 49.5 becomes 50.5 and is then cut to 50; at 50 or more nothing happens.
	/// </summary>
	public void RegenHealth()
	{
		if (myEventHandler.GetItemCount.Send("Regen") >= 1 && Mathf.Floor(hh.health) < 50 && hh.health > 0)
		{
			hh.health++;
			if (hh.health > 50)
				hh.health = 50;
			regenerating = true;
		}
	}

	protected float lastThrustTime;

	/// <summary>
	/// lastThrustTime starts at 0, so no thrust is possible until Time.time passes
	/// ThrusterCooldown, 2 s by default.
	/// </summary>
	public bool CanThrust()
	{
		return Time.time > lastThrustTime + ThrusterCooldown;
	}

	/// <summary>
	/// Needs the Thruster item and a finished cooldown. The Thrusters button thrusts straight away;
	/// otherwise a double tap of one direction button thrusts that way.
	/// </summary>
	protected void DoThruster()
	{
		if (myEventHandler.GetItemCount.Send("Thruster") >= 1 && CanThrust())
		{
			// Cleared every frame in which a thrust is possible; thrust sets it again.
			thrusting = false;
			if (Input.GetButtonDown("Thrusters"))
			{
				// The Thrusters button always thrusts Up, meaning along the camera's forward view,
				// with no double tap needed.
				thrust(ThrustDir.Up);
			}
			else
			{
				ThrustDir dir = ThrustDir.None;
				// Counts the direction buttons held, including one pressed this frame, so a press
				// made while another direction is held starts no double tap.
				var upCount = 0;

				if (Input.GetButton("Forward/Up"))
					++upCount;
				if (Input.GetButton("Left"))
					++upCount;
				if (Input.GetButton("Backward/Down"))
					++upCount;
				if (Input.GetButton("Right"))
					++upCount;

				// only process if exactly one directional key is held
				if (upCount == 1)
				{
					if (Input.GetButtonDown("Forward/Up"))
						dir = ThrustDir.Up;
					if (Input.GetButtonDown("Left"))
						dir = ThrustDir.Left;
					if (Input.GetButtonDown("Backward/Down"))
						dir = ThrustDir.Down;
					if (Input.GetButtonDown("Right"))
						dir = ThrustDir.Right;
				}

				// if button pressed
				if (dir != ThrustDir.None)
				{
					// A second press of the same direction within 0.15 s of the first thrusts. Any
					// other press, or one after that window, becomes the new first tap. Left at
					// 10.00 then Left at 10.10 thrusts; Left then Right inside the window only
					// records Right.
					if (lastThrustTick != null)
					{

						//check for double tap
						if (lastThrustTick.time + .15f > Time.time)
						{

							//they double tapped same direction
							if (lastThrustTick.dir == dir)
							{
								thrust(dir);
							}
							else
							{
								lastThrustTick.dir = dir;
								lastThrustTick.time = Time.time;
							}

							//they double tapped different direction
						}
						else
						{

							lastThrustTick.dir = dir;
							lastThrustTick.time = Time.time;
						}
					}
					else
					{
						lastThrustTick = new ThrusterTick();
						lastThrustTick.dir = dir;
						lastThrustTick.time = Time.time;
					}
				}
			}
		}
	}

	public void ResetStrafeJump()
	{
		strafeSpeed = 0;
	}

	/// <summary>
	/// Gate the base calls to ask whether a jump may start. It refuses when jumping is off, or when
	/// movement is disabled and not force-allowed. In the air it uses the press for floating or the
	/// double jump and returns false; on the ground it also needs the previous jump done and a
	/// walkable slope.
	/// </summary>
	protected override bool CanStart_Jump()
	{
		if (!CanJump || (!allowMovement && !forceAllowJump))
		{
			return false;
		}

		// Jumping off a harvester: launches from the current height and starts ContinueSurfForce
		// on the harvester before EndSurf clears the surf state. The method then goes on through
		// the normal checks, which decide its return value.
		if (forceAllowJump && Surfing)
		{
			setLastGroundHitY(Transform.position.y);
			m_SmoothPosition.y = Transform.position.y;
			// Divided by timeScale because FixedMove multiplies the move by Time.timeScale; at a
			// time scale of 0.5 the throttle doubles, so the jump's displacement per step stays
			// the same.
			m_MotorThrottle.y = MotorJumpForce / Time.timeScale;
			setFallSpeed(0);
			StartCoroutine(ContinueSurfForce(SurfTransform));
			EndSurf();
			Strafe_Utils.PlayAudioAt("PrimitiveHarvester_MeatyJumpOff", transform.position, 1, 1, 0, sounds.EnvironmentReactions);
			Strafe_Utils.PlayAudioAt("PrimitiveHarvester_JumpOffReaction", transform.position, 1, 1, 0, sounds.EnvironmentReactions);
		}

		if (MotorFreeFly)
			return true;

		// In the air a normal jump never starts.
		if (!m_Grounded)
		{
			if (myEventHandler.GetItemCount.Send("DoubleJumpBoots") < 1)
			{
				CanUseDoubleJump = false;
			}

			// A Jump press while floating ends the float. Otherwise, with a Jetpack and no double
			// jump left, a Jump press starts floating with a looping rocket sound.
			if (floating && Input.GetButtonDown("Jump"))
			{
				floating = false;
				if (floatSFX != null)
				{
					Destroy(floatSFX);
					floatSFX = null;
				}
			}
			else if (myEventHandler.GetItemCount.Send("Jetpack") >= 1 && !CanUseDoubleJump && Input.GetButtonDown("Jump"))
			{

				floating = true;
				floatSFX = Strafe_Utils.PlayAudioAt(sounds.retroRockets, transform.position, 0.3f, 30, 180, sounds.group, false);
				floatSFX.loop = true;
			}

			// With a double jump armed, this airborne check performs it at once at 1.3 × jump
			// force and still returns false.
			if (CanUseDoubleJump)
			{
				doubleJump(1.3f);
				doubleJumped = true;
			}

			return false;
		}

		// OnStart_Jump clears m_MotorJumpDone; until it is true again, no new jump can start.
		if (!m_MotorJumpDone)
		{
			return false;
		}

		// Ground too steep to jump from, such as 50° under a 45° slope limit. On blood the limit
		// is 40° for that frame.
		if (GroundAngle > m_CharacterController.slopeLimit)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Moves m_LastGroundY up to the current height so fall damage is measured from the double-jump
	/// point. It then zeroes the fall speed, sets the upward throttle to jump force × multiplier ÷
	/// timeScale and spends the double jump, with a sound and a spawned DoubleJumpObj.
	/// </summary>
	public void doubleJump(float multiplier = 1)
	{
		Strafe_Utils.PlayAudioAt(sounds.shotgunJump, transform.position, 0.75f, 30, 180, sounds.group, true, 0.85f, 1.15f);
		GameObject jump = Instantiate(DoubleJumpObj, transform.position, DoubleJumpObj.transform.rotation) as GameObject;

		setLastGroundHitY(Transform.position.y);
		m_SmoothPosition.y = Transform.position.y;
		m_MotorThrottle.y = MotorJumpForce * multiplier / Time.timeScale;
		setFallSpeed(0);
		CanUseDoubleJump = false;
	}

	/// <summary>
	/// The same state changes as doubleJump, without the sound or the spawned object.
	/// </summary>
	public void doubleJumpSilent(float multiplier = 1)
	{
		setLastGroundHitY(Transform.position.y);
		m_SmoothPosition.y = Transform.position.y;
		m_MotorThrottle.y = MotorJumpForce * multiplier / Time.timeScale;
		setFallSpeed(0);
		CanUseDoubleJump = false;
	}

	public void TurnOnHudLight()
	{
		HeadLamp.SetActive(true);
		// The switch sound is parented to the player object so it follows the player.
		var audio = Strafe_Utils.PlayAudioAt(HudLightSFX, transform.position, 1f, 1f, 0f, HudLightMixer);
		audio.transform.parent = playerGameObject.transform;
	}

	public void TurnOffHudLight()
	{
		HeadLamp.SetActive(false);
	}

	public void TurnOnRain()
	{
		RainEffect.SetActive(true);
	}

	public void TurnOffRain()
	{
		RainEffect.SetActive(false);
	}

	protected override void OnStart_Jump()
	{
		// multiplier is fixed at 1 here. In free-fly mode in the air, the method returns before
		// any upward throttle is set.
		float multiplier = 1;

		m_MotorJumpDone = false;

		m_SmoothPosition.y = Transform.position.y;

		//are we in motor freeFly mode? if so, dont do the motor jump ting
		if (MotorFreeFly && !Grounded)
			return;

		m_MotorThrottle.y = (MotorJumpForce / Time.timeScale) * multiplier;
	}

	/// <summary>
	/// In the take-turns mode, blocks control on alternating five second windows.
	/// </summary>
	/// <returns> false while it is not the player's turn </returns>
	private bool CheckTurn()
	{
		if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.TakeTurns)
		{
			// Floor, then round to the nearest multiple of 5. Whole seconds 0–2 give 0 (allowed),
			// 3–7 give 5 (odd, blocked), 8–12 give 10 (allowed) and 13–17 give 15 (blocked), so
			// the windows are 5 s long except the first, which is 3 s.
			float time = Mathf.Floor(Time.time);
			time = Mathf.Round(time / 5) * 5;
			if (time % 2 == 1)
				return false;
		}
		return true;
	}


	/// <summary>
	/// None, value 4, means no direction has been chosen yet.
	/// </summary>
	internal enum ThrustDir { Up = 0, Down, Left, Right, None=4 }
	/// <summary>
	/// Order per step: rescue from far below the world, the take-turns gate, cutting input during
	/// knockback, the pause gate, the base motor, jump and force updates, the Copter jetpack, then
	/// sliding, FixedMove and collisions, and finally surfing, the ability flag timers, spike
	/// shoes, harvester riding and the strafe-jump push.
	/// </summary>
	protected override void FixedUpdate()
	{	
		// Below y = -10000, and not while a level is generating, the player is placed at the load
		// tube, whose stored position and rotation are relative to the start node.
		if (transform.position.y < -10000 && !(LevelGenManager.TheLevelGenManager.isGenerating))
		{
			Tuple<Vector3, Quaternion> loadPosition = LevelGenManager.TheLevelGenManager.getLoadTubePosition();
			transform.position = LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.StartNode.transform.TransformPoint(loadPosition.First);
			transform.rotation = LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.StartNode.transform.rotation * loadPosition.Second;
		}

		if (!CheckTurn())
			return;

		if (inKnockback)
		{
			// turn off controls
			m_MoveVector = Vector2.zero;
		}

		// With the time scale at 0, nothing below runs, including movement.
		if (Time.timeScale == 0)
			return;

		UpdateMotor();
		UpdateJump();
		UpdateForces();

		// Copter mod: holding Jump flies up and releasing it sinks. The loop sound starts on the
		// first held step and is destroyed on release.
		if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.Copter)
		{
			if (Input.GetButton("Jump"))
			{
				if (floatSFX == null)
				{
					floatSFX = Strafe_Utils.PlayAudioAt(sounds.retroRockets, transform.position, 0.3f, 30, 180, sounds.group, false);
					floatSFX.loop = true;
				}
				// Zeroed while Jump is held so hovering never counts as falling out of the map.
				_FallTimer = 0;
				if (!Grounded)
				{
					m_FallSpeed += JetPackAccel*Time.fixedDeltaTime;
				}
				else
				{
					// On the ground, the fall speed is set to one step of lift and m_Grounded is
					// cleared, so the next move leaves the ground.
					m_FallSpeed = JetPackAccel * Time.fixedDeltaTime;
					m_Grounded = false;
				}
			}
			else
			{
				if (floatSFX != null)
					Destroy(floatSFX);
				m_FallSpeed -= JetPackDecel*Time.fixedDeltaTime;
			}

			// A ceiling hit stops vertical speed at once.
			if (HeadContact)
			{
				m_FallSpeed = 0;
				_LavaTimer += Time.fixedDeltaTime;
			}

			if (Grounded)
			{
				_LavaTimer += Time.fixedDeltaTime;
			}
			if (_LavaTimer > LavaTimer)
			{
				_LavaTimer = 0f;
			}
		}

		UpdateSliding();
		FixedMove();
		UpdateCollisions();
		UpdatePlatformMove();


		m_PrevPos = Transform.position;
		if (Surfing)
		{
			SlowSurf();
		}

		// Each flag stays set for 60 fixed steps after it is first seen (1.2 s at Unity's default
		// 0.02 s fixed step), then clears, and its timer goes back to -1.
		if (goombaStomped)
		{
			if (goombaStompTimer == -1)
				goombaStompTimer = 60;
			goombaStompTimer--;
			if (goombaStompTimer == 0)
			{
				goombaStomped = false;
				goombaStompTimer = -1;
			}
		}

		if (doubleJumped)
		{
			if (doubleJumpTimer == -1)
				doubleJumpTimer = 60;
			doubleJumpTimer--;
			if (doubleJumpTimer == 0)
			{
				doubleJumped = false;
				doubleJumpTimer = -1;
			}
		}

		// Spike shoes check for a stomp on every fixed step.
		if (myEventHandler.GetItemCount.Send("SpikeShoes") > 0)
		{
			DoGoombaStomp();
		}

		// Runs before PerformSurf, so a surf that starts on this step is applied on the same step.
		RideHarvester();

		if (Surfing)
		{
			PerformSurf();
		}

		DoStrafeJump();
	}



	/// <summary>
	/// Rewards air strafing. Each fixed step it pushes along the body's forward axis by strafeSpeed
	/// × fixedDeltaTime, then changes strafeSpeed for the next step.
	/// </summary>
	protected void DoStrafeJump()
	{

		bool isClimbing = myEventHandler.Climb.Active;
		// The push uses the value left by the previous step, and is skipped while climbing.
		if (!isClimbing && strafeSpeed != 0f)
		{
			AddForce(this.transform.forward * Time.fixedDeltaTime * strafeSpeed);
		}
		// In the air with input allowed, forward plus exactly one of left or right adds 0.1 per
		// step (or takes 0.3 while climbing); no forward takes 0.3. On the ground or without input
		// it also takes 0.3. Reaching 10 needs 100 steps, and 10 falls to 0 in 34 steps.
		if (!Grounded && myInput.AllowGameplayInput)
		{
			// Holding only Forward in the air leaves strafeSpeed unchanged.
			if (Input.GetAxis("Vertical") > 0)
			{
				//XOR: strafing left or right
				if ((Input.GetAxis("Horizontal") > 0) ^ (Input.GetAxis("Horizontal") < 0))
				{
					if (!isClimbing)
					{
						strafeSpeed += 0.1f;
					}
					else
					{
						strafeSpeed -= 0.3f;
					}
				}
			}
			else
			{
				strafeSpeed -= 0.3f;
			}
		}
		else
		{
			strafeSpeed -= 0.3f;
		}
		strafeSpeed = Mathf.Clamp(strafeSpeed, 0, 10f);
		// MotorAirSpeed is kept between 0.1 and 1, and goes back to its initial value whenever the
		// strafe push has run out.
		MotorAirSpeed = Mathf.Clamp(MotorAirSpeed, 0.1f, 1);
		if (strafeSpeed == 0f)
			MotorAirSpeed = InitialMotoAirSpeed;
	}

	protected override void UpdateForces()
	{
		base.UpdateForces();
		// Floating overrides whatever fall speed the base computed, every step.
		if (floating)
		{
			m_FallSpeed = -floatSpeed;
		}
	}

	public void DoAmmoPickUpEffect()
	{
		HealthAnimator.getAmmo();
	}

	public void DoPickUpPulse()
	{
		StartCoroutine(PickUpFOVPulse());
	}

	/// <summary>
	/// The FOV is base + depth × sin(2π·t), so over the default 0.5 s it goes in by up to 10 and
	/// back. The thrust call (depth 5, 0.2 s) peaks near sin(0.4π) ≈ 0.95, about 4.75 wider, and
	/// then snaps back to the setting.
	/// </summary>
	protected IEnumerator PickUpFOVPulse(int depth = -10, float time = 0.5f)
	{
		Camera Cam = playerComponent.myCameraComponent;
		float FOV = SettingsController.FieldOfView;
		float TimeSpent = 0;
		yield return new WaitForEndOfFrame();
		while (TimeSpent < time)
		{
			float ZoomT = Mathf.Sin(TimeSpent * 2 * Mathf.PI);
			Cam.fieldOfView = Mathf.Lerp(FOV, FOV + depth, ZoomT);
			yield return new WaitForEndOfFrame();
			TimeSpent += Time.deltaTime;
		}
		Cam.fieldOfView = SettingsController.FieldOfView;
	}

	/// <summary>
	/// Every 0.1 scaled seconds, keeps exactly one copy of the primary gun in the inventory: adds
	/// one if none is present (unless UpgradeSpawnable.hasGun is set) and removes any extras.
	/// </summary>
	protected IEnumerator EnsurePrimaryGunExperience()
	{
		vp_FPPlayerEventHandler inventory = playerComponent.myEventHandler;
		StrafeMan_Controller player = playerComponent;

		while (true)
		{
			yield return new WaitForSeconds(0.1f);
			// The win gun and an unchosen primary have no inventory item, so they are skipped.
			if (player.PrimaryWeapon != primaryGun.UnChoosen && player.PrimaryWeapon != primaryGun.WinGun)
			{
				int foundPrimarys = inventory.GetItemCount.Send(player.GetPrimaryGunName());
				if (foundPrimarys == 0 && !UpgradeSpawnable.hasGun)
					inventory.AddItem.Try(player.GetPrimaryGunName(), 1);

				if (foundPrimarys > 1)
					inventory.RemoveItem.Try(player.GetPrimaryGunName(), foundPrimarys - 1);
			}
		}
	}

	/// <summary>
	/// Reads the static playerComponent, not this instance. Returns "NOTHING" for the win gun or no
	/// choice, and null only for a value outside the enum.
	/// </summary>
	public string GetPrimaryGunName()
	{
		if (playerComponent.PrimaryWeapon == primaryGun.Machinegun)
			return "StrafeMachineGun";
		if (playerComponent.PrimaryWeapon == primaryGun.Shotgun)
			return "StrafeShotgun";
		if (playerComponent.PrimaryWeapon == primaryGun.Railgun)
			return "StrafeRailgun";
		if (playerComponent.PrimaryWeapon == primaryGun.Fists)
			return "MeleeFists";
		if (playerComponent.PrimaryWeapon == primaryGun.Wrench)
			return "MeleeWrench";
		if (playerComponent.PrimaryWeapon == primaryGun.WinGun || playerComponent.PrimaryWeapon == primaryGun.UnChoosen)
			return "NOTHING";
		return null;
	}

	public string GetPrimaryGunName(primaryGun primary)
	{
		if (primary == primaryGun.Machinegun)
			return "StrafeMachineGun";
		if (primary == primaryGun.Shotgun)
			return "StrafeShotgun";
		if (primary == primaryGun.Railgun)
			return "StrafeRailgun";
		if (primary == primaryGun.Fists)
			return "MeleeFists";
		if (primary == primaryGun.Wrench)
			return "MeleeWrench";
		if (primary == primaryGun.WinGun || primary == primaryGun.UnChoosen)
			return "NOTHING";
		return null;
	}

	public void OnTeleport()
	{
		// Marks the time play started; startedPlaying stays -1 until this runs or the property is
		// set.
		startedPlaying = Time.time;
	}

	public float StartedPlaying
	{
		get { return startedPlaying; }
		set { startedPlaying = value; }
	}
	private float startedPlaying = -1;

	public static void HealedOrShielded()
	{
		playerComponent.hasHealedOrGottenShield = true;
	}

	//RPGstats
	public void IncreaseStat(RPGSTAT stat)
	{
		// Applies one RPG level-up choice, then closes the PickRPG screen that LevelUp opened:
		// destroys it, plays the select sound, locks and hides the cursor and sets Time.timeScale
		// back to 1. Speed and Jump change the Initial* values and call ResetDefaultPhysicsStates.
		// Each Jump also adds 1 to Acrobatics, which raises the fall-damage minimum height by one
		// unit.
		Debug.Log("Increased " + stat);
		switch (stat)
		{
		case RPGSTAT.Speed:
			InitialMotorAcceleration += 0.09f;
		ResetDefaultPhysicsStates();
			break;
		case RPGSTAT.Jump:
			InitialJumpForce += 0.07f;
		Acrobatics += 1;
		ResetDefaultPhysicsStates();
			break;
		case RPGSTAT.Health:
			hh.MaxHealth += 10;
			hh.health += 10;
			break;
		case RPGSTAT.Charisma:
			Charisma += 1;
			break;
		case RPGSTAT.Luck:
			Luck += 1;
			break;
		}
		// Found by the instantiated prefab's name, so the screen has to be the one LevelUp
		// created.
		Destroy(GameObject.Find("PickRPG(Clone)"));
		Strafe_Utils.PlayAudioAt("SelectRPG", transform.position, 0.7f, 10, 0, playerComponent.sounds.PlayerWeapons, true);
		Cursor.lockState = CursorLockMode.Locked;
		Cursor.visible = false;
		myInput.ForceCursor = false;
		Time.timeScale = 1;
	}

	/// <summary>
	/// Starting RPG handicap: 85% of acceleration and jump force, and 70 max and current health. A
	/// jump force of 0.5 becomes 0.425.
	/// </summary>
	public void SetRPGStats()
	{
		InitialMotorAcceleration *= 0.85f;
		InitialJumpForce *= 0.85f;
		hh.MaxHealth = 70;
		hh.health = 70;
		ResetDefaultPhysicsStates();
	}

	int m_damageStat;
	public OnStatChange OnDamageStatChanged;
	public vp_Value<int> DamageStat;
	public vp_Value<int> AccuracyStat;
	public vp_Value<int> CapacityStat;
	public vp_Value<int> FireRateStat;
	public vp_Value<int> ShieldStat;

	int m_accuracyStat;
	public OnStatChange OnAccuracyStatChanged;

	int m_capacityStat;
	public OnStatChange OnCapacityStatChanged;

	int m_fireRateStat;
	public OnStatChange OnFireRateStatChanged;

	void OnPlayerDeath()
	{
		UpdateStats(false);
	}

	/// <summary>
	/// Blood needed to leave a level: 50 + 50 × Level, so level 1 needs 100 and level 4 needs 250.
	/// Update subtracts it on level-up, so any excess carries over.
	/// </summary>
	public int xpForLevel(int Level)
	{
		return 50 + (Level * 50);
	}

	/// <summary>
	/// Adds this run to the cached save: kills, scrap, blood, plays, wins, headshots and
	/// primary-gun usage. Last-run details are written only outside speed zone and murder zone
	/// rooms. The save is then written through STRAFESave.Save.
	/// </summary>
	public void UpdateStats(bool Won = false)
	{
		STRAFESave sd = STRAFESave.GetCachedSave();

		// Game play Stats
		sd.EnemiesKilled += myEventHandler.TotalKills.Get();
		sd.TotalScrap += myEventHandler.GetItemCount.Send("Scrap");

		// In a murder zone the HUD's blood count is used; elsewhere the blood map total, with the
		// fraction dropped.
		if (LevelGenManager.CurrentZone == LevelGenManager.eCurrentZone.Murderzone)
		{
			sd.BloodSpilled += MurderzoneUIElements.actualBlood;
		}
		else
		{
			sd.BloodSpilled += (int)BloodMapUtil.GallonsOfBloodSpilled;
		}

		sd.TotalPlays++;

		if (Won)
		{
			sd.TotalWins++;
		}
		sd.TotalHeadshots += myEventHandler.TotalHeadshots.Get();
		// Only a machine gun, shotgun or railgun primary is counted; see GunStat.
		if (GunStat >= 0)
		{
			sd.GunUsage[GunStat]++;
		}

		// I dont want people to compare stats agains the with 
		// how gauseously generous they are in storing their character
		if (SpeedzoneRoom == null && MurderzoneRoom == null)
		{
			// The last-run fields are taken from the inventory and the level generator as they
			// stand now, with play time rounded to whole seconds.
			sd.LastCredits = myEventHandler.GetItemCount.Send("Credit");
			sd.LastScrap = myEventHandler.GetItemCount.Send("Scrap");
			if (LevelGenManager.TheLevelGenManager != null)
			{
				sd.LastTime = Mathf.Round(LevelGenManager.TheLevelGenManager.TotalPlayTime());
			}

			if (PrimaryWeapon == primaryGun.Fists)
			{
				sd.LastWeapon = "Fists";
			}
			else if (PrimaryWeapon == primaryGun.Machinegun)
			{
				sd.LastWeapon = "Machinegun";
			}
			else if (PrimaryWeapon == primaryGun.Railgun)
			{
				sd.LastWeapon = "Railgun";
			}
			else if (PrimaryWeapon == primaryGun.Shotgun)
			{
				sd.LastWeapon = "Shotgun";
			}
			else if (PrimaryWeapon == primaryGun.Wrench)
			{
				sd.LastWeapon = "Wrench";
			}
			if (Won == true)
			{
				sd.LastLevel = "Won";
			}
			else
			{
				// Level and zone level formatted with no decimals, for example "3-2".
				sd.LastLevel = LevelGenManager.CurrentLevel.ToString("n0") + "-" + LevelGenManager.zoneLevel.ToString("n0");
			}



			// new strafe man DEATH Trace is a Handler
			var ourHandle = playerComponent.GetComponent<HealthHandler>();
			// The recorded killer name is stored in upper case. Without one, a loss records
			// "EXPLOSION" and a win records "NOTHING".
			if (ourHandle.StatsDescKiller != null)
			{
				sd.LastKilledBy = ourHandle.StatsDescKiller.ToUpper();
			}
			else if (sd.LastLevel != "Won")
			{
				// this is an odd set up because that single string is used everywhere.
				var whocaresarray = new string[] { "EXPLOSION" };
				sd.LastKilledBy = whocaresarray[0];
			}
			else
			{
				var whocaresarray = new string[] { "NOTHING" };
				// this is an odd set up because that single string is used everywhere.
				sd.LastKilledBy = whocaresarray[0];
			}

			sd.LastRunItems = AllRunItems;
		}
		STRAFESave.Save(sd);
	}

	public void FakeDeath()
	{
		// Any gender value other than "Male" uses the female clips; pitch comes from the
		// voice-pitch setting.
		if (SettingsController.gender == "Male")
			Strafe_Utils.PlayAudioAt(DeathSounds[UnityEngine.Random.Range(0, DeathSounds.Length)], transform.position, 1f, 1f, 0, null, true, SettingsController.voicePitch, SettingsController.voicePitch);
		else
			Strafe_Utils.PlayAudioAt(DeathSoundsFemale[UnityEngine.Random.Range(0, DeathSoundsFemale.Length)], transform.position, 1f, 1f, 0, null, true, SettingsController.voicePitch, SettingsController.voicePitch);

		myInput.AllowMouseLook = false;
		// SetState("Dead", ...) switches the camera to its Dead state at once, and SetWeapon to
		// slot 0 drops the weapon.
		myCamera.SetState("Dead", true, true, false); // Instantly go to the dead state
		myEventHandler.SetWeapon.TryStart(0); // Drop the weapon

		// Cease all movement
		MotorAcceleration = 0;
		// The camera and CharacterController are turned off two scaled seconds later.
		Invoke("DeathTurnOffCam", 2.0f);
	}

	IEnumerator DeathRotate()
	{
		Quaternion targetRotation = Quaternion.Euler(TargetDeathRotation);
		Transform cameraTransform = myCamera.transform;

		// Look down
		while (true)
		{
			// Turns at up to 300° per second. RotateTowards returns the target exactly once it is
			// within one step, so the equality check ends the loop.
			cameraTransform.localRotation = Quaternion.RotateTowards(cameraTransform.localRotation, targetRotation, 300 * Time.deltaTime);
			if (cameraTransform.localRotation == targetRotation)
				break;
			yield return new WaitForEndOfFrame();
		}
		StartCoroutine(DeathDisplayStatsScreen());
	}

	public void DoDeathDisplay()
	{
		StartCoroutine(DeathDisplayStatsScreen());
	}

	/// <summary>
	/// Waits one scaled second, then opens the stats screen menu.
	/// </summary>
	IEnumerator DeathDisplayStatsScreen()
	{
		yield return new WaitForSeconds(1f); // Wait for a bit
		MenuManager.Instance.EnterStatsScreenMenu();
	}

	void DeathTurnOffCam()
	{
		myCamera.enabled = false;
		CharacterController.enabled = false;
	}

	/// <summary>
	/// Changes the incoming damage in place and picks a directional hurt effect. The ignore rules
	/// come first, then self-hit scaling, second shield, poncho and the strafe-jump reset.
	/// damageInfo.Sender must be set, because its position decides the direction.
	/// </summary>
	public void handleDamage(ref HealthHandler.DamageInfo damageInfo)
	{
		// Returns before any change while the rats map is already leaving.
		if (RatsMapController.TheController != null && RatsMapController.TheController.AlreadyLeaving)
			return;

		bool allowKnockBack = true;

		// Fall damage is ignored completely inside a speed zone room.
		if (SpeedzoneRoom != null & damageInfo.Source == "Fall Damage")
			return;

		if (damageInfo.Sender != null)
		{
			IBulletOwner wow = damageInfo.Sender.GetComponent<IBulletOwner>();
			// Hits from the player's own projectiles. Inside a speed zone they are quartered with
			// Mathf.RoundToInt, so 10 becomes 2 because 2.5 rounds to even. They never reset the
			// strafe jump.
			if (wow != null && wow.owner == gameObject)
			{
				if (SpeedzoneRoom != null)
					damageInfo.Damage = Mathf.RoundToInt(damageInfo.Damage / 4.0f);
				allowKnockBack = false;
			}
		}

		GameObject sender = damageInfo.Sender;
		string source = damageInfo.Source;

		//Second shield chance
		if (secondShieldTimer != -1f)
		{
			// With the item (timer not -1), a hit is blocked while the shield is ready or within
			// 0.25 s of the last block. The timer goes back to 0, so the shield is ready again
			// after secondShieldCooldown seconds.
			if (secondShieldTimer <= 0.25f || usingSecondShield)
			{
				damageInfo.Damage = 0;
				secondShieldTimer = 0;
				GetComponent<PkShield>().BlockDamage();
			}
		}

		// The poncho cancels all damage from the "Orange" source.
		if (source == "Orange" && myEventHandler.GetItemCount.Send("Poncho") >= 1)
		{
			damageInfo.Damage = 0;
			ponchoing = true;
		}

		// Any damage that still lands, except self-hits, throws away built-up strafe-jump speed.
		if (allowKnockBack && damageInfo.Damage > 0)
		{
			ResetStrafeJump();
		}

		// Damage direction stuff
		Vector3 attackerViewpoint = myCameraComponent.WorldToViewportPoint(sender.transform.position);
		// Negative viewport z means behind the camera, where x is mirrored, so an attacker on the
		// left half (x < 0.5) is behind and to the right. z below -0.4 is a back hit, -0.4 to 0 a
		// side hit, and in front no direction is chosen. Ground pain sources and CarrierFall give
		// bottom and top instead.
		hitDir direction = hitDir.unknown;

		//fall damage directional coupling is screaming for a refactor.
		if (source != "Fall Damage" && damageInfo.Damage >= 1)
		{
			bool isGroundDamageSource = false;
			foreach (string GDS in healthAnimator.groundPainSources)
			{
				if (source == GDS)
					isGroundDamageSource = true;
			}

			if (isGroundDamageSource)
			{
				direction = hitDir.bottom;
			}
			else if (source == "CarrierFall")
			{
				direction = hitDir.top;
			}
			else if (attackerViewpoint.z < -0.40f)
			{

				if (attackerViewpoint.x < 0.5f)
				{
					direction = hitDir.backRight;
				}
				else if (attackerViewpoint.x >= 0.5f)
				{
					direction = hitDir.backLeft;
				}
			}
			else if (attackerViewpoint.z < 0)
			{
				if (attackerViewpoint.x < 0.5f)
				{
					direction = hitDir.right;
				}
				else if (attackerViewpoint.x >= 0.5f)
				{
					direction = hitDir.left;
				}
			}
		}

		if (direction != hitDir.unknown)
		{
			StartCoroutine(healthAnimator.DirectionalDamage(direction));
		}

		if (healthAnimator.debugDirDamage)
		{
			Debug.Log(source + " attacked you from " + direction + " " + attackerViewpoint);
		}
	}

	/// <summary>
	/// Replaces the throttle with the hit force and drops motor damping to 0.1 so the push carries.
	/// The knockback can end only after 0.1 s and after the player has been in the air; FixedUpdate
	/// zeroes the input move vector until then.
	/// </summary>
	public void Knockback(Vector3 force)
	{
		MotorThrottle = force;
		MotorDamping = 0.1f;
		inKnockback = true;
		knockbackInAir = false;
		knockbackLocKTime = Time.time + 0.1f;
	}

	protected void EndKnockback()
	{
		// Ends only after the player has been in the air since the hit and the 0.1 s lock has
		// passed; otherwise it leaves everything as it is.
		if (!inKnockback || !knockbackInAir || Time.time < knockbackLocKTime)
			return;

		MotorDamping = InitialMotorDamping;
		inKnockback = false;

	}

	public void GiveDoubleDamage()
	{
		StartCoroutine(DoDoubleDamage());
	}

	/// <summary>
	/// Lasts 45 scaled seconds, summed from deltaTime. A second call runs another coroutine, and
	/// whichever finishes first clears the flag.
	/// </summary>
	IEnumerator DoDoubleDamage()
	{
		DoubleDamage = true;
		float timespent = 0;
		while (timespent < 45)
		{
			timespent += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		DoubleDamage = false;
	}

	public void GiveBerzerk()
	{
		StartCoroutine(DoBerzerk());
	}

	/// <summary>
	/// Same 45-second timing as DoDoubleDamage, for the Berzerk flag.
	/// </summary>
	IEnumerator DoBerzerk()
	{
		Berzerk = true;
		float timespent = 0;
		while (timespent < 45)
		{
			timespent += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		Berzerk = false;
	}

	/// <summary>
	/// Plays queued stat-upgrade HUD animations one at a time. It starts the head entry once and
	/// removes it only when it reports done, so the next one starts on a later call.
	/// </summary>
	public void CheckStatUpgrades()
	{
		if (StatUpgrade.StatQueue.Count == 0)
			return;
		StatUpgrade s = StatUpgrade.StatQueue.Peek();
		if (!s.animStarted)
		{
			s.animStarted = true;
			s.PerformHudAnim();
		}
		if (s.animDone)
		{
			StatUpgrade.StatQueue.Dequeue();
		}
	}

	/// <summary>
	/// Turns on the secret's object, clears the Damage overlay to alpha 0, and disables the HUD
	/// camera, this player and the detached HUD. ReEnablePlayerFromSecret turns them back on.
	/// </summary>
	public void DisablePlayerForSecret(GameObject SecretToEnable)
	{
		if (SecretToEnable != null)
		{
			SecretToEnable.SetActive(true);
		}

		GameObject damageObject = GameObject.Find("Damage");
		if (damageObject != null)
		{
			GUITexture damageTexture = damageObject.GetComponent<GUITexture>();
			if (damageTexture != null)
			{
				Color color = damageTexture.color;
				color.a = 0f;
				damageTexture.color = color;
			}
		}

		HudCamera.SetActive(false);
		gameObject.SetActive(false);
		HudGameObject.SetActive(false);
	}

	/// <summary>
	/// Full reset for a new run: alive at 100 health and 100 shield, room tracker cleared, camera
	/// back on with the saved mouse sensitivity, air bud removed, inventory cleared, blood, icons
	/// and the four weapon stats set to zero, weapon put away and no primary chosen.
	/// </summary>
	public void ResetPlayer()
	{
		_Dead = false;
		hh.health = 100;
		myEventHandler.Shield.Set(100f);

		beenInRoom roomTracker = GetComponent<beenInRoom>();
		roomTracker.isDead = false;
		roomTracker.deathTIme = 0;

		myCamera.enabled = true;
		myCamera.ResetState();
		myCamera.MouseSensitivity = new Vector2(STRAFESave.GetCachedSave().mouseSensitivity, STRAFESave.GetCachedSave().mouseSensitivityY);
		GetComponent<CharacterController>().enabled = true;

		GameObject currentAirBud = GameObject.Find("Current Air Bud");
		if (currentAirBud != null)
		{
			Destroy(currentAirBud);
		}

		vp_SimpleInventory inventory = GetComponent<vp_SimpleInventory>();
		inventory.ClearInventory(string.Empty);
		// After clearing, the count of the first item type is set to 50.
		inventory.m_ItemTypes[0].Have = 50;

		GetComponentInChildren<DoomStyleWipe>(true).Reset();

		MurderzoneUIElements.actualBlood = 0;
		MurderzoneUIElements.lastBlood = 0;
		MurderzoneUIElements.bloodShown = 0;
		MurderzoneUIElements.UpdateGallons();

		icons.CheckIcons();
		icons.Reset();

		myEventHandler.AccuracyStat.Set(0);
		myEventHandler.DamageStat.Set(0);
		myEventHandler.FireRateStat.Set(0);
		myEventHandler.CapacityStat.Set(0);
		OnDamageStatChanged(0);
		OnAccuracyStatChanged(0);
		OnFireRateStatChanged(0);
		OnCapacityStatChanged(0);

		if (myEventHandler.CurrentWeaponName.Get() != string.Empty)
		{
			myEventHandler.SetWeapon.TryStart(0);
		}

		PrimaryWeapon = primaryGun.UnChoosen;
	}

	/// <summary>
	/// The same reset as ResetPlayer, except that the inventory, the wielded weapon and
	/// PrimaryWeapon are left alone.
	/// </summary>
	public void ResetPlayerKeepGun()
	{
		string primaryName = playerComponent.GetPrimaryGunName();
		_Dead = false;
		hh.health = 100;
		myEventHandler.Shield.Set(100f);

		beenInRoom roomTracker = GetComponent<beenInRoom>();
		roomTracker.isDead = false;
		roomTracker.deathTIme = 0;

		myCamera.enabled = true;
		myCamera.ResetState();
		myCamera.MouseSensitivity = new Vector2(STRAFESave.GetCachedSave().mouseSensitivity, STRAFESave.GetCachedSave().mouseSensitivityY);
		GetComponent<CharacterController>().enabled = true;

		GameObject currentAirBud = GameObject.Find("Current Air Bud");
		if (currentAirBud != null)
		{
			Destroy(currentAirBud);
		}

		GetComponentInChildren<DoomStyleWipe>(true).Reset();

		MurderzoneUIElements.actualBlood = 0;
		MurderzoneUIElements.lastBlood = 0;
		MurderzoneUIElements.bloodShown = 0;
		MurderzoneUIElements.UpdateGallons();

		icons.CheckIcons();
		icons.Reset();

		myEventHandler.AccuracyStat.Set(0);
		myEventHandler.DamageStat.Set(0);
		myEventHandler.FireRateStat.Set(0);
		myEventHandler.CapacityStat.Set(0);
		OnDamageStatChanged(0);
		OnAccuracyStatChanged(0);
		OnFireRateStatChanged(0);
		OnCapacityStatChanged(0);
	}

	public void ReEnablePlayerFromSecret(bool resetActiveScene = false)
	{
		if (resetActiveScene)
		{
			// ActiveScene was recorded in OnEnable, so this switches back to the scene that was
			// active then.
			SceneManager.SetActiveScene(ActiveScene);
		}

		HudCamera.SetActive(true);
		gameObject.SetActive(true);
		HudGameObject.SetActive(true);
	}

	public void RoomCompleteBanner()
	{
		// The banner is placed under RoomCompletePos with zero local position and rotation and
		// unit scale.
		GameObject banner = Instantiate(RoomCompleteFab, transform.position, Quaternion.identity) as GameObject;
		banner.transform.parent = RoomCompletePos.transform;
		banner.transform.localPosition = Vector3.zero;
		banner.transform.localRotation = Quaternion.Euler(0, 0, 0);
		banner.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Ends a winning run. It clears the quick save, turns off jumping, unlocks the matching
	/// achievements, counts the win, grants a crown for a single-mod run that was long enough, and
	/// saves. Without a LevelGenManager only the first two steps happen, and nothing is saved.
	/// </summary>
	public void BeatTheGame()
	{
		STRAFESave.GetCachedSave().quickSave = null;
		CanJump = false;

		if (LevelGenManager.TheLevelGenManager == null)
			return;

		AchievementManager.UnlockAchievement(AchievementManager.AchievementId.ALL_STAR);

		// Primary-weapon achievements and win flags are skipped for run mods that replace the
		// primary choice.
		bool noPrimaryMod = LevelGenManager.CurrentMod == LevelGenManager.RunMod.AllPrimariesNothingElse
			|| LevelGenManager.CurrentMod == LevelGenManager.RunMod.GunGame
			|| LevelGenManager.CurrentMod == LevelGenManager.RunMod.QuarterBack
			|| LevelGenManager.CurrentMod == LevelGenManager.RunMod.RocketArena;

		if (!noPrimaryMod)
		{
			if (PrimaryWeapon == primaryGun.Fists || PrimaryWeapon == primaryGun.Wrench)
			{
				AchievementManager.UnlockAchievement(AchievementManager.AchievementId.PUNCH_DRUNK);
			}
			if (PrimaryWeapon == primaryGun.Machinegun)
			{
				AchievementManager.UnlockAchievement(AchievementManager.AchievementId.BRRRAT_A_TAT_TAT_TAT_TAT);
				STRAFESave.GetCachedSave().gameWonMG = true;
			}
			if (PrimaryWeapon == primaryGun.Shotgun)
			{
				AchievementManager.UnlockAchievement(AchievementManager.AchievementId.SCHKLIKT_KLIKT_VOOMP);
				STRAFESave.GetCachedSave().gameWonSG = true;
			}
			if (PrimaryWeapon == primaryGun.Railgun)
			{
				AchievementManager.UnlockAchievement(AchievementManager.AchievementId.VMMMM_PHT);
				STRAFESave.GetCachedSave().gameWonRG = true;
			}
		}

		// 2400 seconds is 40 minutes of total play time; the Condensed mod never qualifies.
		if (LevelGenManager.TheLevelGenManager.TotalPlayTime() < 2400 && LevelGenManager.CurrentMod != LevelGenManager.RunMod.Condensed)
		{
			AchievementManager.UnlockAchievement(AchievementManager.AchievementId.SPEED_RUNNER);
		}

		if (LevelGenManager.LevelLength.Count > 10 || (LevelGenManager.CurrentMod == LevelGenManager.RunMod.ShortGame && LevelGenManager.LevelLength.Count > 7))
		{
			AchievementManager.UnlockAchievement(AchievementManager.AchievementId.COMMITTED);
		}

		if (!hasHealedOrGottenShield)
		{
			AchievementManager.UnlockAchievement(AchievementManager.AchievementId.UNTOUCHABLE);
		}

		STRAFESave.GetCachedSave().ValueWins++;
		// wins is one more than the stored count after the increment: a stored 2 becomes 3, and
		// wins is 4. The fifth shows text 0781; below five, the localized 0780 text is shown with
		// "X" replaced by the count.
		int wins = STRAFESave.GetCachedSave().ValueWins + 1;
		if (wins == 5)
		{
			playerComponent.MyDescriptionText.ShowText("0781", false);
		}
		else if (wins < 5)
		{
			string winsMessage = LocalizedStringManager.GetTextValue("0780");
			winsMessage = winsMessage.Replace("X", wins.ToString());
			playerComponent.MyDescriptionText.ShowText(winsMessage, true);
		}

		bool shortGame = LevelGenManager.CurrentMod == LevelGenManager.RunMod.ShortGame;
		if (!shortGame && !STRAFESave.GetCachedSave().looper)
		{
			STRAFESave.GetCachedSave().looper = true;
		}

		if (shortGame)
		{
			// The ShortGame mod is removed before the crown check, so a run with only ShortGame
			// leaves a modset of 0 and earns no crown. shortGame still holds the earlier value.
			LevelGenManager.CurrentMod.removeMod(LevelGenManager.RunMod.ShortGame);
		}

		// A crown needs exactly one mod: the modset must be a power of two, and its base-2 log is
		// that mod's value, so a modset of 8 gives mod 3. Condensed then needs at least 4 levels,
		// a short game more than 7, anything else more than 10.
		if (LevelGenManager.CurrentMod.modset != 0 && Mathf.Log((float)LevelGenManager.CurrentMod.modset, 2f) % 1f == 0f)
		{
			LevelGenManager.RunMod singleMod = (LevelGenManager.RunMod)(int)Mathf.Log((float)LevelGenManager.CurrentMod.modset, 2f);
			if (LevelGenManager.CurrentMod == singleMod)
			{
				if (singleMod == LevelGenManager.RunMod.Condensed)
				{
					if (LevelGenManager.LevelLength.Count < 4)
						return;
				}
				else if (shortGame)
				{
					if (LevelGenManager.LevelLength.Count <= 7)
						return;
				}
				else if (LevelGenManager.LevelLength.Count <= 10)
				{
					return;
				}

				ModSet crowns = new ModSet();
				crowns.modset = STRAFESave.GetCachedSave().crowns;
				// The mod is added to the crowns already stored in the save, so earlier crowns are
				// kept.
				crowns.addMod(singleMod);
				STRAFESave.GetCachedSave().crowns = crowns.modset;
			}
		}

		STRAFESave.SaveCachedSave();
	}

	/// <summary>
	/// Ammo taken from the current clip for a secondary shot: half rounded down with
	/// DoubleSecondary, otherwise 60% rounded up. A 12-round clip costs 6 or 8 (ceil 7.2).
	/// </summary>
	public int SecondaryCost()
	{
		if (myEventHandler.GetItemCount.Send("DoubleSecondary") > 0)
		{
			return Mathf.FloorToInt(Player.GetClipSize.Send(Player.CurrentWeaponName.Get()) * 0.5f);
		}
		return Mathf.CeilToInt(Player.GetClipSize.Send(Player.CurrentWeaponName.Get()) * 0.6f);
	}

	public void GraduallyHealPlayer(float amount, float time, float delay)
	{
		StartCoroutine(GraduallyHealPlayerRoutine(amount, time, delay));
	}

	/// <summary>
	/// After the delay it starts the heal animation and an FOV pulse, then adds 1 health every
	/// time/amount seconds. amount 20 over 4 s heals 1 every 0.2 s. A fractional amount rounds the
	/// number of steps up, so 2.5 gives 3, and 0 heals nothing.
	/// </summary>
	IEnumerator GraduallyHealPlayerRoutine(float amount, float time, float delay)
	{
		yield return new WaitForSeconds(delay);
		healthAnimator.StartCoroutine("Heal");
		healthAnimator.healGUI.color = healthAnimator.HealthGUIBaseColor;
		DoPickUpPulse();
		for (int i = 0; i < amount; i++)
		{
			yield return new WaitForSeconds(time / amount);
			Heal(1f);
		}
	}

	/// <summary>
	/// Per-frame player logic in this order: thrusters, the take-turns gate, weapon keys, popup,
	/// bullet time, debug keys, shared objects, water steps, control mode, superhot, DevilDagger
	/// visuals, item abilities, interaction targeting, second shield, room, scroll-wheel weapon
	/// switching, surfaces, base.Update, RPG levelling, acid and fire, fall-out-of-map detection,
	/// ground state, knockback, steroids and lifts.
	/// </summary>
	protected override void Update()
	{
		// Thrusters are read before the take-turns gate, so they work even in the blocked windows.
		DoThruster();

		if (!CheckTurn())
			return;

		WeaponSwapKeys();

		if (EZModePopupOn)
		{
			if (Input.GetButtonDown("Submit") || Input.GetButtonDown("Jump") || Input.GetButtonDown("Cancel"))
			{
				EZModePopup.SetActive(false);
				EZModePopupOn = false;
				UnlockPlayer();
			}
		}

		// Bullet time needs the BulletTime item and an unpaused game. BulletTimer grows every
		// frame even when nothing is blending.
		if (!PauseMenuController.Paused && myEventHandler.GetItemCount.Send("BulletTime") >= 1)
		{
			BulletTimer += Time.unscaledDeltaTime * 1.5f;
			// The key toggles only while time remains; at 0, the check below forces bullet time
			// off.
			if (Input.GetButtonDown("Slowdown") && BulletTimeLeft > 0f)
			{
				InBulletTime = !InBulletTime;
			}

			if (InBulletTime)
			{
				// Level generation, a disallowed state or an empty budget turns bullet time off,
				// which starts the exit blend.
				if (LevelGenManager.TheLevelGenManager.isGenerating || !AllowBulletTime || BulletTimeLeft <= 0f)
				{
					InBulletTime = false;
				}
			}

			if (InBulletTime)
			{
				// With BulletTimer as the lerp factor, each frame moves the scale part of the way
				// toward 0.8, and it lands exactly once BulletTimer reaches 1.
				Time.timeScale = Mathf.Lerp(Time.timeScale, BulletTimeSpeed, BulletTimer);

				BulletTimeLeft -= Time.unscaledDeltaTime;
				if (BulletTimeLeft < 0f)
				{
					BulletTimeLeft = 0f;
				}

				// Rebuilds the two-key blue channel curve, moving each key's time, value and
				// tangents toward the bullet-time look, and pushes it to the effect with
				// UpdateParameters.
				BulletTimeColors.blueChannel = new AnimationCurve(new Keyframe(0f, 0f, Mathf.Lerp(BulletTimeColors.blueChannel.keys[0].inTangent, 1.9f, BulletTimer), Mathf.Lerp(BulletTimeColors.blueChannel.keys[0].outTangent, 1.9f, BulletTimer)), new Keyframe(Mathf.Lerp(BulletTimeColors.blueChannel.keys[1].time, 1.05f, BulletTimer), Mathf.Lerp(BulletTimeColors.blueChannel.keys[1].value, 2f, BulletTimer), Mathf.Lerp(BulletTimeColors.blueChannel.keys[1].inTangent, 1.9f, BulletTimer), Mathf.Lerp(BulletTimeColors.blueChannel.keys[1].outTangent, 1.9f, BulletTimer)));
				BulletTimeColors.UpdateParameters();

				BulletTimeColors.saturation = Mathf.Lerp(BulletTimeColors.saturation, 0.3f, BulletTimer);

				BulletTimeAberration.chromaticAberration = Mathf.Lerp(BulletTimeAberration.chromaticAberration, 15f, BulletTimer);
				BulletTimeAberration.blur = Mathf.Lerp(BulletTimeAberration.blur, 0.8f, BulletTimer);
				BulletTimeAberration.blurDistance = Mathf.Lerp(BulletTimeAberration.blurDistance, 0.5f, BulletTimer);

				BulletTimeContrast.intensity = Mathf.Lerp(BulletTimeContrast.intensity, 0.5f, BulletTimer);
			}

			if (ExitBulletTime)
			{
				// The exit blend moves the time scale and every effect back to their neutral
				// values over the same blend factor, then stops once BulletTimer reaches 1.
				Time.timeScale = Mathf.Lerp(Time.timeScale, 1f, BulletTimer);

				BulletTimeColors.blueChannel = new AnimationCurve(new Keyframe(0f, 0f, Mathf.Lerp(BulletTimeColors.blueChannel.keys[0].inTangent, 1f, BulletTimer), Mathf.Lerp(BulletTimeColors.blueChannel.keys[0].outTangent, 1f, BulletTimer)), new Keyframe(Mathf.Lerp(BulletTimeColors.blueChannel.keys[1].time, 1f, BulletTimer), Mathf.Lerp(BulletTimeColors.blueChannel.keys[1].value, 1f, BulletTimer), Mathf.Lerp(BulletTimeColors.blueChannel.keys[1].inTangent, 1f, BulletTimer), Mathf.Lerp(BulletTimeColors.blueChannel.keys[1].outTangent, 1f, BulletTimer)));
				BulletTimeColors.UpdateParameters();

				BulletTimeColors.saturation = Mathf.Lerp(BulletTimeColors.saturation, 1f, BulletTimer);

				BulletTimeAberration.chromaticAberration = Mathf.Lerp(BulletTimeAberration.chromaticAberration, 0f, BulletTimer);
				BulletTimeAberration.blur = Mathf.Lerp(BulletTimeAberration.blur, 0f, BulletTimer);
				BulletTimeAberration.blurDistance = Mathf.Lerp(BulletTimeAberration.blurDistance, 0f, BulletTimer);

				BulletTimeContrast.intensity = Mathf.Lerp(BulletTimeContrast.intensity, 0f, BulletTimer);
				if (BulletTimer >= 1f)
				{
					ExitBulletTime = false;
				}
			}
		}

		// HACK- CHEAPO BROKE AF!
		if (Input.GetKeyDown(KeyCode.F7))
		{
			// F7 marks every teleporter part as collected and saves to /Save.STRAFE.
			var save = STRAFESave.GetCachedSave();
			for (int it = 0; it < save.teleporterParts.Length; it++)
				save.teleporterParts[it] = true;
			STRAFESave.Save(save, "/Save.STRAFE");
		}

		// HACK- CHEAPO BROKE AF!
		if (Input.GetKeyDown(KeyCode.F11))
		{
			var RTArea = FindObjectOfType<RTAreaLightManager>();
			// F11 toggles the RTAreaLightManager component, if the scene has one.
			if (RTArea != null)
				RTArea.enabled = !RTArea.enabled;
		}

		// Place player on save tube
		if (Input.GetKeyDown(KeyCode.F12))
		{
			// F12 places the player one unit up and one unit in front of the save tube.
			var tube = FindObjectOfType<SaveTubeController>();
			transform.position = tube.transform.position + Vector3.up + tube.transform.forward;
		}

		if (Input.GetKeyDown(KeyCode.LeftArrow))
		{
			// The left and right arrow keys close and open the eyes overlay.
			EyesController.Close();
		}
		if (Input.GetKeyDown(KeyCode.RightArrow))
		{
			EyesController.Open();
		}
		
		// The shared translator and input objects are created and whitelisted again whenever they
		// have been destroyed.
		if (m_translatorInstance == null)
		{
			m_translatorInstance = Instantiate(Translator, Vector3.zero, Quaternion.identity) as GameObject;
			LevelGenManager.AddToWhiteList(m_translatorInstance);
		}

		if (m_rewiredInputInstance == null)
		{
			m_rewiredInputInstance = Instantiate(RewiredInput, Vector3.zero, Quaternion.identity) as GameObject;
			LevelGenManager.AddToWhiteList(m_rewiredInputInstance);
		}

		if (Time.deltaTime != 0 && OnlySTRAFEing)
		{
			bool BACKWARDMOVING = Input.GetButton("Forward/Up") || Input.GetButton("Backward/Down");
			if (BACKWARDMOVING)
				OnlySTRAFEing = false;
		}

		// Flash upgrade huds
		CheckStatUpgrades();

		// Left to run below zero; thrust sets it to thrustIFrames again.
		iFrames -= Time.deltaTime;

		//Water sfx
		if (inWater != null)
		{
			// Water footsteps: moving means horizontal speed above 0.25 with a direction button
			// held. Starting to move after at least stepTimerDelay since the last splash plays one
			// at once; after that, one plays every stepTimerDelay seconds, 0.2 by default.
			fakeStepTimer += Time.deltaTime;
			if (Mathf.Abs(m_CharacterController.velocity.x) + Mathf.Abs(m_CharacterController.velocity.z) > 0.25f && Time.timeScale > 0 && (Input.GetButton("Forward/Up") || Input.GetButton("Left") || Input.GetButton("Right") || Input.GetButton("Backward/Down")))
			{
				if (!moving && fakeStepTimer >= stepTimerDelay)
				{
					stepTimer = stepTimerDelay;
				}
				moving = true;
			}
			else
			{
				moving = false;
			}

			if (moving)
			{
				stepTimer += Time.deltaTime;
			}

			if (stepTimer >= stepTimerDelay)
			{
				Strafe_Utils.PlayAudioAt(sounds.waterFootsteps[Random.Range(0, sounds.waterFootsteps.Length)], transform.position + Vector3.down, 1, 1, 0, sounds.group, true, 0.9f, 1.1f);
				stepTimer = 0f;
				fakeStepTimer = 0;
			}
		}
		else
		{
			// Outside water both timers sit at the delay, so the first step after entering water
			// splashes at once.
			fakeStepTimer = stepTimerDelay;
			stepTimer = stepTimerDelay;
		}

		if (!inControlMenu)
		{
			// Each switch of control mode is written to the save straight away.
			if (controlSetting == 0 && Input.GetButtonDown("GamepadCheck"))
			{
				controlSetting = 1;
				STRAFESave.GetCachedSave().Controls = 1;
				STRAFESave.Save(STRAFESave.GetCachedSave());
			}

			if (controlSetting == 1)
			{
				if (Input.anyKeyDown || Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2))
				{
					controlSetting = 0;
					STRAFESave.GetCachedSave().Controls = 0;
					STRAFESave.Save(STRAFESave.GetCachedSave());
				}
			}
		}

		//Super Superhot
		if (myEventHandler.CurrentWeaponName.Get() == "Superhot" && playerComponent.myEventHandler.GetLoadedAmmo.Send("Superhot") > 0 || LevelGenManager.CurrentMod == LevelGenManager.RunMod.SuperUserHot)
		{
			// Superhot turns off bullet time; nothing in this class sets AllowBulletTime back to
			// true.
			AllowBulletTime = false;
			if (superhotTimer >= 1.5f)
			{
				if (superhotTimer > 2f)
				{
					superhotTextTimer += Time.unscaledDeltaTime;
					// Random text every 5–20 unscaled seconds, or 35–110 in the SuperUserHot mod
					// (×5 + 10).
					if (superhotTextTimer > superhotNextText)
					{
						superhotTextTimer = 0;
						superhotNextText = Random.Range(5f, 20f);
						if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.SuperUserHot)
						{
							superhotNextText *= 5;
							superhotNextText += 10;
						}
						superhotText.SetText("RANDOM");
					}
				}
				superhotTimer += Time.unscaledDeltaTime;

				// Moving or vertical speed above 0.2 pulls the slowdown toward 1 at a rate of 10
				// per second. Standing still lets it fall toward 0 at 7.5 per second times
				// superhotTranSpeed.
				if (Input.GetButton("Forward/Up") || Input.GetButton("Backward/Down") || Input.GetButton("Left") || Input.GetButton("Right") || Mathf.Abs(m_CharacterController.velocity.y) > 0.2f)
				{
					superhotSlowdown = Mathf.Lerp(superhotSlowdown, 1f, Mathf.Clamp(10 * Time.unscaledDeltaTime, 0, 1));
					superhotTranSpeed = 1;
				}
				else
				{
					superhotSlowdown = Mathf.Lerp(superhotSlowdown, 0f, Mathf.Clamp(7.5f * Time.unscaledDeltaTime * superhotTranSpeed, 0, 1));
					if (superhotSlowdown <= 0)
					{
						superhotTranSpeed = 1;
					}
				}
				superhotShootDelay += Time.deltaTime;
				// Jump always snaps time back to full speed. Shoot does so only if at least 0.5
				// scaled seconds have passed since the last shot; superhotTranSpeed 1.25 then
				// speeds up the next slowdown.
				if ((Input.GetButtonDown("Shoot") && superhotShootDelay >= 0.5f) || Input.GetButtonDown("Jump"))
				{
					if (Input.GetButtonDown("Shoot"))
					{
						superhotShootDelay = 0;
					}
					superhotSlowdown = 1;
					superhotTranSpeed = 1.25f;
				}
				if (Time.timeScale != 0)
				{
					// Left alone while paused at 0; otherwise clamped to at least 0.0001 so time
					// never stops completely.
					Time.timeScale = Mathf.Clamp(superhotSlowdown, 0.0001f, 1f);
				}
			}
			else
			{
				superhotTimer += Time.unscaledDeltaTime;
			}
		}

		//LowerRes
		if (SettingsController.LowResMode || myEventHandler.CurrentWeaponName.Get() == "DevilDagger")
		{
			// DevilDagger or low-res mode turns on Pixelize. Nothing here turns it off again.
			lowerRes = new Vector2(320, 240);
			Pixelize.Self.enabled = true;
		}

		else
		{
			lowerRes = new Vector2(-1, -1);
		}

		//HudHide
		if (hudHidden == false && myEventHandler.CurrentWeaponName.Get() == "DevilDagger")
		{
			// On picking up the DevilDagger, the HUD camera is hidden and the current fog settings
			// are saved before black fog at density 0.04 replaces them; putting it away restores
			// them.
			HudCamera.SetActive(false);
			hudHidden = true;

			globalFogOn = fog.enabled;
			fog.enabled = true;

			fogOn = RenderSettings.fog;
			fogColor = RenderSettings.fogColor;
			fogDensity = RenderSettings.fogDensity;
			RenderSettings.fog = true;
			RenderSettings.fogColor = Color.black;
			RenderSettings.fogDensity = 0.04f;
		}

		else if (hudHidden == true && myEventHandler.CurrentWeaponName.Get() != "DevilDagger")
		{
			HudCamera.SetActive(true);
			hudHidden = false;

			fog.enabled = globalFogOn;

			RenderSettings.fog = fogOn;
			RenderSettings.fogColor = fogColor;
			RenderSettings.fogDensity = fogDensity;
		}

		if (installing > 0)
		{
			// The install countdown drops by deltaTime and stops at 0.
			installing -= Time.deltaTime;
			if (installing < 0)
			{
				installing = 0;
			}
		}

		//REALLY WHAT IS THIS DOING HERE!!! WE CAN DO THIS ELSEWHERE
		if (Input.GetKeyDown(KeyCode.F12))
		{
			// F12 also resets the save.
			STRAFESave.ResetSave();
		}

		if (Input.GetKeyDown(KeyCode.F6))
		{
			Light[] lights = FindObjectsOfType<Light>();
			foreach (Light l in lights)
			{
				// F6 sets every light's render mode to Auto, F7 destroys every Light component and
				// F8 turns off every light's shadows.
				l.renderMode = LightRenderMode.Auto;
			}
		}

		if (Input.GetKeyDown(KeyCode.F7))
		{
			Light[] lights = FindObjectsOfType<Light>();
			foreach (Light l in lights)
			{
				Destroy(l);
			}
		}

		if (Input.GetKeyDown(KeyCode.F8))
		{
			Light[] lights = FindObjectsOfType<Light>();
			foreach (Light l in lights)
			{
				l.shadows = LightShadows.None;
			}
		}

		if (Input.GetKeyDown(KeyCode.F9))
		{
			Enemy_Controller[] le = FindObjectsOfType<Enemy_Controller>();
			foreach (Enemy_Controller e in le)
			{
				// F9 destroys every enemy whose object name lacks the substring "etch".
				if (!(e.gameObject.name.Contains("etch")))
					Destroy(e.gameObject);
			}
		}

		// The shoulder cannon, once its item is held, fires its charges with the Shoot that fires the weapon.
		if (shoulderCannon != null && myInput.enabled && Input.GetButtonDown("Shoot"))
			shoulderCannon.Shoot();

		// The cooldown keeps counting below zero; any value of 0 or less allows a telefrag.
		telefragTimer -= Time.deltaTime;
		if (Input.GetButtonDown("Interact") && myEventHandler.GetItemCount.Send("GluttonTelefrag") >= 1 && telefragTimer <= 0)
		{
			// A radius-5 sphere cast from one unit in front of the camera, up to telefragDistance,
			// on the Enemies layer only.
			RaycastHit[] hits = Physics.SphereCastAll(myCamera.transform.position + myCamera.transform.forward * 1, 5, myCamera.transform.forward, telefragDistance, Strafe_Utils.OnlyTheseLayers(LayerNumber.Enemies));
			for (int i = 0; i < hits.Length; i++)
			{
				Glutton2_Controller wow = hits[i].collider.transform.root.GetComponent<Glutton2_Controller>();
				// The first living Glutton2 root with a clear line from the camera to a point one
				// unit short of it is taken; its cooldown starts and the search stops.
				if (wow != null && wow.myHealth.health > 0 && !Physics.Linecast(myCamera.transform.position, hits[i].collider.transform.root.position - myCamera.transform.forward * 1))
				{
					StartCoroutine(Telefrag(hits[i].collider.transform.root.gameObject));
					telefragTimer = telefragCooldown;
					break;
				}
			}
		}

		// The electromagnetic gloves pull a barrel while Interact is held and let go when it is
		// released.
		if (myEventHandler.GetItemCount.Send("ElectromagneticGloves") >= 1)
		{
			if (Input.GetButton("Interact") && barrelGrabbed == null)
			{
				// A radius-1 sphere cast along the view, up to electroGlovesMaxDist, on layer 11.
				RaycastHit[] hits = Physics.SphereCastAll(myCamera.transform.position, 1f, myCamera.transform.forward, electroGlovesMaxDist, Strafe_Utils.OnlyTheseLayers(11));
				for (int i = 0; i < hits.Length; i++)
				{
					Barrel wow = hits[i].collider.GetComponent<Barrel>();
					Ray laser = new Ray(myCamera.transform.position, myCamera.transform.forward);
					// A barrel counts only if it is more than 4 units away with no World geometry
					// between the camera and it. The grab happens only if its BarrelNewGrab child
					// accepts the interaction.
					if (wow != null && Vector3.Distance(myCamera.transform.position, wow.transform.position) > 4f && !Physics.Linecast(myCamera.transform.position, wow.transform.position, Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
					{
						BarrelNewGrab ourGrabber = wow.GetComponentInChildren<BarrelNewGrab>();
						if (ourGrabber != null)
						{
							if (ourGrabber.TryInteractWithoutPickup(myEventHandler))
							{
								wow.SetPos();
								wow.shake = true;
								barrelGrabbed = wow;
								barrelTimer = 0;
								wow.grabPoint = hits[i].point;
							}
						}
						// Stops at the first barrel that qualifies, whether or not the grab
						// worked.
						break;
					}
				}
			}

			if (Input.GetButton("Interact") && barrelGrabbed != null && barrelTimer > -1)
			{
				barrelTimer -= Time.deltaTime;
				if (barrelTimer <= 0)
				{
					barrelGrabbed.shake = false;
					barrelGrabbed.flyToPlayer = true;
					barrelGrabbed.explodeNextCollision = true;
					// After launching, the timer goes to -1, so the next frame takes the release
					// branch and drops the reference.
					barrelTimer = -1;
				}
			}
			else
			{
				// Releasing Interact, or no grab in progress, stops the shake and forgets the
				// barrel.
				if (barrelGrabbed != null)
				{
					barrelGrabbed.shake = false;
				}
				barrelGrabbed = null;
			}
		}

		buttonCheckTimer += Time.deltaTime;
		if (buttonCheckTimer >= 0.2f)
		{
			// A cheap check every 0.2 s for any interactable, triggers included, within 40 units.
			// The costlier aiming casts below run only when it finds one.
			checkForButtons = Physics.CheckSphere(transform.position, 40, Strafe_Utils.OnlyTheseLayers(LayerNumber.Interactable), QueryTriggerInteraction.Collide);
			buttonCheckTimer = 0;
		}

		if (checkForButtons)
		{
			RaycastHit hit;
			// Tries radius 0.05, then 0.1, then 0.2 over 5 units, so precise aim wins; the first
			// hit becomes selectedButton.
			var sanityBugCheck = Physics.SphereCast(myCamera.transform.position, 0.05f, myCamera.transform.forward, out hit, 5, Strafe_Utils.OnlyTheseLayers(LayerNumber.Interactable), QueryTriggerInteraction.Collide);
			if (!sanityBugCheck)
			{
				sanityBugCheck = Physics.SphereCast(myCamera.transform.position, 0.1f, myCamera.transform.forward, out hit, 5, Strafe_Utils.OnlyTheseLayers(LayerNumber.Interactable), QueryTriggerInteraction.Collide);
			}
			if (!sanityBugCheck)
			{
				sanityBugCheck = Physics.SphereCast(myCamera.transform.position, 0.2f, myCamera.transform.forward, out hit, 5, Strafe_Utils.OnlyTheseLayers(LayerNumber.Interactable), QueryTriggerInteraction.Collide);
			}
			if (sanityBugCheck)
			{
				selectedButton = hit.collider.gameObject;
			}
			else
			{
				selectedButton = null;
			}
		}
		else
		{
			selectedButton = null;
		}


		if (myEventHandler.GetItemCount.Send("SecondShield") >= 1)
		{
			// Ready when fully recharged, or within 0.25 s after a block, so several hits in that
			// window are all blocked.
			if (secondShieldTimer >= secondShieldCooldown || secondShieldTimer <= 0.25f)
			{
				usingSecondShield = true;
			}
			else
			{
				usingSecondShield = false;
			}
			secondShieldTimer += Time.deltaTime;
		}
		else
		{
			usingSecondShield = false;
			// Without the item the timer is -1, which handleDamage reads as no shield.
			secondShieldTimer = -1f;
		}

		//Room check n stuff
		if (checkRoomTimer > 0.1f)
		{
			RaycastHit hit;
			// Casts 10 units straight down onto World geometry. The LevelNode1 on the hit's root
			// gives the current room and its name; a hit without one sets the name to "Unknown
			// Room".
			Ray ray = new Ray(playerGameObject.transform.position, Vector3.down);
			if (Physics.Raycast(ray, out hit, 10, Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
			{
				LevelNode1 seg = hit.transform.root.GetComponent<LevelNode1>();
				if (seg != null)
				{
					CurrentRoom = seg;
					roomName = seg.name;
				}
				else
				{
					roomName = "Unknown Room";
				}
			}
		}
		else
		{
			checkRoomTimer += Time.deltaTime;
		}

		//Double key pressed for thruster direction
		if (myInput.AllowGameplayInput)
		{
			if (Input.GetButtonDown("Forward/Up"))
				KeyTimes[0].Enqueue(UnityEngine.Time.realtimeSinceStartup);
			if (Input.GetButtonDown("Left"))
				KeyTimes[1].Enqueue(UnityEngine.Time.realtimeSinceStartup);
			if (Input.GetButtonDown("Backward/Down"))
				KeyTimes[2].Enqueue(UnityEngine.Time.realtimeSinceStartup);
			if (Input.GetButtonDown("Right"))
				KeyTimes[3].Enqueue(UnityEngine.Time.realtimeSinceStartup);

			// Scrolling up selects the next weapon and scrolling down the previous one. It also
			// clears the consumable controller's settingNormally flag.
			float scroll = Input.GetAxis("Mouse ScrollWheel");

			if (merchantHolo != null && merchantHolo.activeSelf)
			{
				Vector3 viewPos = Camera.main.WorldToScreenPoint(merchantHolo.transform.position);
				// Screen-point z is depth in front of the camera, so the merchant hologram blocks
				// scrolling only while it is between 1 and 6 units ahead.
				if (viewPos.z > 1 && viewPos.z < 6)
				{
					scroll = 0;
				}
			}

			// Jump maps, looking at the HUD, or holding PizzaHands also block scrolling.
			if (JumpMapController.TheController != null || LookingAtHUD || myEventHandler.CurrentWeaponName.Get() == "PizzaHands")
			{
				scroll = 0;
			}

			if (scroll > 0f)
			{
				consumableController.settingNormally = false;
				Player.SetNextWeapon.Try();
			}

			if (scroll < 0f)
			{
				consumableController.settingNormally = false;
				Player.SetPrevWeapon.Try();
			}
		}

		// Climbing more than 5 units above m_LastGroundY moves it up to the current height, so
		// fall damage measures the drop from the highest point reached. For example, rising from 0
		// to 6 sets it to 6.
		if (transform.position.y - m_LastGroundY > 5)
		{
			m_LastGroundY = transform.position.y;
		}
		// Physics values go back to their initial state every frame, so the surface overrides
		// below apply only while standing on that surface.
		ResetDefaultPhysicsStates();
		CurrentSurface = myEventHandler.SurfaceType.Get();

		// Moving from a surface onto no surface sets MotorDamping to 0.45.
		if (CurrentSurface == null && CurrentSurface != prevSurface)
		{
			MotorDamping = 0.45f;
		}

		if (CurrentSurface != null)
		{
			// Surface 0 while grounded: a looping sliding sound, plus lower force damping and a
			// 40° limit for slope sliding and the controller.
			if (CurrentSurface.SurfaceID == 0 && Grounded) //Blood sliding
			{
				if (SlidingNoise != null)
				{
					if (SlidingSource == null)
					{
						SlidingSource = Strafe_Utils.PlayAudioAt(SlidingNoise, transform.position, 1, 1, 0, null, true);
						SlidingSource.spatialBlend = 0;
						SlidingSource.loop = true;
					}
					else
					{
						if (!SlidingSource.isPlaying)
						{
							SlidingSource.Play();
						}
					}
				}

				PhysicsSlopeSlideLimit = 40f;
				PhysicsForceDamping = 0.04f;
				myCharacterController.slopeLimit = 40f;
			}
			if (CurrentSurface.SurfaceID == 2) //Glass
			{
				// Glass, surface 2: strafe speed is lost, jumping is disabled, and movement is
				// slippery, with low acceleration and damping, strong push and a 10° slide limit.
				// DoSteroids also skips glass, so steroids give no boost here.
				playerComponent.ResetStrafeJump();
				MotorAcceleration = 0.074f;
				MotorDamping = 0.018f;
				CanJump = false;
				PhysicsForceDamping = 0.01f;
				PhysicsPushForce = 15f;
				PhysicsSlopeSlideLimit = 10f;
				PhysicsSlopeSlidiness = 0.943f;
			}

			if (CurrentSurface.SurfaceID == 5) // Gore
			{
				// Gore, surface 5: strafe speed is lost, heavy damping, half jump force, and a
				// landing sound on entry. A looping gore footstep sound plays while direction
				// buttons are held and is paused when none are.
				playerComponent.ResetStrafeJump();
				MotorDamping = 0.65f;
				MotorJumpForce = InitialJumpForce / 2;
				if (inGorePit == false)
				{
					Strafe_Utils.PlayAudioAt(sounds.goreLand, transform.position + Vector3.down, 0.2f, 1, 0, sounds.group, true, 0.95f, 1.05f);
				}
				inGorePit = true;

				if (Input.GetButton("Forward/Up") || Input.GetButton("Left") || Input.GetButton("Right") || Input.GetButton("Backward/Down"))
				{
					if (GorePitAudio == null)
					{
						// Gore sounds play at volume 0.2, or 0.12 in the Complex zone's fourth
						// level.
						float volume = 0.2f;
						if (CurrentZone == Zone.Complex && LevelGenManager.zoneLevel == 4)
						{
							volume *= 0.6f;
						}
						GorePitAudio = Strafe_Utils.PlayAudioAt(sounds.goreFootsteps, transform.position + Vector3.down, volume, 1, 0, sounds.group, false, 0.9f, 1.1f);
						GorePitAudio.loop = true;
						GorePitAudioPlaying = true;
					}
					else
					{
						GorePitAudio.transform.position = transform.position + Vector3.down;
						if (GorePitAudioPlaying == false)
						{
							GorePitAudio.UnPause();
							GorePitAudioPlaying = true;
						}
					}
				}
				else if (GorePitAudioPlaying == true)
				{
					GorePitAudioPlaying = false;
					GorePitAudio.Pause();
				}
			}
			else if (GorePitAudio != null)
			{
				// Stepping from gore onto another surface plays the exit sound and destroys the
				// loop.
				if (inGorePit == true)
				{
					float volume = 0.2f;
					if (CurrentZone == Zone.Complex && LevelGenManager.zoneLevel == 4)
					{
						volume *= 0.6f;
					}
					Strafe_Utils.PlayAudioAt(sounds.goreOut, transform.position + Vector3.down, volume, 1, 0, sounds.group, true, 0.95f, 1.05f);
				}
				inGorePit = false;
				GorePitAudioPlaying = false;
				Object.Destroy(GorePitAudio);
			}
		}
		
		else
		{
			// No surface at all also ends gore, destroys its loop and stops the sliding sound.
			if (inGorePit == true)
			{
				float volume = 0.2f;
				if (CurrentZone == Zone.Complex && LevelGenManager.zoneLevel == 4)
				{
					volume *= 0.6f;
				}
				Strafe_Utils.PlayAudioAt(sounds.goreOut, transform.position + Vector3.down, volume, 1, 0, sounds.group, true, 0.95f, 1.05f);
			}
			inGorePit = false;
			if (GorePitAudio != null)
			{
				GorePitAudioPlaying = false;
				Object.Destroy(GorePitAudio);
			}
			if (SlidingSource != null)
			{
				SlidingSource.Stop();
			}
		}

		base.Update();

		// RPG mod: one level-up per frame when the murder zone blood reaches the threshold. The
		// cost is subtracted and the LevelUp screen is opened.
		if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.RPG && MurderzoneUIElements.actualBlood >= xpForLevel(lvl))
		{
			MurderzoneUIElements.actualBlood -= xpForLevel(lvl);
			lvl++;
			StartCoroutine(LevelUp());
		}

		//Acid based terrain
		if (takeOozeDamage)
		{

			// Checks the blood map under the feet every 0.1 s while grounded. Acid and Toxic
			// pixels burn; Blood pixels build up footprints. Exceptions from the blood map are
			// logged and the frame goes on.
			_acidTimer += Time.deltaTime;
			if (Grounded && _acidTimer > acidTimer)
			{
				_acidTimer = 0;
				try
				{
					var inBlood = BloodMapUtil.GetBloodMapPixel(transform, 0.25f);
					// unlikely to support toxic in the future, but maybe.
					if ((inBlood == BloodMapPixel.Acid) || (inBlood == BloodMapPixel.Toxic))
					{

						// poncho wins over our time keeping
						if (myEventHandler.GetItemCount.Send("Poncho") <= 0 || ponchoTimer >= 1)
						{
							// Without a poncho, or once the poncho has shielded for about a second
							// (ponchoTimer reaching 1 after ten 0.1 increments), each tick deals 1
							// OrangeFloor damage and starts the looping burn sound if needed.
							HealthHandler wow = HealthHandler.getHandler(gameObject);
							wow.sendDamage(gameObject, wow, "OrangeFloor", 1);
							if (AcidBurn == null)
							{
								AcidBurn = Strafe_Utils.PlayAudioAt("AcidBurn_Loopable", transform.position, 1f, 1f, 0f, sounds.EnvironmentReactions, false);
								AcidBurn.loop = true;
								AcidBurn.spatialBlend = 0;
							}
							ponchoing = false;
						}
						else if (myEventHandler.GetItemCount.Send("Poncho") >= 1)
						{
							// While the poncho protects, the burn loop is stopped and a random
							// one-shot tail plays.
							ponchoing = true;
							if (AcidBurn != null)
							{
								Destroy(AcidBurn);

								AudioSource animalSFX = Strafe_Utils.PlayAudioAt(AcidSFX[Random.Range(0, AcidSFX.Length)], transform.position, 1, 1, 0, sounds.EnvironmentReactions);
								animalSFX.spatialBlend = 0;
							}
						}
						// Grows on every acid tick, with or without a poncho. It goes back to zero
						// only off acid or off the ground.
						ponchoTimer += 0.1f;
					}
					else
					{

						// we are in a valid real time state.  No longer in strong acid. Stop.
						ponchoTimer = 0;
						ponchoing = false;
						if (AcidBurn != null)
						{
							Destroy(AcidBurn);
							AudioSource animalSFX = Strafe_Utils.PlayAudioAt(AcidSFX[Random.Range(0, AcidSFX.Length)], transform.position, 1, 1, 0, sounds.EnvironmentReactions);
							animalSFX.spatialBlend = 0;
						}
					}

					if (inBlood == BloodMapPixel.Blood)
					{
						// Each tick in blood adds 0.1 s, up to the threshold (2 s by default). At
						// the threshold the print count and spacing are refreshed on every tick,
						// so the full set starts only after stepping out. Each tick out of blood
						// takes 0.1 s back off.
						footStepTransient.timeAccumulatedInBlood = Mathf.Clamp(footStepTransient.timeAccumulatedInBlood + 0.1f, 0f, FootStepProps.TimeInBloodToStartFootSteps);
						footStepTransient.steppingInBlood = true;
						if (footStepTransient.timeAccumulatedInBlood >= FootStepProps.TimeInBloodToStartFootSteps)
						{
							footStepTransient.footStepsRemaining = FootStepProps.NumOfFootSteps;
							footStepTransient.distanceToNextFootStep = FootStepProps.DistanceToSpawnNextFootStep;
						}
					}
					else
					{
						footStepTransient.steppingInBlood = false;
						footStepTransient.timeAccumulatedInBlood = Mathf.Clamp(footStepTransient.timeAccumulatedInBlood - 0.1f, 0f, FootStepProps.TimeInBloodToStartFootSteps);
					}
				}
				catch (Exception e)
				{
					Debug.LogError(e);
				}
			}
			else
			{
				// On the ground the check runs every 0.1 s; off the ground the poncho state resets
				// and any burn sound ends with its tail.
				ponchoTimer = 0;
				ponchoing = false;
				if (AcidBurn != null)
				{
					Destroy(AcidBurn);
					AudioSource animalSFX = Strafe_Utils.PlayAudioAt(AcidSFX[Random.Range(0, AcidSFX.Length)], transform.position, 1, 1, 0, sounds.EnvironmentReactions);
					animalSFX.spatialBlend = 0;
				}
			}

			//Fire surface type
			if (CurrentSurface != null && CurrentSurface.SurfaceID == 1 && Grounded)
			{
				// Surface 1 deals 2 Fire damage every frame while grounded on it, not on the 0.1 s
				// tick.
				HealthHandler wow = HealthHandler.getHandler(gameObject);
				wow.sendDamage(gameObject, wow, "Fire", 2);
			}
		}


		//Falling through the map
		if ((LevelGenManager.TheLevelGenManager != null))
		{
			// Air time counts only before the level timer starts and while the level is neither
			// generating nor unloading, or at any time in the glitch merchant. Floating on the
			// jetpack does not count.
			if ((!Grounded && !LevelGenManager.TheLevelGenManager.TimerStarted && !LevelGenManager.TheLevelGenManager.isGenerating && !LevelGenManager.TheLevelGenManager.isUnloading) || InGlitchMerchant)
			{
				if(!floating)
				{
					_FallTimer += Time.deltaTime;
				}

				// Inside the glitch merchant, 2 seconds in the air is enough; elsewhere it takes
				// 8.
				if (InGlitchMerchant && _FallTimer > 2)
				{
					_FallTimer = 0;
					StartCoroutine(PlayerFellThroughTheMapGoNuts());

				}

				if (_FallTimer > 8)
				{
					_FallTimer = 0;
					StartCoroutine(PlayerFellThroughTheMapGoNuts());
				}
			}
		}

		//Grounded stuff
		if (Grounded)
		{
			// On the ground: the position is recorded (except in the glitch merchant), the fall
			// timer resets, the double jump is armed again, and jetpack floating ends with its
			// sound.
			if (!InGlitchMerchant)
			{
				LastSafePosition = transform.position;
			}
			_FallTimer = 0;
			CanUseDoubleJump = true;
			floating = false;
			if (floatSFX != null)
			{
				Destroy(floatSFX);
				floatSFX = null;
			}
		}

		if (inKnockback)
		{
			// The first Update off the ground marks the knockback as airborne; the first grounded
			// Update after that tries to end it.
			if (!knockbackInAir && !m_Grounded)
				knockbackInAir = true;
			else if (knockbackInAir && m_Grounded)
				EndKnockback();
		}

		// DoSteroids runs after ResetDefaultPhysicsStates has restored acceleration this frame, so
		// its boost is applied fresh each frame instead of stacking.
		DoSteroids();
		DoLiftChecks();

		prevSurface = CurrentSurface;
	}

	/// <summary>
	/// Brings time to a stop, then fades in the PickRPG screen. Clicks are blocked until the fade
	/// ends and 1.3 more real seconds pass; IncreaseStat restores the time scale.
	/// </summary>
	public IEnumerator LevelUp()
	{
		yield return null;
		while (Time.timeScale > 0.05f)
		{

			float delta = 4f * Time.unscaledDeltaTime;
			// Time is slowed by 4 × unscaled delta per frame, but never to zero or below. At scale
			// 0.06 with a step of 0.067, it drops to 0.01 instead, and the loop ends once the
			// scale is at or below 0.05.
			if (delta >= Time.timeScale)
			{
				delta = Time.timeScale - 0.01f;
			}
			Time.timeScale -= delta;
			Time.timeScale = Mathf.Clamp01(Time.timeScale);
			yield return new WaitForEndOfFrame();
		}
		Time.timeScale = 0;

		// The prefab is loaded by name from Resources and must have a GraphicRaycaster at its root
		// and a CanvasGroup below it.
		GameObject go = GameObject.Instantiate((GameObject)Resources.Load("PickRPG")) as GameObject;
		Strafe_Utils.PlayAudioAt("LevelUpDrums", transform.position, 1, 10, 0, playerComponent.HudLightMixer, true);
		CanvasGroup group = go.GetComponentInChildren<CanvasGroup>();
		GraphicRaycaster raycaster = go.GetComponent<GraphicRaycaster>();
		raycaster.enabled = false;
		while (group.alpha < 0.99f)
		{
			// The alpha rises at 1 per real second, so the fade takes about one second.
			group.alpha += 1 * Time.unscaledDeltaTime;
			group.alpha = Mathf.Clamp01(group.alpha);
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForSecondsRealtime(1.3f);
		raycaster.enabled = true;

	}

	/// <summary>
	/// After 0.2 s, waits until grounded, then restores damping, air speed and acceleration to
	/// their initial values.
	/// </summary>
	public IEnumerator PortalPhysics()
	{
		yield return new WaitForSeconds(0.2f);
		yield return new WaitWhile(() => !Grounded);
		Debug.Log(Grounded + "grounded");
		resetPortalPhysics();
	}

	/// <summary>
	/// On Interact, starts a ScriptedMovement found within 2.5 units ahead of the camera, then one
	/// within 2.5 units below it. A ScriptedMovement that needs special scripting ends the whole
	/// check, including the downward ray.
	/// </summary>
	protected void DoLiftChecks()
	{
		if (Input.GetButtonDown("Interact"))
		{
			Ray ray = new Ray(myCameraComponent.transform.position, myCameraComponent.transform.forward);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, 2.5f, Strafe_Utils.AllLayersExcept(LayerNumber.Player)))
			{
				ScriptedMovement mov = hit.collider.GetComponent<ScriptedMovement>();
				if (mov != null)
				{
					if (mov.requireSpecialScripting == true)
					{
						return;
					}
					mov.play();
				}
			}

			// The second ray starts from the camera too, pointing down.
			ray.direction = Vector3.down;
			if (Physics.Raycast(ray, out hit, 2.5f, Strafe_Utils.AllLayersExcept(LayerNumber.Player)))
			{
				ScriptedMovement mov = hit.collider.GetComponent<ScriptedMovement>();
				if (mov != null)
				{
					if (mov.requireSpecialScripting == true)
					{
						return;
					}
					mov.play();
				}
			}
		}
	}

	/// <summary>
	/// Drains SurfForce by SurfDamping per second; for example, force 1.5 with damping 1 runs out
	/// after 1.5 s.
	/// </summary>
	protected void SlowSurf()
	{
		SurfForce -= Time.fixedDeltaTime * SurfDamping;
		SurfForce = Mathf.Clamp(SurfForce, 0f, float.MaxValue);

	}

	/// <summary>
	/// Each surf step drives the player with SurfDir × SurfForce and no damping, keeps the
	/// harvester under the player, allows jumping and stops camera bob. When the force is gone, the
	/// harvester calms down and the surf ends.
	/// </summary>
	protected void PerformSurf()
	{
		if (SkateboardingSFX == null)
		{
			SkateboardingSFX = Strafe_Utils.PlayAudioAt("PrimitiveHarvester_SkateboardingLoop",
				transform.position, 1.0f, 1.0f, 0.0f, sounds.EnvironmentReactions, false);

			SkateboardingSFX.loop = true;
			SkateboardingSFX.spatialBlend = 0.5f;
		}
		else
		{
			SkateboardingSFX.transform.position = transform.position;
		}

		MotorDamping = 0;
		MotorThrottle = SurfDir * SurfForce;
		// The harvester is pinned under the player's smoothed position, so it moves with the
		// player, not the other way round.
		SurfTransform.position = m_SmoothPosition;
		forceAllowJump = true;
		myCamera.BobAmplitude = Vector3.zero;
		if (SurfForce > 0)
		{
			return;
		}

		SurfTransform.GetComponent<Animator>().SetBool("Panic", false);
		EndSurf();
	}

	/// <summary>
	/// Restores damping and camera bob, allows movement and stops the skateboarding sound. The
	/// harvester's Panic animation is left to the caller.
	/// </summary>
	protected void EndSurf()
	{
		MotorDamping = InitialMotorDamping;
		myCamera.BobAmplitude = InitialBobAmplitude;
		allowMovement = true;
		forceAllowJump = false;
		Surfing = false;

		if (SkateboardingSFX != null)
			Destroy(SkateboardingSFX);
	}

	/// <summary>
	/// Keeps the harvester sliding after the player jumps off, using the surf force and direction
	/// captured at the jump.
	/// </summary>
	protected IEnumerator ContinueSurfForce(Transform harvesterRoot)
	{
		float _SurfForce = SurfForce;
		Vector3 _SurfDir = SurfDir;
		Transform Harvester = harvesterRoot;
		Enemy_Controller harvester_controller = Harvester.GetComponent<Enemy_Controller>();
		Vector3 prevPos = Harvester.position;
		while (_SurfForce > 0)
		{
			yield return new WaitForFixedUpdate();
			harvester_controller.MotorThrottle = _SurfDir * _SurfForce;
			// Drains at a third of SurfDamping, so the harvester slides three times as long as the
			// player's surf would have; force 3 with damping 1 lasts about 9 s.
			_SurfForce -= Time.deltaTime * SurfDamping / 3f;
			_SurfForce = Mathf.Clamp(_SurfForce, 0f, float.MaxValue);
			prevPos = Harvester.position;
		}
		harvester_controller.GetComponent<Animator>().SetBool("Panic", false);
	}

	protected void resetPortalPhysics()
	{
		MotorDamping = InitialMotorDamping;
		MotorAirSpeed = InitialMotoAirSpeed;
		MotorAcceleration = InitialMotorAcceleration;
	}

	/// <summary>
	/// Restores bob, force damping, slope slide limit, jump force, acceleration and the
	/// controller's slope limit from the values captured in Start. Jumping is allowed again unless
	/// the player is surfing.
	/// </summary>
	protected void ResetDefaultPhysicsStates()
	{
		myCamera.BobAmplitude = InitialBobAmplitude;
		PhysicsForceDamping = InitialForceDamping;
		PhysicsSlopeSlideLimit = InitialSlopeSlideLimit;
		MotorJumpForce = InitialJumpForce;
		MotorAcceleration = InitialMotorAcceleration;
		if (!Surfing)
		{
			CanJump = true;
		}
		if (m_CharacterController.slopeLimit != InitialCharacterControllerSlopeLimit)
		{
			m_CharacterController.slopeLimit = InitialCharacterControllerSlopeLimit;
		}
	}

	public void StopMotor()
	{
		// Zero acceleration lasts only until the next Update's ResetDefaultPhysicsStates or
		// DoSteroids restores it, which is why LockMovement calls this every fixed step.
		m_MotorThrottle = Vector3.zero;
		MotorAcceleration = 0;
	}

	public void StartMotor()
	{
		MotorAcceleration = InitialMotorAcceleration;
	}

	/// <summary>
	/// Any deflection tries EndKnockback, which still waits for the 0.1 s lock and for the player
	/// having been in the air.
	/// </summary>
	public override void DeflectDownForce()
	{
		base.DeflectDownForce();
		EndKnockback();
	}

	protected override void DeflectHorizontalForce()
	{
		base.DeflectHorizontalForce();
		EndKnockback();
	}

	protected override void DeflectUpForce()
	{
		base.DeflectUpForce();
		// Upward deflection ends knockback only when the head actually hit something.
		if (m_HeadContact)
			EndKnockback();
	}

	public void setLastGroundHitY(float f)
	{
		m_LastGroundY = f;
	}

	/// <summary>
	/// Fall damage from the drop height m_LastGroundY minus the ground hit and the impact value.
	/// The Copter mod triples the minimum height and divides the impact by 3; each Acrobatics point
	/// adds one unit of height.
	/// </summary>
	protected virtual void OnMessage_FallImpact(float impact)
	{
		float minimumHeight = 9.0f;

		//ez mode
		if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.Copter)
		{
			minimumHeight *= 3;
			impact /= 3;
		}

		minimumHeight += Acrobatics;

		// Drops shorter than the minimum height, 9 units by default, deal nothing, whatever the
		// impact.
		if (m_LastGroundY - m_GroundHit.point.y < minimumHeight)
			return;
		int damage = 0;

		if (impact > 0.28f)
		{
			damage = MinFallDamage;
		}
		else
		{
			return;
		}
		// Damage is MinFallDamage plus (impact − 0.25) ÷ 0.03 with the fraction cut off, clamped
		// to Min..Max, then halved. Impact 0.5 gives 8 + 8 = 16 and sends 8; a very hard landing
		// caps at 20 and sends 10. Impact 0.28 or less returns above.
		impact -= 0.25f;
		impact /= 0.03f;
		damage += (int)impact;

		damage = Mathf.Clamp(damage, MinFallDamage, MaxFallDamage);

		HealthHandler wow = HealthHandler.getHandler(gameObject);
		wow.sendDamage(gameObject, wow, "Fall Damage", damage / 2f);
	}

	/// <summary>
	/// When moving down and within 0.4 units of something whose root has a SurfTest, the surf
	/// starts once. The harvester is set to panic, and all its colliders are moved to the Static
	/// layer.
	/// </summary>
	protected void RideHarvester()
	{
		RaycastHit hit;
		if (Velocity.y < 0 && Physics.SphereCast(new Ray(transform.position, Vector3.down), 0.1f, out hit, 0.4f))
		{
			if (hit.transform.root.GetComponent<SurfTest>() == null)
			{
				return;
			}
			if (!Surfing)
			{
				// Surf force is the horizontal part of Velocity × deltaTime, times
				// SurfSpeedLinearMod; its direction is kept separately.
				Vector3 surfVel = Velocity * Time.deltaTime;
				surfVel.y = 0f;
				SurfForce = surfVel.magnitude * SurfSpeedLinearMod;
				SurfDir = surfVel.normalized;
				Surfing = true;
				Strafe_Utils.PlayAudioAt("PrimitiveHarvester_JumpOnReaction", transform.position, 1.0f, 1.0f, 0.0f, sounds.EnvironmentReactions);

				SurfTransform = hit.transform.root;
				hit.transform.root.GetComponent<Animator>().SetBool("Panic", true);
				Collider[] cols = hit.transform.root.GetComponentsInChildren<Collider>();
				for (int i = 0; i < cols.Length; i++)
				{
					cols[i].gameObject.layer = LayerNumber.Static;
				}
			}
		}
	}

	/// <summary>
	/// Spike shoes: when not rising fast (upward throttle below 2) and standing on a living enemy,
	/// this stomps it, damages it and bounces the player.
	/// </summary>
	protected void DoGoombaStomp()
	{
		RaycastHit hit;
		if (m_MotorThrottle.y < 2 && Physics.SphereCast(new Ray(transform.position, Vector3.down), 0.4f, out hit, 0.4f))
		{
			if (hit.collider.gameObject.transform.root.gameObject.GetComponent<Enemy_Controller>() == null)
			{
				return;
			}
			// The root's health decides whether the enemy is alive; the stomp itself uses the
			// health handler on the collider that was hit.
			HealthHandler hm2 = HealthHandler.getHandler(hit.collider.gameObject.transform.root.gameObject);
			if (hm2 != null && hm2.health <= 0)
			{
				return;
			}
			HealthHandler hm = HealthHandler.getHandler(hit.collider.gameObject);
			if (hm != null)
			{
				goombaStomped = true;
				Strafe_Utils.PlayAudioAt(sounds.goombaStomp, transform.position, 0.5f, 30, 180, sounds.group, true);
				if (hm.health <= 0)
				{
					return;
				}
				// Every collider of the same enemy within 0.75 of the contact gets 125 Spikes
				// damage and a spikeShoeHit. The hit collider then takes another 25, and the
				// player bounces at full jump force.
				Collider[] hits = Physics.OverlapSphere(hit.point, 0.75f);
				foreach (Collider col in hits)
				{
					if (col.transform.root != hit.collider.transform.root)
						continue;
					HealthHandler hm3 = HealthHandler.getHandler(col.gameObject);
					if (hm3 != null)
					{
						hm3.sendDamage(gameObject, hm3, "Spikes", 125);
					}
					Enemy_Controller ec = Enemy_Controller.GetEnemyController(hit.collider.gameObject);
					if (ec != null)
					{
						ec.spikeShoeHit(hit);
					}
				}
				hm.sendDamage(gameObject, hm, "Spikes", 25);
				m_SmoothPosition.y = Transform.position.y;
				m_MotorThrottle.y = MotorJumpForce / Time.timeScale;
				setFallSpeed(0);
			}
		}
	}

	/// <summary>
	/// With Steroids, acceleration becomes 1.35 × initial only when it is still exactly the initial
	/// value, so the boost never stacks and leaves other overrides, such as a zero from StopMotor,
	/// alone. Without Steroids it resets to the initial value.
	/// </summary>
	protected void DoSteroids()
	{
		if (CurrentSurface != null && CurrentSurface.SurfaceID == 2)
		{
			return;
		}
		if (myEventHandler.GetItemCount.Send("Steroids") >= 1)
		{
			if (MotorAcceleration == InitialMotorAcceleration)
			{
				MotorAcceleration = InitialMotorAcceleration * 1.35f;
			}
		}
		else
		{
			MotorAcceleration = InitialMotorAcceleration;
		}

	}

	/// <summary>
	/// Recovers a player who has fallen out of the map. A speed zone restarts at its start and ends
	/// the run as failed. If allowed once per level, the glitch merchant scene is loaded
	/// additively; otherwise the player goes back above LastSafePosition.
	/// </summary>
	public IEnumerator PlayerFellThroughTheMapGoNuts()
	{
		_FallTimer = 0;
		// FallingThroughMap stops a second run from doing anything while one is still waiting for
		// the merchant scene; the waiting run clears it when it finishes.
		if (FallingThroughMap)
		{
		}
		else
		{
			FallingThroughMap = true;
			//Speedzone
			if (SpeedzoneRoom != null)
			{
				TempSpeedZone temp = SpeedzoneRoom.GetComponent<TempSpeedZone>();
				GameObject spawnPos = temp.StartingPositionPlaceholder;

				// The camera's rotation is reset, then it is turned to the spawn point's yaw.
				playerComponent.FallSpeed = 0;
				playerComponent.transform.position = spawnPos.transform.position;
				playerComponent.myCamera.resetInitialRotation();
				playerComponent.myCamera.SetRotation(new Vector2(0, spawnPos.transform.rotation.eulerAngles.y), true, true);

				temp.EndRun(false);
			}

			//GlitchMerchant
			else if (!InGlitchMerchant && LevelGenManager.AllowGlitchMerchantThisLevel)
			{
				// Entering the glitch merchant uses up this level's allowance, and the player is
				// moved once MerchantGlitchSpawn exists. Enemies are frozen, and the camera clears
				// only depth.
				InGlitchMerchant = true;
				LevelGenManager.AllowGlitchMerchantThisLevel = false;
				SceneManager.LoadScene("merchant_glitch", LoadSceneMode.Additive);
				m_FallSpeed = 0;
				ResetStrafeJump();
				while (GameObject.Find("MerchantGlitchSpawn") == null)
				{
					yield return new WaitForFixedUpdate();
				}
				SetPosition(GameObject.Find("MerchantGlitchSpawn").transform.position);
				myCameraComponent.clearFlags = CameraClearFlags.Depth;
				Enemy_Controller.Freeze();
			}

			//Normal levels
			else
			{
				// Leaving the merchant unfreezes enemies and sets the camera back to clearing with
				// the skybox.
				InGlitchMerchant = false;
				if (Enemy_Controller._Frozen)
				{
					Enemy_Controller.UnFreeze();
				}
				myCameraComponent.clearFlags = CameraClearFlags.Skybox;
				yield return new WaitForEndOfFrame();
				m_FallSpeed = 0;
				ResetStrafeJump();
				SetPosition(LastSafePosition + Vector3.up);
				Vector3 center = m_CharacterController.center;
				float height = m_CharacterController.height;
				float radius = m_CharacterController.radius;
				float skin = m_CharacterController.skinWidth;
				float slope = m_CharacterController.slopeLimit;
				float stepOffset = m_CharacterController.stepOffset;

				// The CharacterController is destroyed and added again with its center, height,
				// radius, skin width, slope limit and step offset copied over; any other settings
				// go back to the component's defaults.
				DestroyImmediate(m_CharacterController);
				m_CharacterController = gameObject.AddComponent<CharacterController>();
				m_CharacterController.center = center;
				m_CharacterController.height = height;
				m_CharacterController.radius = radius;
				m_CharacterController.skinWidth = skin;
				m_CharacterController.slopeLimit = slope;
				m_CharacterController.stepOffset = stepOffset;
				m_CharacterController.enableOverlapRecovery = true;
			}
		}
		FallingThroughMap = false;
	}

	public void ResetCharacterController()
	{
		// Rebuilds the CharacterController in place, the same way as the normal-level recovery,
		// with fall and strafe speed set to zero.
		m_FallSpeed = 0;
		ResetStrafeJump();
		SetPosition(transform.position);

		Vector3 center = m_CharacterController.center;
		float height = m_CharacterController.height;
		float radius = m_CharacterController.radius;
		float skin = m_CharacterController.skinWidth;
		float slope = m_CharacterController.slopeLimit;
		float stepOffset = m_CharacterController.stepOffset;

		DestroyImmediate(m_CharacterController);
		m_CharacterController = gameObject.AddComponent<CharacterController>();
		m_CharacterController.center = center;
		m_CharacterController.height = height;
		m_CharacterController.radius = radius;
		m_CharacterController.skinWidth = skin;
		m_CharacterController.slopeLimit = slope;
		m_CharacterController.stepOffset = stepOffset;
		m_CharacterController.enableOverlapRecovery = true;
	}

	public GameObject JumpZoneTransition;
	public Image JumpScreenTrans;
	public GameObject InstJumpTrans;
	public textureAnimator EyesClosing;
	public textureAnimator EyesOpening;
	AudioSource AcidBurn;

	public void GoToJumpZone()
	{
		StartCoroutine(JumpZoneEnter());
	}

	IEnumerator JumpZoneEnter()
	{
		float timer = 0;
		// Fades the overlay to white, adding half of each frame's deltaTime to the alpha, so it
		// takes about 2 s. The S, T, R, A, F, E letter items and the registered letter are then
		// removed, and after 9 more seconds the jump map scene loads additively.
		while (JumpScreenTrans.color.a < 1)
		{
			timer += Time.deltaTime * 0.5f;
			JumpScreenTrans.color = new Color(1, 1, 1, timer);
			yield return new WaitForFixedUpdate();
		}

		InstJumpTrans = Instantiate(JumpZoneTransition);

		myEventHandler.RemoveItem.Try("LetterS", 1);
		myEventHandler.RemoveItem.Try("LetterT", 1);
		myEventHandler.RemoveItem.Try("LetterR", 1);
		myEventHandler.RemoveItem.Try("LetterA", 1);
		myEventHandler.RemoveItem.Try("LetterF", 1);
		myEventHandler.RemoveItem.Try("LetterE", 1);
		myEventHandler.RemoveItem.Try("LetterRegistered", 1);
		StrafeLetters.Self.RemoveLetters();

		yield return new WaitForSeconds(9f);
		SceneManager.LoadScene("Strafe Jump Map2", LoadSceneMode.Additive);
	}

	//Exit stuff
	public void ExitJumpZone()
	{
		// Starts the exit fade, which also unlocks the player.
		StartCoroutine(JumpZoneExit());
	}

	IEnumerator JumpZoneExit()
	{
		// Pausing is blocked during the exit fade. If movement is locked, the player is unlocked
		// once the alpha drops below 0.75, and again at the end.
		AllowPause = false;
		if (InstJumpTrans != null)
		{
			Destroy(InstJumpTrans);
		}

		float timer = 1;
		while (JumpScreenTrans.color.a > 0)
		{
			timer -= Time.deltaTime * 0.5f;

			if (timer < 0.75f && RestrictMovement)
			{
				UnlockPlayer();
			}
			JumpScreenTrans.color = new Color(1, 1, 1, timer);
			yield return new WaitForFixedUpdate();
		}
		UnlockPlayer();
		AllowPause = true;
	}

	public void LockPlayer()
	{
		// Starts LockMovement, which keeps the lock in place every fixed step until UnlockPlayer
		// clears RestrictMovement.
		StartCoroutine(LockMovement());
	}

	public void UnlockPlayer()
	{
		// Clears the flag the LockMovement loop checks and restores input and acceleration at
		// once; the loop restores them once more when it exits.
		RestrictMovement = false;

		StartMotor();
		myInput.AllowGameplayInput = true;
		myInput.AllowInteract = true;
		myInput.AllowJump = true;
		myInput.AllowMouseLook = true;
		myInput.enabled = true;
	}

	IEnumerator LockMovement()
	{
		RestrictMovement = true;
		// Applied every fixed step because ResetDefaultPhysicsStates and DoSteroids restore
		// acceleration in every Update.
		while (RestrictMovement == true)
		{
			ResetStrafeJump();
			myInput.AllowGameplayInput = false;
			m_MoveVector = Vector3.zero;
			myEventHandler.InputMoveVector.Set.Invoke(Vector2.zero);
			MotorAcceleration = 0;
			myInput.AllowInteract = false;
			myInput.AllowJump = false;
			myInput.AllowMouseLook = false;
			myInput.enabled = false;
			StopMotor();
			yield return new WaitForFixedUpdate();
		}
		StartMotor();
		myInput.AllowGameplayInput = true;
		myInput.AllowInteract = true;
		myInput.AllowJump = true;
		myInput.AllowMouseLook = true;
		myInput.enabled = true;
	}

	public void EnterSavingPete()
	{
	}

	/// <summary>
	/// Gun game, only for the original player. Every weapon count is set to 0, then a random gun
	/// different from the current one is picked. After a short delay the upgrade component gets
	/// random primary and secondary types from 0 to 3.
	/// </summary>
	public void GunGameSwap()
	{
		if (playerComponent == OriginalStrafeman)
		{
			if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.GunGame)
			{
				vp_SimpleInventory inv = GetComponent<vp_SimpleInventory>();
				string current = myEventHandler.CurrentWeaponName.Get();
				for (int i = 0; i < inv.m_WeaponTypes.Count; i++)
				{
					inv.m_ItemStatusDictionary[inv.m_WeaponTypes[i].Name].Have = 0;
				}

				string random = current;
				bool hasShotgun = false;
				bool hasMachinegun = false;
				bool hasRailgun = false;
				bool selectedShotgun = false;
				bool selectedMachinegun = false;
				bool selectedRailgun = false;

				if (random.ToLower().Contains("shotgun"))
				{
					hasShotgun = true;
					selectedShotgun = true;
				}
				else if (random.ToLower().Contains("machinegun"))
				{
					hasMachinegun = true;
					selectedMachinegun = true;
				}

				if (random.ToLower().Contains("railgun"))
				{
					hasRailgun = true;
				}

				// The pick is drawn again while it matches the current gun or shares the shotgun,
				// machine gun or railgun family with it. For example, with StrafeShotgun held,
				// StrafeGenericShotgun and StrafeScifiShotgun are drawn again, but StrafeNailgun
				// is kept.
				while (random == current || (hasMachinegun && selectedMachinegun) || (hasRailgun && selectedRailgun) || (hasShotgun && selectedShotgun))
				{
					random = SeededRandom.GetSeededRandom(GunGameNames, UnityEngine.Random.value);

					for (int i = 0; i < RecentGuns.Count; i++)
					{
						//This wont alwayws work
						if (random == RecentGuns.ElementAt(i))
						{
							continue;
						}
					}

					if (random.ToLower().Contains("shotgun"))
					{
						selectedShotgun = true;
					}
					else
					{
						selectedShotgun = false;
					}
					if (random.ToLower().Contains("machinegun"))
					{
						selectedMachinegun = true;
					}
					else
					{
						selectedMachinegun = false;
					}
					if (random.ToLower().Contains("railgun"))
					{
						selectedRailgun = true;
					}
					else
					{
						selectedRailgun = false;
					}
				}

				// The last three picks are kept, the oldest dropped first.
				RecentGuns.Enqueue(random);
				if (RecentGuns.Count > 3)
				{
					RecentGuns.Dequeue();
				}


				myEventHandler.AddItem.Try(random, 1);
				myEventHandler.SetWeaponByName.Try(random);

				// The upgrade types are set 0.15 s later, after the weapon switch.
				vp_Timer.In(0.15f, delegate
				{
					UpgradeWeaponTypes upgrade = playerComponent.GetComponentInChildren<UpgradeWeaponTypes>();
					if (upgrade != null)
					{
						upgrade.SetPrimary(UnityEngine.Random.Range(0, 4));
						upgrade.SetSecondary(UnityEngine.Random.Range(0, 4));
					}
				});
			}
		}
	}

	/// <summary>
	/// Pool for GunGameSwap; family checks compare the lowercased names against "shotgun",
	/// "machinegun" and "railgun".
	/// </summary>
	static public readonly string[] GunGameNames = new string[] {
		"StrafeShotgun",
		"StrafeMachineGun",
		"StrafeRailgun",
		"StrafePistol",
		"StrafeBazooka",
		"StrafePlasmaGun",
		"StrafeGenericShotgun",
		"StrafeGenericRailgun",
		"StrafeGenericMachinegun",
		"StrafeGenericSpinfusor",
		"StrafeScifiShotgun",
		"StrafeHomingShotgun",
		"StrafeForceBlaster",
		"StrafeHomingMachineGun",
		"StrafeGrenadeLauncher",
		"StrafeNailgun"
	};

	/// <summary>
	/// Does nothing while input is disabled or before a primary is chosen. The number keys pick a
	/// weapon group from STRAFE_InventoryOrder.KeyToWeaponName, with 0 meaning group 10.
	/// </summary>
	public void WeaponSwapKeys()
	{
		if (!myInput.enabled)
			return;

		string[] newOrder = null;
		if (PrimaryWeapon == primaryGun.UnChoosen)
		{
			return;
		}

		// These three calls apply RPG Health, Jump and Speed increases from the 8, 9 and 0 keys.
		if (Input.GetKeyDown(KeyCode.Alpha8, false))
		{
			IncreaseStat(RPGSTAT.Health);
		}

		if (Input.GetKeyDown(KeyCode.Alpha9, false))
		{
			IncreaseStat(RPGSTAT.Jump);
		}

		if (Input.GetKeyDown(KeyCode.Alpha0, false))
		{
			IncreaseStat(RPGSTAT.Speed);
		}

		if (Input.GetKeyDown(KeyCode.Alpha1, true))
		{
			newOrder = STRAFE_InventoryOrder.KeyToWeaponName(1);
		}
		else if (Input.GetKeyDown(KeyCode.Alpha2, true))
		{
			newOrder = STRAFE_InventoryOrder.KeyToWeaponName(2);
		}
		else if (Input.GetKeyDown(KeyCode.Alpha3, true))
		{
			newOrder = STRAFE_InventoryOrder.KeyToWeaponName(3);
		}
		else if (Input.GetKeyDown(KeyCode.Alpha4, true))
		{
			newOrder = STRAFE_InventoryOrder.KeyToWeaponName(4);
		}
		else if (Input.GetKeyDown(KeyCode.Alpha5, true))
		{
			newOrder = STRAFE_InventoryOrder.KeyToWeaponName(5);
		}
		else if (Input.GetKeyDown(KeyCode.Alpha6, true))
		{
			newOrder = STRAFE_InventoryOrder.KeyToWeaponName(6);
		}
		else if (Input.GetKeyDown(KeyCode.Alpha7, true))
		{
			newOrder = STRAFE_InventoryOrder.KeyToWeaponName(7);
		}
		else if (Input.GetKeyDown(KeyCode.Alpha8, true))
		{
			newOrder = STRAFE_InventoryOrder.KeyToWeaponName(8);
		}
		else if (Input.GetKeyDown(KeyCode.Alpha9, true))
		{
			newOrder = STRAFE_InventoryOrder.KeyToWeaponName(9);
		}
		else if (Input.GetKeyDown(KeyCode.Alpha0, true))
		{
			newOrder = STRAFE_InventoryOrder.KeyToWeaponName(10);
		}

		if (newOrder != null)
		{
			// Each name in the group is tried once, starting at the current weapon's position (or
			// at 0 if it is not in the group) and wrapping around. With three names and the
			// current one at index 1, the order is 1, 2, 0.
			var indexOf = newOrder.ToList().IndexOf(myEventHandler.CurrentWeaponName.Get());
			if (indexOf == -1)
				indexOf = 0;

			for (int it = 0; it < newOrder.Length; ++it)
			{
				indexOf %= newOrder.Length;
				myEventHandler.SetWeaponByName.Try(newOrder[indexOf]);
				++indexOf;
			}
		}
	}

	public void TempBuildWeaponOrderHud()
	{
	}

	/// <summary>
	/// The first tap of a possible double tap: its direction and Time.time.
	/// </summary>
	internal class ThrusterTick
	{
		public ThrustDir dir;
		public float time;
	}

	/// <summary>
	/// Returns true when any listed movement button is held whose paired direction differs from
	/// dir.
	/// </summary>
	internal bool otherKeysDown(ThrustDir dir)
	{
		var tuple = new Tuple<ThrustDir, string>[] {
			new Tuple<ThrustDir, string>(ThrustDir.Up, "Forward/Up"),
			new Tuple<ThrustDir, string>(ThrustDir.Up, "Backward/Down"),
			new Tuple<ThrustDir, string>(ThrustDir.Up, "Left"),
			new Tuple<ThrustDir, string>(ThrustDir.Up, "Right"),
		};

		foreach (var it in tuple)
		{
			if (dir == it.First)
				continue;

			if (Input.GetButton(it.Second))
				return true;
		}

		return false;
	}


	/// <summary>
	/// Double-tap logic with a 0.2 s window that also checks the cooldown itself. A press while
	/// other keys are held is ignored, and any press that does not thrust becomes the new first
	/// tap.
	/// </summary>
	internal void ThrustKeyPressed(ThrustDir dir, ref ThrusterTick last)
	{
		if (otherKeysDown(dir))
			return;

		// first tap: remember it
		if (last == null)
			last = new ThrusterTick() { dir = dir, time = Time.time };
		else
		{
			if (last.dir != dir)
				last = new ThrusterTick() { dir = dir, time = Time.time };
			else
			{
				// ok we are in a dbl-tap (last.dir = dir) here, and its not time-expired.  thrust in last.dir.  but check the cooldown.

				if ((Time.time - last.time < .2f) && (Time.time - lastThrustTime > ThrusterCooldown))
					thrust(last.dir);
				else
					last = new ThrusterTick() { dir = dir, time = Time.time };

			}
		}
	}

	/// <summary>
	/// Up thrusts along the camera's view; Down, Left and Right push along the body's back, left
	/// and right axes. Each thrust is a soft force of 5 with 10 as its second argument, starts the
	/// cooldown, and sets iFrames and the thrusting flag.
	/// </summary>
	internal void thrust(ThrustDir dir)
	{
		if (dir == ThrustDir.Up)
		{
			StartCoroutine(PickUpFOVPulse(5, 0.2f));

			Vector3 normy = myCameraComponent.transform.forward;
			normy.y *= 0.7f;
			// Vertical aim is scaled by 0.7 and clamped to −0.4..0.6. Looking 45° up gives y ≈
			// 0.707, then 0.495, which adds 0.495 ÷ 8 ≈ 0.062 to the fall speed; looking down adds
			// nothing.
			normy.y = Mathf.Clamp(normy.y, -0.4f, 0.6f);
			if (normy.y > 0)
			{
				FallSpeed += normy.y/8f;
			}

			AddSoftForce(normy * 5f, 10f);

		}
		if (dir == ThrustDir.Down)
		{
			AddSoftForce(-transform.forward * 5f, 10f);
		}
		if (dir == ThrustDir.Left)
		{

			AddSoftForce(-transform.right * 5f, 10f);
		}
		if (dir == ThrustDir.Right)
		{

			AddSoftForce(transform.right * 5f, 10f);
		}

		thrusting = true;
		// Starts the cooldown that CanThrust and ThrustKeyPressed check.
		lastThrustTime = Time.time;
		iFrames = thrustIFrames;
		Strafe_Utils.PlayAudioAt(sounds.thrusters, transform.position, 0.7f, 30, 180, sounds.group, true);
	}
}
