// Stand-in for vp_SimpleInventory (UFPS): items and weapons by name with counts, each weapon's loaded ammo and clip size; answers the player's inventory events; plus the game's own members.
using System;
using System.Collections.Generic;
using UnityEngine;

public class vp_SimpleInventory : MonoBehaviour
{
	[Serializable]
	public class InventoryItemStatus
	{
		public string Name = "Unnamed";
		public int Have = 0;
		public int CanHave = 1;
		/// <summary>
		/// This stub never reads ClearOnDeath and has no death handler; UFPS empties such items
		/// when the player dies.
		/// </summary>
		public bool ClearOnDeath = true;
	}

	[Serializable]
	public class InventoryWeaponStatus : InventoryItemStatus
	{
		public string ClipType = "";
		public int LoadedAmmo = 0;
		public int MaxAmmo = 10;
	}

	public List<InventoryItemStatus> m_ItemTypes = new List<InventoryItemStatus>();
	public List<InventoryWeaponStatus> m_WeaponTypes = new List<InventoryWeaponStatus>();
	public List<InventoryWeaponStatus> Weapons { get { return m_WeaponTypes; } }

	Dictionary<string, InventoryItemStatus> m_ItemStatus;
	// rebuilt from the two lists whenever it is cleared (the game sets it to null after loading a save)
	public Dictionary<string, InventoryItemStatus> m_ItemStatusDictionary
	{
		get
		{
			if (m_ItemStatus == null)
			{
				m_ItemStatus = new Dictionary<string, InventoryItemStatus>();
				foreach (InventoryItemStatus s in m_ItemTypes) if (s != null && !m_ItemStatus.ContainsKey(s.Name)) m_ItemStatus.Add(s.Name, s);
				foreach (InventoryWeaponStatus s in m_WeaponTypes) if (s != null && !m_ItemStatus.ContainsKey(s.Name)) m_ItemStatus.Add(s.Name, s);
			}
			return m_ItemStatus;
		}
		set { m_ItemStatus = value; }
	}

	protected InventoryWeaponStatus m_CurrentWeaponStatus;
	public InventoryWeaponStatus CurrentWeaponStatus { get { return m_CurrentWeaponStatus; } }

	protected vp_FPPlayerEventHandler m_Player;
	protected vp_FPWeaponHandler m_WeaponHandler;
	readonly Dictionary<string, Action<string, int>> m_ChangeListeners = new Dictionary<string, Action<string, int>>();

	protected virtual void Awake()
	{
		m_ItemStatus = null;
		m_Player = (vp_FPPlayerEventHandler)transform.root.GetComponentInChildren(typeof(vp_FPPlayerEventHandler), true);
		m_WeaponHandler = transform.root.GetComponentInChildren<vp_FPWeaponHandler>(true);
	}

	protected virtual void OnEnable() { if (m_Player != null) m_Player.Register(this); }
	protected virtual void OnDisable() { if (m_Player != null) m_Player.Unregister(this); }

	// the game's own: callbacks told an item's new count
	public void AddItemChangeListener(string itemName, Action<string, int> callback)
	{
		Action<string, int> a;
		m_ChangeListeners.TryGetValue(itemName, out a);
		m_ChangeListeners[itemName] = a + callback;
	}

	public void RemoveItemChangeListener(string itemName, Action<string, int> callback)
	{
		Action<string, int> a;
		if (m_ChangeListeners.TryGetValue(itemName, out a)) m_ChangeListeners[itemName] = a - callback;
	}

	protected void Changed(InventoryItemStatus s)
	{
		Action<string, int> a;
		if (s != null && m_ChangeListeners.TryGetValue(s.Name, out a) && a != null) a(s.Name, s.Have);
	}

	public InventoryItemStatus GetItemStatus(string name)
	{
		InventoryItemStatus s;
		if (name == null) return null;
		m_ItemStatusDictionary.TryGetValue(name, out s);
		return s;
	}

	public InventoryWeaponStatus GetWeaponStatus(string name) { return GetItemStatus(name) as InventoryWeaponStatus; }

	public bool HaveItem(object name) { InventoryItemStatus s = GetItemStatus(name as string); return s != null && s.Have > 0; }

	public int GetItemCount(string name) { InventoryItemStatus s = GetItemStatus(name); return s == null ? 0 : s.Have; }

	// the game's own: the weapon name of a weapon handler index (1-based)
	public string GunIDToName(int id)
	{
		if (m_WeaponHandler == null || id < 1 || id > m_WeaponHandler.Weapons.Count) return "";
		return m_WeaponHandler.Weapons[id - 1].name;
	}

	// the game's own: re-reads the lists (after a save was loaded) and the current weapon's status
	public void RefreshWeaponStatus()
	{
		m_ItemStatus = null;
		string current = m_Player != null ? m_Player.CurrentWeaponName.Get() : null;
		m_CurrentWeaponStatus = GetWeaponStatus(current);
	}

	// the game's own: empties the inventory but for the named weapon
	public void ClearInventory(string keep)
	{
		foreach (InventoryItemStatus s in m_ItemStatusDictionary.Values)
		{
			if (!string.IsNullOrEmpty(keep) && s.Name == keep) { s.Have = Mathf.Max(1, s.Have); continue; }
			s.Have = 0;
			InventoryWeaponStatus w = s as InventoryWeaponStatus;
			if (w != null) w.LoadedAmmo = 0;
			Changed(s);
		}
	}

	static bool Args(object[] args, out string name, out int amount)
	{
		name = null; amount = 1;
		if (args == null || args.Length == 0) return false;
		object[] a = args.Length == 1 && args[0] is object[] ? (object[])args[0] : args;
		name = a[0] as string;
		if (a.Length > 1 && a[1] != null) amount = Convert.ToInt32(a[1]);
		return name != null;
	}

