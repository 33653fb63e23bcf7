using UnityEngine;

/// <summary>
/// Has no behavior: Start and Update are empty.
/// </summary>
public class SpeedZoneLoadIn : MonoBehaviour {

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
