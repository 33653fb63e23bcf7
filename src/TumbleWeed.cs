/*
 * Each physics step pushes the rigidbody with a random horizontal force of at most torqMultiplier,
 * re-rolled with chance dirChangeChance per step, so 0.02 at 50 steps per second is about once a
 * second.
 */
using UnityEngine;

public class TumbleWeed : MonoBehaviour
{
    public float dirChangeChance; 

    protected Rigidbody myrb; 
    protected Vector3 currentTorq;
    public float torqMultiplier = 1;
	// Use this for initialization
	void Start ()
    {
        myrb = GetComponent<Rigidbody>();
        currentTorq = Random.insideUnitSphere * torqMultiplier;

	}


    void FixedUpdate()
    {
        if (Random.value < dirChangeChance)
        {
            currentTorq = Random.insideUnitSphere * torqMultiplier;
        }
            currentTorq.y = 0;
            myrb.AddForce(currentTorq);

    }
	
}
