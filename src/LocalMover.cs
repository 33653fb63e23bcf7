/*
 * Slides this object through its parent's space at LocalDirection units per second and snaps it
 * back to LocalPositionRespawn once it comes within one unit of LocalPositionKill.
 */
using UnityEngine;

public class LocalMover : MonoBehaviour {
    public Vector3 LocalDirection;
    public Vector3 LocalPositionKill;
    public Vector3 LocalPositionRespawn;

    void Update()
    {
        transform.localPosition += LocalDirection * Time.deltaTime;

        if (Vector3.Distance(transform.localPosition, LocalPositionKill) < 1)
        {
            transform.localPosition = LocalPositionRespawn;
        }
    }
}
