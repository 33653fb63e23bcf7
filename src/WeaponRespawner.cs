using UnityEngine;

public class WeaponRespawner : MonoBehaviour {
		
	// Use this for initialization
	void Start () {	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

}
