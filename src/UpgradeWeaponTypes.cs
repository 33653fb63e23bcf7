/*
 * Lets one weapon switch between several primary and secondary fire modes (vp_Shooter components),
 * shows the model child tagged for each active mode, and swaps the weapon's materials for a gold
 * copy while the shared rank for its weapon family equals 1. Start disables every shooter,
 * subscribes to its enable and disable callbacks and finds its tagged model, then enables the
 * current indices. From then on, toggling a shooter shows or hides its model through
 * OnShooterEnableDisable. SetPrimary, SetSecondary, the console commands and the Shift debug keys
 * change modes, and primary changes also reset clip size, loaded ammo and reload time. Update
 * rebuilds the clip size every frame from CapacityStat and polls the gold state, which all
 * instances share through static ranks.
 */
using UnityEngine;

public class UpgradeWeaponTypes : MonoBehaviour
{
	/// <summary>
	/// Parallel arrays: entry i here pairs with primaryModelTags[i], PrimaryBaseAmmoCapacity[i],
	/// PrimaryReloadTime[i] and IncreasePerAmmoCapacity[i], all read with the same index.
	/// </summary>
	public vp_Shooter[] PrimaryFires;
	public vp_Shooter[] SecondaryFires;

	/// <summary>
	/// Filled in Start with one model per shooter; an entry is null when no direct child of the
	/// weapon model carries the matching tag.
	/// </summary>
	protected GameObject[] primaryUpgradeModels;
	protected GameObject[] secondaryUpgradeModels;

	protected string[] primaryModelTags = new string[] { "Primary0", "Primary1", "Primary2", "Primary3" };
	protected string[] secondaryModelTags = new string[] { "Secondary0", "Secondary1", "Secondary2", "Secondary3" };

	public int[] PrimaryBaseAmmoCapacity;
	public float[] PrimaryReloadTime;
	/// <summary>
	/// Added once per point of CapacityStat in Update, so a base of 8, an increase of 2 and a stat
	/// of 3 give a clip of 14.
	/// </summary>
	public int[] IncreasePerAmmoCapacity;
	public int[] secondaryLevels = new int[4];

	/// <summary>
	/// Shared by every instance and starting at -1. A value of 1 makes weapons of that family gold,
	/// and a value above 1 lets Update revoke gold.
	/// </summary>
	protected static int _rankShotgun = -1;
	protected static int _rankMachinegun = -1;
	protected static int _rankRailgun = -1;
	/// <summary>
	/// While true, every instance calls CheckSetGold in Update. The first instance that actually
	/// turns gold clears it for all of them.
	/// </summary>
	protected static bool CouldBeGold = true;
	public static int RankShotgun
	{
		get { return _rankShotgun; }
		// Assigning exactly 1 raises CouldBeGold so every weapon rechecks its gold state on its
		// next Update; other values leave the flag alone.
		set { 
			_rankShotgun = value;
			if (_rankShotgun == 1)
				CouldBeGold = true;
		}
	}
	public static int RankMachinegun
	{
		get { return _rankMachinegun; }
		set { 
			_rankMachinegun = value;
			if (_rankMachinegun == 1)
				CouldBeGold = true;
		}
	}
	public static int RankRailgun
	{
		get { return _rankRailgun; }
		set { 
			_rankRailgun = value;
			if (_rankRailgun == 1)
				CouldBeGold = true;
		}
	}

	protected Material _goldMat;
	public Material GoldMat
	{
		// Loaded from Resources under the name "Gold" on first access and cached per instance.
		get
		{
			if (_goldMat == null)
			{
				_goldMat = Resources.Load<Material>("Gold");
			}
			return _goldMat;
		}
	}
	public int currentPrimaryFire;
	public int currentSecondaryFire;

	protected vp_FPWeapon fpWeapon;
	protected vp_FPPlayerEventHandler playerEventHandler;
	protected vp_FPWeaponReloader myReloader;

	protected bool isGold;

	/// <summary>
	/// Records each renderer's material from before its first gold swap so RevokeGold can restore
	/// it. An existing entry is never overwritten, so repeated gold swaps keep the first material.
	/// </summary>
	protected System.Collections.Generic.Dictionary<Renderer, Material> rendererToOriginalMat
		= new System.Collections.Generic.Dictionary<Renderer, Material>();

	private void OnEnable()
	{
		// Rechecks gold without forcing, so a weapon re-enabled after a rank change picks up the
		// new state.
		CheckSetGold();
	}

