using UnityEngine;

public class Rotator : MonoBehaviour {
    public bool isActive;
    public float speed = 0.33f;

	// Update is called once per frame
	void Update () {
	    if(isActive) {
            // Speed is in degrees per second about world-space up, so the default 0.33 is a very
            // slow turn.
            transform.Rotate(Vector3.up, speed * Time.deltaTime);
        }
	}
}
