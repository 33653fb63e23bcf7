/*
 * Logs each frame whether any collider overlaps a sphere of radius 0.5 at this position.
 */
using UnityEngine;

public class TestCheckSphere : MonoBehaviour
{
    void Update()
    {
        Debug.Log(Physics.CheckSphere(transform.position, .5f));
    }
}
