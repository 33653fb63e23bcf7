/*
 * Holds its fusion cells frozen and flagged as in the escape pod, and can hide a number of them.
 */
using UnityEngine;

public class FuseBarrelHolder : MonoBehaviour {

	public Transform[] fusionCells;
	public GameObject CellToSpawn;
	
	// Use this for initialization
	void Start () {
		foreach (Transform fusionCell in fusionCells){
			fusionCell.GetComponent<Rigidbody>().isKinematic = true;
			fusionCell.GetComponent<BarrelNewGrab>().InEscapePod = true;
		}
	}
	
	/// <summary>
	/// Hides the first numMissingFromtheTop cells in array order; 2 hides fusionCells[0] and
	/// fusionCells[1].
	/// </summary>
	void PickCoils (int numMissingFromtheTop) {
		int i = 0;
		foreach (Transform fusionCell in fusionCells){
			if (i < numMissingFromtheTop){
				i++;
				fusionCell.gameObject.SetActive(false);
			}
		}
	}
}
