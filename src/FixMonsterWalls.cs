using UnityEngine;

/// <summary>
/// Has no behaviour.
/// </summary>
public class FixMonsterWalls : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
