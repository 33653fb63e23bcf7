/*
 * Instant rail shot that counts one bullet shot on Start, and on Start and every later enable
 * sphere-casts forward once. A hit is damaged and pushed, a beam is drawn from the muzzle to the
 * hit point, and the object moves onto the surface to spawn decal, dust, spark, debris and impact
 * sound there; a miss destroys the object at once. Each FixedUpdate fades the beam's tint alpha,
 * and the object is destroyed five seconds after the latest hit. Without a Renderer, a one-second
 * timer also polls until impact audio stops and then destroys it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class RailgunShot : MonoBehaviour
{
	public Boolean IgnoreLocalPlayer = true;
	public float Range = 100.0f;
	public float Force = 100.0f;
	public float Damage = 1.0f;
	public String DamageMethodName = "Damage";
	public GameObject muzzlePosition;

	public GameObject m_ImpactPrefab = null;
	public GameObject m_DustPrefab = null;
	public GameObject m_SparkPrefab = null;
	public GameObject m_DebrisPrefab = null;
	public float m_SparkFactor = 0.5f;
	public List<AudioClip> m_ImpactSounds = new List<AudioClip>(); // OPTIONAL, includes a random pitch range
	public Vector2 SoundImpactPitch = new Vector2(1.0f, 1.5f);
	protected AudioSource m_Audio = null;
	public int[] NoDecalOnTheseLayers;

	protected Transform m_Transform = null;
	protected Renderer m_Renderer = null;
	
	/// <summary>
	/// Set in Start so OnEnable repeats the hit only for re-enabled objects, never before Start has
	/// run.
	/// </summary>
	protected bool m_Initialized = false;

	public GameObject leftPortal;
	protected float sTime;
	private void Awake()
	{
		this.m_Transform = base.transform;
		this.m_Renderer = base.GetComponent<Renderer>();

		m_Audio = GetComponent<AudioSource>();

	}

	protected virtual void Start()
	{

		//increment bullets
		vp_Value<int> bulletsShotCounter = StrafeMan_Controller.playerComponent.myEventHandler.BulletsShotThisLevel;
		// Counted once per Start; hits repeated from OnEnable add nothing here.
		bulletsShotCounter.Set(bulletsShotCounter.Get() + 1);

		lR = gameObject.GetComponent<LineRenderer>();
	
	


		this.m_Initialized = true;
		this.DoHit();
		sTime = Time.time;
	}

	void OnEnable()
	{

		if (!this.m_Initialized)
			return;

		this.DoHit();
		sTime = Time.time;
		
	}
	protected LineRenderer lR;
	void FixedUpdate()
	{
		// Alpha drops by 0.03 per physics step, so from 1 the beam is gone after about 34 steps.
		Color c = lR.material.GetColor("_TintColor");

		//fade out the beam
		if (c.a > 0)
		{
			c.a -= .03f;

			lR.material.SetColor("_TintColor", c);

		}
		float time = Time.time;
		// sTime is reset by each hit, so the five-second limit runs from the latest one.
		if (time - sTime > 5f)
			Destroy(gameObject);
	}


	protected virtual void DoHit()
	{
		Ray ray = new Ray(this.m_Transform.position, base.transform.forward);
		RaycastHit hitInfo;
		// The cast skips the enemy, player, bullet and debris bouncer layers; flying enemies stay
		// hittable and are handled below.
		int strafelayermask =
				Strafe_Utils.AllLayersExcept(new int[] { LayerNumber.Enemies,LayerNumber.Player,LayerNumber.Bullets,LayerNumber.DebrisBouncer });
		if (Physics.SphereCast(ray,.07f, out hitInfo, Range, strafelayermask))
		{
			HealthHandler health = HealthHandler.getHandler(hitInfo.collider.gameObject);
			if (health != null)
			{
				health.sendDamage(gameObject, health, "RailgunShot", (int)Damage, false);
			}
			// Only flying-enemy hits count toward HitsThisLevel and send entry and exit hits to
			// the enemy controller.
			if (hitInfo.collider.gameObject.layer == LayerNumber.EnemiesFlying)
			{
				//increment hits
				vp_Value<int> hitCounter = StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel;
				hitCounter.Set(hitCounter.Get() + 1);

				Enemy_Controller c = Enemy_Controller.GetEnemyController(hitInfo.collider.gameObject);
				if (c != null)
				{
					hitInfo.normal = -transform.forward;
					c.railgunHit(hitInfo);
					RaycastHit exiHitinfo= new RaycastHit();
					//Check for exit point
					hitInfo.collider.Raycast(new Ray(hitInfo.point + (transform.forward * 2f), -transform.forward), out exiHitinfo, 2f);
					exiHitinfo.normal = transform.forward;
					c.railgunHit(exiHitinfo);
				}
			}
			if (hitInfo.collider.transform.root.GetComponent<FracturedObject>() != null && hitInfo.collider.GetComponent<FracturedChunk>() != null)
			{
				hitInfo.collider.GetComponent<FracturedChunk>().DetachFromObject(true);
			}

            LineRenderer lR = gameObject.GetComponent<LineRenderer>();
			lR.useWorldSpace = true;
            // The beam start comes from the first scene object named muzzle, overwriting the
            // inspector value.
            muzzlePosition = GameObject.Find("muzzle");
			lR.SetPosition(0, muzzlePosition.transform.position);
			lR.SetPosition(1, hitInfo.point);

			Strafe_Utils.applyAudioAggro(hitInfo.point, 20f, 3f);

			Vector3 initialScale = this.m_Transform.localScale;
			// The shot moves to the hit point facing into the surface and backs off 0.02 units, so
			// the effects spawned below sit just in front of it.
			this.m_Transform.position = hitInfo.point;
			this.m_Transform.rotation = Quaternion.LookRotation(-hitInfo.normal);
			this.m_Transform.Translate(Vector3.forward * -0.02f);
			Rigidbody hitRigidbody = hitInfo.collider.attachedRigidbody;
			if (hitRigidbody != null && !hitRigidbody.isKinematic)
			{
				// Dividing by both time scales raises the push when time is slowed: force 100 at
				// timeScale 0.5 and an adjusted scale of 1 becomes 200.
				hitRigidbody.AddForceAtPosition(ray.direction * this.Force / Time.timeScale / vp_TimeUtility.AdjustedTimeScale, hitInfo.point);
			}
			Enemy_Controller.AttemptAddForce(ray.direction * this.Force, hitInfo.point, hitInfo.collider.transform,hitInfo.collider);

			List<int> nodecal = new List<int>(NoDecalOnTheseLayers);

			// No decal on layers listed in NoDecalOnTheseLayers or on secondary rail projectiles;
			// the decal is parented to the hit transform so it moves with it.
			if (this.m_ImpactPrefab != null && !nodecal.Contains(hitInfo.collider.gameObject.layer) && 
				hitInfo.collider.gameObject.GetComponent<Railgunsecondary>() == null)
			{
				GameObject decal = vp_Utility.Instantiate(this.m_ImpactPrefab, this.m_Transform.position, this.m_Transform.rotation) as GameObject;
				decal.transform.parent = hitInfo.transform;

			}
			if (this.m_DustPrefab != null)
			{
				vp_Utility.Instantiate(this.m_DustPrefab, this.m_Transform.position, this.m_Transform.rotation);
			}
			// Sparks appear on about m_SparkFactor of hits, half of them by default.
			if (this.m_SparkPrefab != null && UnityEngine.Random.value < this.m_SparkFactor)
			{
				vp_Utility.Instantiate(this.m_SparkPrefab, this.m_Transform.position, this.m_Transform.rotation);
			}
			if (this.m_DebrisPrefab != null)
			{
				vp_Utility.Instantiate(this.m_DebrisPrefab, this.m_Transform.position, this.m_Transform.rotation);
			}
			if (this.m_ImpactSounds.Count > 0)
			{
				this.m_Audio.pitch = UnityEngine.Random.Range(this.SoundImpactPitch.x, this.SoundImpactPitch.y) * Time.timeScale;
				this.m_Audio.clip = this.m_ImpactSounds[UnityEngine.Random.Range(0, this.m_ImpactSounds.Count)];
				this.m_Audio.Stop();
				this.m_Audio.Play();
			}
			// Besides the HealthHandler call above, any component up the hit hierarchy with a
			// method named DamageMethodName also receives Damage.
			hitInfo.collider.SendMessageUpwards(this.DamageMethodName, this.Damage, SendMessageOptions.DontRequireReceiver);

			if (this.m_Renderer != null)
				return;
			vp_Timer.In(1.0f, new vp_Timer.Callback(this.TryDestroy));
			return;
		}
		else
		{
			vp_Utility.Destroy(base.gameObject);
			return;
		}

	}
	protected void TryDestroy()
	{
		// Unity's overloaded null check is true after this component is destroyed, which stops a
		// pending timer callback from touching it.
		if (this == null)
			return;

		if (!this.m_Audio.isPlaying)
		{
			vp_Utility.Destroy(base.gameObject);
			return;
		}
		vp_Timer.In(1.0f, new vp_Timer.Callback(this.TryDestroy));
	}

}
