/*
 * Fires a chargeable cannon. Holding Shoot after the cooldown builds charge up to MaxCharge, and
 * releasing the button or reaching full charge spawns a cannonball whose speed grows with the
 * charge. Each shot restarts the FireRate cooldown, resets the charge, drives the animator and
 * audio, and lowers the player's loaded SeriousCannon ammo by one.
 */
using UnityEngine;

public class CannonController : MonoBehaviour {

	public float FireRate = 1f;
	public float MaxCharge = 1f;
	public GameObject CannonballPrefab;

	public Transform MuzzlePosition;

	private float FireTimer = 0;
	private float ChargeTimer = 0;

	private AudioSource FireSFX;
	private AudioSource ChargingSFX;

	private Animator Anim;

	// Use this for initialization
	void Start () 
	{
		ChargingSFX = GetComponent<AudioSource>();
		FireSFX = MuzzlePosition.GetComponent<AudioSource>();
		// The Animator is read from the fourth ancestor, so this needs that exact hierarchy depth.
		Anim = transform.parent.parent.parent.parent.GetComponent<Animator>();
	}
	
	// Update is called once per frame
	void Update () 
	{


		FireTimer -= Time.deltaTime;


		if (Input.GetButton ("Shoot") && FireTimer <=0 && ChargeTimer < MaxCharge)
		{
			ChargeTimer += Time.deltaTime;
			
			if (!ChargingSFX.isPlaying)
					ChargingSFX.Play();

			if (ChargeTimer > MaxCharge)
				ChargeTimer = MaxCharge;

			Anim.SetFloat("RumbleSpeed", (ChargeTimer/MaxCharge)*3);
		}

		if (FireTimer <=0)
		{

			// Releasing Shoot fires even with zero charge, which gives a shot at minimum speed.
			if ((Input.GetButtonUp ("Shoot")) || (ChargeTimer >= MaxCharge))
			{

				if (ChargingSFX.isPlaying)
					ChargingSFX.Stop();
				
				FireSFX.Play ();
				
				GameObject thisClone = Instantiate (CannonballPrefab, MuzzlePosition.position, MuzzlePosition.rotation) as GameObject;
				thisClone.transform.position = MuzzlePosition.position;
				thisClone.transform.rotation = MuzzlePosition.rotation;

				Cannonball bullet = thisClone.GetComponent<Cannonball>();
				// Speed runs from 350 with no charge to 475 at full charge, and half charge gives
				// 412.5.
				bullet.Speed = 350 + (125 * (ChargeTimer/MaxCharge));

				FireTimer = FireRate;
				ChargeTimer = 0;

				Anim.SetFloat("RumbleSpeed", 0);
				Anim.SetTrigger("Shoot");

				StrafeMan_Controller.playerComponent.myEventHandler.SetLoadedAmmo.Try("SeriousCannon", StrafeMan_Controller.playerComponent.myEventHandler.GetLoadedAmmo.Send("SeriousCannon") - 1);
			}
		}
	}
}
