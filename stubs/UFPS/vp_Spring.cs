// Stand-in for vp_Spring (UFPS): a damped spring driving a transform's position, rotation or scale, stepped at 60 Hz.
using UnityEngine;

public class vp_Spring
{
	public enum UpdateMode { Position, PositionAdditiveLocal, PositionAdditiveGlobal, PositionAdditiveSelf, Rotation, RotationAdditiveLocal, RotationAdditiveGlobal, Scale, ScaleAdditiveLocal }

	public UpdateMode Modifier = UpdateMode.Position;
	public Transform Transform;
	public Vector3 State = Vector3.zero;
	public Vector3 RestState = Vector3.zero;
	public Vector3 Velocity = Vector3.zero;
	public Vector3 Stiffness = new Vector3(0.5f, 0.5f, 0.5f);
	public Vector3 Damping = new Vector3(0.75f, 0.75f, 0.75f);
	public float VelocityFadeInCap = 1.0f;
	public float VelocityFadeInEndTime = 0.0f;
	public float VelocityFadeInLength = 0.0f;
	public Vector3 MaxVelocity = new Vector3(10000, 10000, 10000);
	public Vector3 MinVelocity = new Vector3(-10000, -10000, -10000);
	public Vector3 MaxState = new Vector3(10000, 10000, 10000);
	public Vector3 MinState = new Vector3(-10000, -10000, -10000);
	protected Vector3[] m_SoftForceFrame = new Vector3[120];

	public vp_Spring(Transform transform, UpdateMode modifier, bool autoUpdate = true)
	{
		Transform = transform; Modifier = modifier;
	}

	public void FixedUpdate()
	{
		if (VelocityFadeInEndTime > Time.time) VelocityFadeInCap = Mathf.Clamp01(1 - (VelocityFadeInEndTime - Time.time) / VelocityFadeInLength);
		else VelocityFadeInCap = 1.0f;
		if (m_SoftForceFrame[0] != Vector3.zero)
		{
			AddForceInternal(m_SoftForceFrame[0]);
			for (int v = 0; v < 120; v++) { m_SoftForceFrame[v] = v < 119 ? m_SoftForceFrame[v + 1] : Vector3.zero; if (m_SoftForceFrame[v] == Vector3.zero) break; }
		}
		Calculate();
		Apply();
	}

	void Calculate()
	{
		if (State == RestState && Velocity == Vector3.zero) return;
		Velocity += Vector3.Scale(RestState - State, Stiffness);
		Velocity = Vector3.Scale(Velocity, Damping);
		Velocity = Vector3.Max(Vector3.Min(Velocity, MaxVelocity), MinVelocity);
		if (Mathf.Abs(Velocity.sqrMagnitude) * Time.timeScale < 0.0000001f) Velocity = Vector3.zero;
		State += Velocity * Time.timeScale;
		State = Vector3.Max(Vector3.Min(State, MaxState), MinState);
	}

	void Apply()
	{
		if (Transform == null) return;
		// PositionAdditiveSelf has no case in this switch, so a spring in that mode still steps
		// its State and Velocity but never moves its transform in this stub, unlike UFPS, which
		// applies that mode as well.
		switch (Modifier)
		{
			case UpdateMode.Position: Transform.localPosition = State; break;
			case UpdateMode.Rotation: Transform.localEulerAngles = State; break;
			case UpdateMode.Scale: Transform.localScale = State; break;
			case UpdateMode.PositionAdditiveLocal: Transform.localPosition += State; break;
			case UpdateMode.PositionAdditiveGlobal: Transform.position += State; break;
			case UpdateMode.RotationAdditiveLocal: Transform.localEulerAngles += State; break;
			case UpdateMode.RotationAdditiveGlobal: Transform.eulerAngles += State; break;
			case UpdateMode.ScaleAdditiveLocal: Transform.localScale += State; break;
		}
	}

	void AddForceInternal(Vector3 force)
	{
		force *= VelocityFadeInCap;
		Velocity += force;
		Velocity = Vector3.Max(Vector3.Min(Velocity, MaxVelocity), MinVelocity);
		Calculate();
	}

	public void AddForce(Vector3 force)
	{
		if (Time.timeScale < 1.0f) AddSoftForce(force, 1); else AddForceInternal(force);
	}

	public void AddSoftForce(Vector3 force, float frames)
	{
		force /= Time.timeScale;
		frames = Mathf.Clamp(frames, 1, 120);
		AddForceInternal(force / frames);
		for (int v = 0; v < Mathf.RoundToInt(frames) - 1; v++) m_SoftForceFrame[v] += force / frames;
	}

	public void Stop(bool includeSoftForce = false)
	{
		Velocity = Vector3.zero;
		if (includeSoftForce) StopSoftForce();
	}

	public void StopSoftForce() { for (int v = 0; v < 120; v++) m_SoftForceFrame[v] = Vector3.zero; }

	public void Reset()
	{
		Velocity = Vector3.zero;
		State = RestState;
	}

	public void ForceVelocityFadeIn(float seconds)
	{
		VelocityFadeInLength = seconds;
		VelocityFadeInEndTime = Time.time + seconds;
		VelocityFadeInCap = 0.0f;
	}
}
