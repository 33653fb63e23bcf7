/*
 * Damages and pushes whatever lies near a spawned explosion in three timed pulses, then returns
 * the explosion to the pool. Awake starts Explode, which waits a frame, picks a random
 * quarter-turn rotation and queries colliders within explosionRadius on layerMask into a shared
 * buffer. The first two pulses deal 10 explosion damage to each IDamageable hit. The third deals
 * 1000, and pushes anything that has a Rigidbody2D but no IDamageable through AddExplosionForce.
 */
using System.Collections;
using UnityEngine;

namespace RenlaDex.TrappyMine
{
    public class Explosion : MonoBehaviour
    {
        [SerializeField]
        private LayerMask layerMask;

        [SerializeField]
        private float explosionRadius = 2.0f;

        [SerializeField]
        private float explosionForce = 250.0f;

        private WaitForSeconds waitForSeconds;

        /// <summary>
        /// Shared by all explosions so the queries don't allocate; a query fills at most 75
        /// entries, and further colliders in range are not reported. Each pulse reads the buffer
        /// straight after filling it, before yielding.
        /// </summary>
        private static Collider2D[] explosionColliders = new Collider2D[75];

        private void Awake()
        {
            // A single cached 0.06 s wait is reused for the gaps between pulses.
            if (waitForSeconds == null)
            {
                waitForSeconds = new WaitForSeconds(0.06f);
            }

            StartCoroutine(Explode());
        }

        private IEnumerator Explode()
        {
            yield return null;

            // Random.Range with ints excludes the upper bound, so the angle is 0, 90, 180 or 270
            // degrees.
            transform.rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, Random.Range(0, 4) * 90));

            // First blast
            int numberOfColliders = Physics2D.OverlapCircleNonAlloc(transform.position, explosionRadius, explosionColliders, layerMask);

            for (int i = 0; i < numberOfColliders; i++)
            {
                IDamageable damageable = explosionColliders[i].GetComponent<IDamageable>();
                if (damageable != null)
                {
                    damageable.Damage(10, DamageType.Explosion);
                }
            }

            yield return waitForSeconds;

            // Second blast
            numberOfColliders = Physics2D.OverlapCircleNonAlloc(transform.position, explosionRadius, explosionColliders, layerMask);

            for (int i = 0; i < numberOfColliders; i++)
            {
                IDamageable damageable = explosionColliders[i].GetComponent<IDamageable>();
                if (damageable != null)
                {
                    damageable.Damage(10, DamageType.Explosion);
                }
            }

            yield return waitForSeconds;

            // Third blast
            numberOfColliders = Physics2D.OverlapCircleNonAlloc(transform.position, explosionRadius, explosionColliders, layerMask);

            for (int i = 0; i < numberOfColliders; i++)
            {
                IDamageable damageable = explosionColliders[i].GetComponent<IDamageable>();
                if (damageable != null)
                {
                    damageable.Damage(1000, DamageType.Explosion);
                }
                else
                {
                    Rigidbody2D rb = explosionColliders[i].attachedRigidbody;

                    if (rb != null)
                    {
                        // Twice the blast radius is used as the falloff distance, so a body at the
                        // edge of the query circle still gets half force: at distance r the factor
                        // is 1 - r/2r = 0.5.
                        AddExplosionForce(rb, explosionForce, transform.position, explosionRadius * 2.0f);
                    }
                }
            }

            yield return new WaitForSeconds(0.75f);

            yield return waitForSeconds;

            ObjectPoolController.Destroy(gameObject);
        }

        /// <summary>
        /// Force falls off linearly from full at the centre to nothing at expRadius. With expForce
        /// 250 and expRadius 4, a body 1 unit away gets 250 × 0.75 = 187.5 pointing away from the
        /// blast, and anything beyond 4 is clamped to 0. A body exactly at the centre has a zero
        /// direction and gets no push.
        /// </summary>
        public static void AddExplosionForce(Rigidbody2D body, float expForce, Vector3 expPosition, float expRadius)
        {
            var dir = (body.transform.position - expPosition);

            float calc = 1 - (dir.magnitude / expRadius);

            if (calc <= 0)
            {
                calc = 0;
            }

            body.AddForce(dir.normalized * expForce * calc);
        }
    }
}
