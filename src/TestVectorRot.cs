/*
 * Editor gizmo for checking a direction: it draws a green ray along dir from the object, and the
 * normalize and rotate inspector toggles each change dir once, then switch themselves off.
 */
using UnityEngine;

public class TestVectorRot : MonoBehaviour
{

    public Vector3 dir;
    public bool normalize;
    public bool rotate;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawRay(new Ray(transform.position, dir.normalized));

        if(normalize)
        {
            normalize = false;
            dir = dir.normalized;
        }

        if(rotate)
        {
            rotate = false;
            // Turns the look frame of dir 90 degrees about its local right axis, which gives a
            // unit vector at right angles to dir, on the side away from Vector3.up.
            dir = Quaternion.LookRotation(dir, Vector3.up) * Quaternion.AngleAxis(90.0f, Vector3.right) * Vector3.forward;
        }

    }
}
