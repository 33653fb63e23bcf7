// Stand-in for vp_FPController (UFPS): the first-person motor; moves a CharacterController by the input throttle, jumps, falls and takes external forces, in fixed steps.
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
public class vp_FPController : vp_Component
{
	protected CharacterController m_CharacterController;
	public CharacterController CharacterController { get { if (m_CharacterController == null) m_CharacterController = GetComponent<CharacterController>(); return m_CharacterController; } }

	// the game's copy keeps the handler as its base type, so enemies can hold their own kind of handler here
	protected vp_StateEventHandler m_Player;
	public vp_FPPlayerEventHandler Player { get { if (m_Player == null && EventHandler != null) m_Player = EventHandler as vp_StateEventHandler; return m_Player as vp_FPPlayerEventHandler; } }

	// motor
	public float MotorAcceleration = 0.18f;
	public float MotorDamping = 0.17f;
	public float MotorBackwardsSpeed = 0.65f;
	public float MotorAirSpeed = 0.35f;
	public float MotorSlopeSpeedUp = 1.0f;
	public float MotorSlopeSpeedDown = 1.0f;
	public bool MotorFreeFly = false;
	public float MotorJumpForce = 0.18f;
	public float MotorJumpForceDamping = 0.08f;
	public float MotorJumpForceHold = 0.003f;
	public float MotorJumpForceHoldDamping = 0.5f;

	// physics
	public float PhysicsForceDamping = 0.05f;
	public float PhysicsPushForce = 5.0f;
	public float PhysicsGravityModifier = 0.2f;
	public float PhysicsSlopeSlideLimit = 30.0f;
	public float PhysicsSlopeSlidiness = 0.15f;
	public float PhysicsWallBounce = 0.0f;
	public float PhysicsWallFriction = 0.0f;
	/// <summary>
	/// PhysicsHasCollisionTrigger is never read in this stub and no trigger object is made, so
	/// m_Trigger stays null. In UFPS, a true value makes the controller create a child trigger
	/// collider around the player.
	/// </summary>
	public bool PhysicsHasCollisionTrigger = true;
	public float PhysicsCrouchHeightModifier = 0.5f;

	// the game's own: fall impacts are ignored for a while (IgnoreFallCollisions(seconds))
	protected float m_IgnoreFallCollisionsUntil = -1f;
	public void IgnoreFallCollisions(float seconds) { m_IgnoreFallCollisionsUntil = Time.time + seconds; }
	public Vector3 MotorThrottle { get { return m_MotorThrottle; } set { m_MotorThrottle = value; } }
	public Vector3 ExternalForces { get { return m_ExternalForce; } set { m_ExternalForce = value; } }
	public Vector3 SmoothPosition { get { return m_SmoothPosition; } }
	protected Vector3 CapsuleBottom, CapsuleTop, m_NewDir, m_PrevDir;

	public Vector3 m_MotorThrottle = Vector3.zero;
	public Vector2 m_MoveVector = Vector2.zero;
	public Vector3 m_ExternalForce = Vector3.zero;
	public Vector3[] m_SmoothForceFrame = new Vector3[120];
	public Vector3 m_MoveDirection = Vector3.zero;
	public Vector3 m_PrevPos = Vector3.zero;
	public Vector3 m_PredictedPos = Vector3.zero;
	public Vector3 m_SmoothPosition = Vector3.zero;
	public Vector3 m_FixedPosition = Vector3.zero;
	public float m_FallSpeed = 0.0f;
	public float m_LastFallSpeed = 0.0f;
	public float m_HighestFallSpeed = 0.0f;
	public float m_FallImpact = 0.0f;
	public float m_ForceImpact = 0.0f;
	public float m_ForceMultiplier = 0.0f;
	public bool m_Grounded = false;
	public bool m_HeadContact = false;
	public bool m_MotorJumpDone = true;
	public float m_MotorJumpForceAcc = 0.0f;
	public float m_MotorJumpForceHoldSkipFrames = 0;
	public float m_MotorAirSpeedModifier = 1.0f;
	public float m_SlopeFactor = 1.0f;
	public float m_CurrentAntiBumpOffset = 0.0f;
	public float m_SkinWidth = 0.08f;
	public bool m_Slide = false;
	public bool m_SlideFast = false;
	public float m_SlideFallSpeed = 0.0f;
	public float m_OnSteepGroundSince = 0.0f;
	public float m_SlopeSlideSpeed = 0.0f;
	public RaycastHit m_GroundHit;
	public RaycastHit m_LastGroundHit;
	public RaycastHit m_CeilingHit;
	public RaycastHit m_WallHit;
	public Ray m_GroundHitRay;
	public Ray m_CeilingHitRay;
	public float m_LastGroundY;
	public Transform m_Platform;
	public Vector3 m_PositionOnPlatform = Vector3.zero;
	public Vector3 m_LastPlatformPos = Vector3.zero;
	public float m_LastPlatformAngle;
	public float m_NormalHeight, m_CrouchHeight;
	public Vector3 m_NormalCenter, m_CrouchCenter;
	public GameObject m_Trigger;

