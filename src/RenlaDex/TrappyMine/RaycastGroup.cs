/*
 * Corrects movement for a box-shaped mover. Each axis has three ray origins: the box centre and
 * two points just inside opposite edges. These rays are cast along the movement direction, and the
 * move is shortened so the box stops short of any collider on layerMask. Awake builds the origin
 * child objects and the per-axis half-size lookup, so CorrectMovement can only be called after
 * Awake.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RenlaDex.TrappyMine
{
	public class RaycastGroup : MonoBehaviour
	{
		[SerializeField]
		private Vector3 halfSize;
		[SerializeField]
		private Vector3 center;
		[SerializeField]
		private LayerMask layerMask;

		private Transform[] verticalOriginTransforms = new Transform[3];
		private Transform[] horizontalOriginTransforms = new Transform[3];
		private Dictionary<Vector3, Transform[]> axisOriginDictionary;
		private Dictionary<Vector3, float> axisSizeDictionary;

		private void Awake()
		{
			CreateRayOriginTransforms();

			axisSizeDictionary = new Dictionary<Vector3, float>();
			axisSizeDictionary.Add(Vector3.up, halfSize.y);
			axisSizeDictionary.Add(Vector3.right, halfSize.x);
		}

		private void CreateRayOriginTransforms()
		{
			Transform t = new GameObject("Ray Origin - Center").transform;
			t.SetParent(transform);
			t.localPosition = center;
			verticalOriginTransforms[1] = t;
			horizontalOriginTransforms[1] = t;

			verticalOriginTransforms[0] = new GameObject("Ray Origin - Left").transform;
			verticalOriginTransforms[0].SetParent(transform);
			// Edge origins sit 0.01 inside the box, so each ray starts within the box rather than
			// on its boundary.
			verticalOriginTransforms[0].localPosition = center + (Vector3.right) * -(halfSize.x - 0.01f);

			verticalOriginTransforms[2] = new GameObject("Ray Origin - Right").transform;
			verticalOriginTransforms[2].SetParent(transform);
			verticalOriginTransforms[2].localPosition = center + (Vector3.right) * (halfSize.x - 0.01f);

			horizontalOriginTransforms[0] = new GameObject("Ray Origin - Top").transform;
			horizontalOriginTransforms[0].SetParent(transform);
			horizontalOriginTransforms[0].localPosition = center + (Vector3.up) * (halfSize.y - 0.01f);
		
			horizontalOriginTransforms[2] = new GameObject("Ray Origin - Bottom").transform;
			horizontalOriginTransforms[2].SetParent(transform);
			horizontalOriginTransforms[2].localPosition = center + (Vector3.up)* -(halfSize.y - 0.01f);

			axisOriginDictionary = new Dictionary<Vector3, Transform[]>();
			axisOriginDictionary.Add(Vector3.up, verticalOriginTransforms);
			axisOriginDictionary.Add(Vector3.right, horizontalOriginTransforms);
		}

		public bool CorrectMovement(float movement, Vector3 axis, out float correctedMovement)
		{
			bool collision = false;
			float absoluteMovement = Mathf.Abs(movement);
			float directionSign = Mathf.Sign(movement);
			correctedMovement = absoluteMovement;
			
			// Only Vector3.up and Vector3.right are keys, and the sign of movement chooses the
			// direction. Passing Vector3.down or Vector3.left throws.
			Transform[] originTransforms = axisOriginDictionary[axis];
			float size = axisSizeDictionary[axis];

			RaycastHit2D hit;

			for (int i = 0; i < originTransforms.Length; i++)
			{
				// Each ray covers the half-size plus the move, reaching from the origin to where
				// the box's leading edge would end up.
				hit = Physics2D.Raycast(originTransforms[i].position, axis * directionSign, absoluteMovement + size, layerMask);

				if (hit.collider != null)
				{
					// hit.distance − size is the gap ahead of the leading edge. The smallest gap
					// found among the three rays wins, less a 0.01 skin. For example, with size
					// 0.5, a move of 0.3 and a hit at 0.6, the gap of 0.1 is below 0.3, so the
					// move becomes 0.09 and collision is true.
					if (hit.distance - size < correctedMovement)
					{
						correctedMovement = hit.distance - size - 0.01f;
						collision = true;
					}
					Debug.DrawRay(originTransforms[i].position, axis * directionSign * correctedMovement);
				}
			}

			// The sign is restored here. Mathf.Sign(0) is 1, so a zero move is cast in the
			// positive direction.
			correctedMovement = correctedMovement * directionSign;
			return collision;
		}
	}
}
