// Stand-in for vp_FPWeapon (UFPS): the first-person weapon view: its model, springs for recoil and sway, wield and unwield.
using UnityEngine;

public class vp_FPWeapon : vp_Weapon
{
	public GameObject WeaponPrefab;
	public GameObject WeaponModel;
	/// <summary>
	/// RenderingZoomDamping, RenderingFieldOfView, the pivot spring fields and m_WeaponCamera are
	/// never read in this stub, whereas UFPS applies them to the weapon's field of view and pivot.
	/// </summary>
	public float RenderingZoomDamping = 0.5f;
	public float RenderingFieldOfView = 35.0f;
	public float PositionSpringStiffness = 0.01f;
	public float PositionSpringDamping = 0.25f;
	public float PositionSpring2Stiffness = 0.95f;
	public float PositionSpring2Damping = 0.25f;
	public float RotationSpringStiffness = 0.01f;
	public float RotationSpringDamping = 0.25f;
	public float RotationSpring2Stiffness = 0.95f;
	public float RotationSpring2Damping = 0.25f;
	public float PositionPivotSpringStiffness = 0.01f;
	public float PositionPivotSpringDamping = 0.25f;
	public Vector3 PositionExitOffset = new Vector3(0.0f, -1.0f, 0.0f);
	public Vector3 RotationExitOffset = new Vector3(40.0f, 0.0f, 0.0f);
	public AudioClip SoundWield;
	public AudioClip SoundUnWield;
	// the game's own: whether the look input moves the weapon (sway)
	public bool shouldUpdateMouse = true;

	protected vp_Spring m_PositionSpring, m_PositionSpring2, m_RotationSpring, m_RotationSpring2;
	protected GameObject m_WeaponCamera;
	protected vp_FPController m_Controller;
	protected vp_FPPlayerEventHandler m_Player;
	protected vp_FPPlayerEventHandler Player { get { if (m_Player == null && EventHandler != null) m_Player = EventHandler as vp_FPPlayerEventHandler; return m_Player; } }

	// the weapon's own holder under the camera, made when the weapon first wakes: the game puts a gun away by hiding its
	// parent (src/UpgradeSpawnable.cs), which must not be the camera; the handler shows it again when the weapon is set
	public GameObject WeaponGroup { get; private set; }

	protected override void Awake()
	{
		base.Awake();
		if (transform.parent != null && transform.parent.GetComponent<vp_FPCamera>() != null)
		{
			WeaponGroup = new GameObject(name + " holder") { layer = gameObject.layer };
			WeaponGroup.transform.SetParent(transform.parent, false);
			transform.SetParent(WeaponGroup.transform, false);
		}
		m_Controller = Root.GetComponent<vp_FPController>();
		if (WeaponModel == null && WeaponPrefab != null)
		{
			WeaponModel = Instantiate(WeaponPrefab);
			WeaponModel.transform.parent = transform;
			WeaponModel.transform.localPosition = Vector3.zero;
			WeaponModel.transform.localRotation = Quaternion.identity;
		}
		if (WeaponModel == null) WeaponModel = gameObject;
		Transform model = WeaponModel.transform;
		m_PositionSpring = new vp_Spring(transform, vp_Spring.UpdateMode.Position) { RestState = PositionOffset, State = PositionOffset };
		m_PositionSpring2 = new vp_Spring(transform, vp_Spring.UpdateMode.PositionAdditiveLocal);
		m_RotationSpring = new vp_Spring(transform, vp_Spring.UpdateMode.Rotation) { RestState = RotationOffset, State = RotationOffset };
		m_RotationSpring2 = new vp_Spring(transform, vp_Spring.UpdateMode.RotationAdditiveLocal);
		Refresh();
	}

	public override void Refresh()
	{
		if (m_PositionSpring == null) return;
		m_PositionSpring.Stiffness = Vector3.one * PositionSpringStiffness;
		m_PositionSpring.Damping = Vector3.one * (1.0f - PositionSpringDamping);
		m_PositionSpring.RestState = PositionOffset;
		m_PositionSpring2.Stiffness = Vector3.one * PositionSpring2Stiffness;
		m_PositionSpring2.Damping = Vector3.one * (1.0f - PositionSpring2Damping);
		m_RotationSpring.Stiffness = Vector3.one * RotationSpringStiffness;
		m_RotationSpring.Damping = Vector3.one * (1.0f - RotationSpringDamping);
		m_RotationSpring.RestState = RotationOffset;
		m_RotationSpring2.Stiffness = Vector3.one * RotationSpring2Stiffness;
		m_RotationSpring2.Damping = Vector3.one * (1.0f - RotationSpring2Damping);
	}

