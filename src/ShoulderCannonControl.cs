/*
 * Gives the player a three-charge shoulder weapon while their item count for "ShoulderCannon" is
 * at least one, and shows the remaining charges by swapping the texture on a renderer. Update
 * turns the weapon on or off from the item count and refills one charge per recovery interval
 * while no burst is running. Shoot checks the player's current weapon name and starts a Fire
 * coroutine that spends every available charge, one shot per cooldown. Start must run first: it
 * caches the player and creates the single muzzle flash that every shot reuses.
 */
using UnityEngine;
using System.Collections;

public class ShoulderCannonControl : MonoBehaviour {
	public float cooldownBetweenShots = 1f;
	public float dotRecoveryTime = 2f;
	private bool usingItem;
	public GameObject bullet;
	public GameObject muzzleFlash;
	public Renderer dotsImage;
	public Texture[] dotsTextures;
	private StrafeMan_Controller strafeman;
	private float cooldownTimer;
	/// <summary>
	/// Charge count, kept between 0 and 3; it indexes dotsTextures, so that array needs at least
	/// four entries.
	/// </summary>
	private int dotsAvailable = 3;
	private float dotRecoveryTimer;
	/// <summary>
	/// Last charge count drawn, so the texture is only reassigned when the count changes.
	/// </summary>
	private int prevDots;
	private bool shooting;

	private StrafeMuzzleFlash strafeMuzzleFlash;
	// Use this for initialization
	void Start () {
		strafeman = StrafeMan_Controller.playerComponent;
		dotsImage.enabled = false;
		GameObject m = (GameObject)Instantiate(muzzleFlash);
		m.transform.parent = strafeman.transform;
		strafeMuzzleFlash = m.GetComponent<StrafeMuzzleFlash>();
	}
	
	// Update is called once per frame
	void Update () {
		// Picking up the item refills all three charges and registers this component on the
		// player.
		if(!usingItem && strafeman.myEventHandler.GetItemCount.Send("ShoulderCannon") >= 1){
			usingItem = true;
			cooldownTimer = cooldownBetweenShots;
			dotRecoveryTimer = dotRecoveryTime;
			dotsAvailable = 3;
			strafeman.shoulderCannon = this;
			dotsImage.enabled = true;
		}

		if(usingItem){
			// Losing the item resets the display to texture 0 and hides it.
			if(strafeman.myEventHandler.GetItemCount.Send("ShoulderCannon") < 1){
				dotsImage.material.mainTexture = dotsTextures[0];
				prevDots = 0;
				usingItem = false;
				strafeman.shoulderCannon = null;
				dotsImage.enabled = false;
			}else{
				// Recovery pauses during a burst. Fire resets the timer to 0, so with
				// dotRecoveryTime 2 a charge returns about every 2 seconds after the burst ends.
				if(!shooting){
					if(dotsAvailable < 3){
						if(dotRecoveryTimer >= dotRecoveryTime){
							dotRecoveryTimer = 0f;
							dotsAvailable++;
						}
						dotRecoveryTimer += Time.deltaTime;
					}
				}
				
				if(prevDots != dotsAvailable){
					prevDots = dotsAvailable;
					dotsImage.material.mainTexture = dotsTextures[dotsAvailable];
				}
			}
		}
	}

	public void Shoot(){
		string curWeapon = StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeaponName.Get();
		// Refused while a burst runs, with no charges left, or while the current weapon is one of
		// these names.
		if(isActiveAndEnabled && !shooting && dotsAvailable > 0 && curWeapon != "BarrelThrow" && curWeapon != "AmmoThrow" && curWeapon != "StrafeJoby" && curWeapon != "HeadKeyCards" && curWeapon != "StrafeBloodbag" && curWeapon != "TeleporterPartInHand" && curWeapon != "BugPickUp"){
			StartCoroutine(Fire());
		}
	}

	private IEnumerator Fire(){
		shooting = true;
		dotRecoveryTimer = 0f;
		// With 3 charges and cooldownBetweenShots 1, shots fire at t=0, 1 and 2, and shooting
		// clears at t=3.
		while(dotsAvailable > 0){
			dotsAvailable--;
			SpawnBullet();
			yield return new WaitForSeconds(cooldownBetweenShots);
		}
		shooting= false;
	}

	private void SpawnBullet(){
		GameObject bulletob = (GameObject)Instantiate(bullet, strafeman.myCamera.transform.position, Quaternion.identity);
		bulletob.GetComponent<ReliableBullet>().ForcedMuzzle = gameObject;
		// The extra rotation is applied in the camera's local space, adding up to 3 degrees of yaw
		// to one side.
		bulletob.transform.rotation = (strafeman.myCamera.transform.rotation * Quaternion.AngleAxis(Random.value * -3f, Vector3.up));

		strafeMuzzleFlash.transform.position = transform.position;
		strafeMuzzleFlash.transform.rotation = Quaternion.LookRotation(StrafeMan_Controller.playerComponent.myCameraComponent.transform.forward);
		strafeMuzzleFlash.Shoot();

		StrafeMan_Controller.playerComponent.usingShoulderCannon = true;
	}

}
