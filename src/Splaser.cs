/*
 * Drives a beam that follows the player's camera each LateUpdate and destroys itself once TimeBank
 * reaches Life. Looking within RocketJumpThresh degrees of straight down at something within 20
 * units lifts the player and charges them self-damage. The beam raycasts up to 100 units and
 * stretches and scrolls to reach the hit. It deals damage in ticks of damageRate and places sparks
 * and a line effect on World-layer hits. As an ISecondaryDamageUpgrades it scales damage but
 * leaves duration alone.
 */
using System;
using UnityEngine;
public class Splaser : MonoBehaviour, ISecondaryDamageUpgrades
{
	Transform Muzzle;
	public float WarmUpTime;
	public float Life = 1f;
	public float RocketJumpThresh = 25;
	public float RocketJumpDamagePerSec = 60;
	public float ForceTick = 0.1f;
	public float damage;
	public float damageRate;
	/// <summary>
	/// Carries fractional power-jump damage between frames, so only whole points are sent.
	/// </summary>
	protected float DamageCounter;
	protected LineRenderer LR;
	protected Transform PlayerCamtransform;
    /// <summary>
    /// lifeTime feeds the damage ticks and drops by damageRate per tick, while TimeBank only grows
    /// and sets the beam's lifespan.
    /// </summary>
    protected float lifeTime;
	protected float TimeBank;
	protected bool doDamage;
	protected bool mouseReleased;
	protected Vector3 PrevPoint = Vector3.zero;
	protected bool spentAmmo = false;
	protected float Distance;
	protected Vector3 StartPos;
	protected Vector3 EndPos;
	protected Material mat;
	protected Vector2 StartScale;
    public GameObject LineDrawer;
    public GameObject WallSparker;
	protected GameObject sparker;
	protected GameObject sparks;
	protected GameObject drawer;
    protected float SecondaryMultiplier = 1;

	public float DamageMultiplier
	{
		get{
			return SecondaryMultiplier;
		}
	}
	public float DurationMultiplier
	{
		get{
			return -1;
		}
	}

