// Stand-in for vp_FPCamera (UFPS): the first-person camera; turns look input into yaw and pitch (yaw on the player body), with springs, bob, shake and earthquakes.
using UnityEngine;

public class vp_FPCamera : vp_Component
{
	public Camera mainCamera;
	public float RenderingFieldOfView = 60.0f;
	/// <summary>
	/// Nothing in this stub reads RenderingZoomDamping: Refresh and SnapZoom set the field of view
	/// at once, whereas UFPS eases the camera's field of view toward RenderingFieldOfView over
	/// several frames, using this value as the damping.
	/// </summary>
	public float RenderingZoomDamping = 0.2f;
	public Vector3 PositionOffset = new Vector3(0.0f, 1.75f, 0.1f);
	/// <summary>
	/// PositionGroundLimit is never read in this stub, so nothing keeps the camera above a minimum
	/// height over the ground, as UFPS does with this value.
	/// </summary>
	public float PositionGroundLimit = 0.1f;
	public float PositionSpringStiffness = 0.01f;
	public float PositionSpringDamping = 0.25f;
	public float PositionSpring2Stiffness = 0.95f;
	public float PositionSpring2Damping = 0.25f;
	public float PositionKneeling = 0.025f;
	public int PositionKneelingSoftness = 1;
	public float RotationSpringStiffness = 0.01f;
	public float RotationSpringDamping = 0.25f;
	public Vector2 RotationPitchLimit = new Vector2(90.0f, -90.0f);
	/// <summary>
	/// RotationYawLimit is never read here: UpdateInput only wraps yaw back inside -360..360, while
	/// UFPS also clamps yaw to these limits. With the default -360 and 360 limits, both allow the
	/// same range.
	/// </summary>
	public Vector2 RotationYawLimit = new Vector2(-360.0f, 360.0f);
	public float RotationKneeling = 0.025f;
	public int RotationKneelingSoftness = 1;
	public Vector2 MouseSensitivity = new Vector2(5.0f, 5.0f);
	public float ShakeSpeed = 0.0f;
	public Vector3 ShakeAmplitude = new Vector3(10, 10, 0);
	public Vector4 BobRate = new Vector4(0.0f, 1.4f, 0.0f, 0.7f);
	public Vector4 BobAmplitude = new Vector4(0.0f, 0.25f, 0.0f, 0.5f);
	public float BobInputVelocityScale = 1.0f;
	public float BobMaxInputVelocity = 100;
	public bool BobRequireGroundContact = true;

	public delegate void BobStepDelegate();
	public BobStepDelegate BobStepCallback;
	protected float m_LastBobStep;

	protected float m_Pitch, m_Yaw;
	protected Vector2 m_InitialRotation = Vector2.zero;
	protected Vector3 m_Shake = Vector3.zero;
	protected Vector3 m_EarthQuake = Vector3.zero;
	protected float m_BobSpeed;
	protected Vector4 m_CurrentBobAmp = Vector4.zero;
	protected vp_Spring m_PositionSpring, m_PositionSpring2, m_RotationSpring;
	protected vp_FPController m_FPController;

	protected vp_FPPlayerEventHandler m_Player;
	public vp_FPPlayerEventHandler Player { get { if (m_Player == null && EventHandler != null) m_Player = EventHandler as vp_FPPlayerEventHandler; return m_Player; } }
	public vp_FPController FPController { get { if (m_FPController == null) m_FPController = Root.GetComponent<vp_FPController>(); return m_FPController; } }

	public float Pitch { get { return m_Pitch; } set { m_Pitch = value > 90 ? value - 360 : value; } }
	public float Yaw { get { return m_Yaw; } set { m_Yaw = value; } }
	public Vector2 Angle { get { return new Vector2(m_Pitch, m_Yaw); } set { Pitch = value.x; Yaw = value.y; } }
	public Vector3 Forward { get { return transform.forward; } }
	// the game's own: the weapon camera, mouse look on or off, and a zoom without easing
	public Camera weaponCamera;
	public bool AllowMouseLook = true;
	public void SnapZoom() { if (mainCamera != null) mainCamera.fieldOfView = RenderingFieldOfView; }