	protected override void FixedUpdate()
	{
		base.FixedUpdate();
		if (Time.timeScale == 0.0f || m_PositionSpring == null) return;
		UpdateSwaying();
		m_PositionSpring.FixedUpdate();
		m_RotationSpring.FixedUpdate();
		m_PositionSpring2.FixedUpdate();
		m_RotationSpring2.FixedUpdate();
	}

	protected virtual void UpdateSwaying()
	{
		if (!shouldUpdateMouse || Player == null) return;
		Vector2 look = Player.InputRawLook.Get();
		// Sway uses fixed factors here: look input times 0.05, with y negated, and local velocity
		// times -0.00002. UFPS scales these by its tunable sway settings.
		m_RotationSpring.AddForce(new Vector3(look.y * -0.05f, look.x * 0.05f, 0.0f));
		Vector3 v = useForcedVelocity ? ForcedVelocity : (m_Controller != null ? m_Controller.Velocity : Vector3.zero);
		m_PositionSpring.AddForce(transform.InverseTransformDirection(v) * -0.00002f);
	}

	public virtual void AddForce2(Vector3 positional, Vector3 angular)
	{
		if (m_PositionSpring2 == null) return;
		m_PositionSpring2.AddForce(positional);
		m_RotationSpring2.AddForce(angular);
	}

	public virtual void AddForce2(float xPos, float yPos, float zPos, float xRot, float yRot, float zRot) { AddForce2(new Vector3(xPos, yPos, zPos), new Vector3(xRot, yRot, zRot)); }

	public virtual void AddForce(Vector3 positional, Vector3 angular)
	{
		if (m_PositionSpring == null) return;
		m_PositionSpring.AddForce(positional);
		m_RotationSpring.AddForce(angular);
	}

	public virtual void AddForce(Vector3 force) { if (m_PositionSpring != null) m_PositionSpring.AddForce(force); }

	public virtual void ResetSprings(float positionReset, float rotationReset, float positionPauseTime = 0.0f, float rotationPauseTime = 0.0f)
	{
		if (m_PositionSpring == null) return;
		m_PositionSpring.State = Vector3.Lerp(m_PositionSpring.State, m_PositionSpring.RestState, positionReset);
		m_RotationSpring.State = Vector3.Lerp(m_RotationSpring.State, m_RotationSpring.RestState, rotationReset);
		m_PositionSpring2.State = Vector3.Lerp(m_PositionSpring2.State, m_PositionSpring2.RestState, positionReset);
		m_RotationSpring2.State = Vector3.Lerp(m_RotationSpring2.State, m_RotationSpring2.RestState, rotationReset);
		if (positionPauseTime != 0.0f) { m_PositionSpring.ForceVelocityFadeIn(positionPauseTime); m_PositionSpring2.ForceVelocityFadeIn(positionPauseTime); }
		if (rotationPauseTime != 0.0f) { m_RotationSpring.ForceVelocityFadeIn(rotationPauseTime); m_RotationSpring2.ForceVelocityFadeIn(rotationPauseTime); }
	}

	public override void Wield(bool isWielding = true)
	{
		base.Wield(isWielding);
		if (m_PositionSpring != null)
		{
			m_PositionSpring.State = isWielding ? PositionOffset + PositionExitOffset : PositionOffset;
			m_RotationSpring.State = isWielding ? RotationOffset + RotationExitOffset : RotationOffset;
		}
		AudioSource a = Audio;
		AudioClip clip = isWielding ? SoundWield : SoundUnWield;
		if (a != null && clip != null && gameObject.activeInHierarchy) { a.pitch = Time.timeScale; a.PlayOneShot(clip); }
		if (WeaponModel != null && WeaponModel != gameObject) WeaponModel.SetActive(isWielding);
	}
}
