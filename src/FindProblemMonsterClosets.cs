/*
 * Logs monster closets that look broken when Search is ticked: those with no children, a first
 * child with components besides its Transform, an empty mesh on the seventh child, or no lights.
 */
using System.Collections.Generic;
using UnityEngine;
 [ExecuteInEditMode]
public class FindProblemMonsterClosets : MonoBehaviour {
	public bool Search;
	protected List<GameObject> selectedGos;
	void Update()
	{
		if (Search)
		{
			Search = false;
			Perform();
		}
	}

	void Perform()
	{
		var monsterClosets = FindObjectsOfType<MonsterClosetCanyon>();
		selectedGos = new List<GameObject>();
		foreach (var closet in monsterClosets)
		{
			if (closet.transform.childCount == 0)
			{
				UnityEngine.Debug.Log("No Children to this monster closet! " + closet, closet);
				continue;
			}
			// GetComponents<Component> includes the Transform, so a count above one means the
			// first child holds something more.
			if(closet.transform.GetChild(0).GetComponents<Component>().Length > 1)
			{
				UnityEngine.Debug.Log("Top Child of " + closet + " is not an empty transform for explosion position", closet);
			}
			// Only closets with more than seven children are checked, so child index 6 always
			// exists.
			if( closet.transform.childCount > 7 && closet.transform.GetChild(6).GetComponent<MeshFilter>().sharedMesh == null)
			{
				UnityEngine.Debug.Log(closet + " pieces have lost colliders, need regenerating", closet);

			}
			if(closet.GetComponentsInChildren<Light>().Length == 0)
			{
				UnityEngine.Debug.Log("No lights inside this closet is this right? " + closet, closet);
			}
		}
	}
}
