// Stand-in for vp_Weapon (UFPS): a weapon that can be wielded and unwielded by the weapon handler.
using UnityEngine;

public class vp_Weapon : vp_Component
{
	public Vector3 PositionOffset = new Vector3(0.15f, -0.15f, -0.15f);
	public Vector3 RotationOffset = Vector3.zero;
	public int AnimationType = 1;
	public int AnimationGrip = 1;
	// the game's own: the weapon sways by a velocity given from outside (track riding)
	public bool useForcedVelocity = false;
	public Vector3 ForcedVelocity = Vector3.zero;

	protected bool m_Wielded = true;
	public bool Wielded { get { return m_Wielded && enabled && gameObject.activeInHierarchy; } }

	protected vp_PlayerEventHandler m_WeaponPlayer;
	protected vp_PlayerEventHandler WeaponPlayer { get { if (m_WeaponPlayer == null && EventHandler != null) m_WeaponPlayer = EventHandler as vp_PlayerEventHandler; return m_WeaponPlayer; } }

	public virtual void Wield(bool isWielding = true) { m_Wielded = isWielding; }

	protected virtual bool OnValue_CurrentWeaponWielded { get { return m_Wielded; } }
}
