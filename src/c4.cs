/*
 * A sticky explosive that starts just in front of the muzzle and sticks to the first thing it
 * touches. It explodes when its health dies. Exploding spawns the impact or TripBombExploder blast
 * and explosion audio, raises audio aggro, and casts from its sticky points to place a scorch
 * decal on the world surface. It then fires any Exploder component and destroys the object. A
 * static list tracks C4 objects currently enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;


public class C4 : StickyBody
{
    public GameObject ImpactPrefab;
    public GameObject ExplosionAudioPrefab;
    public GameObject ExplosionDecal;
    public bool useExploder;
    TripBombExploder expl;
    public AudioClip C4Explosion;
    public AudioMixerGroup group;
    protected HealthHandler myHealth;

    /// <summary>
    /// Only objects whose exact type is C4 are added and removed, so subclasses never appear here.
    /// </summary>
    public static List<C4> LivingC4 = new List<C4>();
    protected override void OnEnable()
    {
        if (GetType() == typeof(C4))
        {
            LivingC4.Add(this);
        }
        expl = GetComponent<TripBombExploder>();
        base.OnEnable();
    }

    public virtual void OnDisable()
    {
        if (GetType() == typeof(C4))
        {
            LivingC4.Remove(this);
        }
    }

    protected override void Start()
    {
        base.Start();
        myHealth = HealthHandler.getHandler(gameObject);
        myHealth.DiedCallbacks += new HealthHandler.Died(Explode);
        // Placed at the muzzle and moved 0.4 units along the camera forward, wherever it was
        // instantiated.
        transform.position = GameObject.Find("muzzle").transform.position;
        transform.position += StrafeMan_Controller.playerComponent.myCamera.Forward * 0.4f;

    }

    protected override void OnCollisionEnter(Collision col)
    {
        // Replaces the base collision handling entirely and stores the pre-impact velocity before
        // the Rigidbody is destroyed.
        beforeCollisionVelocity = rigidbody.velocity;
        ContactPoint colPoint = col.contacts[0];
        chosenStickyPoint = GetClosestStickyPointTransform(colPoint.point);
        SnapToPositionUsingTransform(chosenStickyPoint, colPoint.point, colPoint.normal);
        Destroy(rigidbody);
        // Parenting keeps the world pose, so the charge follows a moving surface.
        transform.SetParent(col.transform, true);
        OnStick(col);

        BoxCollider biggerSelfCollider = GetComponent<BoxCollider>();
        if(biggerSelfCollider != null)
        {
            Vector3 prevScale = biggerSelfCollider.size;
            // Each axis of the box collider grows fourfold once stuck, and the object moves to the
            // Static layer.
            biggerSelfCollider.size *= 4;
        }
        gameObject.layer = LayerNumber.Static;
    }
    protected virtual void Explode()
    {

        if (!useExploder && ImpactPrefab != null)
        {
            // Both spawns sit 0.2 units back toward the player along the camera forward. The
            // impact's own AudioSource is switched off, leaving sound to ExplosionAudioPrefab.
            GameObject Spawn = vp_Utility.Instantiate(ImpactPrefab, transform.position - StrafeMan_Controller.playerComponent.CameraForward * .2f, Quaternion.identity) as GameObject;
            AudioSource audio = Spawn.GetComponent<AudioSource>();
            audio.enabled = false;
        }
        if(useExploder)
        {
            if (expl != null)
                expl.Explode();
        }

        

        if (ExplosionAudioPrefab != null)
        {
            GameObject bombAudio = vp_Utility.Instantiate(ExplosionAudioPrefab, transform.position - StrafeMan_Controller.playerComponent.CameraForward * .2f, Quaternion.identity) as GameObject;
        }
        Strafe_Utils.applyAudioAggro(transform.position, 40f, 3);

        Vector3 pos = transform.position;
        // Casts up to 2 units from 0.2 behind the first sticky point along its forward, hitting
        // only the World layer.
        Ray R = new Ray(StickyPoints[0].position - StickyPoints[0].forward * .2f, StickyPoints[0].forward);
        RaycastHit hit;
        if (Physics.Raycast(R, out hit, 2, Strafe_Utils.OnlyTheseLayers(new int[] { LayerNumber.World })))
        {

            if (!Spawner1.DoesSurfaceBreakHeightVariance(hit, R.origin, 0.35f, 0.01f))
            {
                Quaternion rot = Quaternion.LookRotation(hit.normal);
                // Adds a random roll about the surface normal. The decal sits 0.05 off the
                // surface, is doubled in size and is parented to what was hit.
                rot *= Quaternion.AngleAxis(Random.value * 360, Vector3.forward);
                GameObject Impact = Instantiate(ExplosionDecal, hit.point + hit.normal * 0.05f, rot) as GameObject;
                Impact.transform.localScale = Vector3.one * 2;
                Impact.transform.SetParent(hit.transform, true);
            }
        }
        else
        {
            // The second sticky point is tried only when the first cast misses, not when the
            // surface check rejects its hit.
            if (StickyPoints.Length > 1)
            {
                R = new Ray(StickyPoints[1].position - StickyPoints[1].forward * .2f, StickyPoints[1].forward);
                if (Physics.Raycast(R, out hit, 2, Strafe_Utils.OnlyTheseLayers(new int[] { LayerNumber.World })))
                {
                    if (!Spawner1.DoesSurfaceBreakHeightVariance(hit, R.origin, 0.35f, 0.01f))
                    {
                        Quaternion rot = Quaternion.LookRotation(hit.normal);
                        rot *= Quaternion.AngleAxis(Random.value * 360, Vector3.forward);
                        GameObject Impact = Instantiate(ExplosionDecal, hit.point + hit.normal * 0.05f, rot) as GameObject;
                        Impact.transform.localScale = Vector3.one * 2;
                        Impact.transform.SetParent(hit.transform, true);
                    }
                }
            }
        }
        Exploder Expl = GetComponent<Exploder>();
        if (Expl)
            Expl.Explode();
        Destroy(gameObject);

    }
}
