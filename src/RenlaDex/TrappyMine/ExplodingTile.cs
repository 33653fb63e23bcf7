/*
 * A falling tile whose first kill frees its map cell and lights a fuse. The fuse is a coroutine
 * that flashes between two sprites and ends by spawning loot, a pooled explosion and a sound, then
 * returns the tile to the pool. A second kill during the fuse, from anything except an explosion,
 * stops the fuse and explodes at once. isExploding and the sprite are reset on each fade-in, so a
 * pooled tile starts unlit.
 */
using UnityEngine;
using System.Collections;

namespace RenlaDex.TrappyMine
{
	public class ExplodingTile : FallingTile
	{
		/// <summary>
		/// This value is added to the fuse counter once per flash wait, instead of measuring
		/// elapsed time. It equals the flashInterval wait, so the counter tracks the seconds
		/// actually waited.
		/// </summary>
		private const float interval = 0.075f;
		[SerializeField]
		private float fuseDuration = 2;
		[SerializeField]
		private Sprite sprite, invertedSprite;
		[SerializeField]
		private GameObject explosionPrefab;
		private bool isExploding;

		private WaitForSeconds flashInterval = new WaitForSeconds (0.075f);

		protected override void OnFadeInStart() 
		{
			base.OnFadeInStart ();
			isExploding = false;
			if (spriteRenderer == null) {
				spriteRenderer = GetComponent<SpriteRenderer> ();
			}
			spriteRenderer.sprite = sprite;
		}

		protected override void OnDamageTaken(DamageType damageType){}

		protected override void OnKill (DamageType damageType)
		{
			// The first kill only lights the fuse. The object stays alive until Explode finishes.
			if (isExploding == false) {
				map.HandleDisabledTile (x, y);
				isExploding = true;
				StartCoroutine (Explode ());

			} 
			else if (isExploding == true && damageType != DamageType.Explosion) {
				// Stopping the fuse keeps Explode from spawning a second explosion after this
				// immediate one. Because explosion damage is excluded above, a nearby blast cannot
				// cut the fuse short.
				StopAllCoroutines ();

				map.HandleDisabledTile (x, y);
				SpawnLoot ();

				GameObject go = ObjectPoolController.Instantiate (explosionPrefab, transform.position, Quaternion.identity);
				GameController.AddToContainer(go.transform);
				TMAudioController.Play ("explosion", transform.localPosition.x);

				ObjectPoolController.Destroy (gameObject);
			}
		}

		public IEnumerator Explode()
		{
			float currentTime = 0;

			TMAudioController.Play ("hiss", transform.localPosition.x);

			// Each loop is one flash cycle of two 0.075 s waits, adding 0.15 to the counter. With
			// the default 2 s fuse, the counter reads 1.95 after 13 cycles, so a 14th cycle runs
			// and the fuse ends at 2.1.
			while (currentTime < fuseDuration)
			{
				spriteRenderer.sprite = invertedSprite;

				yield return flashInterval;

				currentTime += interval;

				spriteRenderer.sprite = sprite;

				yield return flashInterval;

				currentTime += interval;
			}

			SpawnLoot ();

			GameObject explosion = ObjectPoolController.Instantiate(explosionPrefab, transform.position, Quaternion.identity);
			GameController.AddToContainer(explosion.transform);
			TMAudioController.Play ("explosion", transform.localPosition.x);
			ObjectPoolController.Destroy(gameObject);
		}

		/// <summary>
		/// This replaces the base long-fall check. Every long fall deals 5 fall damage, which kills
		/// the tile and lights the fuse when it has 5 or fewer hit points left.
		/// </summary>
		protected override void OnLongFall()
		{
			Damage (5, DamageType.Fall);
		}
	}	
}
