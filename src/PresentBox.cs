/*
 * A breakable present that is removed in ShortGame runs; otherwise its death spawns GameCart at
 * the renderer's bounds centre, with a random rotation, an upward velocity change of Force and
 * random torque scaled by Torque.
 */
using UnityEngine;

public class PresentBox : MonoBehaviour {
	HealthHandler Health;
	public GameObject GameCart;
	public float Force = 7f;
	public float Torque = 3f;
	
	// Use this for initialization
	void Start () {
		Health = GetComponent<HealthHandler>();
		Health.DiedCallbacks += Died;

		if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.ShortGame) {
			Destroy(gameObject);
		}
	}
	
	void Died() {
		Vector3 position = GetComponent<Renderer>().bounds.center;
		GameObject g = Instantiate(GameCart, position, Random.rotation) as GameObject;
		g.layer = 2 + 24 + 3;
		Rigidbody body = g.GetComponentInChildren<Rigidbody>();
		body.AddForce(Vector3.up * Force, ForceMode.VelocityChange);
		body.AddTorque(Random.insideUnitSphere * Torque);
		
	}
}
