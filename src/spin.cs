using UnityEngine;

public class spin : MonoBehaviour {

    Vector3 randomDir;
    public float rotFactor = 1;

    void Start() {
        // The axis is picked once per object, and rotFactor scales the degrees turned each frame.
        randomDir = Random.onUnitSphere * rotFactor;
    }

	// Update is called once per frame
	void Update () {
        this.transform.Rotate(randomDir);
	}
}
