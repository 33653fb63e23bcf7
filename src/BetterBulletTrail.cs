/*
 * Draws a world-space line from the object to a trailing point that starts at its spawn position
 * and follows it.
 */
using UnityEngine;

public class BetterBulletTrail : MonoBehaviour {

    private LineRenderer Rend;
    public float VanishSpeed;

    private Vector3 StartPosition;
    
	// Use this for initialization
	void Start () {
        Rend = GetComponent<LineRenderer>();
        Rend.useWorldSpace = true;
        StartPosition = transform.position;
	}
	
	// Update is called once per frame
	void Update () {
        // The tail moves at most VanishSpeed units per second, so once the object stops the line
        // shrinks to nothing.
        StartPosition = Vector3.MoveTowards(StartPosition, transform.position, VanishSpeed * Time.deltaTime);
        Rend.SetPosition(0, transform.position);
        Rend.SetPosition(1, StartPosition);
	}
}
