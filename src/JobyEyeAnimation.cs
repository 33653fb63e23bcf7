/*
 * Picks an eye texture frame from local z: ceil(z) minus one indexes both offset arrays, so z of
 * 1.4 selects entry 1.
 */
using UnityEngine;

public class JobyEyeAnimation : MonoBehaviour {
	public SkinnedMeshRenderer mat;
	int	frame;
	public float[] xOffsets;
	public float[] yOffsets;

	private void Update(){
		frame = Mathf.CeilToInt(transform.localPosition.z) - 1;
		mat.material.mainTextureOffset = new Vector2(xOffsets[frame], yOffsets[frame]);
	}
}
