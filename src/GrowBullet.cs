/*
 * A bullet that on impact plays sounds, places a decal, deals damage and force, and sticks to what
 * it hit. If it hit an enemy other than a turret or war machine, the hit collider's transform is
 * made to swell each frame in LateUpdate as lifeTime grows. Once lifeTime reaches maxLifeTime,
 * explode removes the bullet and damages the swollen part and some of its children. lifeTime
 * counts from when the bullet appeared, not from the hit.
 */
using UnityEngine;
using UnityEngine.Audio;
using VP_FPUFPS;
using System.Collections.Generic;

public class GrowBullet : ReliableBullet
{
    public AudioMixerGroup SFXMixer;
    public AudioClip[] EnemyImpact;
    public AudioClip[] WorldImpact;
    public AudioClip GrowingSFX;
    public AudioClip[] BodyPartExplosion;
    AudioSource GrowingSFXSource;

    /// <summary>
    /// Capped at maxLifeTime; drives both growth size and the explode time.
    /// </summary>
    protected float lifeTime = 0.0f;
    public int maxLifeTime = 5;
    public List<GameObject> effectsToSpawn;
    public float maxDamage = 50f;
    public float forceToExplode = 500f;
    public float explosionForce;
    public float explosionRadius;
    public float explosionUpModifier;
    public Color StartColor;
    public Color EndColor;
    public float MinLifeTime = 1f;
    public float MaxGrow = 2.5f;
    protected bool grow;
    public GameObject ExplosionDecal;
    protected bool MouseDown = true;
    public MeshRenderer RendererToChangeColor;
    protected Material m;
    protected List<Transform> GrowParts;
    private Dictionary<Transform, Vector3> ChildBaseScales = new Dictionary<Transform, Vector3>();
    public GameObject BloodyExplosionEffect;
	// Use this for initialization
	protected override void Start () {
        base.Start();
        // Moves the spawn point half a unit along the bullet's forward direction.
        transform.position += transform.forward * 0.5f;
    }
	
	// Update is called once per frame
	protected void Update () {
        lifeTime += Time.deltaTime;
        // The clamp makes lifeTime land exactly on maxLifeTime, so the equality check below is
        // reached; explode only acts when a part was marked to grow.
        lifeTime = Mathf.Clamp(lifeTime, 0, maxLifeTime);
        if (lifeTime == (float)maxLifeTime)
        {
            explode();
        }
	}

