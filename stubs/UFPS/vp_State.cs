// Stand-in for vp_State (UFPS): a named state of a component (its preset is an asset the project doesn't hold).
using System.Collections.Generic;

[System.Serializable]
public class vp_State
{
	public string Name;
	public string TypeName;
	public bool Enabled;
	public List<int> StatesToBlock;

	public vp_State(string typeName, string name = "Untitled") { TypeName = typeName; Name = name; }
}
