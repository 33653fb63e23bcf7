/*
 * Spawns a copy of toInstantiate through vp_Utility whenever this object is enabled, or only on
 * the first enable when oneshot is set. localOff is added along world axes and is not rotated by
 * this transform.
 */
using UnityEngine;

public class PoolObjectOnEnable : MonoBehaviour {

    public GameObject toInstantiate;
    public Vector3 localOff, localRot;
    public bool dontUsePosOrRot = true;
    public bool oneshot = true;
    protected bool hasrun = false;

    void OnEnable()
    {
        if (oneshot && hasrun)
            return;
        else if (oneshot && !hasrun)
            hasrun = true;

        if (dontUsePosOrRot)
            vp_Utility.Instantiate(toInstantiate, transform.position, transform.rotation);
        else
            vp_Utility.Instantiate(toInstantiate, transform.position + localOff, transform.rotation * Quaternion.Euler(localRot.x, localRot.y, localRot.z));
    }
}