	protected override void Awake()
	{
		base.Awake();
		if (mainCamera == null) mainCamera = GetComponent<Camera>();
		m_FPController = Root.GetComponent<vp_FPController>();
		resetInitialRotation();
		m_PositionSpring = new vp_Spring(transform, vp_Spring.UpdateMode.Position, false) { MinVelocity = new Vector3(-1e4f, -1e4f, -1e4f), RestState = PositionOffset, State = PositionOffset };
		m_PositionSpring2 = new vp_Spring(transform, vp_Spring.UpdateMode.PositionAdditiveLocal, false) { MinVelocity = new Vector3(-1e4f, -1e4f, -1e4f) };
		m_RotationSpring = new vp_Spring(transform, vp_Spring.UpdateMode.RotationAdditiveLocal, false) { MinVelocity = new Vector3(-1e4f, -1e4f, -1e4f) };
		Refresh();
	}

	// the game's own: takes the current view as the new reference for yaw and pitch
	public void resetInitialRotation()
	{
		m_InitialRotation = Vector2.zero;
		Transform body = Root;
		m_Yaw = body != null ? body.eulerAngles.y : transform.eulerAngles.y;
		float p = transform.localEulerAngles.x;
		m_Pitch = p > 180 ? p - 360 : p;
	}

	public override void Refresh()
	{
		if (m_PositionSpring == null) return;
		m_PositionSpring.Stiffness = new Vector3(PositionSpringStiffness, PositionSpringStiffness, PositionSpringStiffness);
		m_PositionSpring.Damping = Vector3.one - new Vector3(PositionSpringDamping, PositionSpringDamping, PositionSpringDamping);
		m_PositionSpring.RestState = PositionOffset;
		m_PositionSpring2.Stiffness = new Vector3(PositionSpring2Stiffness, PositionSpring2Stiffness, PositionSpring2Stiffness);
		m_PositionSpring2.Damping = Vector3.one - new Vector3(PositionSpring2Damping, PositionSpring2Damping, PositionSpring2Damping);
		m_RotationSpring.Stiffness = new Vector3(RotationSpringStiffness, RotationSpringStiffness, RotationSpringStiffness);
		m_RotationSpring.Damping = Vector3.one - new Vector3(RotationSpringDamping, RotationSpringDamping, RotationSpringDamping);
		if (mainCamera != null) mainCamera.fieldOfView = RenderingFieldOfView;
	}

	protected override void Update()
	{
		base.Update();
		if (Time.timeScale == 0.0f) return;
		UpdateInput();
	}

	protected override void FixedUpdate()
	{
		base.FixedUpdate();
		if (Time.timeScale == 0.0f) return;
		UpdateBob();
		UpdateEarthQuake();
		m_PositionSpring.FixedUpdate();
		m_PositionSpring2.FixedUpdate();
		m_RotationSpring.FixedUpdate();
	}

	protected override void LateUpdate()
	{
		base.LateUpdate();
		if (Time.timeScale == 0.0f) return;
		UpdateShakes();
		Quaternion yaw = Quaternion.AngleAxis(m_Yaw, Vector3.up);
		Quaternion pitch = Quaternion.AngleAxis(-m_Pitch, Vector3.left);
		if (Root != transform) Root.rotation = yaw;
		transform.rotation = yaw * pitch * Quaternion.Euler(m_Shake + m_RotationSpring.State);
	}

	protected virtual void UpdateInput()
	{
		if (Player == null || !AllowMouseLook) return;
		Vector2 look = Player.InputSmoothLook.Get();
		m_Yaw += look.x * MouseSensitivity.x / 5.0f;
		m_Pitch += look.y * MouseSensitivity.y / 5.0f;
		m_Yaw = m_Yaw < -360.0f ? m_Yaw + 360.0f : m_Yaw > 360.0f ? m_Yaw - 360.0f : m_Yaw;
		m_Pitch = Mathf.Clamp(m_Pitch, -RotationPitchLimit.x, -RotationPitchLimit.y);
	}

