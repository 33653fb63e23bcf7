using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Also runs in the editor. It only stores the link flag and the object list.
/// </summary>
[ExecuteInEditMode]
public class BreakableDBForRepalcement : MonoBehaviour {

	public bool link;
	public List<Object> db;
	
	// Update is called once per frame
	void Update () {
	
	}
}
