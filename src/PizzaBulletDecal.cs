/*
 * Shifts the texture offset to a random 0, 0.25 or 0.5 column.
 */
using UnityEngine;

public class PizzaBulletDecal : MonoBehaviour {
	void Start(){
		MeshRenderer rend = GetComponent<MeshRenderer>();
		rend.material.mainTextureOffset = new Vector2(Mathf.RoundToInt(Random.Range(0, 3)) * 0.25f, 0f);
	}
}
