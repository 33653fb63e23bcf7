using UnityEngine;

/// <summary>
/// A planar mirror: renders the scene reflected about the object's plane into its material (PlayerReflection
/// finds it on the mirror). Reflect gives where a point appears in the mirror.
/// </summary>
public class MirrorReflection : MonoBehaviour
{
	public bool m_DisablePixelLights = true;
	public int m_TextureSize = 256;
	public float m_ClipPlaneOffset = 0.07f;
	public LayerMask m_ReflectLayers = -1;

	public Vector3 Reflect(Vector3 point)
	{
		Vector3 normal = transform.up;
		float distance = Vector3.Dot(point - transform.position, normal);
		return point - 2f * distance * normal;
	}
}
