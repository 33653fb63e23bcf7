/*
 * Fills the last three empty material slots of every active MeshRenderer from ToPutIn when Perform
 * is ticked.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FixMonsterClosets : MonoBehaviour {
    public Material[] ToPutIn;
	public bool Perform;
	// Update is called once per frame
	void Update () {
		if (Perform)
		{
			Perform = false;
			MeshRenderer[] toChange = GameObject.FindObjectsOfType<MeshRenderer>();
			foreach (var altar in toChange)
			{
				Material[] mats = altar.sharedMaterials;
				if (mats.Length < 3) continue;
				// For example, with five slots, slots 4, 3 and 2 receive ToPutIn[0], [1] and [2];
				// ToPutIn needs at least three entries.
				if (mats[mats.Length - 1] == null && mats[mats.Length - 2] == null && mats[mats.Length - 3] == null)
				{
					mats[mats.Length - 1] = this.ToPutIn[0];
					mats[mats.Length - 2] = this.ToPutIn[1];
					mats[mats.Length - 3] = this.ToPutIn[2];
					 
				    altar.sharedMaterials = mats;
				}
			}
		}
	}
}
