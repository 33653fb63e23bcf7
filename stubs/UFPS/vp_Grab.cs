// Stand-in for vp_Grab (UFPS): an interactable object the player picks up, carries in front of the camera with sway, and drops or throws.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class vp_Grab : vp_Interactable
{
	public string OnGrabText = "";
	public Texture GrabStateCrosshair;
	public float FootstepForce = 0.015f;
	public float Kneeling = 5;
	public float Stiffness = 0.5f;
	public float ShakeSpeed = 0.1f;
	public Vector3 ShakeAmplitude = new Vector3(0, 0, 2);
	public Vector3 CarryingOffset = new Vector3(0.0f, -0.5f, 1.5f);
	public float CameraPitchDownLimit = 0.0f;
	public float ThrowStrength = 6.0f;
	public bool AllowThrowRotation = true;
	/// <summary>
	/// This stub never reads Burden; in UFPS, carrying the object slows the player's movement by
	/// this amount.
	/// </summary>
	public float Burden = 0.0f;
	/// <summary>
	/// This stub never reads MaxCollisionCount and has no collision handling; UFPS drops a carried
	/// object that has collided this many times.
	/// </summary>
	public int MaxCollisionCount = 20;
	public List<AudioClip> GrabSounds = new List<AudioClip>();
	public List<AudioClip> DropSounds = new List<AudioClip>();
	public List<AudioClip> ThrowSounds = new List<AudioClip>();
	public Vector2 SoundsPitch = new Vector2(1.0f, 1.5f);
	public float duration = 0.5f;

	protected bool m_IsGrabbed = false;
	protected bool m_IsFetching = false;
	protected float m_FetchProgress = 0.0f;
	protected Vector3 m_CurrentSwayForce = Vector3.zero;
	protected Vector3 m_CurrentSwayTorque = Vector3.zero;
	protected Vector3 m_CurrentRotationSway = Vector3.zero;
	protected float m_CurrentFootstepForce = 0.0f;
	protected Vector2 m_CurrentMouseMove = Vector2.zero;
	protected Vector3 m_CurrentShake = Vector3.zero;
	protected Vector3 m_CurrentHoldAngle = Vector3.zero;
	protected int m_LastWeaponEquipped = 0;
	protected float m_OriginalPitchDownLimit = 0.0f;
	protected bool m_DefaultGravity = true;
	protected float m_DefaultDrag = 0.0f;
	protected float m_DefaultAngularDrag = 0.05f;
	protected AudioSource m_Audio;
	protected vp_FPInteractManager m_InteractManager;
	protected vp_Timer.Handle m_DisableAngleSwayTimer = new vp_Timer.Handle();

	protected override void Start()
	{
		base.Start();
		m_Audio = GetComponent<AudioSource>();
		Rigidbody rb = GetComponent<Rigidbody>();
		if (rb != null) { m_DefaultGravity = rb.useGravity; m_DefaultDrag = rb.drag; m_DefaultAngularDrag = rb.angularDrag; }
	}

	public override bool TryInteract(vp_FPPlayerEventHandler player)
	{
		if (player == null) return false;
		SetPlayer(player);
		m_InteractManager = player.GetComponentInChildren<vp_FPInteractManager>();
		if (m_IsGrabbed) StopGrab(); else StartGrab();
		m_Player.Interactable.Set(m_IsGrabbed ? this : null);
		return true;
	}

	public override void FinishInteraction() { if (m_IsGrabbed) StopGrab(); }

	protected virtual void Update()
	{
		if (!m_IsGrabbed || m_Camera == null || m_Player == null) return;
		m_CurrentMouseMove = m_Player.InputRawLook.Get();
		m_CurrentShake = Vector3.Scale(vp_SmoothRandom.GetVector3Centered(ShakeSpeed), ShakeAmplitude);
		UpdatePosition();
		UpdateRotation();
		m_CurrentSwayForce *= 0.9f;
		m_CurrentSwayTorque *= 0.9f;
		m_CurrentFootstepForce *= 0.9f;
	}

	protected virtual void UpdatePosition()
	{
		m_CurrentSwayForce += m_Player.Velocity.Get() * 0.005f;
		m_CurrentSwayForce.y += m_CurrentFootstepForce;
		Transform cam = m_Camera.Transform;
		m_Transform.position = Vector3.Lerp(m_Transform.position,
			cam.position - m_CurrentSwayForce + cam.right * CarryingOffset.x + cam.up * (CarryingOffset.y + m_CurrentShake.y * 0.5f) + cam.forward * CarryingOffset.z,
			m_FetchProgress < 1 ? m_FetchProgress : Time.deltaTime * (Stiffness * 60));
	}

	protected virtual void UpdateRotation()
	{
		m_Camera.RotationPitchLimit = Vector2.Lerp(m_Camera.RotationPitchLimit, new Vector2(m_Camera.RotationPitchLimit.x, CameraPitchDownLimit), m_FetchProgress);
		if (m_DisableAngleSwayTimer.Active) return;
		m_CurrentSwayTorque += m_Player.Velocity.Get() * 0.005f;
		m_CurrentRotationSway = m_Camera.Transform.InverseTransformDirection(m_CurrentSwayTorque * 1.5f);
		m_Transform.localRotation = Quaternion.Lerp(m_Transform.localRotation, Quaternion.Euler(m_CurrentHoldAngle + m_CurrentRotationSway), Time.deltaTime * (Stiffness * 60));
	}

	protected virtual IEnumerator Fetch()
	{
		m_IsFetching = true;
		m_FetchProgress = 0.0f;
		duration = Vector3.Distance(m_Camera.Transform.position, m_Transform.position) * 0.5f;
		vp_Timer.In(duration + 1, delegate () { }, m_DisableAngleSwayTimer);
		while (m_FetchProgress < 1.0f)
		{
			m_FetchProgress += Time.deltaTime / Mathf.Max(duration, 0.0001f);
			yield return new WaitForEndOfFrame();
		}
		m_IsFetching = false;
	}

	protected virtual void StartGrab()
	{
		vp_Utility.PlayRandomSound(m_Audio, GrabSounds, SoundsPitch);
		if (!string.IsNullOrEmpty(OnGrabText)) m_Player.HUDText.Send(OnGrabText);
		m_Camera.BobStepCallback += Footstep;
		m_LastWeaponEquipped = m_Player.CurrentWeaponID.Get();
		m_OriginalPitchDownLimit = m_Camera.RotationPitchLimit.y;
		m_FetchProgress = 0.0f;
		if (m_LastWeaponEquipped != 0) m_Player.SetWeapon.TryStart(0);
		if (!m_IsFetching) StartCoroutine(Fetch());
		Rigidbody rb = GetComponent<Rigidbody>();
		if (rb != null) { rb.useGravity = false; rb.drag = Stiffness * 60; rb.angularDrag = Stiffness * 60; }
		m_Transform.parent = m_Camera.Transform;
		m_CurrentHoldAngle = m_Transform.localEulerAngles;
		m_IsGrabbed = true;
	}

	protected virtual void StopGrab()
	{
		m_IsGrabbed = false;
		m_FetchProgress = 1.0f;
		m_Camera.BobStepCallback -= Footstep;
		m_Player.SetWeapon.TryStart(m_LastWeaponEquipped);
		Vector3 euler = m_Transform.eulerAngles;
		m_Transform.parent = null;
		m_Transform.eulerAngles = euler;
		Rigidbody rb = GetComponent<Rigidbody>();
		bool thrown = m_Player.Attack.Active;
		vp_Utility.PlayRandomSound(m_Audio, thrown ? ThrowSounds : DropSounds, SoundsPitch);
		if (rb != null)
		{
			rb.useGravity = m_DefaultGravity; rb.drag = m_DefaultDrag; rb.angularDrag = m_DefaultAngularDrag;
			rb.velocity = Vector3.zero; rb.angularVelocity = Vector3.zero;
			Vector3 v = m_Controller != null ? m_Controller.Velocity : Vector3.zero;
			rb.AddForce(v + m_Player.Forward.Get() * (thrown ? ThrowStrength : 1.0f), ForceMode.VelocityChange);
		}
		if (m_InteractManager != null) m_InteractManager.CrosshairTimeoutTimer = Time.time + 0.5f;
		vp_Timer.In(0.1f, () => { m_Camera.RotationPitchLimit.y = m_OriginalPitchDownLimit; });
	}

	protected virtual void Footstep() { m_CurrentFootstepForce += FootstepForce; }
}
