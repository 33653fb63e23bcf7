/*
 * Editor-time tool: ticking perform shrinks the BoxCollider on each MonsterClosetCanyonSlide in
 * the scene along X by decreaseSize.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;

[ExecuteInEditMode]
public class AdjustMonsterClosetCanyonSlide : MonoBehaviour {

	public bool perform;
	public float decreaseSize;

	// Update is called once per frame
	void Update () {
		if (perform == true)
		{
			perform =false;
			var monsterCloset = GameObject.FindObjectsOfType<MonsterClosetCanyonSlide>();
			foreach(var m in monsterCloset)
			{
				var collider = m.GetComponent<BoxCollider>();
				if (collider != null)
				{
					// Only X changes, so a size of (4, 2, 3) with decreaseSize 1 becomes (3, 2,
					// 3).
					collider.size = collider.size - decreaseSize * (Vector3.right);
				}
			}
		}
	}
}
