// Stand-in for vp_FPWeaponShooter (UFPS): the first-person weapon's shooter: fires while the player attacks, spends the weapon's ammo, recoils the weapon, dry-fires when empty; plus the game's own members.
using UnityEngine;

[RequireComponent(typeof(vp_FPWeapon))]
public class vp_FPWeaponShooter : vp_Shooter
{
	protected vp_FPWeapon m_FPSWeapon;
	protected vp_FPCamera m_FPSCamera;
	protected float m_LastFireTime = 0.0f;

	public float ProjectileTapFiringRate = 0.1f;
	public float MotionRecoilDelay = 0.0f;
	public Vector3 MotionPositionRecoil = new Vector3(0.0f, 0.0f, -0.035f);
	public Vector3 MotionRotationRecoil = new Vector3(-10.0f, 0.0f, 0.0f);
	public float MotionRotationRecoilDeadZone = 0.5f;
	public float MotionPositionReset = 0.5f;
	public float MotionRotationReset = 0.5f;
	public float MotionPositionPause = 1.0f;
	public float MotionRotationPause = 1.0f;
	public float MotionDryFireRecoil = -0.1f;
	public AnimationClip AnimationFire;
	public AnimationClip AnimationOutOfAmmo;
	public AudioClip SoundDryFire;

	// the game's own
	public float lastFireRate;
	public float delayBetweenShots = 0.0f;
	public AudioClip betweenShots;
	public float betweenShotsVolume = 1.0f;
	public int AmmoUse = 1;
	public float SpreadDecreasePer;
	public AudioClip[] SoundFireMultiple;
	public AudioClip SoundFireFemale;
	public UnityEngine.Audio.AudioMixerGroup group;
	// the game's ScreenShakeParams (a src type, which the stand-ins can't name): read and written by member name
	public dynamic ScreenShakeSettings;

	protected vp_FPPlayerEventHandler m_Player;
	protected vp_FPPlayerEventHandler Player { get { if (m_Player == null && EventHandler != null) m_Player = EventHandler as vp_FPPlayerEventHandler; return m_Player; } }

	protected override void Awake()
	{
		base.Awake();
		m_FPSCamera = Root.GetComponentInChildren<vp_FPCamera>(true);
		if (m_FPSCamera != null) m_OperatorTransform = m_FPSCamera.transform;
		m_NextAllowedFireTime = Time.time;
		lastFireRate = ProjectileFiringRate;
	}

	protected override void Start()
	{
		base.Start();
		m_FPSWeapon = GetComponent<vp_FPWeapon>();
		if (ProjectileFiringRate == 0.0f && AnimationFire != null) ProjectileFiringRate = AnimationFire.length;
	}

	protected override void OnEnable() { base.OnEnable(); }
	protected override void OnDisable() { base.OnDisable(); }

	protected override void Update()
	{
		base.Update();
		if (Player != null && Player.Attack.Active) TryFire();
	}

	public override void TryFire()
	{
		if (Time.time < m_NextAllowedFireTime) return;
		if (Player == null) return;
		if (Player.SetWeapon.Active) return;
		if (m_FPSWeapon != null && !m_FPSWeapon.Wielded) return;
		// Here, ammo is checked against AmmoUse, and Fire spends it through
		// CurrentWeaponAmmoCount. UFPS's shooter instead dry-fires when the player's DepleteAmmo
		// attempt fails.
		if (Player.CurrentWeaponAmmoCount.Get() <= 0 || Player.CurrentWeaponAmmoCount.Get() < AmmoUse)
		{
			DryFire();
			return;
		}
		Player.SuccessFire.Start(0.0f);
		if (betweenShots != null) Invoke("playBetweenSound", delayBetweenShots);
		Player.SuccessFire.Stop(0.0f);
		Fire();
	}

	public virtual void DryFire()
	{
		m_LastFireTime = Time.time;
		if (m_FPSWeapon != null) m_FPSWeapon.AddForce2(MotionPositionRecoil * MotionDryFireRecoil, MotionRotationRecoil * MotionDryFireRecoil);
		if (Audio != null && SoundDryFire != null)
		{
			Audio.pitch = Time.timeScale;
			Audio.PlayOneShot(SoundDryFire);
		}
		DisableFiring(1000000);
	}

	protected override void Fire()
	{
		if (Player != null) Player.CurrentWeaponAmmoCount.Set(Player.CurrentWeaponAmmoCount.Get() - AmmoUse);
		m_LastFireTime = Time.time;
		lastFireRate = ProjectileFiringRate;
		if (AnimationFire != null && m_FPSWeapon != null && m_FPSWeapon.WeaponModel != null)
		{
			Animation anim = m_FPSWeapon.WeaponModel.GetComponent<Animation>();
			if (anim != null) { anim[AnimationFire.name].time = 0.0f; anim.Sample(); anim.Play(AnimationFire.name); }
		}
		if (MotionRecoilDelay == 0.0f) ApplyRecoil(); else vp_Timer.In(MotionRecoilDelay, ApplyRecoil);
		base.Fire();
	}

	protected virtual void ApplyRecoil()
	{
		if (m_FPSWeapon == null) return;
		m_FPSWeapon.ResetSprings(MotionPositionReset, MotionRotationReset, MotionPositionPause, MotionRotationPause);
		if (MotionRotationRecoil.z == 0.0f) m_FPSWeapon.AddForce2(MotionPositionRecoil, MotionRotationRecoil);
		else
			m_FPSWeapon.AddForce2(MotionPositionRecoil, Vector3.Scale(MotionRotationRecoil, Vector3.one + Vector3.back)
				+ (Random.value < 0.5f ? Vector3.forward : Vector3.back) * Random.Range(MotionRotationRecoil.z * MotionRotationRecoilDeadZone, MotionRotationRecoil.z));
	}

	protected virtual void OnStop_Attack()
	{
		if (ProjectileFiringRate == 0.0f) EnableFiring();
		else DisableFiring(ProjectileTapFiringRate - (Time.time - m_LastFireTime));
	}

	protected virtual bool OnAttempt_RefillCurrentWeapon() { EnableFiring(); return false; }

	protected virtual void OnStart_Reload() { DisableFiring(100000); }
	protected virtual void OnStop_Reload() { EnableFiring(); }

	private void playBetweenSound()
	{
		if (betweenShots == null || Audio == null) return;
		Audio.PlayOneShot(betweenShots, betweenShotsVolume);
	}

	// the game's own
	public int getAmmo() { return Player != null ? Player.CurrentWeaponAmmoCount.Get() : 0; }
	public float getNextAllowedFireTime() { return m_NextAllowedFireTime; }
}
