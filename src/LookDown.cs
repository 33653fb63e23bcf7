/*
 * Every frame, turns this object so its forward axis points straight down in world space.
 */
using UnityEngine;

public class LookDown : MonoBehaviour {

    void Update()
    {
        transform.rotation = Quaternion.LookRotation(Vector3.down);
    }
}
