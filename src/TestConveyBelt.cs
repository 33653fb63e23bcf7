/*
 * Each physics step moves the rigidbody along Dir at Speed, and snaps it back by ResetDist each
 * time its travel passes ResetDist, so the belt cycles in place.
 */
using UnityEngine;

public class TestConveyBelt : MonoBehaviour
{
    public float Speed;

    public float ResetDist;

    public Vector3 Dir;

    protected float Dist;

    public Rigidbody rb;

    private void Start()
    {
        rb = GetComponent<Rigidbody>();
    }

    private void FixedUpdate()
    {
        // Inside FixedUpdate, Time.deltaTime returns the fixed timestep.
        Dist += Speed * Time.deltaTime;
        if (Dist > ResetDist)
        {
            Dist -= ResetDist;
            transform.position -= Dir.normalized * ResetDist;
        }
        rb.MovePosition(transform.position + Dir.normalized * Speed * Time.deltaTime);
    }
}
