/*
 * Moves the Rigidbody each physics step: it clears angular velocity, turns by Spin's squared
 * length in degrees per second about Spin's direction, and moves Speed units per second.
 */
using UnityEngine;

public class TestRBMove : MonoBehaviour
{
    public Vector3 Speed;

    public Rigidbody Rb;
    public Vector3 Spin;

    private void FixedUpdate()
    {
        Rb.angularVelocity = Vector3.zero;
        Rb.MoveRotation(transform.rotation * Quaternion.AngleAxis(Spin.sqrMagnitude * Time.fixedDeltaTime, Spin.normalized));
        Rb.MovePosition(Rb.position + Speed * Time.fixedDeltaTime);
    }
}