	void Start()
	{
		// Tagged upgrade models are searched only among the direct children of the vp_FPWeapon's
		// WeaponModel.
		GameObject fpWeaponGO = transform.GetComponent<vp_FPWeapon>().WeaponModel;

		primaryUpgradeModels = new GameObject[PrimaryFires.Length];
		secondaryUpgradeModels = new GameObject[SecondaryFires.Length];

		myReloader = GetComponent<vp_FPWeaponReloader>();
		for (int i = 0; i < PrimaryFires.Length; i++)
		{
			PrimaryFires[i].enabled = false;

			// After subscribing, enabling or disabling this shooter routes to
			// OnShooterEnableDisable, which shows or hides its model.
			PrimaryFires[i].EnabledDisabledCallbacks += OnShooterEnableDisable;
			// store out the gun model for the purposes of turning it off
			primaryUpgradeModels[i] = FindWithTag(fpWeaponGO, primaryModelTags[i]);
		}
		// currentPrimaryFire must already be a valid index here, because it is used without
		// wrapping.
		PrimaryFires[currentPrimaryFire].enabled = true;

		for (int i = 0; i < SecondaryFires.Length; i++)
		{
			SecondaryFires[i].enabled = false;

			SecondaryFires[i].EnabledDisabledCallbacks += OnShooterEnableDisable;
			secondaryUpgradeModels[i] = FindWithTag(fpWeaponGO, secondaryModelTags[i]);
		}
		SecondaryFires[currentSecondaryFire].enabled = true;

		// Stats, clip size and ammo go through the global player's event handler, not through a
		// handler on this weapon.
		playerEventHandler = StrafeMan_Controller.playerComponent.myEventHandler;
	}

	public void SetPrimary(int Index)
	{
		// Forces a gold recheck even if the weapon is already gold.
		CheckSetGold(true);
		for (int i = 0; i < PrimaryFires.Length; i++)
		{
			PrimaryFires[i].enabled = false;
		}
		// Wraps the index, so 5 with four shooters selects 1. Index must not be negative, because
		// C# keeps the sign of the remainder.
		currentPrimaryFire = Index % PrimaryFires.Length;
		PrimaryFires[currentPrimaryFire].enabled = true;

		// The weapon is addressed by this object's name. Loaded ammo is clamped to the new base
		// clip, so 12 loaded against a base of 8 becomes 8. Update then re-adds the CapacityStat
		// bonus to the clip size on the next frame.
		playerEventHandler.SetClipSize.Try(transform.name, PrimaryBaseAmmoCapacity[currentPrimaryFire]);
		playerEventHandler.SetLoadedAmmo.Try(transform.name, Mathf.Clamp(playerEventHandler.CurrentWeaponAmmoCount.Get(), 0, PrimaryBaseAmmoCapacity[currentPrimaryFire]));
		myReloader.ReloadDuration = PrimaryReloadTime[currentPrimaryFire];
	}

	public void SetSecondary(int Index)
	{
		CheckSetGold(true);
		for (int i = 0; i < SecondaryFires.Length; i++)
		{
			SecondaryFires[i].enabled = false;
		}
		currentSecondaryFire = Index % SecondaryFires.Length;
		SecondaryFires[currentSecondaryFire].enabled = true;
	}

	/// <summary>
	/// Console command that reads the first argument as an integer and accepts only 0 to 3. It acts
	/// on the first UpgradeWeaponTypes found under the player.
	/// </summary>
	[Tilde.ConsoleCommand(null, "0-3 to set secondary type")]
	public static void setSecondary(string[] args)
	{
		if (args.Length == 0)
		{
			Debug.Log("Specify 0-3 for secondary type");
			return;
		}
		UpgradeWeaponTypes uWTypes = StrafeMan_Controller.playerComponent.GetComponentInChildren<UpgradeWeaponTypes>();
		if (uWTypes == null)
		{
			Debug.Log("Weapon in hand does not have multiple fire types");
			return;
		}

		int x;
		if (int.TryParse(args[0], out x))
		{
			if (x >= 0 && x <= 3)
				uWTypes.SetSecondary(x);
			else
				Debug.Log("Specify 0-3 for primary type");
		}
		else
		{
			Debug.Log("Specify 0-3 for primary type");
		}
	}
	/// <summary>
	/// Same flow as setSecondary, but it calls SetPrimary, which also resets clip, ammo and reload
	/// time.
	/// </summary>
	[Tilde.ConsoleCommand(null, "0-3 to set secondary type")]
	public static void setPrimary(string[] args)
	{
		if (args.Length == 0)
		{
			Debug.Log("Specify 0-3 for primary type");
			return;
		}
		UpgradeWeaponTypes uWTypes = StrafeMan_Controller.playerComponent.GetComponentInChildren<UpgradeWeaponTypes>();
		if (uWTypes == null)
		{
			Debug.Log("Weapon in hand does not have multiple fire types");
			return;
		}

		int x;
		if (int.TryParse(args[0], out x))
		{
			if (x >= 0 && x <= 3)
				uWTypes.SetPrimary(x);
			else
				Debug.Log("Specify 0-3 for primary type");
		}
		else
		{
			Debug.Log("Specify 0-3 for primary type");
		}
	}

