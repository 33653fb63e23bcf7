// Stand-in for vp_Shooter (UFPS): fires projectiles from its prefab at a fire rate, with muzzle flash, shell ejection and fire sound; plus the game's secondary fire.
using UnityEngine;

public class vp_Shooter : vp_Component
{
	public delegate void EnabledDisabledCallback(vp_Shooter shooter, bool enabled);
	// the game's own: told when the shooter is enabled or disabled
	public EnabledDisabledCallback EnabledDisabledCallbacks;

	protected CharacterController m_CharacterController;
	protected Transform m_OperatorTransform;

	public GameObject ProjectilePrefab;
	public float ProjectileScale = 1.0f;
	public float ProjectileFiringRate = 0.3f;
	public float ProjectileSpawnDelay = 0.0f;
	public int ProjectileCount = 1;
	public float ProjectileSpread = 0.0f;
	public Transform ProjectileSpawnPoint;

	protected float m_NextAllowedFireTime = 0.0f;
	public float NextAllowedFireTime { get { return m_NextAllowedFireTime; } set { m_NextAllowedFireTime = value; } }

	public GameObject MuzzleFlashPrefab;
	public Vector3 MuzzleFlashPosition = Vector3.zero;
	public Vector3 MuzzleFlashScale = Vector3.one;
	public float MuzzleFlashFadeSpeed = 0.075f;
	public float MuzzleFlashDelay = 0.0f;
	protected GameObject m_MuzzleFlash;
	public GameObject MuzzleFlash { get { return m_MuzzleFlash; } }

	public GameObject ShellPrefab;
	public float ShellScale = 1.0f;
	public Vector3 ShellEjectDirection = new Vector3(1, 1, 1);
	public Vector3 ShellEjectPosition = new Vector3(1, 0, 1);
	public float ShellEjectVelocity = 0.2f;
	public float ShellEjectDelay = 0.0f;
	public float ShellEjectSpin = 0.0f;

	public AudioClip SoundFire;
	public float SoundFireDelay = 0.0f;
	public Vector2 SoundFirePitch = new Vector2(1.0f, 1.0f);

	protected override void Awake()
	{
		base.Awake();
		m_OperatorTransform = Transform;
		m_CharacterController = Root.GetComponentInChildren<CharacterController>();
		m_NextAllowedFireTime = Time.time;
		ProjectileSpawnDelay = Mathf.Min(ProjectileSpawnDelay, ProjectileFiringRate - 0.1f);
	}

	protected override void Start()
	{
		base.Start();
		if (MuzzleFlashPrefab != null && m_MuzzleFlash == null)
		{
			m_MuzzleFlash = Instantiate(MuzzleFlashPrefab, m_OperatorTransform.position, m_OperatorTransform.rotation);
			m_MuzzleFlash.name = transform.name + "MuzzleFlash";
			m_MuzzleFlash.transform.parent = m_OperatorTransform;
		}
		Refresh();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		if (EnabledDisabledCallbacks != null) EnabledDisabledCallbacks(this, true);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		if (EnabledDisabledCallbacks != null) EnabledDisabledCallbacks(this, false);
	}

	public virtual void TryFire()
	{
		if (Time.time < m_NextAllowedFireTime) return;
		Fire();
	}

	// the game's own secondary fire
	public virtual void TryFireSecondary()
	{
		if (Time.time < m_NextAllowedFireTime) return;
		FireSecondary();
	}

	protected virtual void Fire()
	{
		m_NextAllowedFireTime = Time.time + ProjectileFiringRate;
		FireEffects();
	}

	protected virtual void FireSecondary()
	{
		m_NextAllowedFireTime = Time.time + ProjectileFiringRate;
		FireEffects();
	}

	void FireEffects()
	{
		if (SoundFireDelay == 0.0f) PlayFireSound(); else vp_Timer.In(SoundFireDelay, PlayFireSound);
		if (ProjectileSpawnDelay == 0.0f) SpawnProjectiles(); else vp_Timer.In(ProjectileSpawnDelay, SpawnProjectiles);
		if (ShellEjectDelay == 0.0f) EjectShell(); else vp_Timer.In(ShellEjectDelay, EjectShell);
		if (MuzzleFlashDelay == 0.0f) ShowMuzzleFlash(); else vp_Timer.In(MuzzleFlashDelay, ShowMuzzleFlash);
	}

	protected virtual void PlayFireSound()
	{
		if (Audio == null || SoundFire == null) return;
		Audio.pitch = Random.Range(SoundFirePitch.x, SoundFirePitch.y) * Time.timeScale;
		Audio.clip = SoundFire;
		Audio.Play();
	}

	protected virtual void SpawnProjectiles()
	{
		if (ProjectilePrefab == null || m_OperatorTransform == null) return;
		Transform from = ProjectileSpawnPoint != null ? ProjectileSpawnPoint : m_OperatorTransform;
		for (int v = 0; v < ProjectileCount; v++)
		{
			GameObject p = (GameObject)vp_Utility.Instantiate(ProjectilePrefab, from.position, from.rotation);
			if (p == null) continue;
			p.transform.localScale = new Vector3(ProjectileScale, ProjectileScale, ProjectileScale);
			p.transform.Rotate(0, 0, Random.Range(0, 360));
			p.transform.Rotate(0, Random.Range(-ProjectileSpread, ProjectileSpread), 0);
		}
	}

	public virtual void ShowMuzzleFlash()
	{
		if (m_MuzzleFlash == null) return;
		vp_MuzzleFlash mf = m_MuzzleFlash.GetComponent<vp_MuzzleFlash>();
		if (mf != null) mf.Shoot();
	}

	protected virtual void EjectShell()
	{
		if (ShellPrefab == null || m_OperatorTransform == null) return;
		GameObject s = (GameObject)vp_Utility.Instantiate(ShellPrefab, m_OperatorTransform.position + m_OperatorTransform.TransformDirection(ShellEjectPosition), m_OperatorTransform.rotation);
		if (s == null) return;
		s.transform.localScale = new Vector3(ShellScale, ShellScale, ShellScale);
		Rigidbody rb = s.GetComponent<Rigidbody>();
		if (rb != null)
		{
			rb.AddForce(m_OperatorTransform.TransformDirection(ShellEjectDirection).normalized * ShellEjectVelocity, ForceMode.Impulse);
			if (ShellEjectSpin > 0.0f) rb.AddTorque(Random.insideUnitSphere * ShellEjectSpin, ForceMode.Impulse);
		}
	}

	public virtual void DisableFiring(float seconds = 10000000)
	{
		m_NextAllowedFireTime = Time.time + seconds;
	}

	public virtual void EnableFiring() { m_NextAllowedFireTime = Time.time; }

	public override void Refresh()
	{
		if (m_MuzzleFlash != null)
		{
			m_MuzzleFlash.transform.localPosition = MuzzleFlashPosition;
			m_MuzzleFlash.transform.localScale = MuzzleFlashScale;
			vp_MuzzleFlash mf = m_MuzzleFlash.GetComponent<vp_MuzzleFlash>();
			if (mf != null) mf.SetFadeSpeed(MuzzleFlashFadeSpeed);
		}
	}
}
