/*
 * Replaces the rig's anchor update: the left eye's tracked orientation is turned by the root's yaw
 * and shared by all three eye anchors, while each anchor's position comes straight from the
 * tracked eye poses.
 */
using UnityEngine;

public class OVRStrafeCamera : OVRCameraRig
{
    public Transform AxisReference;

    protected override void UpdateAnchors()
    {
        OVRPose left = OVRManager.display.GetEyePose(OVREye.Left);
        OVRPose right = OVRManager.display.GetEyePose(OVREye.Right);

        leftEyeAnchor.rotation = left.orientation;
        
        Quaternion q = Quaternion.Euler(0, transform.root.rotation.eulerAngles.y, 0);
        leftEyeAnchor.rotation = q*leftEyeAnchor.rotation;

        centerEyeAnchor.localRotation = leftEyeAnchor.localRotation;
        rightEyeAnchor.localRotation = leftEyeAnchor.localRotation;



        leftEyeAnchor.localPosition = left.position;
        // The center eye sits midway between the two tracked eye positions.
        centerEyeAnchor.localPosition = 0.5f*(left.position + right.position);
        rightEyeAnchor.localPosition = right.position;
    }
}
