/*
 * Base block that takes damage through IDamageable and fades in from black each time it is
 * enabled. Subclasses customise it through virtual hooks. OnEnable resets hit points and state and
 * starts FadeIn, which calls OnFadeInStart and, after the fade and one extra frame,
 * OnFadeInComplete. Damage that takes hit points to zero or below runs Kill, which plays the hit
 * effect, spawns particles, counts the block and calls OnKill. Reuse from the object pool relies
 * on OnEnable doing all of this resetting.
 */
using UnityEngine;
using System.Collections;

namespace RenlaDex.TrappyMine
{
    public class Tile : MonoBehaviour, IDamageable
    {
        public Map map;
        public int x, y;
        protected SpriteRenderer spriteRenderer;
        public GameObject particlePrefab;
        /// <summary>
        /// Each colour channel rises by 5 per second, so a fade from black takes about 0.2 s.
        /// </summary>
        private float fadeInAmount = 5f; 
        public int hitPoints = 1;
        private int currentHitPoints = 1;
        private Color fadeInColor = Color.black;
        public string hitSound = string.Empty;
		public bool fadeIn = true;
		private Vector3 hitScale = new Vector3 (1.125f, 1.125f, 1.125f);
		private WaitForSeconds hitDelay = new WaitForSeconds (0.1f);
		private bool killing = false;

        protected virtual void Awake()
        {
			if (spriteRenderer == null) {
				spriteRenderer = GetComponentInChildren<SpriteRenderer> ();
			}
        }

        private void OnEnable()
        {
			if (fadeIn) {
				fadeInColor = Color.black;
				spriteRenderer.color = fadeInColor;
			} else {
				fadeInColor = Color.white;
				spriteRenderer.color = fadeInColor;
			}
            currentHitPoints = hitPoints;
            killing = false;
            // The scale is reset because OnDisable may have stopped HitEffect before it restored
            // the sprite's scale.
            spriteRenderer.transform.localScale = Vector3.one;
            StartCoroutine(FadeIn());
        }

        private void OnDisable()
        {
            StopAllCoroutines();
        }

        public bool Damage(int damage, DamageType damageType)
        {
			// A tile with no map assigned ignores all damage and reports that it was not
			// destroyed.
			if (map != null) {
				if (damageType == DamageType.Pickaxe) {
					TMAudioController.Play (hitSound, transform.localPosition.x, null, 0.7f);
				}

				currentHitPoints -= damage;

				// Damage that drops hit points to zero or below starts the kill. Further hits
				// before the kill finishes do not start another Kill.
				if (currentHitPoints > 0) {
					StartCoroutine (HitEffect ());
					OnDamageTaken (damageType);
					return false;
				} else {
					if (!killing) {
						killing = true;
						StartCoroutine (Kill (damageType));
					}
					// True is returned for every hit at or below zero, including hits that land
					// while Kill is still running.
					return true;
				}
			} else {
				return false;
			}
        }

		IEnumerator HitEffect()
		{
			spriteRenderer.transform.localScale = hitScale;
			yield return hitDelay;
			spriteRenderer.transform.localScale = Vector3.one;
		}

        virtual protected void OnDamageTaken(DamageType damageType)
        {
        }

        private IEnumerator Kill(DamageType damageType)
        {
			yield return StartCoroutine (HitEffect ());

            ParticleFactory.Explosion(transform.position);
            GameController.Instance.BlocksDestroyed++;
            OnKill(damageType);
            // killing is cleared only after OnKill. Damage arriving afterwards on a tile that is
            // still active therefore starts another Kill, which ExplodingTile relies on for its
            // second kill.
            killing = false;
        }

        virtual protected void OnKill(DamageType damageType)
        {
        }

        virtual protected void SpawnLoot()
        {
            // Each LootSpawn component on this object spawns once per call.
            LootSpawn[] loot = GetComponents<LootSpawn>();
            if (loot.Length > 0)
            {
                for (int i = 0; i < loot.Length; i++)
                {
                    loot[i].Spawn();
                }
            }
        }

        private IEnumerator FadeIn()
        {
			OnFadeInStart ();

			if (!fadeIn) {
				fadeInColor = Color.white;
				spriteRenderer.color = fadeInColor;
			} else {
				// Only the red channel is tested, because the three channels rise together. They
				// end slightly above 1.
				while (fadeInColor.r < 1) {
					fadeInColor.r += fadeInAmount * Time.deltaTime;
					fadeInColor.g += fadeInAmount * Time.deltaTime;
					fadeInColor.b += fadeInAmount * Time.deltaTime;
					spriteRenderer.color = fadeInColor;
					yield return null;
				}
			}
            // The extra frame separates the final colour from OnFadeInComplete, which is where
            // falling tiles become able to move.
            yield return null;
			OnFadeInComplete ();
        }

        virtual protected void OnFadeInStart()
        {
        }

        virtual protected void OnFadeInComplete()
        {
        }
    }
}
