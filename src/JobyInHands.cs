/*
 * Drives the joby carried as a weapon, covering its hand animation, sounds, petting, throwing and
 * explosion, all keyed to the player's jobyHits. At 3 or more hits it is calm and can be petted;
 * below 3 it cries or is startled and is thrown in a hurt state. OnEnable resets per-draw state
 * and registers with the player's health handler and the event handler. Update acts only while
 * StrafeJoby is the current weapon. handleDamage absorbs hits and explodes the joby at zero.
 * Throwing, exploding and the boss hand-over all set allowSwitching before removing the item,
 * since CanStart_SetWeapon blocks weapon changes until then.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;

public class JobyInHands : MonoBehaviour, IHandlesHealth {
	public GameObject joby;
	public GameObject jobyExplosion;
	public GameObject jobyAcid;
	public GameObject[] jobyGibs;
	float delayTimer;
	bool thrown;
	Animator anim;
	bool initialized;
	bool petting;
	float petTimer;
	bool inPain;
	bool selfInit;
	string[] petStrings = {"Pet","Pet2"};
	[HideInInspector]
	public List<GameObject> jobyMeshes;
	[HideInInspector]
	public bool allowSwitching;
	bool exploding;
	public AudioSource MyAudioSource;
	public AudioClip[] Petting;
	public AudioClip Crying;
	public AudioClip Startled;
	public AudioClip GotHit;
	float calmTimer;
	HealthHandler hh;

	private void OnEnable()
	{
		// Random countdown of 20 to 35 seconds until the next CalmExtra animation.
		calmTimer = Random.Range(20f,35f);
		thrown = false;
		exploding = false;
		allowSwitching = false;
		selfInit = false;
		// Re-shows meshes hidden by an earlier throw or explosion when the joby is drawn again.
		for(int i = 0; i < jobyMeshes.Count; i++){
			jobyMeshes[i].SetActive(true);
		}
		// Cached so OnDisable only revokes the interest when a handler was present at enable time.
		hh = StrafeMan_Controller.playerComponent.hh;
		if (hh != null)
		{
			StrafeMan_Controller.playerComponent.hh.declareInterest(this,-1000);
		}
		// Registration binds CanStart_SetWeapon to the handler, which is how weapon switching gets
		// blocked.
		GetComponentInParent<vp_EventHandler>().Register(this);
	}

	private void OnDisable()
	{
		if (hh != null)
		{
			StrafeMan_Controller.playerComponent.hh.revokeInterest(this);
		}
		GetComponentInParent<vp_EventHandler>().Unregister(this);
	}

	void Update(){
		if(StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeaponName.Get() == "StrafeJoby")
		{
			if(!initialized){
				// Runs once per component: skinned mesh renderers at indices 1 and 2, inactive
				// ones included, become the meshes hidden on throw or explosion.
				anim = GetComponentInChildren<Animator>();
				var smr = GetComponentsInChildren<SkinnedMeshRenderer>(true).ToList();
				jobyMeshes.Add(smr[1].gameObject);
				jobyMeshes.Add(smr[2].gameObject);
				smr.Clear();
				initialized = true;
			}
			
			// selfInit is cleared in OnEnable, so each draw syncs the Animator's Health to the
			// current jobyHits and fires Reset once.
			if(!selfInit){
				anim.SetInteger("Health", StrafeMan_Controller.playerComponent.jobyHits);
				anim.SetTrigger("Reset");
				selfInit = true;
			}
			
			if(selfInit && initialized && !exploding){
				if(!petting){
					// Petting needs more than 2 hits left. The 4.967 second petTimer locks out
					// throwing, cries and calm animations until it expires.
					if(StrafeMan_Controller.playerComponent.jobyHits > 2 && Input.GetButtonDown("Shoot")){
						petting = true;
						anim.SetTrigger(petStrings[Random.Range(0,petStrings.Length)]);
						if(Petting != null && Petting.Length > 0){
							MyAudioSource.Stop();
							MyAudioSource.clip = Petting[Random.Range(0,Petting.Length)];
							MyAudioSource.loop = false;
							MyAudioSource.Play();
						}
						petTimer = 4.967f;
					}
					else{
						// While hurt and silent, loops Startled at 2 hits or Crying at 1. If the
						// matching clip is null, whatever clip was already assigned is replayed.
						if(StrafeMan_Controller.playerComponent.jobyHits < 3){
							if(!MyAudioSource.isPlaying){
								if(StrafeMan_Controller.playerComponent.jobyHits == 2)
								{
									if(Startled != null)
									{
										MyAudioSource.clip = Startled;
									}
								}
								else if(StrafeMan_Controller.playerComponent.jobyHits == 1)
								{
									if(Crying != null)
										{
											MyAudioSource.clip = Crying;
										}
								}
								MyAudioSource.loop = true;
								if(MyAudioSource.clip != null)
								{
									MyAudioSource.Play();
								}
							}
						}
						
						if(!thrown){
							if(Input.GetButtonDown("Secondary")){
								// The throw is refused when anything lies within 3 units along the
								// camera's forward direction.
								if(!Physics.Linecast(StrafeMan_Controller.playerComponent.myCamera.transform.position, StrafeMan_Controller.playerComponent.myCamera.transform.position + 3f * StrafeMan_Controller.playerComponent.myCamera.transform.forward)){
									// A 0.4 second delay lets the throw animation play before the
									// real joby is spawned.
									delayTimer = 0.4f;
									thrown = true;
									if(StrafeMan_Controller.playerComponent.jobyHits < 3){
										anim.SetTrigger("ThrowPain");
									}
									else{
										anim.SetTrigger("ThrowRegular");
									}
									
								}
							}
						}
						
						if(delayTimer > 0){
							delayTimer -= Time.deltaTime;
							if(delayTimer <= 0){
								MyAudioSource.Stop();
								for(int i = 0; i < jobyMeshes.Count; i++){
									jobyMeshes[i].SetActive(false);
								}
								// Spawned 2.5 units ahead and 1.3 up. It is turned to face the
								// player, then flattened to yaw only so it stands upright.
								GameObject jobyReal = Instantiate (joby, StrafeMan_Controller.playerComponent.transform.position + 2.5f * StrafeMan_Controller.playerComponent.myCamera.transform.forward + (1.3f * Vector3.up), Quaternion.identity) as GameObject;
								jobyReal.transform.LookAt(StrafeMan_Controller.playerComponent.transform.position + 1.3f * Vector3.up);
								jobyReal.transform.rotation = Quaternion.Euler(0 , jobyReal.transform.rotation.eulerAngles.y ,0);
								HealthHandler hh = jobyReal.GetComponent<HealthHandler>();
								Enemy_Controller ec = jobyReal.GetComponent<Enemy_Controller>();
								// A negative multiple of its own forward pushes it away from the
								// player it faces.
								ec.AddForce(jobyReal.transform.forward * -0.16f);
								// Health scales with the hits left. For example, 2 hits gives 2/3
								// of MaxHealth and 1 gives 1/3.
								hh.health = ((StrafeMan_Controller.playerComponent.jobyHits) / 3f) * hh.MaxHealth;
								if(StrafeMan_Controller.playerComponent.jobyHits < 3){
									Animator jobyAnim = jobyReal.GetComponent<Animator>();
									jobyAnim.SetBool("Hurt Walk", true);
									jobyAnim.SetBool("Run", false);
									// Hurt Walk Type is 1 at 2 hits and 2 at 1 hit. Damage Accum
									// below ends at 5 for 2 hits and is overwritten to 10 for 1.
									jobyAnim.SetInteger("Hurt Walk Type", 3 - StrafeMan_Controller.playerComponent.jobyHits);
									BehaviorTree tree = jobyReal.GetComponent<BehaviorTree>();
									if(StrafeMan_Controller.playerComponent.jobyHits < 3){
										tree.SetVariable("Damage Accum", (SharedFloat)5.0f);
									}
									if(StrafeMan_Controller.playerComponent.jobyHits < 2){
										tree.SetVariable("Damage Accum", (SharedFloat)10.0f);
									}
								}
								allowSwitching = true;
								StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try("StrafeJoby", 1);
								StrafeMan_Controller.playerComponent.myEventHandler.SetWeaponByName.Try(StrafeMan_Controller.barrelThrow.prevWeapon);
							}
						}
						else if(StrafeMan_Controller.playerComponent.jobyHits > 2 && calmTimer <= 0){ //Sometimes play calming animation.
							calmTimer = Random.Range(20f, 35f);
							anim.SetTrigger("CalmExtra");
						}
						else
						{
							calmTimer -= Time.deltaTime;
						}
					}
				}
				else{
					petTimer -= Time.deltaTime;
					if(petTimer <= 0){
						petting = false;
					}
				}
			}
		}
		
	}
	public void handleDamage (ref HealthHandler.DamageInfo damageInfo) {
		// Ignore some damage sources.
		if (damageInfo.Source == "Fall Damage" || damageInfo.Source == "OrangeFloor" || damageInfo.Source == "Fire1" || exploding)
			return;

		// Zeroing the damage means the player loses nothing; instead each hit costs one joby hit.
		damageInfo.Damage = 0;
		StrafeMan_Controller.playerComponent.jobyHits--;
		anim.SetTrigger("GetHit");
		anim.SetInteger("Health", StrafeMan_Controller.playerComponent.jobyHits);
		// At zero hits the joby explodes; otherwise the GotHit clip interrupts any current sound.
		if(StrafeMan_Controller.playerComponent.jobyHits <= 0){
			StartCoroutine(Explode());
		}
		else {
			if(GotHit != null){
				MyAudioSource.Stop();
				MyAudioSource.clip = GotHit;
				MyAudioSource.loop = false;
				MyAudioSource.Play();
			}
		}

	}

	IEnumerator Explode(){
		// Set before the waits so that further damage and all Update input are ignored while the
		// explosion plays out.
		exploding = true;
		// Five physics steps pass before the effects spawn, and five more before the weapon is
		// switched away.
		yield return new WaitForFixedUpdate();
		yield return new WaitForFixedUpdate();
		yield return new WaitForFixedUpdate();
		yield return new WaitForFixedUpdate();
		yield return new WaitForFixedUpdate();
		Instantiate(jobyExplosion, jobyMeshes[0].transform.position + jobyMeshes[0].transform.up * -0.1f, Quaternion.identity);
		// Acid is placed half a unit below the joby and 2 units along the camera's forward,
		// rotated -90 degrees about X.
		Instantiate(jobyAcid, jobyMeshes[0].transform.position + jobyMeshes[0].transform.up * -0.5f + StrafeMan_Controller.playerComponent.myCamera.transform.forward * 2f, Quaternion.Euler(-90f,0f,0f));
		List<Rigidbody> rbs = new List<Rigidbody>();
		for(int i = 0; i < jobyGibs.Length; i++){
			GameObject go = Instantiate(jobyGibs[i], jobyMeshes[0].transform.position + Random.insideUnitSphere * 0.5f + StrafeMan_Controller.playerComponent.myCamera.transform.forward * 0.5f, Quaternion.identity) as GameObject;
			rbs.Add(go.GetComponent<Rigidbody>());
		}
		for(int i = 0; i < rbs.Count; i++){
			// Impulse of 8 from the joby's position with radius 3 and upward modifier 0.25
			// scatters the gibs.
			rbs[i].AddExplosionForce(8f, jobyMeshes[0].transform.position, 3f, 0.25f, ForceMode.Impulse);
		}
		for(int i = 0; i < jobyMeshes.Count; i++){
			jobyMeshes[i].SetActive(false);
		}
		yield return new WaitForFixedUpdate();
		yield return new WaitForFixedUpdate();
		yield return new WaitForFixedUpdate();
		yield return new WaitForFixedUpdate();
		yield return new WaitForFixedUpdate();
		allowSwitching = true;
		StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try("StrafeJoby", 1);
		StrafeMan_Controller.playerComponent.myEventHandler.SetWeaponByName.Try(StrafeMan_Controller.barrelThrow.prevWeapon);
	}
	/// <summary>
	/// Returning false keeps the joby in hand until a throw, explosion or boss hand-over sets
	/// allowSwitching.
	/// </summary>
	protected virtual bool CanStart_SetWeapon() {
		return allowSwitching;
	}
}
