// Stand-in for vp_FPWeaponReloader (UFPS): reloads the current weapon through the Reload activity, which lasts ReloadDuration.
using UnityEngine;

public class vp_FPWeaponReloader : MonoBehaviour
{
	public AudioClip SoundReload;
	public AnimationClip AnimationReload;
	public float ReloadDuration = 1.0f;

	protected vp_FPWeapon m_Weapon;
	protected vp_FPPlayerEventHandler m_Player;
	protected AudioSource m_Audio;

	protected virtual void Awake()
	{
		m_Weapon = GetComponent<vp_FPWeapon>();
		m_Audio = GetComponent<AudioSource>();
		m_Player = (vp_FPPlayerEventHandler)transform.root.GetComponentInChildren(typeof(vp_FPPlayerEventHandler), true);
	}

	protected virtual void OnEnable() { if (m_Player != null) m_Player.Register(this); }
	protected virtual void OnDisable() { if (m_Player != null) m_Player.Unregister(this); }

	protected virtual bool CanStart_Reload()
	{
		if (m_Player == null || !m_Player.CurrentWeaponWielded.Get()) return false;
		if (m_Player.CurrentWeaponMaxAmmoCount.Get() != 0 && m_Player.CurrentWeaponAmmoCount.Get() >= m_Player.CurrentWeaponMaxAmmoCount.Get()) return false;
		if (m_Player.CurrentWeaponClipType.Get() != "" && m_Player.CurrentWeaponClipCount.Get() < 1) return false;
		return true;
	}

	protected virtual void OnStart_Reload()
	{
		m_Player.Reload.AutoDuration = m_Player.CurrentWeaponReloadDuration.Get();
		if (m_Audio != null && SoundReload != null) { m_Audio.pitch = Time.timeScale; m_Audio.PlayOneShot(SoundReload); }
		if (AnimationReload != null && m_Weapon != null && m_Weapon.WeaponModel != null)
		{
			Animation anim = m_Weapon.WeaponModel.GetComponent<Animation>();
			if (anim != null) anim.CrossFade(AnimationReload.name);
		}
	}

	protected virtual void OnStop_Reload() { m_Player.RefillCurrentWeapon.Try(); }

	protected virtual float OnValue_CurrentWeaponReloadDuration { get { return ReloadDuration; } }
}
