/*
 * Launches its Rigidbody along its forward direction on Start, and once vertical velocity turns
 * negative, past the peak of its arc, spawns DetotonateGO facing down and destroys itself.
 */
using UnityEngine;

public class MortarBlast : MonoBehaviour
{
    protected Rigidbody rb;

    public float ForwardVeloctiy = 5;

    public GameObject DetotonateGO;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
        rb.velocity = transform.forward * ForwardVeloctiy;
    }

    void Update()
    {
        // A launch aimed downward starts with negative y velocity and detonates on the first
        // Update.
        if (rb.velocity.y < 0)
        {
            Instantiate(DetotonateGO, transform.position, Quaternion.LookRotation(Vector3.down));
            Destroy(gameObject);
        }
    }
}
