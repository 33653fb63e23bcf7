/*
 * Counts down a fuse and then turns into a pooled explosion. After fuseDuration seconds, Start
 * spawns explosionPrefab at the bomb's position, parents it under the game's spawn container,
 * plays the explosion sound and returns the bomb to the pool. Damage and Crush skip the wait and
 * detonate at once, stopping the fuse coroutine first.
 */
using System.Collections;
using UnityEngine;

namespace RenlaDex.TrappyMine
{
    public class Bomb : MonoBehaviour, ICrushable, IDamageable
    {
        public GameObject explosionPrefab;

        public float fuseDuration = 1.0f;

        /// <summary>
        /// Because Start returns IEnumerator, Unity runs it as a coroutine, so the fuse wait
        /// suspends only this bomb and not the frame.
        /// </summary>
        private IEnumerator Start()
        {
            yield return new WaitForSeconds(fuseDuration);

            GameObject explosionGO = ObjectPoolController.Instantiate(explosionPrefab, transform.position, Quaternion.identity);

            GameController.AddToContainer(explosionGO.transform);

            TMAudioController.Play("explosion", transform.localPosition.x, null, 0.0f);

            ObjectPoolController.Destroy(gameObject);
        }

        public bool Damage(int damageAmount, DamageType damageType)
        {
            StopAllCoroutines();

            GameObject explosionGO = ObjectPoolController.Instantiate(explosionPrefab, transform.position, Quaternion.identity);

            GameController.AddToContainer(explosionGO.transform);

            ObjectPoolController.Destroy(gameObject);

            return true;
        }

        public void Crush()
        {
            StopAllCoroutines();

            GameObject explosionGO = ObjectPoolController.Instantiate(explosionPrefab, transform.position, Quaternion.identity);

            GameController.AddToContainer(explosionGO.transform);

            ObjectPoolController.Destroy(gameObject);
        }
    }
}
