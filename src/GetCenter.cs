/*
 * Inspector toggle that logs the SECTR_Sector's render bounds center once, in edit mode too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GetCenter : MonoBehaviour {
    public bool b;
    private void Update()
    {
        if (b)
        {
            b = false;
            Debug.Log(GetComponent<SECTR_Sector>().RenderBounds.center);
        }
    }
}
