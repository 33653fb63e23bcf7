/*
 * Casts a ray forward each frame. With setting on, it logs the hit's second UV pair; otherwise it
 * calls BloodMapUtil with 3.0f.
 */
using UnityEngine;

public class TestBloodMap : MonoBehaviour
{
    public bool setting;

    void Update()
    {
        Ray r = new Ray(transform.position, transform.forward);
        RaycastHit hit;
        Physics.Raycast(r, out hit);
        if (setting)
        {
            Debug.Log(hit.textureCoord2.x);
            Debug.Log(hit.textureCoord2.y);
        }
        else
        {
            BloodMapUtil.GetBloodMapPixel(transform, 3.0f);
        }
    }
}