	void Update()
	{
		if (CouldBeGold)
		{
			CheckSetGold();
		}
		// By operator precedence, gold is revoked when this weapon is gold and the shotgun or
		// railgun rank is above 1, or whenever the machinegun rank is above 1. RevokeGold still
		// returns early if this weapon's own family rank is 1.
		if ((isGold
			&& (RankShotgun > 1 || RankRailgun > 1)) || RankMachinegun > 1)
			RevokeGold();

		// A CapacityStat of zero or less leaves the clip at its base size.
		int ammoCapacityMod = playerEventHandler.CapacityStat.Get();
		int newMaxAmmo = PrimaryBaseAmmoCapacity[currentPrimaryFire];
		for (int i = 0; i < ammoCapacityMod; i++)
			newMaxAmmo += IncreasePerAmmoCapacity[currentPrimaryFire];

		playerEventHandler.SetClipSize.Try(transform.name, newMaxAmmo);

		// Debug shortcuts that only work while either Shift key is held.
		if (Input.GetKey(KeyCode.RightShift) || Input.GetKey(KeyCode.LeftShift))
		{
			if (Input.GetKeyDown(KeyCode.Y))
			{
				// No rank equals 1 after this, so CouldBeGold is not raised, and the revoke check
				// above fires on the next frame.
				RankRailgun = 2;
				RankShotgun = 2;
				RankMachinegun = 2;
			}
			if (Input.GetKeyDown(KeyCode.N))
			{
				PrimaryFires[currentPrimaryFire].enabled = false;
				// Advances to the next primary mode and wraps to 0 after the last one. It applies
				// the same clip, ammo and reload updates as SetPrimary, but forces the gold check
				// last.
				currentPrimaryFire = (currentPrimaryFire + 1) % PrimaryFires.Length;
				PrimaryFires[currentPrimaryFire].enabled = true;
				playerEventHandler.SetClipSize.Try(transform.name, PrimaryBaseAmmoCapacity[currentPrimaryFire]);
				playerEventHandler.SetLoadedAmmo.Try(transform.name, Mathf.Clamp(playerEventHandler.CurrentWeaponAmmoCount.Get(), 0, PrimaryBaseAmmoCapacity[currentPrimaryFire]));
				myReloader.ReloadDuration = PrimaryReloadTime[currentPrimaryFire];
				CheckSetGold(true);
			}
			if (Input.GetKeyDown(KeyCode.M))
			{
				SecondaryFires[currentSecondaryFire].enabled = false;
				// Cycles the secondary mode the same way, with no ammo changes.
				currentSecondaryFire = (currentSecondaryFire + 1) % SecondaryFires.Length;
				SecondaryFires[currentSecondaryFire].enabled = true;
				CheckSetGold(true);
			}
		}
		// These keys raise the accuracy and fire rate stats by one and log the new value, with no
		// Shift needed.
		if (Input.GetKeyDown(KeyCode.LeftBracket))
		{
			playerEventHandler.AccuracyStat.Set(playerEventHandler.AccuracyStat.Get() + 1);
			Debug.Log(playerEventHandler.AccuracyStat.Get());
		}
		if (Input.GetKeyDown(KeyCode.RightBracket))
		{
			playerEventHandler.FireRateStat.Set(playerEventHandler.FireRateStat.Get() + 1);
			Debug.Log(playerEventHandler.FireRateStat.Get());
		}
	}

