using UnityEngine;

public class DebugOBJCount : MonoBehaviour {
	BoxCollider bc;
	// Use this for initialization
	void Start () {
		bc = GetComponent<BoxCollider>();
	}
	
	// Update is called once per frame
	void Update () {
		// Logs the enemy count inside this BoxCollider every frame.
		Debug.Log(Strafe_Utils.HowManyEnemiesInArea(bc));
	}
}
