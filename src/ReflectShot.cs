/*
 * Drives a reflecting shotgun projectile that bounces off ordinary surfaces but does not reflect
 * off enemies, static geometry or gibs. The base class handles movement and collision detection
 * and calls HasHit on each contact. HasHit deals damage and places a tinted decal, and on a
 * reflectable surface it turns the bullet to the mirrored direction. Each reflection raises
 * Reflects, which grows the bullet's diameter and damage, slows it, shortens its lifetime budget,
 * swaps in a wider recoloured trail and advances a layered sound sequence. Update starts the first
 * beam loop on the first frame, then removes the bullet and its trail once lifetime passes Range.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using cakeslice;
using System;

public class ReflectShot : ShotgunSecondaryBullet
{
    /// <summary>
    /// Damage added per reflection; with the default 5, a bullet that reflects three times carries
    /// its base damage plus 15.
    /// </summary>
    public int DamageIncreaseReflect = 5;
    /// <summary>
    /// Tint per reflection count, indexed by Reflects and clamped to the last entry, so extra
    /// reflections reuse the final colour; index 0 is the unreflected tint set in Start.
    /// </summary>
    public Color[] Colors;
    public AudioClip zap;
    /// <summary>
    /// Beam loops played on the first frame and after the first and second reflections, so indices
    /// 0 to 2 must exist.
    /// </summary>
    public AudioClip[] beamLoop;
    /// <summary>
    /// Hit accents for the first frame and the first two reflections (indices 0 to 2); the third
    /// reflection plays layerFinal instead.
    /// </summary>
    public AudioClip[] hitLayers;
    public AudioClip layerFinal;
    public AudioClip sizzle;

    /// <summary>
    /// Set once the opening sounds have played in Update, so they start only once.
    /// </summary>
    bool fired = false;
    /// <summary>
    /// The beam loops are kept so each one can be stopped when the next reflection stage takes
    /// over.
    /// </summary>
    AudioSource beamOne;
    AudioSource beamTwo;
    AudioSource beamThree;
    /// <summary>
    /// Reflections so far; drives the colour index, the sound stage and the cleave threshold.
    /// </summary>
    protected int Reflects;

    /// <summary>
    /// Keeps the level hit counter from rising more than once per bullet life, however many enemies
    /// it touches.
    /// </summary>
    protected bool hasHit = false;
    /// <summary>
    /// Root objects already damaged since the last reflection; emptied on every reflection so a
    /// bounced shot can strike the same enemy again.
    /// </summary>
    protected HashSet<GameObject> Ignore = new HashSet<GameObject>();
    protected override void Start()
    {
        hasHit = false;
        Ignore.Clear();
        base.Start();
        // The trail starts with the unreflected tint, at a width equal to the bullet's diameter.
        trail.material.SetColor("_TintColor", Colors[0]);
        trail.startWidth = BulletDiameter;
        trail.endWidth = BulletDiameter;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Reset on every enable so the colour and sound stages start again from zero reflections.
        Reflects = 0;
        lifetime = 0;
        hasHit = false; // We reset this every time on enable
        Ignore.Clear(); // Like above
    }

    public override void Update()
    {
        lifetime += Time.deltaTime;
        if (!fired)
        {
            beamOne = beamLoop[0].PlayAudioAt(transform.position, 0.35f, 5f, 1f, group, true);
            beamOne.loop = true;
            var ss = hitLayers[0].PlayAudioAt(transform.position, 0.15f, 10f, 1f, group, true);
            fired = true;
        }
        // Range is compared with elapsed seconds, so it acts as a lifetime in seconds, and
        // reflections lower it.
        if (lifetime > Range)
        {
            if(trail != null)
            {
                // The trail is unparented and destroyed 0.3 s later, so it stays visible briefly
                // after the bullet object is gone.
                trail.gameObject.transform.parent = null;
                vp_Timer.In(0.3f, delegate ()
                {
                    Destroy(trail.gameObject);
                });
            }
            Destroy(this.gameObject);
            
        }
    }

    public override void HasHit(Ray ray, RaycastHit hitInfo)
    {
        int hitLayer = hitInfo.collider.gameObject.layer;
        bool enemyHit = hitLayer == LayerNumber.EnemiesFlying || hitLayer == LayerNumber.Enemies;
        // Enemies, static geometry and gibs take the hit but never reflect the bullet; only other
        // layers do.
        bool nonreflectLayer = enemyHit || hitLayer == LayerNumber.Static || hitLayer == LayerNumber.Gibs;

        bool playerhit = false;
        
        // Only reflecting contacts move the bullet to the hit point, which becomes the origin of
        // the bounce.
        if(!nonreflectLayer)
        {
            transform.position = hitInfo.point;
        }
        // The lookup uses the collider's root object; entries are enemy controller objects added
        // below.
        if(Ignore.Contains(hitInfo.collider.transform.root.gameObject)) // This is a short circuit, just gteta out if we hit other stuff we want to ignore
        {
            return;
        }
        
        // Handle enemy Hit stuff
        if (enemyHit)
        {
            vp_Value<int> hitcounter = StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel;
            if (!hasHit)
            {
                hitcounter.Set(hitcounter.Get() + 1);
                hasHit = true;
            }
            Enemy_Controller ec = Enemy_Controller.GetEnemyController(hitInfo.collider.gameObject);

            if (ec != null)
            {
                // Recording the enemy before shotgunHit stops later contacts with it from counting
                // again until the next reflection.
                Ignore.Add(ec.gameObject);
                ec.shotgunHit(hitInfo);
            }
        }

        // This gets more complicated
        List<int> breakOnThese = new List<int>(NoDecalOnTheseLayers);
        if (!breakOnThese.Contains(hitInfo.collider.gameObject.layer))
        {
            var bulletHole = vp_Utility.Instantiate(m_ImpactPrefab, hitInfo.point, Quaternion.LookRotation(-hitInfo.normal)) as GameObject;
            Renderer[] renderers = bulletHole.GetComponentsInChildren<Renderer>();
            // When Reflects differs from the index of the last renderer, every renderer except the
            // last gets the next stage's colour; otherwise only the last renderer gets the current
            // colour. Example with 3 renderers and 4 colours: at Reflects 0, renderers 0 and 1 get
            // Colors[1]; at Reflects 2, renderer 2 gets Colors[2].
            if (Reflects != (renderers.Length - 1))
            {
                for (int x = 0; x < renderers.Length - 1; x++)
                {
                    int newReflects = Mathf.Clamp(Reflects + 1, 0, Colors.Length - 1);
                    if (renderers[x] != null)
                    {
                        renderers[x].material.SetColor("_TintColor", Colors[newReflects]);
                    }
                }
            }
            else
            {
                renderers[renderers.Length - 1].material.SetColor("_TintColor", Colors[Reflects]);
            }
            // The decal faces -normal, so this nudges it 0.01 into the surface; parenting makes it
            // move with the struck object.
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
        if (hitInfo.collider.attachedRigidbody != null)
        {
            hitInfo.collider.attachedRigidbody.AddForceAtPosition(transform.forward * Force, hitInfo.point);
        }

        // Ignore reflect logic if we hit player cam
        if (hitLayer == 29 && !hitInfo.collider.gameObject.name.Contains("Plasma")) // Player cam
        {
            return;
        }

        // With cleave, hitting an enemy or jellyfish root after two or more reflections fires this
        // object's Exploder; the checks below still run.
        if (cleave)
        {
            if (hitInfo.collider.gameObject.transform.root.gameObject.GetComponent<Enemy_Controller>() != null && Reflects >= 2)
            {
                GetComponent<Exploder>().Explode();
            }

            if (hitInfo.collider.gameObject.transform.root.gameObject.GetComponent<JellyFishAi>() != null && Reflects >= 2)
            {
                GetComponent<Exploder>().Explode();
            }
        }

        // Non-reflecting contacts end here, after damage and effects, with direction and speed
        // unchanged.
        if(nonreflectLayer)
        {
            shouldLerp = false;
            return;
        }

        // The reflection normal comes from a fresh raycast along the incoming ray from its origin,
        // falling back to the contact normal if that cast finds nothing. Example: direction
        // (1,-1,0) against a floor normal (0,1,0) reflects to (1,1,0).
        Ray exampleray = new Ray(ray.origin, ray.direction);

        RaycastHit nexthit;
        if (Physics.Raycast(exampleray, out nexthit, Mathf.Infinity, StrafeLayerMask))
        {
            transform.rotation = Quaternion.LookRotation(Vector3.Reflect(exampleray.direction, nexthit.normal)); 
            
        }
        else
        {
            transform.rotation = Quaternion.LookRotation(Vector3.Reflect(ray.direction, hitInfo.normal));
        }


        // With the default divider of 1.25, a speed of 40 becomes 32 and then 25.6; each
        // reflection also adds 0.1 to the diameter and DamageIncreaseReflect to the damage.
        bulletspeed /= bulletSpeedDivider;
        // Clearing lets the bounced bullet damage enemies it has already struck.
        Ignore.Clear();
        
        Reflects++;
        BulletDiameter += 0.1f;
        Damage += DamageIncreaseReflect;

        if (trail != null)
        {
            float old_size = trail.startWidth;

            // The old trail is cloned at its current pose and then detached, so its segment stays
            // in the world, while the clone becomes the bullet's child with the new width and
            // tint.
            var newtrail = UnityEngine.Object.Instantiate(trail.gameObject, trail.gameObject.transform.position, trail.gameObject.transform.rotation) as GameObject;
            trail.gameObject.transform.parent = null;
            trail = null;
            trail = newtrail.GetComponent<TrailRenderer>();
            trail.startWidth = BulletDiameter;
            newtrail.gameObject.transform.parent = this.gameObject.transform;

            // The lifetime budget shrinks only on this branch, so a bullet without a trail keeps
            // its full Range.
            Range -= rangeImpactReduction;
            int reflects = Mathf.Clamp(Reflects, 0, Colors.Length - 1);
            trail.material.SetColor("_TintColor", Colors[reflects]);
        }

        shouldLerp = false;


        // Each stage plays the zap at a rising pitch (1, 1.25, 1.5) and stops the previous beam
        // loop. The first two stages start the next loop; the third plays layerFinal with Doppler
        // off instead. Counts above 3 add no sound.
        switch (Reflects)
        {
            case 1:
                var sound = zap.PlayAudioAt(transform.position, 1f, 5f, 360f, group, true);
                sound.pitch = 1f;
                var soundhit = hitLayers[1].PlayAudioAt(transform.position, 0.15f, 10f, 1f, group, true);
                if (beamOne != null)
                {
                    beamOne.Stop();

                }
                beamTwo = beamLoop[1].PlayAudioAt(transform.position, 0.35f, 15f, 1f, group, true);
                beamTwo.loop = true;
                var ss = sizzle.PlayAudioAt(transform.position, 0.15f, 15f, 360f, group, true);
                break;
            case 2:
                var sound2 = zap.PlayAudioAt(transform.position, 1f, 5f, 360f, group, true);
                sound2.pitch = 1.25f;
                var soundhit2 = hitLayers[2].PlayAudioAt(transform.position, 0.15f, 10f, 1f, group, true);
                if (beamTwo != null)
                {
                    beamTwo.Stop();

                }
                beamThree = beamLoop[2].PlayAudioAt(transform.position, 0.35f, 15f, 360, group, true);
                beamThree.loop = true;
                ss = sizzle.PlayAudioAt(transform.position, 0.15f, 15f, 360f, group, true);
                break;
            case 3:
                var sound3 = zap.PlayAudioAt(transform.position, 1f, 5f, 360f, group, true);
                sound3.pitch = 1.5f;
                if (beamThree != null)
                {
                    beamThree.Stop();

                }
                var soundhit3 = layerFinal.PlayAudioAt(transform.position, 0.15f, 10f, 1f, group, true);
                soundhit3.dopplerLevel = 0;
                ss = sizzle.PlayAudioAt(transform.position, 0.15f, 15f, 360f, group, true);
                break;
            default:
                break;
        }
    } 
}
