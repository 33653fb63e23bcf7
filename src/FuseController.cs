/*
 * Fusion barrel whose health doubles as a countdown: it takes a tenth of incoming damage and, once
 * FuseStarted, loses one unit per second while its tint, light, texture frame and sound follow the
 * remaining fraction. It can also damage nearby canyon blockades.
 */
using UnityEngine;

public class FuseController : MonoBehaviour, IHandlesHealth {
	
	protected HealthHandler myHealth;
	
	public float StartHealth;
	
	public bool FuseStarted;
	
	protected textureAnimator texAnim;
	
	public bool strafemanBarrelHold;
	
	public MeshRenderer[] electricity;
	
	public Color From;
	public Color To;

	public Light BarrelLight;
	
	public AudioSource Destabilization;
	public AudioSource AmbientHum;

	public float radiusToDestroyRockwall;
	

	public void handleDamage (ref HealthHandler.DamageInfo damageInfo)
	{
		// Runs for the interest registered in OnEnable; incoming damage is cut to a tenth.
		damageInfo.Damage /= 10f;
	}
	
	void OnEnable()
	{
		myHealth = GetComponent<HealthHandler>() ;
		myHealth.declareInterest(this, 0);
		texAnim = GetComponentInChildren<textureAnimator>();
		
	}
	
	public void CheckDestroyRockWall(){
		Collider[] cols = Physics.OverlapSphere(transform.position, radiusToDestroyRockwall);
		for (int i = 0; i < cols.Length; i++) {
			if (cols[i].transform.parent != null){
				CanyonBlockade BarbedFence = cols[i].transform.parent.GetComponent<CanyonBlockade>();
				if (BarbedFence != null){
					BarbedFence.GetComponent<HealthHandler>().sendDamage(gameObject, BarbedFence.GetComponent<HealthHandler>(), "FusionBarrel", 10);                    
				}    
			}
		}     
	}
	
	void Start () {
		
		if (strafemanBarrelHold){
			StartHealth = myHealth.health;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (!FuseStarted)
			return;
		Color C = Color.white;
		foreach (MeshRenderer B in electricity){
			C = Color.Lerp(From, To, 1 - myHealth.health/StartHealth);
			B.material.SetColor("_TintColor", C);
		}
		BarrelLight.color = C;
		
		myHealth.health -= Time.deltaTime;
		
		// Frame from the remaining fraction: full health gives 0, half gives 3, and any small
		// positive remainder gives 5.
		texAnim.setFrame(6 - (int)Mathf.Ceil(myHealth.health/StartHealth * 6));
		
		if (!Destabilization.isPlaying && myHealth.health <= 15 && myHealth.health > 0){
			if (AmbientHum != null && AmbientHum.isPlaying){
				Destroy(AmbientHum);
			}
			// Starts the sound that far in, so at health 12 it begins 3 seconds in and its
			// 15-second mark lines up with health reaching zero.
			Destabilization.time = 15 - myHealth.health;
			Destabilization.Play();
		}
	}
}
