/*
 * Runs a growing damage cloud with looping audio. Each frame Update arms a damage tick on a fixed
 * interval and widens the light, trigger collider and particles from the light's starting range
 * toward MaxDamageRadius over LifeTime. While a tick is armed, OnTriggerStay damages every
 * overlapping object that has a HealthHandler and lifts airborne players. Update disarms the tick
 * on the next frame once at least one hit has landed. The loop sound fades out near the end of the
 * lifetime.
 */
using UnityEngine;
using UnityEngine.Audio;
public class CloudController : MonoBehaviour {
	protected Light myLight;
	protected SphereCollider myCollider;
	protected float StartRadius;
	public float LifeTime=3;
	public float Damage;
	protected float currentRadius;
	protected float currentTime;
	protected float tickBuild;
	public float MaxDamageRadius=3;
	public float DamageTickTime=.1f;
	protected bool doDamage;
	protected int damageHits;
	public float force;
	protected ParticleSystem ChaffParticles;
	public float maxUpForce;
	protected bool Fading;
	public AudioClip loopable;
	public AudioClip initExplode;
	public AudioMixerGroup group;
	private AudioSource loopableSource;
	private float Fade = 1.0f;
	private float[] Volume = { 1.0f };
	private float lifetimepercent;
	/// <summary>
	/// The loop AudioSource is created in Start and belongs to this cloud, so it is destroyed here
	/// along with it.
	/// </summary>
	void OnDisable() {
		Destroy(loopableSource);
	}
	void Start () {
		myLight = GetComponent<Light>();
		StartRadius=myLight.range;
		myCollider = GetComponent<SphereCollider>();
		ChaffParticles = GetComponentInChildren<ParticleSystem>();
		// Length of the closing fade, 15% of LifeTime; for example LifeTime 3 gives a 0.45 second
		// fade.
		lifetimepercent = LifeTime * .15f;
		loopableSource = loopable.PlayAudioAt (transform.position, 1.0f, 8, 0, group);
		loopableSource.spatialBlend = 1f;
		AudioSource ExplSound = initExplode.PlayAudioAt (transform.position,1.0f,8,0,group,true);
		ExplSound.spatialBlend = 1f;
	}
	/// <summary>
	/// The disarm check runs before the tick check, so a tick that elapses this frame re-arms
	/// damage at once. An armed tick with no hits stays armed until something is hit.
	/// </summary>
	void Update () {
		if(doDamage){
			if (damageHits > 0) {
				doDamage = false;
				damageHits = 0;
			}
		}
		tickBuild += Time.deltaTime;
		if(tickBuild>DamageTickTime){
			// Subtracting instead of zeroing keeps the leftover time, so ticks stay on the
			// DamageTickTime grid.
			tickBuild-=DamageTickTime;
			doDamage=true;
		}
		currentTime+=Time.deltaTime;
		// Lerp clamps its fraction to 0..1, so the radius stops at MaxDamageRadius after LifeTime.
		// With start range 1, MaxDamageRadius 3 and LifeTime 3, at 1.5 seconds the radius is 2.
		currentRadius=Mathf.Lerp(StartRadius,MaxDamageRadius,currentTime/LifeTime);
		// The fade starts once, at 95% of LifeTime, and Fading keeps it from restarting. Volume is
		// an array, so the coroutine gets a reference to the slot that is read below.
		if (currentTime / LifeTime > .95f && !Fading) {
			StartCoroutine (MusicController.FadeValue(1f,0f,lifetimepercent,Volume));
			Fading=true;
		}
		// Copied every frame so the coroutine's changes to Volume[0] reach the looping sound.
		loopableSource.volume = Volume [0];
		ChaffParticles.transform.localScale=Vector3.one*currentRadius/1.8f;//orignal angent in obj formtation is about 1.8 in size
		myLight.range=currentRadius;
		myCollider.radius=currentRadius;
	}
	/// <summary>
	/// Called once per physics step for each collider inside the trigger. It does nothing between
	/// damage ticks.
	/// </summary>
	public void OnTriggerStay(Collider C){
		if(!doDamage){return;}
		HealthHandler HH;
		HH = HealthHandler.getHandler(C.gameObject);
		if(HH!=null){
			HH.sendDamage(this.gameObject,HH,"Cloud",Damage,false);
			damageHits++;
		}
		StrafeMan_Controller SM; 
		SM = C.gameObject.GetComponent<StrafeMan_Controller>();
		if(SM  != null){
			// Players on the ground or falling faster than 1 are not lifted.
			if(SM.Grounded){return;}
			if(SM.FallSpeed<-1){return;}
			// Adds force per physics step to the fall speed, and only while it is below
			// maxUpForce, so the lift tops out near that value.
			if(SM.getFallSpeed()<maxUpForce){
				SM.setFallSpeed(SM.getFallSpeed()+force*Time.fixedDeltaTime);
			}
			return;
		}
	}
}
