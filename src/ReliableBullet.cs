using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;

/// <summary>
/// Base of the flying bullets. The hit test follows the aim from the camera; the visual starts at the muzzle
/// and is lerped onto the aimed path, so a shot never misses what the crosshair covers.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public abstract class ReliableBullet : MonoBehaviour, IPoolable_STRAFE, IBulletOwner, INetworkedProjectile, IProjectileProperties
{
	public float Range = 100.0f;
	public float Force = 100.0f;
	public float Damage = 1.0f;
	public string DamageMethodName = "Damage";
	public float bulletspeed = 100.0f;
	public float ProjectileSpeed { get { return bulletspeed; } }
	public float BulletDiameter = 0.0f;
	public float AutoAimDiameter = 0.0f;
	public bool shouldLerp = true;
	// 1: impact decals face out along the hit normal; -1: into the surface.
	public float NormalDirection = 1;
	public int[] NoDecalOnTheseLayers = new int[0];
	public int[] ignoreCollisionsOnTheseLayers = new int[] { LayerNumber.Bullets };
	public GameObject ForcedMuzzle;
	public AudioMixerGroup group;

	public GameObject m_ImpactPrefab = null;
	public GameObject[] m_ImpactPrefabs;
	public GameObject m_DustPrefab = null;
	public GameObject m_SparkPrefab = null;
	public GameObject m_DebrisPrefab = null;
	public float m_SparkFactor = 0.5f;
	public List<AudioClip> m_ImpactSounds = new List<AudioClip>();
	public Vector2 SoundImpactPitch = new Vector2(1.0f, 1.5f);

	[HideInInspector] public bool reflected;
	[HideInInspector] public int StrafeLayerMask;
	[HideInInspector] public float StartBulletSpeed;
	[HideInInspector] public float currentT;
	public GameObject owner { get; set; }
	public int WeaponID { get; set; }
	public GameObject NetworkOwner { get; set; }
	public int FiringTime { get; set; }
	// A peer's replay of another player's shot: it only shows, the host applies the hit.
	public bool NetworkedCopy { get; private set; }

	protected AudioSource m_Audio;
	protected bool m_Initialized;
	protected bool _initialShouldLerp;
	protected bool firstDoHit;
	protected Vector3 trueStartLocation;
	protected Vector3 artificialStartLocation;
	protected Vector3 finalDestination;
	protected float totalDistance;

	Transform m_Muzzle;
	bool m_Launched;

	protected bool IsPlayerShot { get { return owner == null || owner == StrafeMan_Controller.playerGameObject; } }

	protected virtual void Awake()
	{
		m_Audio = GetComponent<AudioSource>();
		StartBulletSpeed = bulletspeed;
		_initialShouldLerp = shouldLerp;
		// Bullets live on their own layer, where melee and the power punch look for them to reflect.
		gameObject.layer = LayerNumber.Bullets;
	}

	protected virtual void OnEnable()
	{
	}

	protected virtual void Start()
	{
		StrafeLayerMask = Strafe_Utils.AllLayersExcept(ignoreCollisionsOnTheseLayers);
		if (IsPlayerShot)
			StrafeLayerMask = Strafe_Utils.RemoveLayersFromMask(StrafeLayerMask, LayerNumber.Player);
		pickRandomImpact();
		m_Initialized = true;
		Aim();
	}

	// Finds the muzzle and lays the path along the bullet's heading; a subclass whose Start neither comes here nor
	// lays a path of its own (the railgun's charging orb) is aimed on its first LateUpdate.
	void Aim()
	{
		m_Launched = false;
		m_Muzzle = ForcedMuzzle != null ? ForcedMuzzle.transform : null;
		if (m_Muzzle == null && IsPlayerShot)
		{
			GameObject muzzle = GameObject.Find("muzzle");
			if (muzzle != null)
				m_Muzzle = muzzle.transform;
		}
		trueStartLocation = transform.position;
		artificialStartLocation = m_Muzzle != null ? m_Muzzle.position : trueStartLocation;
		finalDestination = trueStartLocation + transform.forward * Range;
		totalDistance = Vector3.Distance(artificialStartLocation, finalDestination);
		if (shouldLerp)
			transform.position = artificialStartLocation;
	}

	protected virtual void FixedUpdate()
	{
		if (!m_Initialized)
			return;
		if (shouldLerp)
		{
			StandardLerping();
			return;
		}
		Vector3 before = transform.position;
		CustomMovement();
		if (this != null && transform.position != before)
			m_Launched = true;
	}

	protected virtual void LateUpdate()
	{
		if (!m_Initialized)
			return;
		if (totalDistance <= 0f)
			Aim();
		// A bullet that has not flown yet waits at its muzzle (queued, charging or misfired shots).
		// One that its own flight stepped along its path (currentT) has flown.
		if (!m_Launched && currentT > 0f)
			m_Launched = true;
		if (!m_Launched && m_Muzzle != null)
			transform.position = m_Muzzle.position;
		if (!firstDoHit)
		{
			firstDoHit = true;
			if (shouldLerp)
				DoHit();
		}
	}

	// One step along the path from the muzzle to the aimed destination; ends at Range.
	public virtual void StandardLerping()
	{
		if (!m_Launched)
		{
			m_Launched = true;
			artificialStartLocation = transform.position;
			totalDistance = Vector3.Distance(artificialStartLocation, finalDestination);
			if (IsPlayerShot && StrafeMan_Controller.playerComponent != null)
			{
				vp_Value<int> shots = StrafeMan_Controller.playerComponent.myEventHandler.BulletsShotThisLevel;
				shots.Set(shots.Get() + 1);
			}
		}
		if (totalDistance <= 0f)
		{
			TryDestroy();
			return;
		}
		float nextT = currentT + Time.fixedDeltaTime * bulletspeed / totalDistance;
		Vector3 nextPos = Vector3.LerpUnclamped(artificialStartLocation, finalDestination, Mathf.Min(nextT, 1f));
		Vector3 step = nextPos - transform.position;
		float length = step.magnitude;
		if (length > 0f)
		{
			Ray ray = new Ray(transform.position, step / length);
			RaycastHit hitInfo;
			if (Cast(ray, out hitInfo, length))
			{
				HasHit(ray, hitInfo);
				return;
			}
		}
		if (AutoAimDiameter != 0)
		{
			Collider[] near = Physics.OverlapSphere(transform.position, AutoAimDiameter, StrafeLayerMask);
			for (int i = 0; i < near.Length; i++)
			{
				if (owner != null && near[i].transform.root.gameObject == owner)
					continue;
				HealthHandler h = HealthHandler.getHandler(near[i].gameObject);
				if (h != null)
				{
					if (!NetworkedCopy) h.sendDamage(gameObject, h, DamageMethodName, Damage);
					shouldLerp = false;
					playImpact();
					TryDestroy();
					return;
				}
			}
		}
		currentT = nextT;
		transform.position = nextPos;
		if (currentT >= 1f)
		{
			shouldLerp = false;
			TryDestroy();
		}
	}

	// Movement once the bullet no longer follows its path: a plain bullet rests where it hit until its sound ends.
	public virtual void CustomMovement()
	{
	}

	// The stretch from the camera (or the true start) to where the bullet is, which the muzzle offset would skip.
	protected virtual void DoHit()
	{
		Vector3 from = trueStartLocation;
		if (IsPlayerShot && StrafeMan_Controller.playerComponent != null && StrafeMan_Controller.playerComponent.myCamera != null)
			from = StrafeMan_Controller.playerComponent.myCamera.transform.position;
		Vector3 toBullet = transform.position - from;
		float length = toBullet.magnitude;
		if (length < 0.0001f)
			return;
		Ray ray = new Ray(from, toBullet / length);
		RaycastHit hitInfo;
		if (Cast(ray, out hitInfo, length))
			HasHit(ray, hitInfo);
	}

	protected bool Cast(Ray ray, out RaycastHit hitInfo, float length)
	{
		bool hit = BulletDiameter == 0
			? Physics.Raycast(ray, out hitInfo, length, StrafeLayerMask)
			: Physics.SphereCast(ray, BulletDiameter, out hitInfo, length, StrafeLayerMask);
		return hit && (owner == null || hitInfo.transform.root.gameObject != owner);
	}

	public virtual void HasHit(Ray ray, RaycastHit hitInfo)
	{
		shouldLerp = false;
		transform.position = hitInfo.point;
		GameObject hitObject = hitInfo.collider.gameObject;
		if (hitObject.layer == LayerNumber.Enemies || hitObject.layer == LayerNumber.EnemiesFlying)
		{
			if (IsPlayerShot && StrafeMan_Controller.playerComponent != null)
			{
				vp_Value<int> hits = StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel;
				hits.Set(hits.Get() + 1);
			}
			Enemy_Controller enemy = Enemy_Controller.GetEnemyController(hitObject);
			if (enemy != null)
				enemy.bulletHit(hitInfo);
		}
		if (m_ImpactPrefab != null && System.Array.IndexOf(NoDecalOnTheseLayers, hitObject.layer) < 0)
		{
			GameObject impact = vp_Utility.Instantiate(m_ImpactPrefab, hitInfo.point, Quaternion.LookRotation(hitInfo.normal * NormalDirection)) as GameObject;
			impact.transform.Translate(Vector3.forward * 0.01f * NormalDirection);
			impact.transform.parent = hitObject.transform;
		}
		Strafe_Utils.applyAudioAggro(hitInfo.point, 20, 3);
		FracturedChunk chunk = hitInfo.collider.GetComponent<FracturedChunk>();
		if (chunk != null)
			chunk.DetachFromObject(true);
		HealthHandler h = HealthHandler.getHandler(hitObject);
		if (h != null)
			if (!NetworkedCopy) h.sendDamage(gameObject, h, DamageMethodName, Damage);
		if (hitInfo.collider.attachedRigidbody != null)
			hitInfo.collider.attachedRigidbody.AddForceAtPosition(transform.forward * Force, hitInfo.point);
		Enemy_Controller.AttemptAddForce(transform.forward * Force, hitInfo.point, hitInfo.transform, hitInfo.collider);
		playImpact();
		TryDestroy();
	}

	// Sends the bullet back along a new heading (melee and power punch); it is the player's now.
	public void Reflect(Vector3 direction, float speedModifier)
	{
		if (direction == Vector3.zero)
			return;
		reflected = true;
		owner = StrafeMan_Controller.playerGameObject;
		StrafeLayerMask = Strafe_Utils.RemoveLayersFromMask(Strafe_Utils.AddLayersToMask(StrafeLayerMask, LayerNumber.Enemies, LayerNumber.EnemiesFlying), LayerNumber.Player);
		transform.rotation = Quaternion.LookRotation(direction);
		bulletspeed *= speedModifier;
		trueStartLocation = artificialStartLocation = transform.position;
		finalDestination = trueStartLocation + direction.normalized * Range;
		totalDistance = Range;
		currentT = 0;
		m_Launched = true;
		shouldLerp = true;
	}

	protected void pickRandomImpact()
	{
		if (m_ImpactPrefabs != null && m_ImpactPrefabs.Length > 0)
			m_ImpactPrefab = m_ImpactPrefabs[Random.Range(0, m_ImpactPrefabs.Length)];
	}

	protected virtual void playImpact()
	{
		if (m_DustPrefab != null)
			vp_Utility.Instantiate(m_DustPrefab, transform.position, transform.rotation);
		if (m_SparkPrefab != null && Random.value < m_SparkFactor)
			vp_Utility.Instantiate(m_SparkPrefab, transform.position, transform.rotation);
		if (m_DebrisPrefab != null)
			vp_Utility.Instantiate(m_DebrisPrefab, transform.position, transform.rotation);
		if (m_Audio != null && m_ImpactSounds.Count > 0)
		{
			m_Audio.outputAudioMixerGroup = group;
			m_Audio.pitch = Random.Range(SoundImpactPitch.x, SoundImpactPitch.y) * Time.timeScale;
			m_Audio.clip = m_ImpactSounds[Random.Range(0, m_ImpactSounds.Count)];
			m_Audio.Stop();
			m_Audio.Play();
		}
	}

	// Goes back to its pool (or away) once its impact sound has ended.
	protected void TryDestroy()
	{
		if (this == null || !gameObject.activeSelf)
			return;
		if (m_Audio != null && m_Audio.isPlaying)
		{
			vp_Timer.In(1.0f, TryDestroy);
			return;
		}
		if (gameObject.name.Contains("(Clone)"))
			Strafe_Pooling.Return(gameObject);
		else
			vp_Utility.Destroy(gameObject);
	}

	public virtual void ResetBullet()
	{
		currentT = 0;
		shouldLerp = _initialShouldLerp;
		firstDoHit = false;
		bulletspeed = StartBulletSpeed;
		reflected = false;
		m_Launched = false;
		totalDistance = 0;
	}

	public virtual void ReBirth()
	{
		ResetBullet();
		Start();
	}

	public void EnableNetworked() { NetworkedCopy = true; }
	public string ProjectileDamageName() { return DamageMethodName; }
	public float ProjectileDamage() { return Damage; }

	public virtual void releaseToPool()
	{
		m_Initialized = false;
		owner = null;
		NetworkedCopy = false;
		if (m_Audio != null)
			m_Audio.Stop();
	}
}
