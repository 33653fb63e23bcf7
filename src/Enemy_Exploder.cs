/*
 * Blows apart the body it sits on, once, on its first Update. It can zero its own health first,
 * then picks child body parts by chance and hits each chosen part with distance-scaled damage and
 * explosion force.
 */
using UnityEngine;
using System.Collections.Generic;

public class Enemy_Exploder : MonoBehaviour
{
    public float explosionRadius;
    public float explosionUpModifier;
    public float explosionForce;
    public bool forceKill;
    bool ran = false;

    public float headExplodeChance = 1f;
    public float OtherChance = 0.5f;

    private float maxDamage = 1000000;

    private void Update()
    {
        if (!ran)
        {
            if (forceKill)
            {
                gameObject.GetComponent<HealthHandler>().health = 0.0f;
            }
            Vector3 detonator = transform.position;
            // Only colliders with a BodyPartHealth can be chosen. Each rolls a value between 0 and
            // 1, compared against headExplodeChance for the head and OtherChance for every other
            // part.
            Collider[] cols = gameObject.GetComponentsInChildren<Collider>();
            List<Collider> kaboomed = new List<Collider>();
            foreach(Collider c in cols)
            {
                float rand = Random.value;
                BodyPartHealth health = c.gameObject.GetComponent<BodyPartHealth>();
                if(health != null)
                {
                    if(health.bodyPartID == "Head")
                    {
                        if(rand < headExplodeChance)
                        {
                            kaboomed.Add(c);
                        }

                    }
                    else
                    {
                        if(rand < OtherChance)
                        {
                            kaboomed.Add(c);
                        }
                    }
                }
            }
            foreach (Collider c in kaboomed)
            {
                // Skips colliders destroyed in the meantime, which Unity's overloaded bool test
                // treats as false.
                if (c)
                {
                    // This local hides the field; damage falls off with distance and is zero at or
                    // beyond the radius.
                    float explosionRadius = Vector3.Distance(c.transform.position, detonator);
                    explosionRadius = Mathf.Abs(explosionRadius);
                    float distanceNormalized = explosionRadius / this.explosionRadius;

                    HealthHandler hh = HealthHandler.getHandler(c.gameObject);
                    if (hh != null)
                    {
                        // Damage falls linearly from 1000000: a part 2 units from the centre with
                        // radius 5 gets 1000000 × 0.6 = 600000.
                        hh.sendDamage(gameObject, hh, "Barrel", (int)(maxDamage * Mathf.Clamp01(1f - distanceNormalized)), false);
                    }
                    if (c.GetComponent<Rigidbody>() != null)
                    {
                        c.GetComponent<Rigidbody>().AddExplosionForce(explosionForce, detonator, this.explosionRadius, explosionUpModifier);
                    }

                }
            }

            // Set after the loop, so the whole sequence runs a single time per component.
            ran = true;
        }
    }
}
