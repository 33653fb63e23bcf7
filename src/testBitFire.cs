/*
 * On each left mouse click, spawns the Fire prefab two units ahead and pushes its rigidbody
 * forward, using force.z as the force's size.
 */
using UnityEngine;

public class testBitFire : MonoBehaviour {

	public GameObject Fire;
	public Vector3 force;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetMouseButtonDown (0)) {
			fire ();
		}
	}

	void fire()
	{
		Vector3 pos = gameObject.transform.position;
		pos += gameObject.transform.forward * 2;
		GameObject fireball = Instantiate (Fire, pos, gameObject.transform.rotation) as GameObject;
		fireball.GetComponent<Rigidbody> ().AddForce (gameObject.transform.forward * force.z);
	}
}
