/*
 * Declares force records and per-rigidbody queues of them kept in a list; nothing in this class
 * fills or reads them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ForceHolder : MonoBehaviour {
	
	public struct InComingForce {
		float Force;
		float AngularVelocity;
		RaycastHit hit;
	}
	
	public class ForceCollection {
		Rigidbody Rigid;
		Queue<InComingForce> Forces;
	}
	
	
	List<ForceCollection> Forces = new List<ForceCollection>();
	
	// Update is called once per frame
	void Update () {
	}
}
