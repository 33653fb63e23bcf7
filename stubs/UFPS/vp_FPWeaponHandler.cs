// Stand-in for vp_FPWeaponHandler (UFPS): the player's weapon list; switches weapons through the SetWeapon activity (unwield, activate, wield) and answers the current-weapon events; plus the game's own members.
using System.Collections.Generic;
using UnityEngine;

public class vp_FPWeaponHandler : MonoBehaviour
{
	public int StartWeapon = 0;
	/// <summary>
	/// AttackStateDisableDelay, SetWeaponRefreshStatesDelay, ReloadAttackSleepDuration and
	/// m_DisableAttackStateTimer are never read in this stub; UFPS uses them to time its weapon
	/// state changes.
	/// </summary>
	public float AttackStateDisableDelay = 0.5f;
	public float SetWeaponRefreshStatesDelay = 0.5f;
	public float SetWeaponDuration = 0.1f;
	public float SetWeaponReloadSleepDuration = 0.3f;
	public float SetWeaponZoomSleepDuration = 0.3f;
	public float SetWeaponAttackSleepDuration = 0.3f;
	public float ReloadAttackSleepDuration = 0.1f;

	// the game's own: told the new weapon id after each switch
	public System.Action<int> WeaponChangeCallback;

	protected List<vp_FPWeapon> m_Weapons = new List<vp_FPWeapon>();
	public List<vp_FPWeapon> Weapons { get { return m_Weapons; } }
	protected int m_CurrentWeaponID = 0;
	public int CurrentWeaponID { get { return m_CurrentWeaponID; } }
	public int CurrentWeaponIndex { get { return m_CurrentWeaponID; } }
	protected vp_FPWeapon m_CurrentWeapon;
	public vp_FPWeapon CurrentWeapon { get { return m_CurrentWeapon; } }
	protected vp_FPPlayerEventHandler m_Player;
	protected vp_Timer.Handle m_SetWeaponTimer = new vp_Timer.Handle();
	protected vp_Timer.Handle m_DisableAttackStateTimer = new vp_Timer.Handle();
	bool m_Started;

	protected virtual void Awake()
	{
		m_Player = (vp_FPPlayerEventHandler)transform.root.GetComponentInChildren(typeof(vp_FPPlayerEventHandler), true);
		CollectWeapons();
	}

	protected void CollectWeapons()
	{
		m_Weapons = new List<vp_FPWeapon>();
		Transform camera = transform;
		vp_FPCamera cam = transform.root.GetComponentInChildren<vp_FPCamera>(true);
		if (cam != null) camera = cam.transform;
		foreach (vp_FPWeapon w in camera.GetComponentsInChildren<vp_FPWeapon>(true)) m_Weapons.Add(w);
		m_Weapons.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
	}

	// the game's own: re-reads and sorts the weapon list (after the guns were changed)
	public void StrafeSort()
	{
		vp_FPWeapon current = m_CurrentWeapon;
		CollectWeapons();
		m_CurrentWeaponID = current != null ? m_Weapons.IndexOf(current) + 1 : 0;
	}

	// the game's own: drops the current weapon without the switch activity
	public void forceOffCurrentWeaponID()
	{
		if (m_CurrentWeapon != null) m_CurrentWeapon.Wield(false);
		m_CurrentWeaponID = 0;
		m_CurrentWeapon = null;
	}

	protected virtual void OnEnable() { if (m_Player != null) m_Player.Register(this); }
	protected virtual void OnDisable() { if (m_Player != null) m_Player.Unregister(this); }

	protected virtual void Update()
	{
		if (!m_Started)
		{
			m_Started = true;
			if (StartWeapon > 0 && m_Player != null) m_Player.SetWeapon.TryStart(StartWeapon);
		}
	}

	public virtual void SetWeapon(int i)
	{
		if (i < 0 || i > m_Weapons.Count) return;
		foreach (vp_FPWeapon w in m_Weapons)
			if (w != null) { w.Wield(false); w.gameObject.SetActive(false); }
		m_CurrentWeaponID = i;
		m_CurrentWeapon = null;
		if (i > 0)
		{
			m_CurrentWeapon = m_Weapons[i - 1];
			if (m_CurrentWeapon != null)
			{
				if (m_CurrentWeapon.WeaponGroup != null) m_CurrentWeapon.WeaponGroup.SetActive(true);
				m_CurrentWeapon.gameObject.SetActive(true);
			}
		}
		if (WeaponChangeCallback != null) WeaponChangeCallback(i);
	}

	protected virtual bool CanStart_SetWeapon()
	{
		int i = m_Player.SetWeapon.Argument is int ? (int)m_Player.SetWeapon.Argument : -1;
		if (i < 0 || i > m_Weapons.Count) return false;
		if (i == m_CurrentWeaponID) return false;
		return true;
	}

	protected virtual void OnStart_SetWeapon()
	{
		int target = (int)m_Player.SetWeapon.Argument;
		m_SetWeaponTimer.Cancel();
		m_Player.Attack.Stop(SetWeaponAttackSleepDuration);
		m_Player.Reload.Stop(SetWeaponReloadSleepDuration);
		m_Player.Zoom.Stop(SetWeaponZoomSleepDuration);
		if (m_CurrentWeapon == null) SetWeapon(target);   // nothing to unwield: the weapon is out at once
		else m_CurrentWeapon.Wield(false);
		vp_Timer.In(SetWeaponDuration, () =>
		{
			if (m_CurrentWeaponID != target) SetWeapon(target);
			if (m_CurrentWeapon != null) m_CurrentWeapon.Wield(true);
			m_Player.SetWeapon.Stop();
		}, m_SetWeaponTimer);
	}

	protected virtual void OnStop_SetWeapon() { }

	protected virtual bool CanStart_Attack() { return m_CurrentWeapon != null && !m_Player.SetWeapon.Active && m_CurrentWeapon.Wielded; }
	protected virtual bool CanStart_Reload() { return m_CurrentWeapon != null && !m_Player.SetWeapon.Active; }

	protected virtual bool OnAttempt_SetPrevWeapon() { return CycleWeapon(-1); }
	protected virtual bool OnAttempt_SetNextWeapon() { return CycleWeapon(1); }

	bool CycleWeapon(int dir)
	{
		int n = m_Weapons.Count;
		if (n == 0) return false;
		int i = m_CurrentWeaponID;
		for (int k = 0; k < n; k++)
		{
			i += dir;
			if (i > n) i = 1;
			if (i < 1) i = n;
			if (i != m_CurrentWeaponID && m_Player.SetWeapon.TryStart(i)) return true;
		}
		return false;
	}

	protected virtual bool OnAttempt_SetWeaponByName(string name)
	{
		for (int i = 0; i < m_Weapons.Count; i++)
			if (m_Weapons[i] != null && m_Weapons[i].name == name) return m_Player.SetWeapon.TryStart(i + 1);
		return false;
	}

	protected virtual int OnValue_CurrentWeaponID { get { return m_CurrentWeaponID; } }
	protected virtual string OnValue_CurrentWeaponName { get { return m_CurrentWeapon == null ? "" : m_CurrentWeapon.name; } }
	protected virtual bool OnValue_CurrentWeaponWielded { get { return m_CurrentWeapon != null && m_CurrentWeapon.Wielded; } }
	protected virtual vp_FPWeapon OnValue_CurrentWeapon { get { return m_CurrentWeapon; } }
}
