/*
 * Each frame, reads raw steering and throttle input and applies frame-scaled velocity changes to
 * the Rigidbody. Thrust follows the body's flattened facing, and turning spins it about the
 * vertical axis.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class DW_BoatController : MonoBehaviour
{
    public float MovementSpeed = 1400f;
    public float RotationSpeed = 20f;

    private void Update()
    {
        var input = Vector3.zero;
        input.x = Input.GetAxisRaw("Horizontal");
        input.z = Input.GetAxisRaw("Vertical");
        // Reverse runs at half strength, so full back input of -1 gives a throttle of -0.5.
        var throttle = input.z > 0.0 ? input.z : input.z * 0.5f;
        var force = new Vector3(transform.forward.x, 0.0f, transform.forward.z) * throttle * MovementSpeed;
        GetComponent<Rigidbody>().AddForce(force * Time.deltaTime, ForceMode.VelocityChange);
        GetComponent<Rigidbody>().AddTorque(0.0f, input.x * RotationSpeed * Time.deltaTime, 0.0f, ForceMode.VelocityChange);
    }
}