	public bool Grounded { get { return m_Grounded; } }
	public bool HeadContact { get { return m_HeadContact; } }
	public Vector3 GroundNormal { get { return m_GroundHit.normal; } }
	public float GroundAngle { get { return Vector3.Angle(m_GroundHit.normal, Vector3.up); } }
	public Transform GroundTransform { get { return m_GroundHit.transform; } }
	public Vector3 Velocity { get { return CharacterController.velocity; } }
	public float SkinWidth { get { return m_SkinWidth; } }
	public float FallSpeed { get { return m_FallSpeed; } set { m_FallSpeed = value; } }

	public void setFallSpeed(float speed) { m_FallSpeed = speed; }
	public float getFallSpeed() { return m_FallSpeed; }
	public void setMotorThrottleY(float y) { m_MotorThrottle.y = y; }
	public float getMotorThrottleY() { return m_MotorThrottle.y; }

	protected override void Awake()
	{
		base.Awake();
		m_CharacterController = GetComponent<CharacterController>();
		m_Player = EventHandler as vp_StateEventHandler;
		if (m_CharacterController != null)
		{
			m_NormalHeight = m_CharacterController.height;
			m_NormalCenter = m_CharacterController.center;
			m_CrouchHeight = m_NormalHeight * PhysicsCrouchHeightModifier;
			m_CrouchCenter = m_NormalCenter - Vector3.up * (m_NormalHeight - m_CrouchHeight) * 0.5f;
			m_SkinWidth = m_CharacterController.skinWidth;
		}
	}

	protected override void OnEnable() { base.OnEnable(); }
	protected override void OnDisable() { base.OnDisable(); }

	protected override void Start()
	{
		base.Start();
		SetPosition(Transform.position);
	}

	protected override void Update()
	{
		base.Update();
		SmoothMove();
	}

	protected override void FixedUpdate()
	{
		if (Time.timeScale == 0.0f) return;
		UpdateMotor();
		UpdateJump();
		UpdateForces();
		UpdateSliding();
		FixedMove();
		UpdateCollisions();
		UpdatePlatformMove();
		m_PrevPos = Transform.position;
	}

	/// <summary>
	/// In this stub, SmoothPosition is the transform's current position on every Update, with no
	/// interpolation between fixed steps. In UFPS it is smoothed across frames so that rendering
	/// does not jitter at the fixed step rate.
	/// </summary>
	protected virtual void SmoothMove()
	{
		if (Time.timeScale == 0.0f) return;
		m_SmoothPosition = Transform.position;
	}

	protected virtual void UpdateMotor()
	{
		if (!MotorFreeFly) UpdateThrottleWalk(); else UpdateThrottleFree();
		if (m_MotorThrottle.sqrMagnitude < 0.0000001f) m_MotorThrottle = Vector3.zero;
	}

	protected virtual void UpdateThrottleWalk()
	{
		UpdateSlopeFactor();
		m_MotorAirSpeedModifier = m_Grounded ? 1.0f : MotorAirSpeed;
		float back = m_MoveVector.y < 0.0f ? MotorBackwardsSpeed : 1.0f;
		m_MotorThrottle += m_MoveVector.y * back * Transform.TransformDirection(Vector3.forward * (MotorAcceleration * 0.1f) * m_MotorAirSpeedModifier) * m_SlopeFactor;
		m_MotorThrottle += m_MoveVector.x * Transform.TransformDirection(Vector3.right * (MotorAcceleration * 0.1f) * m_MotorAirSpeedModifier) * m_SlopeFactor;
		m_MotorThrottle.x /= 1.0f + MotorDamping * m_MotorAirSpeedModifier * Time.timeScale;
		m_MotorThrottle.z /= 1.0f + MotorDamping * m_MotorAirSpeedModifier * Time.timeScale;
	}