	// Use this for initialization
	void Start () 
	{
		// Start adds 10 ammo, and the first LateUpdate takes the 10 back, guarded by spentAmmo.
		StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeaponAmmoCount.Set(StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeaponAmmoCount.Get() + 10);
		Muzzle = GameObject.Find ("muzzle").transform;
		PlayerCamtransform = StrafeMan_Controller.playerComponent.myCamera.transform;
		mat = gameObject.GetComponent<MeshRenderer> ().material;
		StartScale = transform.localScale;
	}
	public void OnStart_SuccessFire()
	{
		Debug.Log ("Fire");
	}
	// Update is called once per frame
	protected virtual void LateUpdate () 
	{
        // An angle of 0 means looking straight down, so a threshold of 25 covers a 25-degree cone
        // below the camera.
        float angle = Vector3.Angle(Vector3.down, PlayerCamtransform.forward);
        if (angle <= RocketJumpThresh)
        {
            Ray mRay = new Ray(Muzzle.position, PlayerCamtransform.forward);
            RaycastHit currentHit;
            if (Physics.Raycast(mRay, out currentHit, 20))
            {
                StrafeMan_Controller playa = StrafeMan_Controller.playerComponent;
                if (playa.Grounded)
                {
                    playa.setMotorThrottleY(0.01f);
                }
                playa.FallSpeed += ForceTick * Time.deltaTime;
                HealthHandler rocketHandler = HealthHandler.getHandler(playa.gameObject);
                // At 60 per second and a 0.02-second frame, 1.2 accumulates, 1 is sent and 0.2
                // carries over.
                DamageCounter += Time.deltaTime * RocketJumpDamagePerSec;
                rocketHandler.sendDamage(gameObject, rocketHandler, "PowerJump", (int)DamageCounter / 1, false);
                DamageCounter %= 1;
            }
        }
		transform.rotation = Quaternion.LookRotation(-PlayerCamtransform.forward,PlayerCamtransform.up);
        transform.position = Muzzle.position + PlayerCamtransform.right * 0.05f;
        transform.rotation = Quaternion.LookRotation(-PlayerCamtransform.forward, PlayerCamtransform.up);
		transform.DetachChildren ();
		if(!spentAmmo)
        {
            spentAmmo = true;
			StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeaponAmmoCount.Set(StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeaponAmmoCount.Get() - 10);//since its not called in scripted weapon
		}
		lifeTime += Time.deltaTime;
		TimeBank += Time.deltaTime;
		if (TimeBank >= Life)
		{
			if (sparker != null)
			{
				Destroy (sparker);
			}
			if(sparks != null)
			{
				sparks.GetComponent<EllipsoidParticleEmitter> ().emit = false;
			}
            Destroy(gameObject);
        }
		// No tick is due until lifeTime has reached one damageRate.
		if (lifeTime >= damageRate)
		{
			doDamage = true;
		} else 
		{
			doDamage = false;
		}
		StartPos = Muzzle.position;
		RaycastHit currentHit2;
		Ray mRay2 = new Ray(Muzzle.position, PlayerCamtransform.forward);
		if (Physics.Raycast (mRay2, out currentHit2, 100, Strafe_Utils.AllLayersExcept (LayerNumber.Enemies,LayerNumber.EnemiesFlying,LayerNumber.IgnorePlayerWeapons,24,LayerNumber.Static))) 
		{
			EndPos = currentHit2.point;
			Distance = currentHit2.distance;
			// The mesh's z scale equals the hit distance, and the texture repeats once per 2
			// units, so a 10-unit beam tiles 5 times.
			transform.localScale = new Vector3(StartScale.x,StartScale.y,Distance);
			Vector2 texScroll = mat.mainTextureOffset;
			texScroll.y += Time.deltaTime * 100;
			mat.mainTextureOffset = texScroll;
			Vector2 texScl = mat.mainTextureScale;
			texScl.y = Distance / 2;
			mat.mainTextureScale = texScl;
			// Returning here also skips the sparks and line effect, so those update only on frames
			// with a damage tick.
			if (!doDamage) 
			{
				return;
			}
            // Each loop pass is one tick, so with damageRate 0.1 and lifeTime 0.25 two ticks land
            // and 0.05 is kept. RaycastAll has no layer mask, so every HealthHandler along the
            // beam is hurt.
            RaycastHit[] objectsHit = Physics.RaycastAll(mRay2, Distance);
			HealthHandler damagedEntity = HealthHandler.getHandler (currentHit2.collider.gameObject);
            // A long frame can deal several ticks; the entity hit by the main ray is damaged here
            // and skipped if RaycastAll also returns it.
            while (lifeTime > damageRate)
            {
				if (damagedEntity != null && doDamage) 
					{
						damagedEntity.sendDamage (gameObject, damagedEntity, "Splazer", damage, false);
					}
                foreach (RaycastHit rch in objectsHit)
				{
					HealthHandler Health = HealthHandler.getHandler(rch.transform.gameObject);
					if (Health != null && Health != damagedEntity && doDamage)
					{
						Health.sendDamage(gameObject,Health,"Splazer",damage,false);
					}
				}
				lifeTime -=damageRate;
			}
			// The sparks and the line mark are only shown when the main ray's hit lies on
			// layer 0.
			if (currentHit2.collider.gameObject.layer == LayerNumber.World) 
			{
				// A jump of more than 0.5 units from the last hit point drops the current drawer,
				// so a new line starts.
				if (Vector3.Distance (currentHit2.point, PrevPoint) > 0.5f) 
				{
					drawer = null;
				}

				//display particle for spark
                if (WallSparker != null)
                {
					if (sparker == null) {
						sparker = Instantiate (WallSparker, currentHit2.point + currentHit2.normal * 0.1f, Quaternion.LookRotation (currentHit2.normal)) as GameObject;
						sparks = sparker.GetComponentInChildren<EllipsoidParticleEmitter> ().gameObject;
						// Unparenting the emitter lets it be switched off, rather than destroyed
						// with the sparker, when the beam ends.
						sparks.transform.parent = null;
					} else 
					{
						sparker.transform.position = currentHit2.point + currentHit2.normal * 0.1f;
						sparker.transform.rotation = Quaternion.LookRotation (currentHit2.normal) * Quaternion.AngleAxis (UnityEngine.Random.value * 360,Vector3.forward);
						sparks.transform.position = sparker.transform.position;
						sparks.transform.rotation = sparker.transform.rotation;
					}
                }
				if (drawer == null)
				{
					//display drawer particle
					drawer = Instantiate(LineDrawer, currentHit2.point, Quaternion.LookRotation(currentHit2.normal)) as GameObject;
					// Rotating the travel direction 90 degrees about the normal gives a direction
					// across the stroke that lies within the surface.
					drawer.SendMessage("thisUpDir", Quaternion.AngleAxis(90,currentHit2.normal)*(currentHit2.point - PrevPoint).normalized);
				} else 	
				{
					drawer.SendMessage("thisUpDir", Quaternion.AngleAxis(90,currentHit2.normal)*(currentHit2.point - PrevPoint).normalized);
					drawer.transform.position = currentHit2.point + currentHit2.normal * 0.1f;
				}
				PrevPoint = currentHit2.point;
			}
		} else 
		{
			// On a miss, the scale and texture keep the values they were last given.
			Distance = 100;
			EndPos = PlayerCamtransform.position + PlayerCamtransform.forward * 100;
		}
	}
	protected void NewLine()
	{

	}
    /// <summary>
    /// Repeated calls compound the damage, while SecondaryMultiplier keeps only the latest factor.
    /// </summary>
    public void MultiplyDamage(float Multiplier)
    {
        damage *= Multiplier;
        SecondaryMultiplier = Multiplier;
    }
    public void MultiplyDuration(float Multiplier)
    {
    }
}