	protected virtual bool OnAttempt_AddItem(object[] args)
	{
		string name; int amount;
		if (!Args(args, out name, out amount)) return false;
		InventoryItemStatus s = GetItemStatus(name);
		if (s == null || s.Have >= s.CanHave) return false;
		s.Have = Mathf.Min(s.Have + amount, s.CanHave);
		Changed(s);
		return true;
	}

	protected virtual bool OnAttempt_RemoveItem(object[] args)
	{
		string name; int amount;
		if (!Args(args, out name, out amount)) return false;
		InventoryItemStatus s = GetItemStatus(name);
		if (s == null || s.Have <= 0) return false;
		s.Have = Mathf.Max(s.Have - amount, 0);
		Changed(s);
		return true;
	}

	protected virtual bool OnAttempt_AddAmmo(object[] args)
	{
		string name; int amount;
		if (!Args(args, out name, out amount)) return false;
		InventoryWeaponStatus w = GetWeaponStatus(name);
		if (w == null) return false;
		w.LoadedAmmo = Mathf.Min(w.LoadedAmmo + amount, w.MaxAmmo);
		return true;
	}

	protected virtual bool OnAttempt_SetLoadedAmmo(object[] args)
	{
		string name; int amount;
		if (!Args(args, out name, out amount)) return false;
		InventoryWeaponStatus w = GetWeaponStatus(name);
		if (w == null) return false;
		w.LoadedAmmo = Mathf.Max(0, amount);
		return true;
	}

	protected virtual bool OnAttempt_SetClipSize(object[] args)
	{
		string name; int amount;
		if (!Args(args, out name, out amount)) return false;
		InventoryWeaponStatus w = GetWeaponStatus(name);
		if (w == null) return false;
		w.MaxAmmo = Mathf.Max(0, amount);
		return true;
	}

	protected virtual bool OnAttempt_RemoveAllGunsAmmo()
	{
		foreach (InventoryWeaponStatus w in m_WeaponTypes) w.LoadedAmmo = 0;
		return true;
	}

	protected virtual int OnMessage_GetItemCount(string name) { return GetItemCount(name); }
	protected virtual int OnMessage_GetLoadedAmmo(string name) { InventoryWeaponStatus w = GetWeaponStatus(name); return w == null ? 0 : w.LoadedAmmo; }
	protected virtual int OnMessage_GetClipSize(string name) { InventoryWeaponStatus w = GetWeaponStatus(name); return w == null ? 0 : w.MaxAmmo; }

	protected virtual bool OnAttempt_DepleteAmmo()
	{
		if (m_CurrentWeaponStatus == null || m_CurrentWeaponStatus.LoadedAmmo < 1) return false;
		m_CurrentWeaponStatus.LoadedAmmo--;
		return true;
	}

	// a reload takes clips of the weapon's clip type until it is full
	protected virtual bool OnAttempt_RefillCurrentWeapon()
	{
		InventoryWeaponStatus w = m_CurrentWeaponStatus;
		if (w == null || w.LoadedAmmo >= w.MaxAmmo) return false;
		if (string.IsNullOrEmpty(w.ClipType)) { w.LoadedAmmo = w.MaxAmmo; return true; }
		InventoryItemStatus clips = GetItemStatus(w.ClipType);
		if (clips == null || clips.Have < 1) return false;
		// Here each clip item counts as one round: with MaxAmmo 10, LoadedAmmo 4 and 3 clips, it
		// takes 3 and leaves LoadedAmmo at 7. UFPS instead spends one clip per reload and fills
		// the weapon to MaxAmmo.
		int take = Mathf.Min(w.MaxAmmo - w.LoadedAmmo, clips.Have);
		clips.Have -= take;
		w.LoadedAmmo += take;
		Changed(clips);
		return true;
	}

	protected virtual bool CanStart_SetWeapon()
	{
		if (m_Player == null || m_WeaponHandler == null) return true;
		int i = m_Player.SetWeapon.Argument is int ? (int)m_Player.SetWeapon.Argument : 0;
		if (i == 0) return true;
		if (i < 1 || i > m_WeaponHandler.Weapons.Count) return false;
		InventoryWeaponStatus w = GetWeaponStatus(m_WeaponHandler.Weapons[i - 1].name);
		return w != null && w.Have > 0;
	}

	protected virtual void OnStart_SetWeapon()
	{
		int i = m_Player.SetWeapon.Argument is int ? (int)m_Player.SetWeapon.Argument : 0;
		m_CurrentWeaponStatus = i > 0 && m_WeaponHandler != null && i <= m_WeaponHandler.Weapons.Count ? GetWeaponStatus(m_WeaponHandler.Weapons[i - 1].name) : null;
	}

	protected virtual int OnValue_CurrentWeaponAmmoCount
	{
		get { return m_CurrentWeaponStatus == null ? 0 : m_CurrentWeaponStatus.LoadedAmmo; }
		set { if (m_CurrentWeaponStatus != null) m_CurrentWeaponStatus.LoadedAmmo = value; }
	}

	protected virtual int OnValue_CurrentWeaponMaxAmmoCount { get { return m_CurrentWeaponStatus == null ? 0 : m_CurrentWeaponStatus.MaxAmmo; } }
	protected virtual int OnValue_CurrentWeaponClipCount { get { return m_CurrentWeaponStatus == null ? 0 : GetItemCount(m_CurrentWeaponStatus.ClipType); } }
	protected virtual string OnValue_CurrentWeaponClipType { get { return m_CurrentWeaponStatus == null ? "" : m_CurrentWeaponStatus.ClipType; } }
}
