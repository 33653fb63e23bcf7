/*
 * Swells random body parts of nearby enemies over a few seconds and then damages them. Start finds
 * enemies within Radius, skipping turrets and war machines, and calls PickBodyParts
 * RandomGrowCount times per enemy; each call records a collider transform as a new entry in
 * GrowPartChains. Update advances lifeTime and calls explode once it reaches maxLifeTime.
 * LateUpdate scales every recorded part in step with lifeTime. explode destroys this object and
 * sends damage to each surviving part's handler and to up to four handlers found under it.
 */
using UnityEngine;
using UnityEngine.Audio;
using System;
using System.Collections.Generic;

public class GrowExplosion : MonoBehaviour
{
    protected void Start()
    {
        // Only colliders on the enemy layer are returned, so walls and props are never picked.
        Collider[] hits = Physics.OverlapSphere(base.transform.position, this.Radius, Strafe_Utils.OnlyTheseLayers(new int[]
        {
            LayerNumber.Enemies
        }));
        for (int i = 0; i < hits.Length; i++)
        {
            Enemy_Controller found = hits[i].GetComponent<Enemy_Controller>();
            Enemy_Controller enemy = found;
            // OriginalTransforms must be non-empty because each pick draws from it; enemies
            // without that list are left alone.
            if (found && enemy.OriginalTransforms != null && enemy.OriginalTransforms.Count > 0 && enemy.GetComponent<TurretNew_Controller>() == null && enemy.GetComponent<WarMachine_Controller>() == null)
            {
                for (int j = 0; j < this.RandomGrowCount; j++)
                {
                    this.PickBodyParts(SeededRandom.GetSeededRandom<Transform>(enemy.OriginalTransforms, (double)UnityEngine.Random.value));
                }
            }
        }
    }

    protected void Update()
    {
            this.lifeTime += Time.deltaTime;
            // Clamping lands lifeTime exactly on maxLifeTime, so the equality test fires; with the
            // default 5, explode runs on the first frame after 5 seconds.
            this.lifeTime = Mathf.Clamp(this.lifeTime, 0f, (float)this.maxLifeTime);
            if (this.lifeTime == (float)this.maxLifeTime)
            {
                this.explode();
            }
    }

    protected void LateUpdate()
    {
            // Scaling in LateUpdate writes after animation has posed the bones this frame, so the
            // grown scale is what gets rendered.
            if (this.GrowPartChains != null && this.GrowPartChains.Count > 0)
            {
                for (int i = 0; i < this.GrowPartChains.Count; i++)
                {
                    for (int j = 0; j < this.GrowPartChains[i].Count; j++)
                    {
                        // The looping growth sound is created once, on the first part processed,
                        // and parented so it follows this effect.
                        if (this.GrowingSFXSource == null)
                    {
                        this.GrowingSFXSource = Strafe_Utils.PlayAudioAt(this.GrowingSFX, base.transform.position, 0.8f, 5f, 0f, this.SFXMixer, true, 1f, 1.01f);
                        this.GrowingSFXSource.transform.parent = base.transform;
                    }
                        // Parts whose enemy was destroyed compare equal to null in Unity and are
                        // skipped rather than scaled. Each chain holds the single transform added
                        // by PickBodyParts, so [i][0] and [i][j] are the same part here.
                        if (this.GrowPartChains[i][0] == null || this.GrowPartChains[i][j] == null)
                        {
                            continue;
                        }
                        // With MaxGrow 2.5 and maxLifeTime 5, lifeTime 1 gives 0.5, which is
                        // clamped up to 1; lifeTime 4 gives 2.0 and lifeTime 5 gives 2.5. Parts
                        // therefore start visibly growing after 2 seconds.
                        float growth = Mathf.Clamp(this.MaxGrow * (this.lifeTime / (float)this.maxLifeTime), 1f, this.MaxGrow);
                        Vector3 scale = Vector3.one;
                        CapsuleCollider capsule = this.GrowPartChains[i][0].GetComponent<CapsuleCollider>();
                        // Each axis gets up to 0.2 of fresh random jitter every frame, which makes
                        // the swelling part quiver.
                        scale.Scale(new Vector3(growth + UnityEngine.Random.value * 0.2f, growth + UnityEngine.Random.value * 0.2f, growth + UnityEngine.Random.value * 0.2f));
                        // For capsules, direction 0, 1 and 2 are the X, Y and Z long axis. That
                        // axis is held at 1 so the limb thickens but does not lengthen, and the
                        // whole result is then raised by 1.3.
                        if (capsule != null)
                        {
                            if (capsule.direction == 0)
                            {
                                scale.x = 1f;
                            }
                            if (capsule.direction == 1)
                            {
                                scale.y = 1f;
                            }
                            if (capsule.direction == 2)
                            {
                                scale.z = 1f;
                            }
                            scale *= 1.3f;
                        }
                        Vector3 previousScale = this.GrowPartChains[i][j].localScale;
                        this.GrowPartChains[i][j].localScale = scale;
                        // Children are scaled by the inverse of the parent's scale change to offset
                        // the inherited parent scale.
                        for (int k = 0; k < this.GrowPartChains[i][j].childCount; k++)
                        {
                            Vector3 childScale = this.GrowPartChains[i][j].GetChild(k).localScale;
                            // If a part's x scale goes from 2.0 to 2.2, a child at 0.5 becomes 0.5
                            // × 2.0 / 2.2 ≈ 0.455.
                            childScale.Scale(new Vector3(previousScale.x / scale.x, previousScale.y / scale.y, previousScale.z / scale.z));
                            this.GrowPartChains[i][j].GetChild(k).localScale = childScale;
                        }
                    }
                }
            }
        
    }

