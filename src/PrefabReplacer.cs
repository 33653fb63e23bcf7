using UnityEngine;

/// <summary>
/// This component has no behaviour; its Start and Update are empty.
/// </summary>
public class PrefabReplacer : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
