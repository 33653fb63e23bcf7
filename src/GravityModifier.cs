using UnityEngine;

/// <summary>
/// Extra gravity on this object's rigidbody: Multiplier times gravity is added each physics step.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class GravityModifier : MonoBehaviour
{
	public float Multiplier = 1f;
	Rigidbody m_Body;

	void FixedUpdate()
	{
		if (m_Body == null)
			m_Body = GetComponent<Rigidbody>();
		if (m_Body != null && m_Body.useGravity && !m_Body.isKinematic)
			m_Body.AddForce(Physics.gravity * Multiplier, ForceMode.Acceleration);
	}
}
