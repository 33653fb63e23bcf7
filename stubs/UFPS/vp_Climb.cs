// Stand-in for vp_Climb (UFPS): a climbable (ladder) that starts the player's Climb activity and moves the player along it while climbing.
using UnityEngine;

public class vp_Climb : vp_Interactable
{
	/// <summary>
	/// MinimumClimbSpeed, MountSpeed, DistanceToClimbable, MinVelocityToClimb, MountAutoRotatePitch
	/// and SimpleClimb do nothing in this stub, unlike UFPS's vp_Climb, which uses them when
	/// mounting and climbing.
	/// </summary>
	public float MinimumClimbSpeed = 3.0f;
	public float ClimbSpeed = 16.0f;
	public float MountSpeed = 5.0f;
	public float DistanceToClimbable = 1.0f;
	public float MinVelocityToClimb = 7.0f;
	public float ClimbAgainTimeout = 1.0f;
	public bool MountAutoRotatePitch = false;
	public bool SimpleClimb = true;
	public float DismountForce = 0.2f;

	protected bool m_IsClimbing;
	protected float m_CanClimbAgain;

	public override bool TryInteract(vp_FPPlayerEventHandler player)
	{
		if (m_IsClimbing || Time.time < m_CanClimbAgain) return false;
		SetPlayer(player);
		if (m_Player == null || !m_Player.Climb.TryStart()) return false;
		m_IsClimbing = true;
		return true;
	}

	protected virtual void FixedUpdate()
	{
		if (!m_IsClimbing || m_Player == null) return;
		if (!m_Player.Climb.Active || m_Controller == null) { EndClimb(); return; }
		Vector2 input = m_Player.InputMoveVector.Get();
		float speed = input.y * ClimbSpeed * 0.01f * Time.timeScale;
		m_Controller.Stop();
		m_Controller.SetPosition(m_Controller.transform.position + transform.up * speed);
		Vector3 local = transform.InverseTransformPoint(m_Controller.transform.position);
		if (local.y > 0.5f || local.y < -0.5f || m_Player.Jump.Active) EndClimb();
	}

	protected virtual void EndClimb()
	{
		m_IsClimbing = false;
		m_CanClimbAgain = Time.time + ClimbAgainTimeout;
		if (m_Player != null)
		{
			m_Player.Climb.Stop();
			if (m_Controller != null) m_Controller.AddForce(-transform.forward * DismountForce);
		}
	}
}
