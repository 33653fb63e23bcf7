using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Charged orb for the railgun secondary fire: grows while Secondary is held, then flies and
/// explodes on hit, and absorbs damage through its own health.
/// </summary>
public  class Railgunsecondary : ReliableBullet , IHandlesHealth
{
	public GameObject explode;
	public GameObject explodeSmall;
	public AudioClip loop;
	public AudioClip fire;
	public AudioMixerGroup gun;
	public GameObject FailEffect;
	float baseDamage; // the damage multiplyer
	bool released = false;  // has the player released the fire button
	bool firePlayed = false; // has the release sound been played
	int defaultLayer;
	float growtime = 1.5f;

	bool dead = false;
	Light m_light;
	HealthHandler myhealth;
	Dictionary<Renderer, Color> m_initialRendererColors = new Dictionary<Renderer, Color>();

	float m_initialLightIntensity;
	Color m_initialLightColor;
	protected override void Awake()
	{
		defaultLayer = gameObject.layer;
		// we don't want the initial bullet to hit the player, so set it to the default layer
		base.Awake();
		// reset the layer
		gameObject.layer = defaultLayer;
		//initalize the base damage
		baseDamage = Damage;
	}

	// the charge bullet is instaniated when the fire button is held down
	protected override void Start()
	{
		if(m_light == null)
		{
			// Starting colours are stored once, so a reused object is reset to them instead of
			// keeping the charged tint.
			if(m_light==null) m_light= GetComponentInChildren<Light>();
			m_initialLightIntensity = m_light.intensity;
			m_initialLightColor = m_light.color;

			foreach( Renderer r in GetComponentsInChildren<Renderer>() )
			{
				m_initialRendererColors[r] = r.material.GetColor( "_TintColor" );
			}
		}
		else
		{
			m_light.intensity = m_initialLightIntensity;
			m_light.color= m_initialLightColor;
			foreach( KeyValuePair<Renderer, Color> pair in m_initialRendererColors )
			{
				pair.Key.material.SetColor( "_TintColor", pair.Value );
			}

		}

		currentT = 0;
		shouldLerp = true;

		Damage = baseDamage;
		dead = false;
		released = false;
		firePlayed = false;
		// Growth counts down from 1.5 seconds: above 0.9 it brightens, below 0.9 it takes the
		// charged tint, at 0 it is released.
		growtime = 1.5f;

		myhealth= gameObject.GetComponent<HealthHandler>();
		myhealth.declareInterest(this,0);

		// With 1 health, any damage that gets through handleDamage sets off Die.
		myhealth.health = 1;
		
		StrafeLayerMask = Strafe_Utils.AllLayersExcept(ignoreCollisionsOnTheseLayers);

		pickRandomImpact();

		this.m_Initialized = true;

		if( !m_Audio.isPlaying) 
		{
			m_Audio.outputAudioMixerGroup = gun;
			m_Audio.Play(); 
		}

	}
	void Die()
	{
		Instantiate(explode, transform.position, transform.rotation);

		Exploder e = GetComponent<Exploder>();
		// Death explosion deals 40 times the base damage with a fixed 6 unit radius.
		e.MaxDamage *= 40;
		e.MinDamage *= 40;
		e.ExplosionMinForceRadius = 6.0f;
		e.ExplosionMaxForceRadius = 6.0f;
		e.ExplosionMinDamageRadius = 6.0f;
		e.ExplosionMaxDamageRadius = 6.0f;
		e.Explode();
		
		

		dead = true;
	}
	protected override void FixedUpdate()
	{
		//when growing, increase light intensity
		
		if (growtime > .9f)
		{
			m_light.intensity += .22f ;
		}
		//when shrinking, switch to the charged tint
		if(growtime < .9f)
		{
			m_light.color = new Color(.203921568628f, .635294117647f, 1, 1);
			Renderer[] renderers = GetComponentsInChildren<Renderer>();
		
			foreach (Renderer r in renderers)
			{
				r.material.SetColor("_TintColor", new Color(.5f, .5f, .5f, .75f));
			}
		}
		

		if (myhealth.health <= 0 && !dead)
			Die();


		if (dead)
		{

			m_Audio.Stop();
			TryDestroy();
			return; ;
		}
		growtime -= Time.fixedDeltaTime;


		// Damage rises 20 per second of charging; after the full 1.5 seconds it is base plus 30.
		if (!released)
			Damage += Time.fixedDeltaTime * 20f;

		//if the player lets go of this... explode at the center
		if (!Input.GetButton("Secondary") && growtime <= 1.3f)
		{
			released = true;
			
			//initial growth is allowed to cancel the weapon out
			if(growtime > .9)
			{
				if (FailEffect != null)
				{
					GameObject go = (GameObject)Instantiate(FailEffect, transform.position,
						Quaternion.LookRotation(StrafeMan_Controller.playerComponent.CameraForward));
				}
				m_Audio.Stop();
				TryDestroy();
			}
			growtime = 0;
		}

	if (growtime <= 0 || released)
		{
			released = true;
			growtime = 0;
			base.FixedUpdate();
			return;
		}


		//grow if not shooting
		transform.localScale = transform.localScale * 1.04f;

	}