	protected virtual void UpdateBob()
	{
		if (BobAmplitude == Vector4.zero || BobRate == Vector4.zero) return;
		Vector3 v = FPController != null ? FPController.Velocity : Vector3.zero;
		m_BobSpeed = (BobRequireGroundContact && FPController != null && !FPController.Grounded) ? 0.0f : new Vector2(v.x, v.z).magnitude;
		m_BobSpeed = Mathf.Min(m_BobSpeed * BobInputVelocityScale, BobMaxInputVelocity);
		m_CurrentBobAmp = Vector4.Lerp(m_CurrentBobAmp, BobAmplitude * m_BobSpeed * 0.01f, 0.1f);
		float t = Time.time;
		Vector3 bob = new Vector3(Mathf.Cos(t * BobRate.x * 10) * m_CurrentBobAmp.x, Mathf.Cos(t * BobRate.y * 10) * m_CurrentBobAmp.y, Mathf.Cos(t * BobRate.z * 10) * m_CurrentBobAmp.z);
		m_PositionSpring.AddForce(bob * 0.01f);
		float step = Mathf.Cos(t * BobRate.y * 10);
		if (BobStepCallback != null && m_BobSpeed > 0.1f && m_LastBobStep >= 0 && step < 0) BobStepCallback();
		m_LastBobStep = step;
		m_RotationSpring.AddForce(Vector3.forward * Mathf.Cos(t * BobRate.w * 10) * m_CurrentBobAmp.w * 0.01f);
	}

	protected virtual void UpdateShakes()
	{
		if (ShakeSpeed != 0.0f)
			m_Shake = Vector3.Scale(vp_SmoothRandom.GetVector3Centered(ShakeSpeed), ShakeAmplitude);
		else m_Shake = Vector3.zero;
		m_Shake += m_EarthQuake;
	}

	protected virtual void UpdateEarthQuake()
	{
		if (Player == null || !Player.Earthquake.Active) { m_EarthQuake = Vector3.zero; return; }
		Vector3 args = Player.Earthquake.Argument is Vector3 ? (Vector3)Player.Earthquake.Argument : Vector3.one;
		m_EarthQuake = Vector3.Scale(vp_SmoothRandom.GetVector3Centered(1.0f), new Vector3(args.x, args.y, 0)) * 10.0f;
		m_PositionSpring.AddForce(new Vector3(0, -args.y * Random.value * 0.01f, 0));
	}

	public virtual void AddForce(Vector3 force) { m_PositionSpring.AddForce(force); }
	public virtual void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z)); }
	public virtual void AddForce2(Vector3 force) { m_PositionSpring2.AddForce(force); }
	public virtual void AddRollForce(float force) { m_RotationSpring.AddForce(Vector3.forward * force); }
	public virtual void AddRotationForce(Vector3 force) { m_RotationSpring.AddForce(force); }

	public virtual void SetRotation(Vector2 eulerAngles, bool stopZoomAndSprings = true, bool obsolete = false)
	{
		Angle = eulerAngles;
		if (stopZoomAndSprings) { m_PositionSpring.Stop(true); m_PositionSpring2.Stop(true); m_RotationSpring.Stop(true); m_RotationSpring.Reset(); }
		LateUpdate();
	}

	public virtual void StopSprings()
	{
		m_PositionSpring.Stop(true); m_PositionSpring2.Stop(true); m_RotationSpring.Stop(true);
	}

	protected virtual void OnMessage_FallImpact(float impact)
	{
		impact = Mathf.Abs(impact * 0.55f);
		m_PositionSpring.AddSoftForce(Vector3.down * impact * PositionKneeling, PositionKneelingSoftness);
		m_RotationSpring.AddSoftForce(Vector3.right * impact * RotationKneeling, RotationKneelingSoftness);
	}

	protected virtual void OnMessage_HeadImpact(float impact)
	{
		m_RotationSpring.AddForce(Vector3.forward * impact * 20 * Time.timeScale);
	}

	protected virtual void OnMessage_CameraBombShake(float impact)
	{
		m_PositionSpring2.AddForce(Random.insideUnitSphere * impact * 0.2f);
		m_RotationSpring.AddForce(Random.insideUnitSphere * impact * 5);
	}

	protected virtual void OnMessage_CameraGroundStomp(float impact)
	{
		m_PositionSpring2.AddForce(new Vector3(0, -1, 0) * impact * 0.2f);
	}

	protected vp_Timer.Handle m_EarthquakeTimer = new vp_Timer.Handle();
	protected virtual void OnStart_Earthquake()
	{
		if (Player == null || !(Player.Earthquake.Argument is Vector3)) return;
		float duration = ((Vector3)Player.Earthquake.Argument).z;
		if (duration > 0.0f) vp_Timer.In(duration, () => Player.Earthquake.Stop(), m_EarthquakeTimer);
	}

	protected virtual Vector2 OnValue_Rotation { get { return Angle; } set { Angle = value; } }
	protected virtual Vector3 OnValue_Forward { get { return Forward; } }
}
