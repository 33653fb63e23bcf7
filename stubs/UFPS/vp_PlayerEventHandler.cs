// Stand-in for vp_PlayerEventHandler and vp_FPPlayerEventHandler (UFPS): the player's events, with those the game added (per-level stats, shields, loaded ammo, clip sizes).
using UnityEngine;

public class vp_PlayerEventHandler : vp_StateEventHandler
{
	// health and state
	public vp_Value<float> Health;
	public vp_Value<float> MaxHealth;
	public vp_Activity Dead;
	public vp_Activity Run;
	public vp_Activity Jump;
	public vp_Activity Crouch;
	public vp_Activity Zoom;
	public vp_Activity Attack;
	public vp_Activity Attack2;
	public vp_Activity SuccessFire;
	public vp_Activity Reload;
	public vp_Activity Climb;
	public vp_Activity Interact;
	public vp_Activity OutOfControl;
	public vp_Activity<int> SetWeapon;

	// position and motion
	public vp_Value<Vector3> Position;
	public vp_Value<Vector2> Rotation;
	public vp_Value<Vector3> Forward;
	public vp_Value<Vector3> Velocity;
	public vp_Value<Vector3> MotorThrottle;
	public vp_Value<bool> MotorJumpDone;
	public vp_Value<Transform> Platform;
	public vp_Value<vp_SurfaceIdentifier> SurfaceType;
	public vp_Message<float> FallImpact;
	public vp_Message<float> HeadImpact;
	public vp_Message<Vector3> ForceImpact;
	public vp_Message Stop;

	// input
	public vp_Value<Vector2> InputMoveVector;
	public vp_Value<Vector2> InputSmoothLook;
	public vp_Value<Vector2> InputRawLook;
	public vp_Value<bool> AllowGameplayInput;

	// weapons and inventory
	public vp_Value<int> CurrentWeaponID;
	public vp_Value<string> CurrentWeaponName;
	public vp_Value<bool> CurrentWeaponWielded;
	public vp_Value<vp_FPWeapon> CurrentWeapon;
	public vp_Value<int> CurrentWeaponAmmoCount;
	public vp_Value<int> CurrentWeaponMaxAmmoCount;
	public vp_Value<int> CurrentWeaponClipCount;
	public vp_Value<string> CurrentWeaponClipType;
	public vp_Value<float> CurrentWeaponReloadDuration;
	public vp_Message<string, int> GetItemCount;
	public vp_AttemptArgs AddItem;
	public vp_AttemptArgs RemoveItem;
	public vp_AttemptArgs AddAmmo;
	public vp_Attempt DepleteAmmo;
	public vp_Attempt RefillCurrentWeapon;
	public vp_Attempt AutoReload;
	public vp_Attempt SetPrevWeapon;
	public vp_Attempt SetNextWeapon;
	public vp_Attempt<string> SetWeaponByName;
	public vp_Message<string, int> GetLoadedAmmo;
	public vp_AttemptArgs SetLoadedAmmo;
	public vp_Message<string, int> GetClipSize;
	public vp_AttemptArgs SetClipSize;
	public vp_Attempt RemoveAllGunsAmmo;

	// interaction and hud
	public vp_Value<vp_Interactable> Interactable;
	public vp_Value<bool> CanInteract;
	public vp_Message<string> HUDText;

	// the game's stats
	public vp_Value<float> Shield;
	public vp_Value<float> MaxShield;
	public vp_Value<int> DamageStat;
	public vp_Value<int> AccuracyStat;
	public vp_Value<int> CapacityStat;
	public vp_Value<int> FireRateStat;
	public vp_Value<int> ShieldStat;
	public vp_Value<int> HitsThisLevel;
	public vp_Value<int> KillsThisLevel;
	public vp_Value<int> BulletsShotThisLevel;
	public vp_Value<int> CurrentLevelHeadshots;
	public vp_Value<int> ScrapGottenThisLevel;
	public vp_Value<int> TotalKills;
	public vp_Value<int> TotalScrap;
	public vp_Value<int> TotalHits;
	public vp_Value<int> TotalBulletsShot;
	public vp_Value<int> TotalHeadshots;
	public vp_Value<float> GallonsOfBlood;
	public vp_Value<float> hitPercentage;
	public vp_Value<float> secretPercentage;
}

public class vp_FPPlayerEventHandler : vp_PlayerEventHandler
{
	public vp_Activity<Vector3> Earthquake;
	public vp_Value<Vector3> EarthQuakeForce;
	public vp_Message<float> CameraBombShake;
	public vp_Message<float> CameraGroundStomp;
	public vp_Message<Vector3> CameraToggle3rdPerson;
	public vp_Value<Vector3> CameraEarthQuakeForce;
}
