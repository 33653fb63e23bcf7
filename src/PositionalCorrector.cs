/*
 * Each LateUpdate moves the first child onto toEmulate's position, then shifts it by one of four
 * offsets laid out along the axes of toEmulate's parent.
 */
using UnityEngine;

public class PositionalCorrector : MonoBehaviour
{
    public bool bob;
    public Transform toEmulate;
    public Vector3 emulateOffset0;
    public Vector3 emulateOffset1;
    public Vector3 emulateOffset2;
    public Vector3 emulateOffset3;
    Vector3[] offsets = new Vector3[4];
    public int offsetNum;
    public vp_FPCamera myCam;
    protected float initialBobRate;

    Transform t;

    void Start()
    {
        myCam = base.transform.root.gameObject.GetComponentInChildren<vp_FPCamera>();
        initialBobRate = myCam.BobRate.y;
        t = transform.GetChild(0);

        // The offsets are copied into the array only here, so edits to the emulateOffset fields
        // after Start have no effect.
        offsets[0] = emulateOffset0;
        offsets[1] = emulateOffset1;
        offsets[2] = emulateOffset2;
        offsets[3] = emulateOffset3;
    }

    void LateUpdate()
    {
        t.position = toEmulate.position;

        Vector3 newOffset = Vector3.zero;
        // offsetNum must stay in 0–3; for example, offset (0, 0.1, -0.2) lifts the child 0.1 along
        // the parent's up and moves it 0.2 back along its forward.
        Vector3 offset = offsets[offsetNum];
        newOffset += offset.x * toEmulate.parent.transform.right;
        newOffset += offset.y * toEmulate.parent.transform.up;
        newOffset += offset.z * toEmulate.parent.transform.forward;

        t.position += newOffset;
    }

}
