/*
 * Stamps a random splat of the set size and pixel type onto the blood map of each surface this
 * body touches that has a BloodMapUVHelper, one stamp per contact point, placed and oriented from
 * that contact.
 */
using UnityEngine;

public class GibStampSplatter : MonoBehaviour
{
    [SerializeField]
    BloodMapUtil.SplatSize StampSize;
    [SerializeField]
    BloodMapPixel StampType = BloodMapPixel.Blood;
    void OnCollisionEnter(Collision collision)
    {
        foreach (ContactPoint contact in collision.contacts)
        {
            BloodMapUVHelper bmp = contact.otherCollider.GetComponent<BloodMapUVHelper>();

            if (bmp == null)
            {
                continue;
            }

            Matrix4x4 mat = BloodMapUtil.CreateTransformMatrixFromContactPoint(contact);

            byte[,] tex = BloodMapUtil.GetRandomSplat(StampSize);

            BloodMapUtil.Draw_Image(ref mat, tex, bmp, StampType, false);
        }
    }
}
