using System.Collections;
using UnityEngine;

/// <summary>
/// Instantiates a copy of the occluder with the mesh inverted for double sided occlusion.
/// </summary>
[DisallowMultipleComponent]
public class TestDupeOccluder : MonoBehaviour
{
    [SerializeField] SECTR_Occluder occluder;
    SECTR_Member member;
    bool counted;

    protected bool completed;

    private IEnumerator Start()
    {
        // A random delay of up to 0.1 s spreads the setup of many occluders across frames.
        yield return new WaitForSeconds(Random.value * .1f);
        occluder = GetComponent<SECTR_Occluder>();
        member = GetComponent<SECTR_Member>();

        // The copy is parented with zeroed local transform so that it shares the original hull's
        // placement exactly.
        var go = new GameObject("DoubleSideOccluder");
        go.transform.SetParent(transform,true);
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;

        // Both objects become child members, so the sector system handles them through their
        // parent.
        Destroy(GetComponent<SECTR_Member>());
        gameObject.AddComponent<SECTR_ChildMember>();
        var newOccluder = go.AddComponent<SECTR_Occluder>();
        // The inverted hull lets the copy occlude from the opposite side.
        var mesh = Strafe_Utils.CreateInvertedMesh(occluder.HullMesh);

        newOccluder.HullMesh = mesh;

        Destroy(go.GetComponent<SECTR_Member>());
        go.AddComponent<SECTR_ChildMember>();
        completed = true;
    }

    private void Update()
    {
        if (!completed)
        {
            return;
        }
        //update the bounds so that culling will work
        if (member.BoundsUpdateMode == SECTR_Member.BoundsUpdateModes.Always)
        {
            if(counted)
            {
                //completely done, clear out the script
                Destroy(this);
                return;
            }
            counted = true;
            //after the first pass, we want to set these back to static
            //should save us a few cycles
            SECTR_Member[] members = GetComponentsInChildren<SECTR_Member>();
            foreach (var sectrMember in members)
            {
                sectrMember.BoundsUpdateMode = SECTR_Member.BoundsUpdateModes.Static;
            }
        }
        
    }
}
