using UnityEngine;
using Pathfinding;

/// <summary>
/// Start and Update have empty bodies.
/// </summary>
public class test : MonoBehaviour {

	GraphUpdateScene gus;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}


}
