using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Rendering;

/// <summary>
/// Runs in edit mode too, so area lights show in the scene view; each camera gets its own
/// AfterLighting command buffer, rebuilt every OnRenderObject.
/// </summary>
[ExecuteInEditMode]
public class RTAreaLightManager : MonoBehaviour
{
	// Allow to limit the effect to certain camera only (eg. Only replay the effect on the main camera, and not the refelction probe camera).
	public Camera[] limitToCameras;
	
	private Shader rtAreaLightShader;
	private Material rtAreaLightMaterial;
	private Mesh sphereMesh;

	private int areaLightParamsID;
	private int areaLightColorID;
	private int areaLightForwardID;
	private int areaLightRightID;
	private int areaLightUpID;
	
	private Dictionary <Camera, CmdBufferEntry> camerasToBuffers = new Dictionary <Camera, CmdBufferEntry>();
	
	
	void Start() {
		rtAreaLightShader = Shader.Find("CustomLights/AreaLight");
		if(!rtAreaLightMaterial) {
			rtAreaLightMaterial = new Material(rtAreaLightShader);
			rtAreaLightMaterial.hideFlags = HideFlags.HideAndDontSave;
		}
		sphereMesh = Resources.Load<GameObject>("Illumination-Icosphere").GetComponent<MeshFilter>().sharedMesh;
		
		areaLightParamsID = Shader.PropertyToID("_AreaLightParams");
		areaLightColorID = Shader.PropertyToID("_AreaLightColor");
		areaLightForwardID = Shader.PropertyToID("_LightForward");
		areaLightRightID = Shader.PropertyToID("_LightRight");
		areaLightUpID = Shader.PropertyToID("_LightUp");
		
		
	}
	
	
	/// <summary>
	/// Reruns Start on every enable, because OnDisable destroys the material and it must be created
	/// again.
	/// </summary>
	void OnEnable() {
		Start ();
	}
	
	
	void OnDisable() {
		// Only cameras still alive are detached; destroyed ones are skipped, then the whole map is
		// cleared so buffers are rebuilt on the next render.
		foreach(KeyValuePair<Camera, CmdBufferEntry> cb in camerasToBuffers) {
			if(cb.Key) {
				cb.Key.RemoveCommandBuffer(CameraEvent.AfterLighting, cb.Value.afterLighting);
			}
		}
		camerasToBuffers.Clear();
		
		Object.DestroyImmediate(rtAreaLightMaterial);
	}
	
	
	/// <summary>
	/// Holds a camera's command buffer plus its cached frustum planes, which are kept in
	/// camera-local space.
	/// </summary>
	struct CmdBufferEntry {
		public CommandBuffer afterLighting;
		
		// The camera for this CmdBufferEntry.
		private Camera camera;
		
		// The camera frustum planes.
		private Plane[] frustumPlanes;
		
		// Store camera FOV and other info on last update, to know when we need to recalculate the frustum planes.
		private float lastFov;
		private float lastNear;
		private float lastFar;
		private float lastAspect;
		
		public CmdBufferEntry(Camera cam) {
			// Store the camera this CmdBuffer is for, and create the CommandBuffer object.
			camera = cam;
			afterLighting = new CommandBuffer();
			
			// Initialize frustum planes data.
			frustumPlanes = null;
			lastFov = lastNear = lastFar = lastAspect = 0.0f;
			CalculateFrustumPlanes();
		}
		
		// Is a sphere culled by the camera frustum planes?
		public bool ShouldCullSphere(Vector3 spherePosition, float sphereRadius) {
			// Planes are rebuilt when FOV, near or far clip, or aspect ratio change.
			if(lastFov != camera.fieldOfView || lastNear != camera.nearClipPlane || lastFar != camera.farClipPlane || lastAspect != camera.aspect) {
				CalculateFrustumPlanes();		
			}
			
			// Convert pos from world space to local space, as that's what our frustum planes are storred inside.
			Vector3 localPos = camera.transform.InverseTransformPoint(spherePosition);
			
			// Frustum cull using all six planes.
			for(int i=0; i<frustumPlanes.Length; i++) {
				Plane p = frustumPlanes[i];
				// Signed distance from the plane; a sphere fully outside any single plane is
				// culled. The planes come from the projection matrix, in view space where z points
				// back, while localPos has z forward; the subtraction and the > test make up for it.
				float distToPlane = Vector3.Dot(p.normal, localPos) - p.distance;
				if(distToPlane > sphereRadius) {
					return true;
				}
			}
			
			return false;
		}
		
		private void CalculateFrustumPlanes() {
			// Store camera FOV and other info, so we know if we need to recalculate frustum planes later on.
			lastFov = camera.fieldOfView;
			lastNear = camera.nearClipPlane;
			lastFar = camera.farClipPlane;
			lastAspect = camera.aspect;
			
			// Built from the projection matrix alone, so the planes are in camera space, not world
			// space.
			frustumPlanes = GeometryUtility.CalculateFrustumPlanes(camera.projectionMatrix);
		}
	}
	
