/*
 * A tile that becomes mobile once its fade-in finishes. It watches for empty space below, shakes,
 * and then falls each frame under twice the game's gravity. While falling, it box-casts ahead to
 * crush ICrushables and raycasts down to find a landing surface. On landing it snaps to the
 * half-unit grid and plays a sound. A fall longer than longFallHeight can crush whatever the tile
 * landed on and triggers OnLongFall. All motion state resets in OnFadeInStart, so a pooled tile
 * starts idle.
 */
using UnityEngine;
using System.Collections;

namespace RenlaDex.TrappyMine
{
	public class FallingTile : Tile
	{
		public LayerMask fallingLayerMask, crushingLayerMask;
		private bool canFall, isFalling, isPreparingToFall, hasShaken;
		[SerializeField]
		private float shakeMagnitude = 0.1f;
		[SerializeField]
		private float shakeCount = 5;
		private float velocity;
		private Vector3 newPosition;
		private BoxCollider2D boxCollider;
		[SerializeField]
		private bool applyDamageOnLongLanding;
		private float fallStartHeight;
		[SerializeField]
		private float longFallHeight = 1.9f;
		public bool shakeOnceOnly;

		/// <summary>
		/// This static buffer is shared by the non-allocating casts of all falling tiles. Each cast
		/// overwrites it, and any hits beyond 20 are not returned.
		/// </summary>
		public static RaycastHit2D[] fallingRaycastHits = new RaycastHit2D[20];
		public Vector2 crushCastSize = new Vector2(0.8f, 1.0f);
	
		protected override void OnFadeInStart()
		{
			if (boxCollider == null) {
				boxCollider = GetComponent<BoxCollider2D>();
			}
			canFall = false;
			isPreparingToFall = false;
			isFalling = false;
			velocity = 0;
			hasShaken = false;
		}

		/// <summary>
		/// The map is notified about this cell as soon as the tile becomes able to fall, not only
		/// when it is destroyed.
		/// </summary>
		protected override void OnFadeInComplete()
		{
			canFall = true;
			map.HandleDisabledTile(x, y);
		}

		protected override void OnKill(DamageType damageType)
		{
			map.HandleDisabledTile(x, y);
			ObjectPoolController.Destroy(gameObject);
			SpawnLoot();
		}

		virtual protected void Update()
		{
			if (canFall == true)
			{
				if (isFalling == false && isPreparingToFall == false) 
				{
					// The 0.625 ray reaches just past the bottom edge of a unit tile. A count of
					// at most 1 is treated as empty space below, allowing for the one hit that can
					// be this tile's own collider; the landing loop skips boxCollider in the same
					// way.
					if (Physics2D.RaycastNonAlloc(transform.position, Vector2.down, fallingRaycastHits, 0.5f + 0.125f, fallingLayerMask) <= 1) {
						velocity = 0;
						isPreparingToFall = true;
						StartCoroutine (Shake ());
					}
				}
				else if (isPreparingToFall == false)
				{
					newPosition = transform.position;

					// Velocity grows by twice the game's Gravity per second. Displacement takes
					// the absolute value, so the tile moves downward whatever Gravity's sign.
					velocity += GameController.Instance.Gravity * 2 * Time.deltaTime;
					float displacement = Mathf.Abs(velocity * Time.deltaTime);

					// Crush any ICrushables we hit first
					int hitCount = Physics2D.BoxCastNonAlloc(newPosition, crushCastSize, 0, Vector2.down, fallingRaycastHits, displacement + 0.2f, crushingLayerMask);
					// The box cast above reaches 0.2 beyond this frame's step, so crushables just
					// below the tile are hit before the landing is resolved.
					if (hitCount > 0)
					{
						for (int i = 0; i < hitCount; i++)
						{
							ICrushable crushable = fallingRaycastHits[i].collider.GetComponent<ICrushable>();
							if (crushable != null)
							{
								crushable.Crush();
							}
						}
					}

					// Now deal with falling tile stuff
					hitCount = Physics2D.RaycastNonAlloc(newPosition, Vector2.down, fallingRaycastHits, displacement + 0.5f, fallingLayerMask);

					// The landing ray reaches 0.5 beyond this frame's step, measured from the
					// centre. The first hit in the buffer that isn't this tile's own collider sets
					// the step to distance − 0.5, which places the bottom edge on the surface. For
					// example, a hit at 0.7 gives a step of 0.2.
					bool collided = false;
					Collider2D landingCollider = null;
					if (hitCount > 0)
					{
						for (int i = 0; i < hitCount; i++)
						{
							if (fallingRaycastHits[i].collider != boxCollider)
							{
								displacement = (fallingRaycastHits[i].distance - 0.5f);
								velocity = 0;
								collided = true;
								landingCollider = fallingRaycastHits[i].collider;
								break;
							}
						}
					}

					newPosition.y -= displacement;

					if (collided == true)
					{
						// Flooring and adding 0.5 puts the centre on a half unit. For example, y =
						// 3.47 becomes 3.5.
						newPosition.y = Mathf.Floor(newPosition.y) + 0.5f;
						isFalling = false;
                        TMAudioController.Play("fall", transform.localPosition.x);

						// The drop is measured from the height recorded when the shake ended. With
						// the default 1.9, a one-cell drop (1.0) is short, and a drop of two cells
						// (2.0) counts as long.
						if (fallStartHeight - newPosition.y > longFallHeight)
                        {
                            // When this option is enabled, 1000 crush damage goes to the
                            // IDamageable the tile landed on, if it has one.
                            if (landingCollider != null && applyDamageOnLongLanding)
							{
								IDamageable dam = landingCollider.GetComponent<IDamageable>();
								if (dam != null)
								{
									dam.Damage(1000, DamageType.Crush);
								}
							}

							OnLongFall();
						}
					}
					transform.position = newPosition;
				}
			}
		}
						
		virtual protected void OnLongFall()
		{
			// A long fall destroys the tile with 3000 fall damage only near the bottom of the
			// level, where local y is below 6 minus the game height.
			if (transform.localPosition.y < -GameController.Instance.Height + 6)
            {
                Damage(3000, DamageType.Fall);
            }
		}

		IEnumerator Shake()
		{
			// With shakeOnceOnly set, later drops skip the shake and fall at once. hasShaken is
			// cleared on every fade-in.
			if (hasShaken == false || shakeOnceOnly == false) 
			{
				Vector3 originalPosition = transform.position;
				int currentShakeCount = 0;

				while (currentShakeCount < shakeCount) 
				{
					// Each step offsets the tile sideways by up to shakeMagnitude for one frame,
					// then restores it. The default 5 steps therefore take 10 frames.
					transform.position += Vector3.right * Random.Range (-shakeMagnitude, shakeMagnitude);
					yield return null;

					transform.position = originalPosition;
					yield return null;

					++currentShakeCount;
				}

				hasShaken = true;
			}

			// Falling begins from here. Since the last shake step restored the original position,
			// fallStartHeight is the resting height.
			isPreparingToFall = false;
			isFalling = true;
			fallStartHeight = transform.position.y;
		}
	}
}
