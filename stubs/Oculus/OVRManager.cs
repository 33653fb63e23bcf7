// Stand-in for the Oculus Utilities for Unity (OVRManager, OVRDisplay, OVRTracker, OVRCameraRig, OVRPose): no headset or tracker is present.
using UnityEngine;

public enum OVREye
{
	Center = -1,
	Left = 0,
	Right = 1,
	Count = 2
}

public struct OVRPose
{
	public Vector3 position;
	public Quaternion orientation;

	public static OVRPose identity { get { return new OVRPose { position = Vector3.zero, orientation = Quaternion.identity }; } }
}

public class OVRDisplay
{
	// With no headset every eye sits at the rig's origin, unrotated.
	public OVRPose GetEyePose(OVREye eye) { return OVRPose.identity; }

	/// <summary>
	/// This does nothing, unlike the Oculus utilities, where it resets the tracking origin to the
	/// headset's current pose.
	/// </summary>
	public void RecenterPose() { }
}

public class OVRTracker
{
	public bool isPresent { get { return false; } }
}

public class OVRManager : MonoBehaviour
{
	private static OVRDisplay s_display;
	private static OVRTracker s_tracker;

	public static OVRDisplay display { get { return s_display ?? (s_display = new OVRDisplay()); } }
	public static OVRTracker tracker { get { return s_tracker ?? (s_tracker = new OVRTracker()); } }
	/// <summary>
	/// This is fixed at false here, as is tracker.isPresent, while the Oculus utilities report a
	/// connected headset and tracking camera.
	/// </summary>
	public static bool isHmdPresent { get { return false; } }
}

// The VR camera rig: three eye anchors under a tracking space, posed from the display every frame.
public class OVRCameraRig : MonoBehaviour
{
	public Transform trackingSpace { get; private set; }
	public Transform leftEyeAnchor { get; private set; }
	public Transform centerEyeAnchor { get; private set; }
	public Transform rightEyeAnchor { get; private set; }

	protected virtual void Awake() { EnsureGameObjectIntegrity(); }

	protected virtual void Update()
	{
		EnsureGameObjectIntegrity();
		UpdateAnchors();
	}

	protected virtual void UpdateAnchors()
	{
		OVRPose left = OVRManager.display.GetEyePose(OVREye.Left);
		OVRPose right = OVRManager.display.GetEyePose(OVREye.Right);
		leftEyeAnchor.localRotation = left.orientation;
		centerEyeAnchor.localRotation = left.orientation;
		rightEyeAnchor.localRotation = right.orientation;
		leftEyeAnchor.localPosition = left.position;
		centerEyeAnchor.localPosition = 0.5f * (left.position + right.position);
		rightEyeAnchor.localPosition = right.position;
	}

	public void EnsureGameObjectIntegrity()
	{
		if (trackingSpace == null) trackingSpace = ConfigureAnchor(transform, "TrackingSpace");
		if (leftEyeAnchor == null) leftEyeAnchor = ConfigureAnchor(trackingSpace, "LeftEyeAnchor");
		if (centerEyeAnchor == null) centerEyeAnchor = ConfigureAnchor(trackingSpace, "CenterEyeAnchor");
		if (rightEyeAnchor == null) rightEyeAnchor = ConfigureAnchor(trackingSpace, "RightEyeAnchor");
	}

	private static Transform ConfigureAnchor(Transform root, string name)
	{
		Transform anchor = root.Find(name);
		if (anchor == null)
		{
			anchor = new GameObject(name).transform;
			anchor.parent = root;
			anchor.localScale = Vector3.one;
			anchor.localPosition = Vector3.zero;
			anchor.localRotation = Quaternion.identity;
		}
		return anchor;
	}
}
