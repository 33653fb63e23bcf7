// Stand-in for vp_State (UFPS): a named state of a component (its preset is an asset the project doesn't hold).
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class vp_State
{
	public string Name;
	public string TypeName;
	public TextAsset TextAsset;
	public bool Enabled;
	public List<int> StatesToBlock;

	public vp_State(string typeName, string name = "Untitled", string path = null, TextAsset asset = null)
	{
		TypeName = typeName; Name = name; TextAsset = asset;
	}
}
