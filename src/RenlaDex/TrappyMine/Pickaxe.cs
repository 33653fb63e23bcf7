/*
 * On dig input, it plays a swing sound and casts a ray from the dig point for the requested
 * direction. Every IDamageable hit within digDistance takes 1 pickaxe damage, so one swing can
 * damage several tiles. It then triggers the Swing animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace RenlaDex.TrappyMine
{
	public class Pickaxe : MonoBehaviour
	{
		[SerializeField]
		private IInput input;

		private Dictionary<Vector3, Transform> digDirectionTransformDict = new Dictionary<Vector3, Transform>();
		[SerializeField]
		private Transform digPointUp, digPointDown, digPointLeft, digPointRight;
		[SerializeField]
		private LayerMask layerMask;
		[SerializeField]
		private Animator pickaxeAnimator;
		[SerializeField]
		private float digDistance = 0.5f;
		[SerializeField]
		private Sprite pickaxeSprite, pickaxeSwingSprite;
		[SerializeField]
		private SpriteRenderer pickaxeSpriteRenderer;

		private void Awake()
		{
			// This overwrites any serialized value with the IInput found on this object.
			input = GetComponent<IInput>();

			// Only the four unit axis vectors are keys, so DigDirection must be exactly one of
			// them. Any other value makes the lookup in Dig throw KeyNotFoundException.
			digDirectionTransformDict.Add (Vector3.up, digPointUp);
			digDirectionTransformDict.Add (Vector3.down, digPointDown);
			digDirectionTransformDict.Add (Vector3.left, digPointLeft);
			digDirectionTransformDict.Add (Vector3.right, digPointRight);
		}

		private void Update()
		{
			if (input != null && input.Dig)
			{
				TMAudioController.Play("swing", transform.localPosition.x);
				Dig(input.DigDirection);
			}
		}

		private void Dig(Vector3 digDirection)
		{
			RaycastHit2D[] hits = Physics2D.RaycastAll (digDirectionTransformDict[digDirection].position, digDirection, digDistance, layerMask);

			for (int i = 0; i < hits.Length; i++) {
				if (hits [i].collider != null) {
					IDamageable d = hits [i].collider.GetComponent<IDamageable> ();
					if (d != null) {
						d.Damage (1, DamageType.Pickaxe);
					}
				}
			}

			pickaxeAnimator.SetTrigger ("Swing");
		}

		private IEnumerator Swing()
		{
			pickaxeSpriteRenderer.sprite = pickaxeSwingSprite;

			yield return null;
			yield return null;
			yield return null;
			yield return null;

			pickaxeSpriteRenderer.sprite = pickaxeSprite;
		}
	}
}
