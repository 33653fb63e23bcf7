/*
 * Holds pivot and vertex snap toggles and a grid size, default 1.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SnapRootToGrid : MonoBehaviour {
	public bool TrySnapByPivot;
	public bool TrySnapByVerts;
	public float gridSize = 1;
}