	protected virtual void UpdateThrottleFree()
	{
		Vector3 forward = Player != null ? Player.Forward.Get() : Transform.forward;
		m_MotorThrottle += m_MoveVector.y * Transform.TransformDirection(Transform.InverseTransformDirection(forward) * (MotorAcceleration * 0.1f));
		m_MotorThrottle += m_MoveVector.x * Transform.TransformDirection(Vector3.right * (MotorAcceleration * 0.1f));
		m_MotorThrottle.x /= 1.0f + MotorDamping * Time.timeScale;
		m_MotorThrottle.z /= 1.0f + MotorDamping * Time.timeScale;
	}

	protected virtual void UpdateSlopeFactor()
	{
		if (!m_Grounded) { m_SlopeFactor = 1.0f; return; }
		m_SlopeFactor = 1.0f + (1.0f - Vector3.Angle(m_GroundHit.normal, m_MotorThrottle) / 90.0f);
		if (Mathf.Abs(1.0f - m_SlopeFactor) < 0.01f) m_SlopeFactor = 1.0f;
		else if (m_SlopeFactor > 1.0f) m_SlopeFactor = MotorSlopeSpeedDown == 1.0f ? 1.0f / m_SlopeFactor : m_SlopeFactor * MotorSlopeSpeedDown;
		else m_SlopeFactor = MotorSlopeSpeedUp == 1.0f ? m_SlopeFactor * m_SlopeFactor : m_SlopeFactor * MotorSlopeSpeedUp;
	}

	protected virtual void UpdateJump()
	{
		if (m_HeadContact && Player != null) Player.Jump.Stop(1.0f);
		if (!MotorFreeFly) UpdateJumpForceWalk(); else UpdateJumpForceFree();
		m_MotorThrottle.y += m_MotorJumpForceAcc * Time.timeScale;
		m_MotorJumpForceAcc /= 1.0f + MotorJumpForceHoldDamping * Time.timeScale;
		m_MotorThrottle.y /= 1.0f + MotorJumpForceDamping * Time.timeScale;
	}

	protected virtual void UpdateJumpForceWalk()
	{
		if (Player != null && Player.Jump.Active && !m_Grounded)
		{
			if (m_MotorJumpForceHoldSkipFrames > 2) { if (Velocity.y >= 0.0f) m_MotorJumpForceAcc += MotorJumpForceHold; }
			else m_MotorJumpForceHoldSkipFrames++;
		}
	}

	protected virtual void UpdateJumpForceFree()
	{
		if (Player != null && Player.Jump.Active) m_MotorJumpForceAcc += MotorJumpForceHold;
	}

	protected virtual void UpdateForces()
	{
		float g = Physics.gravity.y * (PhysicsGravityModifier * 0.002f) * vp_TimeUtility.AdjustedTimeScale;
		if (m_Grounded && m_FallSpeed <= 0.0f) m_FallSpeed = g;
		else m_FallSpeed += g;
		if (m_FallSpeed < m_LastFallSpeed) m_HighestFallSpeed = m_FallSpeed;
		m_LastFallSpeed = m_FallSpeed;
		if (m_SmoothForceFrame[0] != Vector3.zero)
		{
			AddForceInternal(m_SmoothForceFrame[0]);
			for (int i = 0; i < 120; i++)
			{
				m_SmoothForceFrame[i] = i < 119 ? m_SmoothForceFrame[i + 1] : Vector3.zero;
				if (m_SmoothForceFrame[i] == Vector3.zero) break;
			}
		}
		m_ExternalForce /= 1.0f + PhysicsForceDamping * vp_TimeUtility.AdjustedTimeScale;
	}