    /// <summary>
    /// Looks for a collider on t or its descendants, then on its ancestors, and starts a new chain
    /// with that collider's transform. Nothing is added if no collider is found.
    /// </summary>
    public void PickBodyParts(Transform t)
    {
        if (this.GrowPartChains == null)
        {
            this.GrowPartChains = new System.Collections.Generic.List<System.Collections.Generic.List<Transform>>();
        }
        Collider collider = t.GetComponentInChildren<Collider>();
        if (collider == null)
        {
            collider = t.GetComponentInParent<Collider>();
        }
        if (collider == null)
        {
            return;
        }
        // A collider at the hierarchy root is kept only when Random.value is at least 0.9, which
        // is about one pick in ten.
        if (collider.transform.parent == null && UnityEngine.Random.value < 0.9f)
        {
            return;
        }
        this.GrowPartChains.Add(new System.Collections.Generic.List<Transform>());
        this.GrowPartChains[this.GrowPartChains.Count - 1].Add(collider.transform);
    }

    /// <summary>
    /// Destroy on the GameObject takes effect at the end of the frame, so the damage loop below
    /// still runs.
    /// </summary>
    public void explode()
    {
        UnityEngine.Object.Destroy(base.gameObject);
        if (this.GrowPartChains != null)
        {
            for (int i = 0; i < this.GrowPartChains.Count; i++)
            {
                if (this.GrowPartChains[i][0] != null)
                {
                    HealthHandler healthHandler = HealthHandler.getHandler(this.GrowPartChains[i][0].gameObject);
                    if (healthHandler != null)
                    {
                        healthHandler.sendDamage(base.gameObject, healthHandler, "Growth", 50f, false);
                    }
                    // GetComponentsInChildren also returns handlers on the part's own object; the
                    // loop further down damages at most the first four.
                    HealthHandler[] componentsInChildren = this.GrowPartChains[i][0].GetComponentsInChildren<HealthHandler>();
                    // The gore effect spawns 2 units above each part, and the growth sound is cut,
                    // only when BloodyExplosionEffect is assigned. Each such part also plays one
                    // random BodyPartExplosion clip; the integer Random.Range excludes its upper
                    // bound, so every index can be chosen.
                    if (this.BloodyExplosionEffect != null)
                    {
                        UnityEngine.Object.Instantiate(this.BloodyExplosionEffect, this.GrowPartChains[i][0].position + Vector3.up * 2f, Quaternion.identity);
                        if (this.GrowingSFXSource != null)
                        {
                            UnityEngine.Object.Destroy(this.GrowingSFXSource);
                        }
                        Strafe_Utils.PlayAudioAt(this.BodyPartExplosion[UnityEngine.Random.Range(0, this.BodyPartExplosion.Length)], base.transform.position, 1f, 5f, 0f, this.SFXMixer, true, 1f, 1.01f);
                    }
                    for (int j = 0; j < Mathf.Clamp(componentsInChildren.Length, 0, 4); j++)
                    {
                        componentsInChildren[j].sendDamage(base.gameObject, componentsInChildren[j], "Growth", 50f, false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Seconds since spawn, held between 0 and maxLifeTime.
    /// </summary>
    protected float lifeTime;

    protected bool grow;

    /// <summary>
    /// One list per picked part; it stays null until PickBodyParts first runs.
    /// </summary>
    protected System.Collections.Generic.List<System.Collections.Generic.List<Transform>> GrowPartChains;

    public GameObject BloodyExplosionEffect;

    public AudioClip GrowingSFX;

    private AudioSource GrowingSFXSource;

    public AudioMixerGroup SFXMixer;

    /// <summary>
    /// Seconds until explode; it also sets the pace of growth.
    /// </summary>
    public int maxLifeTime = 5;

    /// <summary>
    /// Peak scale factor, reached when lifeTime hits maxLifeTime.
    /// </summary>
    public float MaxGrow = 2.5f;

    public float Radius = 4f;

    public AudioClip[] BodyPartExplosion;

    /// <summary>
    /// Number of random picks per enemy; the same transform may come up more than once.
    /// </summary>
    public int RandomGrowCount = 3;
}
