/*
 * Runs an explosive barrel that goes off from zero health, hard impacts, contact with enemies or a
 * forced next collision, and that can be pulled to the player in a barrel volley. Update drives
 * the shaking, the flight toward the player and the health checks. explode is the single path to
 * destruction and is guarded so it runs at most once. Explosion effects, decals and the optional
 * Exploder all come from explode, and callers can hook BarrelExplodedCallback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[RequireComponent(typeof(HealthHandler))]
public class Barrel : MonoBehaviour, IHandlesHealth {

	public GameObject unbroken;
	public GameObject broken;

	public GameObject explosionDecal;

    public float barrelShakeIntensity = 0.1f;
    public float lerpSpeed = 0.3f;
    private bool explodeOnlyOnEnemies = false; //For Barrel Volleys. should only explode when a bullet hits it, or it hits an enemy.

    [HideInInspector]
    public bool shake = false;

    [HideInInspector]
    public bool flyToPlayer = false; //these determine if we should be doing a barrel volley thing.

    [HideInInspector]
    public Vector3 grabPoint = new Vector3(0,0,0);
    public float flyToPlayerSpeedMultiplier = 1f;

    /// <summary>
    /// Anchor used by shake and the base rotation used by flyToPlayer; SetPos must be called first,
    /// or both use the default zero values.
    /// </summary>
    private Vector3 savedPos;
    private Quaternion savedRot;

	public GameObject insideGrenade;

	public float explosionForce;
	public float explosionRadius;
	public float explosionUpModifier;
    public int maxDamage = 50;
    public float forceToExplode = 500;

    /// <summary>
    /// Set when a barrel's damage hits this one, so a chain reaction fires after a random delay
    /// instead of at once.
    /// </summary>
    private bool FuseDeath;

    private bool soundPlayed = false;

    public List<GameObject> effectsToSpawn;

	public GameObject ExplosionToSpawn;

    private HealthHandler hH;
	
	private StrafeMan_Controller player;

    [HideInInspector]
    public bool explodeNextCollision = false;

    private int hits = 0;

    public bool CountTowardsBarrelStat = true;

    /// <summary>
    /// explode and the Static layer check in OnCollisionEnter compare against layers, so the layer
    /// from Start is restored whenever the barrel has no parent.
    /// </summary>
    protected int StartingLayer;
    protected bool exploded;
    protected float prevVelocity;

    private Rigidbody rb;

    [SerializeField]
    public bool PreserveParentTransforms;

    public delegate void BarrelExploded();
    public BarrelExploded BarrelExplodedCallback;

	// Use this for initialization
	void Start () {

		StartingLayer = gameObject.layer;

        broken.SetActive(false);

        hH = gameObject.GetComponent<HealthHandler>();
        hH.declareInterest(this, 0);

        rb = GetComponent<Rigidbody>();

        player = StrafeMan_Controller.playerComponent;
	}

    public void SetPos()
    {
        savedPos = rb.position;
        savedRot = rb.rotation;
        
    }
	
	// Update is called once per frame
	void Update () {

	    if (shake)
        {
            // Jitters up to barrelShakeIntensity around savedPos each frame; the offset never
            // accumulates.
            rb.MovePosition(savedPos + UnityEngine.Random.insideUnitSphere * barrelShakeIntensity);
        }

	    if (flyToPlayer) //used for barrel volleys
        {
            explodeOnlyOnEnemies = true;
            rb.useGravity = false;
            // Moves 5% of the remaining distance per frame at 60 fps, scaled by deltaTime so the
            // speed does not depend on frame rate, toward a point one unit above the player.
            rb.MovePosition(Vector3.Lerp(rb.position, player.gameObject.transform.position + player.gameObject.transform.up * 1, 0.05f * flyToPlayerSpeedMultiplier * Time.deltaTime * 60));

            // Each axis of the target rotation turns by -180 or +180 from savedRot, depending on
            // which side of grabPoint the barrel is on along that axis.
            Quaternion temp = Quaternion.Euler(savedRot.eulerAngles.x + Mathf.Sign(grabPoint.x - rb.position.x) * -180,
                                               savedRot.eulerAngles.y + Mathf.Sign(grabPoint.y - rb.position.y) * -180,
                                               savedRot.eulerAngles.z + Mathf.Sign(grabPoint.z - rb.position.z) * -180);

            temp = Quaternion.Euler(Mathf.LerpAngle(rb.rotation.eulerAngles.x, temp.eulerAngles.x, lerpSpeed * Time.deltaTime),
                                               Mathf.LerpAngle(rb.rotation.eulerAngles.y, temp.eulerAngles.y, lerpSpeed * Time.deltaTime),
                                               Mathf.LerpAngle(rb.rotation.eulerAngles.z, temp.eulerAngles.z, lerpSpeed * Time.deltaTime));

            rb.MoveRotation(temp);

            Vector3 temp2 = rb.position;
            temp2.y = player.gameObject.transform.position.y;
            // The distance is taken at the player's height, so only horizontal closeness under 1
            // unit counts as a catch.
            if (Vector3.Distance(temp2, player.gameObject.transform.position) < 1) //test for catching
            {
                BarrelNewGrab C = GetComponentInChildren<BarrelNewGrab>();
                C.PickUp();
            }
        } 

        if (explodeNextCollision)
        {
            // The capsule runs from 0.7 below to 3 above the barrel with radius 1.3 and tests only
            // the enemy layer.
            bool Collided = Physics.CheckCapsule(transform.position - transform.up * 0.7f,
                                                 transform.position + transform.up * 3f,
                                                 1.3f,
                                                 Strafe_Utils.OnlyTheseLayers(LayerNumber.Enemies));
            if (Collided)
            {
                explode();
            }
        }

		if (transform.parent == null)
		{
			gameObject.layer = StartingLayer;
		}
        if (hH.health <= 0)
        {
            // This block can run again each frame until explode takes effect. A pending explode
            // is not queued again, and the exploded flag stops repeats.
            if (!broken.activeSelf && !IsInvoking("explode"))
            {
                // The 0 to 2 second delay is used only for fuse deaths; other zero-health cases
                // explode on the next Invoke tick.
                float time = UnityEngine.Random.value * 2f;
                if (!FuseDeath)
                {
                    Invoke("explode", 0);
                }
                else
                {
                    Invoke("explode", time);
                }
            } 
        }

	}

	public void explode()
	{
        // During level generation explosions are suppressed, except on objects that also carry
        // secondary_MachineGun.
        if (LevelGenManager.TheLevelGenManager != null && LevelGenManager.TheLevelGenManager.isGenerating && GetComponent<secondary_MachineGun>() == null)
        {
            return;
        }

        if (exploded)
            return;

        exploded = true;

        if (!LevelGenManager.Easy)
        {
            // Explosions on Easy are not added to the saved count, but the achievement check below
            // still reads the total.
            STRAFESave.GetCachedSave().BarrelsBlownUp++;
        }

        InstallingNotice.ThisNotice.ShowText(InstallingNotice.PacketTypes.Achievement, InstallingNotice.AchievementType.Barrels);

        if (STRAFESave.GetCachedSave().BarrelsBlownUp >= 666)
            AchievementManager.UnlockAchievement(AchievementManager.AchievementId.MIND_BLOWING);

        if (BarrelExplodedCallback != null)
        {
            BarrelExplodedCallback();
        }

        // shut off the unit, reveal the broken version, detach its entourage

        foreach (Transform t in transform)
        {
            // Every child except the broken model is deactivated. Fuse-barrel grab children are
            // moved to the Static layer, which OnCollisionEnter ignores.
            if (t != broken.transform)
            {
                t.gameObject.SetActive(false);
                if (t.GetComponent<BarrelNewGrab>() != null && t.GetComponent<BarrelNewGrab>().MyType == BarrelRef.BarrelType.FuseBarrel)
                {
                    t.gameObject.layer = LayerNumber.Static; //prevent re-life of the barrel.
                }
            }
        }
        if (!PreserveParentTransforms)
            transform.DetachChildren();
        else
        {
            // Iterating backwards keeps the indexes valid while children leave this transform;
            // each child keeps its world pose under the barrel's parent.
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                transform.GetChild(i).SetParent(transform.parent, true);
            }
        }

        broken.SetActive(true);

        if (insideGrenade != null)
		{
			Destroy(insideGrenade);
		}

		// Switching to Ignore Raycast keeps the dying barrel out of the decal raycast below.
		gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");

        foreach (GameObject game in effectsToSpawn) //explosion effects are spawned with 0.4f meter towards the camera. this fixes the clipping decal issue near these effects.
        {
            // Spawned copies are parented to the broken model, which was detached earlier, so they
            // outlive Destroy(gameObject).
            GameObject obj = Instantiate(game, broken.transform.position + (StrafeMan_Controller.playerComponent.transform.position - transform.position).normalized * 0.4f, broken.transform.rotation) as GameObject;
            if (obj != null)
            {
                obj.transform.parent = broken.transform;
            }
        }

		RaycastHit hit;

		Vector3 pos = gameObject.transform.position;
		pos.y = pos.y + 0.2f;
		if (explosionDecal != null) {

			Ray ray = new Ray(pos, Vector3.down);
			if (Physics.Raycast(ray, out hit, 3.0f)) {
				Vector3 newPos = hit.point;
				newPos.y = pos.y + 0.1f;
				// A decal is placed only on a surface whose normal is exactly straight up; any
				// tilt in the hit normal skips it.
				if (hit.normal.x == 0 && hit.normal.y == 1 && hit.normal.z == 0) {
					GameObject decal = Instantiate(explosionDecal, newPos, Quaternion.LookRotation(hit.normal)) as GameObject;
					decal.transform.SetParent(hit.transform, true);
				}
			}
		}

		Exploder exploder = GetComponent<Exploder>();

		if (exploder != null)
		{
			exploder.Explode();
		}

		Destroy(gameObject);
	}

	public void OnCollisionEnter(Collision c)
	{
        // A forced explosion first tries to put a scorch mark on world geometry within 1 unit
        // straight ahead, unless the surface is too uneven, and then explodes regardless.
        if (explodeNextCollision && !explodeOnlyOnEnemies)
        {
            Ray ray = new Ray(transform.position, transform.forward);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, 1, Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
            {
                if (ExplosionToSpawn != null && !Spawner1.DoesSurfaceBreakHeightVariance(hit, ray.origin, 0.35f, 0.03f))
                {
                    GameObject temp = Instantiate(ExplosionToSpawn,
                                                  hit.point + hit.normal * 0.05f,
                                  Quaternion.LookRotation(hit.normal) * Quaternion.AngleAxis(UnityEngine.Random.value * 360, Vector3.forward)) as GameObject;
                    temp.transform.localScale = Vector3.one * 2;
                    temp.transform.SetParent(hit.transform, true);
                }
            }
            explode();
            return;
        } else if (gameObject.layer == LayerNumber.Static)
        {
            return;
        }

		if (BarrelRef.MyType == BarrelRef.BarrelType.Barrel) 
		{
			// Impulse divided by the step time gives the average force. For example, an impulse of
			// 600 with fixedDeltaTime 0.02 gives 30000, below the 50000 threshold, so the barrel
			// survives.
			if ((c.impulse / Time.fixedDeltaTime).magnitude > 50000)
			{
				explode();
			}
		}	
	}

	IEnumerator OnImpulse()
	{
		Vector3 initialVelocity = transform.GetComponent<Rigidbody>().velocity;

		yield return new WaitForSeconds(0.05f);
		yield return new WaitForSeconds(0.01f);
		
		yield return new WaitForSeconds(0.01f);
		
		
		Vector3 newVelocity = transform.GetComponent<Rigidbody>().velocity;
		
		Vector3 tempVector3 = new Vector3();
		tempVector3 = initialVelocity - newVelocity;


		// Velocity change over about 0.07 s times mass. For example, mass 10 slowing from 60 to 5
		// gives 550, which exceeds the default forceToExplode of 500.
		float force = (tempVector3.magnitude) * GetComponent<Rigidbody>().mass; 
		if (LevelGenManager.TheLevelGenManager != null)
		{
			if (!LevelGenManager.TheLevelGenManager.isGenerating && force > forceToExplode && !explodeOnlyOnEnemies)
			{
				explode();
			}
		} else
		{
			if (force > forceToExplode && !explodeOnlyOnEnemies)
			{
				explode();
			}
		}
	}

    public void handleDamage(ref HealthHandler.DamageInfo info)
    {
        // Only sets the fuse flag; the damage amount is left for HealthHandler to apply.
        if (info.Source.Equals("Barrel"))
        {
            FuseDeath = true;
        }

    }

}