	protected virtual void UpdateSliding()
	{
		bool wasSlideFast = m_SlideFast, wasSlide = m_Slide;
		m_Slide = false;
		if (!m_Grounded) { m_OnSteepGroundSince = 0.0f; m_SlideFast = false; }
		else if (GroundAngle > PhysicsSlopeSlideLimit)
		{
			m_Slide = true;
			if (GroundAngle <= CharacterController.slopeLimit)
			{
				m_SlopeSlideSpeed = Mathf.Max(m_SlopeSlideSpeed, PhysicsSlopeSlidiness * 0.01f);
				m_OnSteepGroundSince = 0.0f;
				m_SlideFast = false;
				m_SlopeSlideSpeed = Mathf.Abs(m_SlopeSlideSpeed) < 0.0001f ? 0.0f : m_SlopeSlideSpeed / (1.0f + 0.05f * vp_TimeUtility.AdjustedTimeScale);
			}
			else
			{
				if (m_SlopeSlideSpeed > 0.01f) m_SlideFast = true;
				if (m_OnSteepGroundSince == 0.0f) m_OnSteepGroundSince = Time.time;
				m_SlopeSlideSpeed += PhysicsSlopeSlidiness * 0.01f * ((Time.time - m_OnSteepGroundSince) * 0.125f) * vp_TimeUtility.AdjustedTimeScale;
				m_SlopeSlideSpeed = Mathf.Max(PhysicsSlopeSlidiness * 0.01f, m_SlopeSlideSpeed);
			}
			AddForce(Vector3.Cross(Vector3.Cross(GroundNormal, Vector3.down), GroundNormal) * m_SlopeSlideSpeed * vp_TimeUtility.AdjustedTimeScale);
		}
		else { m_OnSteepGroundSince = 0.0f; m_SlideFast = false; m_SlopeSlideSpeed = 0.0f; }
		if (m_MotorThrottle != Vector3.zero) m_Slide = false;
		if (m_SlideFast) m_SlideFallSpeed = Transform.position.y;
		else if (wasSlideFast && !m_Grounded) m_FallSpeed = Transform.position.y - m_SlideFallSpeed;
		if (Player != null)
		{
			if (wasSlide != m_Slide) Player.SetState("Slide", m_Slide);
			if (wasSlideFast != m_SlideFast) Player.SetState("SlideFast", m_SlideFast);
		}
	}

	protected virtual void FixedMove()
	{
		m_MoveDirection = Vector3.zero;
		m_MoveDirection += m_ExternalForce;
		m_MoveDirection += m_MotorThrottle;
		m_MoveDirection.y += m_FallSpeed;
		m_CurrentAntiBumpOffset = 0.0f;
		if (m_Grounded && m_MotorThrottle.y <= 0.001f)
		{
			m_CurrentAntiBumpOffset = Mathf.Max(CharacterController.stepOffset, Vector3.Scale(m_MoveDirection, Vector3.one - Vector3.up).magnitude);
			m_MoveDirection += m_CurrentAntiBumpOffset * Vector3.down;
		}
		Vector3 step = vp_Utility.NaNSafeVector3(m_MoveDirection * Delta * Time.timeScale);
		m_PredictedPos = Transform.position + step;
		if (m_Platform != null && m_PositionOnPlatform != Vector3.zero)
			step += vp_Utility.NaNSafeVector3(m_Platform.TransformPoint(m_PositionOnPlatform) - Transform.position);
		CharacterController.Move(step);
		StoreGroundInfo();
		if (!m_Grounded && m_MotorThrottle.y + m_ExternalForce.y > 0.0f)
		{
			m_CeilingHitRay = new Ray(Transform.position + Vector3.up * (CharacterController.height - CharacterController.radius), Vector3.up);
			m_HeadContact = Physics.SphereCast(m_CeilingHitRay, CharacterController.radius, out m_CeilingHit, m_SkinWidth + 0.001f);
		}
		else m_HeadContact = false;
	}

	protected virtual void StoreGroundInfo()
	{
		m_GroundHitRay = new Ray(Transform.position + Vector3.up * CharacterController.radius, Vector3.down);
		Physics.SphereCast(m_GroundHitRay, CharacterController.radius, out m_GroundHit, m_SkinWidth + 0.001f);
		m_Grounded = m_GroundHit.collider != null || (CharacterController.collisionFlags & CollisionFlags.Below) != 0;
	}