	protected override void LateUpdate()
	{
		if (released && fire != null && !firePlayed)
		{




			AudioSource aud = Strafe_Utils.PlayAudioAt(fire, transform.position, .5f);
			aud.outputAudioMixerGroup = gun;
			// Setting the flag makes the release sound play only once.
			firePlayed = true;
		}

		if (growtime > 0 || !released)
		{
			DoHit();
		}
		base.LateUpdate();

		//if shooting, move forward

		if (!released)
		{
			// While charging the orb is pushed 0.4 units along the camera's forward direction
			// every frame.
			transform.position = transform.position + (StrafeMan_Controller.playerComponent.CameraForward * .4f);
		}
	}

	public override void HasHit(Ray ray, RaycastHit hitInfo)
	{
		// make the damage based on volume
		float damageMultiplyer = Mathf.Lerp(.4F, 3f, transform.localScale.x / 1.8f);
		Debug.Log(damageMultiplyer);
		//increment hits
		if (gameObject.layer == LayerNumber.EnemiesFlying)
		{
			vp_Value<int> hitCounter = StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel;
			hitCounter.Set(hitCounter.Get() + 1);
		}

		GameObject go =
			(GameObject)Instantiate(explodeSmall, transform.position, transform.rotation);
		EllipsoidParticleEmitter emitter = go.GetComponent<EllipsoidParticleEmitter>();

		emitter.minSize *= damageMultiplyer / 2.0f;
		emitter.maxSize *= damageMultiplyer / 2.0f;

			Exploder e = GetComponent<Exploder>();
			
			e.ExplosionMinForceRadius = damageMultiplyer;
			e.ExplosionMaxForceRadius = damageMultiplyer;
			e.ExplosionMinDamageRadius = damageMultiplyer;
			e.ExplosionMaxDamageRadius = damageMultiplyer;
			e.MaxDamage *= Damage;
			e.MinDamage *= Damage;
			e.Explode();

		base.HasHit(ray, hitInfo);
		//kill sound
		m_Audio.Stop();
		//kill bullet!
		TryDestroy();



	}

	public void handleDamage(ref HealthHandler.DamageInfo info)
	{
		// The railgun's own beam does not set the orb off.
		if (info.Source == "RailgunShot")
		{
			return;
		}

		// Plasma hits make a 3 unit explosion but do not kill the orb.
		if (info.Source == "Plasma")
		{
			Instantiate(explodeSmall, transform.position, transform.rotation);

			Exploder e = GetComponent<Exploder>();
			e.ExplosionMinForceRadius = 3.0f;
			e.ExplosionMaxForceRadius = 3.0f;
			e.ExplosionMinDamageRadius = 3.0f;
			e.ExplosionMaxDamageRadius = 3.0f;
			var maxDamage = e.MaxDamage;
			var minDamage = e.MinDamage;
			e.MaxDamage *= Damage;
			e.MinDamage *= Damage;
			e.Explode();
			e.MaxDamage = maxDamage;
			e.MinDamage = minDamage;
		}



		// Every damage is zeroed, so only Die or HasHit end the orb.
		info.Damage = 0;
	}
}
