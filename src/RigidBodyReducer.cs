/*
 * Edit-mode toggle that multiplies every active Rigidbody's mass by scale. Repeated presses
 * compound: 0.5 applied twice quarters the mass.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RigidBodyReducer : MonoBehaviour {
    public float scale = 1;
    public bool Perform;

    void Update()
    {
        if (Perform)
        {
            Perform = false;
            Rigidbody[] rbs = FindObjectsOfType<Rigidbody>();
            foreach (Rigidbody rb in rbs)
            {
                rb.mass *= scale;
            }
        }
    }
}