	void OnRenderObject()
	{
		// In low performance mode the manager switches itself off, and the check below then
		// removes its buffers.
		if (LevelGenManager.lowPerf)
			enabled = false;
		
		// Stop computing if the required conditions are not met.		
		bool shouldEnable = gameObject.activeInHierarchy && enabled;
		
		if(!shouldEnable) {
			OnDisable();
			return;
		}
		
		// Get the camera currently rendering.
		Camera cam = Camera.current;
		
		// Don't evaluate the effect if there is no camera currently rendering, or if a list of cameras to limit to is set and the current camera is not in there.
		if(!cam || !ShouldRenderToCamera(cam)) {
			return;
		}
		
		// Store a CmdBufferEntry object for the currently rendering camera.
		// Contains a handle to the camera, culling data and a CommandBuffer. 
		CmdBufferEntry cb = new CmdBufferEntry();
		// The struct is copied out of the dictionary, but its CommandBuffer field is a reference,
		// so clearing it clears the one the camera runs.
		if(camerasToBuffers.TryGetValue(cam, out cb)) {
			// Existing CmdBufferEntry, clear command buffer.
			cb.afterLighting.Clear();
		}
		else {
			// No CmdBufferEntry found for the current camera.
			// Create a new CmdBufferEntry using the current camera and create a named command buffer for the sampling pass.
			cb = new CmdBufferEntry(cam);
			cb.afterLighting.name = "Deferred Area Lights";

			// Store the entry and let the camera execute it.
			camerasToBuffers[cam] = cb;
			cam.AddCommandBuffer(CameraEvent.AfterLighting, cb.afterLighting);
		}

		// AreaLightParams is (lightWidth, lightHeight, inverseSquareAttenuationRadius), and will be stored each iteration.
		Vector4 areaLightParams = Vector4.zero;
		Matrix4x4 icosphereTRS = Matrix4x4.identity;
		
		foreach(RTAreaLight rtLight in RTAreaLightSystem.Lights) {
			// The culling sphere and the drawn icosphere both use twice the range; light volume
			// and cull volume must stay matched.
			float lightRangeDouble = rtLight.Range*2;
			if(cb.ShouldCullSphere(rtLight.transform.position, lightRangeDouble) || !rtLight.LightActive) {
				// Light volume culling, don't draw this light.
				continue;
			}
		
			// Light param constants, the reciprocal of the squared light range is stored in the z component to avoid a division in the shader.
			areaLightParams.x = rtLight.Size.x*.5f;
			areaLightParams.y = rtLight.Size.y*.5f;
			// Range 0 gives infinity here, so Range must be positive. Example: Range 4 gives z =
			// 1/16 = 0.0625.
			areaLightParams.z = 1.0f/(rtLight.Range*rtLight.Range);
			cb.afterLighting.SetGlobalVector(areaLightParamsID, areaLightParams);
			
			cb.afterLighting.SetGlobalColor(areaLightColorID, rtLight.LinearColor);
			
			Vector3 lightForward = rtLight.transform.forward;
			// All three axis vectors carry 1/Size.x in w; a Size.x of 0 divides by zero.
			cb.afterLighting.SetGlobalVector(areaLightForwardID, new Vector4(lightForward.x, lightForward.y, lightForward.z, 1.0f/rtLight.Size.x));
			
			Vector3 lightRight = rtLight.transform.right;
			cb.afterLighting.SetGlobalVector(areaLightRightID, new Vector4(lightRight.x, lightRight.y, lightRight.z, 1.0f/rtLight.Size.x));
			
			Vector3 lightUp = rtLight.transform.up;
			cb.afterLighting.SetGlobalVector(areaLightUpID, new Vector4(lightUp.x, lightUp.y, lightUp.z, 1.0f/rtLight.Size.x));

			Quaternion noiseRotation = Quaternion.identity;
			// A root mirrored on X or Z (scale below -0.5) flips the sphere's rotation by 180
			// degrees; when both are mirrored, the Z case wins.
			if (rtLight.transform.root.localScale.x < -.5f)
				noiseRotation = Quaternion.AngleAxis(180, Vector3.right);
			if (rtLight.transform.root.localScale.z < -.5f)
				noiseRotation = Quaternion.AngleAxis(180, Vector3.forward);
			icosphereTRS = Matrix4x4.TRS(rtLight.transform.position, rtLight.transform.rotation * noiseRotation, new Vector3(lightRangeDouble,lightRangeDouble,lightRangeDouble));

			// Draw the light volume sphere to invoke the shader on the light area.

			cb.afterLighting.DrawMesh(sphereMesh, icosphereTRS, rtAreaLightMaterial, 0, (cam.hdr ? 1 : 0));
		}
	}
	
	private bool ShouldRenderToCamera(Camera cam) {
		// If no list of allowed cameras is available, always execute the effect.
		if(limitToCameras == null || limitToCameras.Length == 0) {
			return true;
		}
		
		// If the list is available, check if the current camera is in there, else don't execute the effect.
		for(int i=0; i<limitToCameras.Length; ++i) {
			if(limitToCameras[i] == cam) {
				return true;
			}
		}
		
		return false;
	}
}