	protected virtual void UpdateCollisions()
	{
		if (m_GroundHit.transform != null && m_GroundHit.transform != m_LastGroundHit.transform)
		{
			m_SmoothPosition.y = Transform.position.y;
			m_FallImpact = MotorFreeFly ? -(CharacterController.velocity.y * 0.01f) * Time.timeScale : -m_HighestFallSpeed * Time.timeScale;
			m_HighestFallSpeed = 0.0f;
			if (Time.time >= m_IgnoreFallCollisionsUntil && Player != null) Player.FallImpact.Send(m_FallImpact);
			m_MotorThrottle.y = 0.0f;
			m_MotorJumpForceAcc = 0.0f;
			m_MotorJumpForceHoldSkipFrames = 0;
			if (m_GroundHit.collider.gameObject.layer == vp_Layer.MovingPlatform)
			{
				m_Platform = m_GroundHit.transform;
				m_LastPlatformAngle = m_Platform.eulerAngles.y;
			}
			else m_Platform = null;
		}
		else m_FallImpact = 0.0f;

		if (m_HeadContact) DeflectDownForce();
		if (m_PredictedPos.y > Transform.position.y + 0.0001f && (m_ExternalForce.y > 0.0f || m_MotorThrottle.y > 0.0f) && (CharacterController.collisionFlags & CollisionFlags.Above) != 0)
			DeflectDownForce();
		Vector3 predictedFlat = new Vector3(m_PredictedPos.x, 0, m_PredictedPos.z), flat = new Vector3(Transform.position.x, 0, Transform.position.z);
		if ((predictedFlat - flat).sqrMagnitude > 0.0001f && (CharacterController.collisionFlags & CollisionFlags.Sides) != 0)
			DeflectHorizontalForce();
		if (m_Grounded && m_FallSpeed < 0 && m_ExternalForce.y < 0) DeflectUpForce();
		// this step's ground is the next step's last ground (a motor with its own FixedMove reads it there too)
		m_LastGroundHit = m_GroundHit;
	}

	protected virtual void UpdatePlatformMove()
	{
		if (m_Platform == null) return;
		m_PositionOnPlatform = m_Platform.InverseTransformPoint(Transform.position);
		if (Player != null)
			Player.Rotation.Set(new Vector2(Player.Rotation.Get().x, Player.Rotation.Get().y - Mathf.DeltaAngle(m_Platform.eulerAngles.y, m_LastPlatformAngle)));
		m_LastPlatformAngle = m_Platform.eulerAngles.y;
		m_LastPlatformPos = m_Platform.position;
		m_SmoothPosition = Transform.position;
	}

	public virtual void DeflectDownForce()
	{
		if (m_HeadContact && Player != null) Player.HeadImpact.Send(Mathf.Abs(m_MotorThrottle.y + m_ExternalForce.y) * 10.0f);
		m_MotorThrottle.y = 0.0f;
		m_MotorJumpForceAcc = 0.0f;
		if (m_ExternalForce.y > 0.0f) m_ExternalForce.y = 0.0f;
		if (m_FallSpeed > 0.0f) m_FallSpeed = 0.0f;
	}

	protected virtual void DeflectHorizontalForce()
	{
		Vector3 moved = Transform.position - m_PrevPos;
		moved.y = 0;
		Vector3 wanted = m_PredictedPos - m_PrevPos;
		wanted.y = 0;
		Vector3 lost = wanted - moved;
		if (lost.sqrMagnitude < 0.000001f) return;
		Vector3 normal = -lost.normalized;
		Vector3 ext = m_ExternalForce; ext.y = 0;
		Vector3 along = ext - Vector3.Project(ext, normal);
		Vector3 bounce = Vector3.Reflect(ext, normal);
		ext = Vector3.Lerp(along * (1.0f - PhysicsWallFriction), bounce, PhysicsWallBounce);
		m_ExternalForce = new Vector3(ext.x, m_ExternalForce.y, ext.z);
	}

	protected virtual void DeflectUpForce()
	{
		if (m_ExternalForce.y < 0.0f) m_ExternalForce.y = 0.0f;
	}

	protected void AddForceInternal(Vector3 force) { m_ExternalForce += force; }

	public virtual void AddForce(Vector3 force)
	{
		if (Time.timeScale >= 1.0f) AddForceInternal(force);
		else AddSoftForce(force, 1);
	}

