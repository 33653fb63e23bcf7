/*
 * Base for trail-carrying shotgun pellets that move themselves each physics step by casting ahead
 * along their facing and calling HasHit on the first contact. A hit counts enemy hits, damages,
 * decals and pushes the target, then reflects the pellet, divides its speed and shortens its
 * remaining lifetime. Update removes the pellet once its elapsed time passes Range. Start restores
 * speed, range and range reduction from values captured the first time it runs, since hits change
 * them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ShotgunSecondaryBullet : ReliableBullet
{
    public TrailRenderer trail;
    public bool cleave;
    public float rangeImpactReduction;
    public bool UseMuzzle;
    public bool EnemiesAbsorb;

    public float bulletSpeedDivider = 1.25f;
    protected float lifetime = 0.0f;

    /// <summary>
    /// -1 means not yet captured; Start fills each from the current value once and restores from it
    /// afterwards.
    /// </summary>
    protected float _initialRangeImpactReduction = -1;
    protected float _initialBulletSpeed = -1;
    protected float _initialRange = -1;

    // Use this for initialization
    protected override void Start()
    {
        base.Start();
        shouldLerp = false;

        if (_initialBulletSpeed == -1)
        {
            _initialBulletSpeed = bulletspeed;
        }

        if(_initialRangeImpactReduction == -1)
        {
            _initialRangeImpactReduction = rangeImpactReduction;
        }

        if(_initialRange == -1)
        {
            _initialRange = Range;
        }

        // Restoring here undoes the speed division and range reduction applied by earlier hits.
        bulletspeed = _initialBulletSpeed;
        rangeImpactReduction = _initialRangeImpactReduction;
        Range = _initialRange;

        lifetime = 0;

        if (UseMuzzle)
            transform.position = GameObject.Find("muzzle").transform.position;
    }

    public virtual void Update()
    {
        lifetime += Time.deltaTime;
        // Range is compared with seconds alive, so it works as a lifetime rather than a distance.
        if (lifetime > Range)
            vp_Utility.Destroy(gameObject); // Poofy goes byebye
    }

    public override void HasHit(Ray ray, RaycastHit hitInfo)
    {
        transform.position = hitInfo.point;
        if (hitInfo.collider.gameObject.layer == LayerNumber.EnemiesFlying || hitInfo.collider.gameObject.layer == LayerNumber.Enemies)
        {
            vp_Value<int> hitcounter = StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel;
            hitcounter.Set(hitcounter.Get() + 1);
            Enemy_Controller ec = Enemy_Controller.GetEnemyController(hitInfo.collider.gameObject);

            if (ec != null)
            {
                ec.shotgunHit(hitInfo);
                // Absorbing enemies remove the pellet, but the rest of this hit handling still
                // runs in this call.
                if(EnemiesAbsorb)
                {
                    vp_Utility.Destroy(gameObject); // Poofy goes byebye
                }
            }
        }

        List<int> breakOnThese = new List<int>(NoDecalOnTheseLayers);
        if (!breakOnThese.Contains(hitInfo.collider.gameObject.layer))
        {
            var bulletHole = vp_Utility.Instantiate(m_ImpactPrefab, hitInfo.point, Quaternion.LookRotation(hitInfo.normal)) as GameObject;

            bulletHole.transform.Translate(Vector3.forward * 0.01f);
            bulletHole.transform.parent = hitInfo.collider.gameObject.transform;
        }


        // here is the standard stuff that happens regardless of what 
        HealthHandler hh = HealthHandler.getHandler(hitInfo.collider.gameObject); // we just want the handler, not the root
        if (hh != null) // deal dmg
        {
            hh.sendDamage(gameObject, hh, DamageMethodName, Damage, false);
        }
        FracturedChunk chunkIfExists = hitInfo.collider.GetComponent<FracturedChunk>();
        if (chunkIfExists != null)
            chunkIfExists.DetachFromObject(true);
        if (hitInfo.collider.attachedRigidbody != null) // force shit forward on bulletdir
        {
            hitInfo.collider.attachedRigidbody.AddForceAtPosition(transform.forward * Force, hitInfo.point);
        }
        Enemy_Controller.AttemptAddForce(transform.forward * Force, hitInfo.point, hitInfo.transform, hitInfo.collider);

        // The pellet is reflected about the contact normal, and later movement steps continue
        // along the new facing.
        transform.rotation = Quaternion.LookRotation(Vector3.Reflect(ray.direction, hitInfo.normal));

        bulletspeed /= bulletSpeedDivider;
        // Example: a Range of 2 s with rangeImpactReduction 0.5 leaves 1.5 s after one hit and 1 s
        // after two.
        Range -= rangeImpactReduction;
        
        shouldLerp = false;
        playImpact();

        if (cleave)
        {
            if (hitInfo.collider.gameObject.transform.root.gameObject.GetComponent<Enemy_Controller>() != null)
            {
                return;
            }

            if (hitInfo.collider.gameObject.transform.root.gameObject.GetComponent<JellyFishAi>() != null)
            {
                return;
            }
        }

    }

    protected override void FixedUpdate()
    {
        // Always uses the cast-ahead movement, whatever shouldLerp holds.
        StandardLerping();
    }

    public override void StandardLerping()
    {
        // The cast length equals one step's travel, so contacts are found before the bullet moves
        // past them.
        float moveDistance = Time.fixedDeltaTime * bulletspeed;
        Vector3 newSpot = transform.position + transform.forward * moveDistance;

        Ray exampleray = new Ray(transform.position, transform.forward);

        RaycastHit hitInfo;

        // A zero diameter uses a thin ray; otherwise a sphere of radius BulletDiameter is swept,
        // widening the hit area.
        if(BulletDiameter == 0)
        {
            if (Physics.Raycast(exampleray, out hitInfo, moveDistance, StrafeLayerMask))
            {
                // Returning skips this step's move, since HasHit has already set position and
                // facing.
                HasHit(exampleray, hitInfo);
                return;
            }
        }

        else
        { 
            if (Physics.SphereCast(exampleray, BulletDiameter, out hitInfo, moveDistance, StrafeLayerMask))
            {
                HasHit(exampleray, hitInfo);
                return;
            }
        }
        
        // Each collider with a HealthHandler inside AutoAimDiameter is damaged and triggers
        // playImpact and TryDestroy, once for each such collider found.
        if(AutoAimDiameter != 0) // Start with a Sphere around the bullet, every enemy in it takes damage, poof
        {
            Collider[] tanks = Physics.OverlapSphere(transform.position, AutoAimDiameter, StrafeLayerMask);

            foreach (var gc in tanks)
            {
                HealthHandler hh = HealthHandler.getHandler(gc.gameObject);
                if (hh != null)
                {
                    hh.sendDamage(gameObject, hh, DamageMethodName, Damage, false);
                    shouldLerp = false;
                    playImpact();
                    TryDestroy();
                }
            }

        }
        // Progress fraction along the base class's planned path, measured from
        // artificialStartLocation to the new spot.
        currentT = Vector3.Distance(artificialStartLocation, newSpot) / totalDistance;

        transform.position = newSpot;
    }
    
    public override void CustomMovement()
    {
        float moveDistance = Time.fixedDeltaTime * bulletspeed;
        transform.position = transform.position + transform.forward * moveDistance;
    }
}
