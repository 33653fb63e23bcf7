using UnityEngine;

/// <summary>
/// Has no behaviour; serves only as a component on an object.
/// </summary>
public class RelayTrigger : MonoBehaviour {

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