    public override void HasHit(Ray ray, RaycastHit hitInfo)
    {
        shouldLerp = false;
        TrailRenderer tr = GetComponentInChildren<TrailRenderer>();
        if (tr != null)
        {
            tr.enabled = false;
        }

        shouldLerp = false;
        transform.position = hitInfo.point;

        // Enemy hits also raise the player's per-level hit counter.
        if (hitInfo.collider.gameObject.layer == LayerNumber.EnemiesFlying)
        {
            Strafe_Utils.PlayAudioAt(EnemyImpact[Random.Range(0,EnemyImpact.Length)], hitInfo.point, 1f, 1f, 0f, SFXMixer);

            StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel.Set(StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel.Get() + 1);
            Enemy_Controller ec = Enemy_Controller.GetEnemyController(hitInfo.collider.gameObject);

            if (ec != null)
            {
                // Turrets and war machines also get the world impact sound.
                if(ec.GetComponent<TurretNew_Controller>() != null || ec.GetComponent<WarMachine_Controller>() != null)
                {
                    Strafe_Utils.PlayAudioAt(WorldImpact[Random.Range(0,WorldImpact.Length)], hitInfo.point, 1f, 1f, 0f, SFXMixer);
                }

                ec.bulletHit(hitInfo);
            }

        }
        else
        {
            Strafe_Utils.PlayAudioAt(WorldImpact[Random.Range(0,WorldImpact.Length)], hitInfo.point, 1f, 1f, 0f, SFXMixer);
        }

        // Copied into a list only to use Contains.
        List<int> dolforNoDecalLayers = new List<int>(NoDecalOnTheseLayers);
        if (!dolforNoDecalLayers.Contains(hitInfo.collider.gameObject.layer) && m_ImpactPrefab != null)
        {
            GameObject impactObject = vp_Utility.Instantiate(m_ImpactPrefab, hitInfo.point, Quaternion.LookRotation(hitInfo.normal)) as GameObject;
            // Moves the decal 0.01 along its local forward, which points along the surface normal.
            impactObject.transform.Translate(Vector3.forward * 0.01f);
            impactObject.transform.parent = hitInfo.collider.gameObject.transform;
        }

        Strafe_Utils.applyAudioAggro(transform.position, 20f, 3f);
        FracturedChunk chunk = hitInfo.collider.GetComponent<FracturedChunk>();
        if (chunk != null)
        {
            chunk.DetachFromObject(true);
        }

        HealthHandler h = HealthHandler.getHandler(hitInfo.collider.gameObject);
        if (h != null)
        {
            h.sendDamage(this.gameObject, h, DamageMethodName, (int)Damage, false);
        }

        if (hitInfo.collider.attachedRigidbody != null)
            hitInfo.collider.attachedRigidbody.AddForceAtPosition(transform.forward * Force, hitInfo.point);

        Enemy_Controller.AttemptAddForce(transform.forward * Force, hitInfo.point, hitInfo.transform, hitInfo.collider);

        // Parenting keeps the bullet on the hit part as it moves or scales.
        transform.parent = hitInfo.collider.transform;
        playImpact();
        // Runs last, after damage and force have been applied.
        PickBodyParts(hitInfo);
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();
        if (GrowParts != null && GrowParts.Count > 0)
        {

            if (GrowingSFXSource == null)
            {
                GrowingSFXSource = Strafe_Utils.PlayAudioAt(GrowingSFX, transform.position, .8f, 5f, 0f, SFXMixer);
                GrowingSFXSource.transform.parent = transform;
            }

            for (int i = 0; i < GrowParts.Count; i++)
            {
                // Example with MaxGrow 2.5 and maxLifeTime 5: lifeTime 1 gives 0.5, raised to 1;
                // lifeTime 3 gives 1.5; lifeTime 5 gives 2.5.
                float size = Mathf.Clamp(MaxGrow * (lifeTime / maxLifeTime), 1.0f, MaxGrow);
                
                Vector3 s = Vector3.one;
                // The capsule is read from the first part; PickBodyParts only ever adds one.
                CapsuleCollider col = GrowParts[0].GetComponent<CapsuleCollider>();
                // Each axis gets up to 0.2 of random jitter, so the part wobbles as it grows.
                s.Scale(new Vector3(size + Random.value * 0.2f, size + Random.value * 0.2f, size + Random.value * 0.2f));
                if (col != null)
                {
                    // The axis along the capsule's length stays at 1 so the part swells sideways;
                    // the result is then enlarged by 1.3. Example: direction 1 and size 2 give
                    // about (2.6, 1.3, 2.6).
                    if (col.direction == 0)
                        s.x = 1f;

                    if (col.direction == 1)
                        s.y = 1f;

                    if (col.direction == 2)
                        s.z = 1f;

                    s *= 1.3f;
                }

                GrowParts[i].localScale = s;

                for (int j = 0; j < GrowParts[i].childCount; j++)
                {
                    Transform child = GrowParts[i].GetChild(j);
                    // Each child's scale is recorded the first time it is seen, so the correction
                    // always starts from the original value.
                    if (!ChildBaseScales.ContainsKey(child))
                        ChildBaseScales[child] = child.localScale;
                    // Dividing by size cancels most of the parent's growth; at size 2 a child is
                    // set to half its recorded scale.
                    child.localScale = ChildBaseScales[child] * (1f / size);
                }
            }
        }
    }

    public void PickBodyParts(RaycastHit hit)
    {
        // The Enemy_Controller is looked up on the root of the hit collider's hierarchy.
        Enemy_Controller ec = hit.collider.transform.root.GetComponent<Enemy_Controller>();
        if (ec != null)
        {
            if (ec.GetComponent<TurretNew_Controller>() != null || ec.GetComponent<WarMachine_Controller>() != null)
            {
                return;
            }
            // A later hit replaces the earlier list instead of adding to it.
            GrowParts = new List<Transform>();
            GrowParts.Add(hit.collider.transform);
        }
    }
    
    public void explode()
    {
        if (GrowParts != null)
        {
            // Destroy takes effect at the end of the frame, so the code below still runs.
            Destroy(gameObject);
            if (GrowParts[0] != null)
            {
                HealthHandler h = HealthHandler.getHandler(GrowParts[0].gameObject);
                // A fixed 50 points, independent of maxDamage.
                if (h != null)
                    h.sendDamage(this.gameObject, h, "Growth", 50f, false);

                // GetComponentsInChildren also returns the part's own HealthHandler, if any, so it
                // can take this damage a second time.
                HealthHandler[] hs = GrowParts[0].GetComponentsInChildren<HealthHandler>();
                if (BloodyExplosionEffect != null)
                {
                    Instantiate(BloodyExplosionEffect, GrowParts[0].position + Vector3.up * 2, Quaternion.identity);
                    if (GrowingSFXSource != null)
                        Destroy(GrowingSFXSource);
                    Strafe_Utils.PlayAudioAt(BodyPartExplosion[Random.Range(0,BodyPartExplosion.Length)], transform.position, 1f, 5f, 0f, SFXMixer);
                }

                // At most four handlers are damaged, in the order returned.
                for (int i = 0; i < Mathf.Clamp(hs.Length, 0, 4); i++)
                {
                    hs[i].sendDamage(this.gameObject, hs[i], "Growth", 50f, false);
                }
            }
        }
    }
}
