/*
 * Fires a bloodbag from the object named "Bloodbag Muzzle" along the player's camera forward with
 * a random spin. On its first collision it spawns the blood explosion and removes itself.
 */
using UnityEngine;

public class BloodbagExplosion : MonoBehaviour {
    public GameObject bloodExplosion;
    public GameObject muzzle;
    
    // Use this for initialization
    private Rigidbody rb;
	void Start () {
        muzzle = GameObject.Find("Bloodbag Muzzle");
        rb = GetComponent<Rigidbody>();
        transform.position = muzzle.transform.position;
        rb.AddForce(StrafeMan_Controller.playerComponent.myCamera.transform.forward * 15f, ForceMode.Impulse);
        rb.AddTorque(Random.insideUnitCircle * 20f);
	}
	
    void OnCollisionEnter() {
        Instantiate(bloodExplosion, transform.position, Quaternion.identity);
        Destroy(gameObject);
    }
}