	/// <summary>
	/// The family is chosen by the lowercased object name, checked for "shot", then "rail", then
	/// "mac", and the first match wins. A name matching none of them never turns gold. Without
	/// Force, an already gold weapon returns at once.
	/// </summary>
	protected void CheckSetGold(bool Force = false)
	{
		if (isGold && !Force) // If false we want to set gold if it should
			return;
		bool shouldGold = false;
		if (name.ToLower().Contains("shot"))
		{
			if (RankShotgun == 1)
				shouldGold = true;
		}
		else if (name.ToLower().Contains("rail"))
		{
			if (RankRailgun == 1)
				shouldGold = true;
		}
		else if (name.ToLower().Contains("mac"))
		{
			if (RankMachinegun == 1)
				shouldGold = true;
		}
		if (shouldGold)
		{
			// Clears the shared flag, so other instances stop polling in Update. They only recheck
			// through OnEnable or a forced call.
			CouldBeGold = false;
			// Includes inactive children, so hidden upgrade models are turned gold as well.
			Renderer[] rs = GetComponentsInChildren<Renderer>(true);
			isGold = true;
			for (int i = 0; i < rs.Length; i++)
			{
				Renderer r = rs[i];
				// Skips health-scaler renderers, anything under a StrafeMuzzleFlash, children of
				// "DotHolder", text meshes, and renderers whose material name already contains the
				// gold material's name.
				if (r.GetComponent<HealthScaler>() == null
					&& r.GetComponentsInParent<StrafeMuzzleFlash>(true).Length == 0
					&& r.transform.parent.name != "DotHolder"
					&& r.GetComponent<TextMesh>() == null
					// if the material is already gold    (hopefully player doesn't use weird default colored stuff)
					&& !r.material.name.Contains(GoldMat.name))
				{
					if (!rendererToOriginalMat.ContainsKey(r))
						rendererToOriginalMat.Add(r, r.material);
					// Each renderer gets its own copy of the gold material, with the original main
					// texture carried into the copy's _OcclusionMap slot.
					Material newMat = new Material(GoldMat);
					Texture texture = r.material.mainTexture;
					newMat.SetTexture("_OcclusionMap", texture);
					r.material = newMat;
				}
			}
		}
	}
	/// <summary>
	/// Returns without change while this weapon's family rank is still 1. Otherwise it clears
	/// isGold and restores, from rendererToOriginalMat, every renderer whose material name contains
	/// the gold name.
	/// </summary>
	protected void RevokeGold()
	{
		if (name.ToLower().Contains("shot"))
		{
			if (RankShotgun == 1)
				return;
		}
		else if (name.ToLower().Contains("rail"))
		{
			if (RankRailgun == 1)
				return;
		}
		else if (name.ToLower().Contains("mac"))
		{
			if (RankMachinegun == 1)
				return;
		}
		isGold = false;
		Renderer[] rs = GetComponentsInChildren<Renderer>(true);
		for (int i = 0; i < rs.Length; i++)
		{
			Renderer r = rs[i];
			if (r.GetComponent<HealthScaler>() == null
				&& r.GetComponentsInParent<StrafeMuzzleFlash>(true).Length == 0
				// If it is gold
				&& r.material.name.Contains(GoldMat.name))
			{
				r.material = rendererToOriginalMat[r];
			}
		}
	}

	/// <summary>
	/// Checks only direct children and returns the first one with the tag, or null if none has it.
	/// </summary>
	protected GameObject FindWithTag(GameObject parent, string tag)
	{
		Transform t = parent.transform;
		for (int i = 0, tCount = t.childCount; i < tCount; ++i)
		{
			Transform childT = t.GetChild(i);
			if (childT.CompareTag(tag))
			{
				return childT.gameObject;
			}
		}
		return null;
	}

	/// <summary>
	/// Linear search that returns the first matching index, or -1 when the shooter is not in the
	/// list.
	/// </summary>
	private int GetPrimaryShooterIndex(vp_Shooter shooter)
	{
		int Index = -1;
		for (int i = 0; i < PrimaryFires.Length; i++)
		{
			if (PrimaryFires[i] == shooter)
			{
				Index = i;
				break;
			}
		}
		return Index;
	}
	private int GetSecondaryShooterIndex(vp_Shooter shooter)
	{
		int Index = -1;
		for (int i = 0; i < SecondaryFires.Length; i++)
		{
			if (SecondaryFires[i] == shooter)
			{
				Index = i;
				break;
			}
		}
		return Index;
	}

	/// <summary>
	/// Primary shooters are checked first; if the shooter is not found there, the secondary list is
	/// used. The matching model's active state follows the shooter's enabled flag.
	/// </summary>
	protected void OnShooterEnableDisable(vp_Shooter shooter, bool enabled)
	{
		int index = GetPrimaryShooterIndex(shooter);
		GameObject go = null;
		if (index >= 0)
		{
			go = primaryUpgradeModels[index];
		}
		else
		{
			index = GetSecondaryShooterIndex(shooter);
			go = secondaryUpgradeModels[index];
		}
		go.SetActive(enabled);
	}
}
