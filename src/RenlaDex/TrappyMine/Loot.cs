/*
 * A collectible that bursts out in a random direction when it appears and makes a sound on hard
 * landings. Awake clears its velocity. It also gives loot with a SpriteRenderer a higher sorting
 * order than the loot before it, from a counter shared by all loot, so newer pieces draw on top.
 * Start then applies one impulse of size magnitude in a random direction, and Crush returns the
 * object to the pool.
 */
using UnityEngine;

namespace RenlaDex.TrappyMine
{
    public class Loot : MonoBehaviour, ICrushable
    {
        [SerializeField]
        private Rigidbody2D _rigidbody2D;

        [SerializeField]
        private int value = 0;

        public LootType lootType;

        private Vector3 newPosition;

        [SerializeField]
        private float magnitude = 200f;

        [SerializeField]
        private float minCollisionVelocityForSound = 100f;

        public string pickupSound = string.Empty;

        private static int SORTING_ORDER = 0;

        /// <summary>
        /// -1 marks an order not yet assigned, so each object takes a number from the counter at
        /// most once.
        /// </summary>
        private int sortingOrder = -1;

        private bool positionRequiresRounding = true;

        public int Value
        {
            get
            {
                return value;
            }
        }

        private void Awake()
        {
            if(_rigidbody2D == null)
            {
                _rigidbody2D = GetComponent<Rigidbody2D>();
            }

            _rigidbody2D.velocity = Vector2.zero;

            if(sortingOrder == -1)
            {
                SpriteRenderer sr = GetComponent<SpriteRenderer>();
                
                if(sr != null)
                {
                    SORTING_ORDER++;
                    sortingOrder = SORTING_ORDER;
                    sr.sortingOrder = sortingOrder;
                }
            }
        }

        private void Start()
        {
            // Normalizing keeps the direction but fixes the strength at magnitude. A sample of
            // exactly zero gives no push.
            _rigidbody2D.AddForce(Random.insideUnitCircle.normalized * magnitude, ForceMode2D.Impulse);
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            // The squared speed is compared, so the default of 100 means a relative speed above 10
            // units per second.
            if(collision.relativeVelocity.sqrMagnitude > minCollisionVelocityForSound)
            {
                TMAudioController.Play("fall", transform.localPosition.x, null, 0.5f);
            }
        }

        public void Crush()
        {
            ObjectPoolController.Destroy(gameObject);
        }
    }
}