	public virtual void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z)); }

	public virtual void AddSoftForce(Vector3 force, float frames)
	{
		force /= Mathf.Max(Time.timeScale, 0.0001f);
		frames = Mathf.Clamp(frames, 1, 120);
		AddForceInternal(force / frames);
		for (int v = 0; v < Mathf.RoundToInt(frames) - 1; v++) m_SmoothForceFrame[v] += force / frames;
	}

	public virtual void StopSoftForce() { for (int v = 0; v < 120; v++) { if (m_SmoothForceFrame[v] == Vector3.zero) break; m_SmoothForceFrame[v] = Vector3.zero; } }

	public virtual void Stop()
	{
		CharacterController.Move(Vector3.zero);
		m_MotorThrottle = Vector3.zero;
		m_MotorJumpDone = true;
		m_MotorJumpForceAcc = 0.0f;
		m_ExternalForce = Vector3.zero;
		StopSoftForce();
		m_MoveVector = Vector2.zero;
		m_FallSpeed = 0.0f;
		m_SmoothPosition = Transform.position;
	}

	public virtual void SetPosition(Vector3 position)
	{
		Transform.position = position;
		m_PrevPos = position;
		m_SmoothPosition = position;
		m_PredictedPos = position;
		// a platform stood on carries him on from here: its carry is by how far it moved, not back to where he stood on it
		if (m_Platform != null) m_PositionOnPlatform = m_Platform.InverseTransformPoint(position);
	}

	// pushes the rigidbodies the controller walks into
	public virtual void OnControllerColliderHit(ControllerColliderHit hit)
	{
		Rigidbody body = hit.collider != null ? hit.collider.attachedRigidbody : null;
		if (body == null || body.isKinematic || hit.moveDirection.y < -0.3f) return;
		Vector3 push = new Vector3(hit.moveDirection.x, 0, hit.moveDirection.z);
		body.AddForce(push * (PhysicsPushForce / Mathf.Max(body.mass, 0.0001f)), ForceMode.VelocityChange);
	}

	// activities and values of the player's event handler
	protected virtual bool CanStart_Jump()
	{
		if (MotorFreeFly) return true;
		if (!m_Grounded || !m_MotorJumpDone) return false;
		if (GroundAngle > PhysicsSlopeSlideLimit) return false;
		return true;
	}

	protected virtual void OnStart_Jump()
	{
		m_MotorJumpDone = false;
		if (MotorFreeFly && !m_Grounded) return;
		m_MotorThrottle.y = MotorJumpForce / Mathf.Max(Time.timeScale, 0.0001f);
		m_SmoothPosition.y = Transform.position.y;
	}

	protected virtual void OnStop_Jump() { m_MotorJumpDone = true; }

	protected virtual bool CanStop_Crouch()
	{
		return !Physics.SphereCast(new Ray(Transform.position, Vector3.up), CharacterController.radius, m_NormalHeight - CharacterController.radius + 0.01f);
	}

	protected virtual void OnStart_Crouch()
	{
		if (Player != null) Player.Run.Stop();
		CharacterController.height = m_CrouchHeight;
		CharacterController.center = m_CrouchCenter;
	}

	protected virtual void OnStop_Crouch()
	{
		CharacterController.height = m_NormalHeight;
		CharacterController.center = m_NormalCenter;
	}

	protected virtual void OnMessage_ForceImpact(Vector3 force) { AddForce(force); }
	protected virtual void OnMessage_Stop() { Stop(); }

	protected virtual Vector3 OnValue_Position { get { return Transform.position; } set { SetPosition(value); } }
	protected virtual Vector3 OnValue_Velocity { get { return CharacterController.velocity; } set { m_ExternalForce = value; } }
	protected virtual Vector3 OnValue_MotorThrottle { get { return m_MotorThrottle; } set { m_MotorThrottle = value; } }
	protected virtual bool OnValue_MotorJumpDone { get { return m_MotorJumpDone; } }
	protected virtual Vector2 OnValue_InputMoveVector { get { return m_MoveVector; } set { m_MoveVector = value.sqrMagnitude > 1.0f ? value.normalized : value; } }
	protected virtual Transform OnValue_Platform { get { return m_Platform; } set { m_Platform = value; } }
}
