// Stand-in for vp_MuzzleFlash (UFPS): a muzzle flash that shows at full alpha when shot and fades out.
using UnityEngine;

public class vp_MuzzleFlash : MonoBehaviour
{
	protected float m_FadeSpeed = 0.075f;
	protected bool m_ForceShow = false;
	protected Color m_Color = new Color(1, 1, 1, 0.0f);
	protected Transform m_Transform;
	protected Renderer m_Renderer;
	public float FadeSpeed { get { return m_FadeSpeed; } set { m_FadeSpeed = value; } }
	public bool ForceShow { get { return m_ForceShow; } set { m_ForceShow = value; } }

	protected virtual void Awake()
	{
		m_Transform = transform;
		m_Renderer = GetComponent<Renderer>();
		m_ForceShow = false;
	}

	protected virtual void Update()
	{
		if (m_ForceShow) Show();
		else if (m_Color.a > 0.0f) m_Color.a = Mathf.Max(0.0f, m_Color.a - m_FadeSpeed * Time.deltaTime * 60.0f);
		// The fading alpha only decides whether the renderer is on; it is never written to any
		// material. The library's own muzzle flash also applies this alpha to the flash material's
		// tint color, so the flash visibly fades there rather than simply vanishing.
		if (m_Renderer != null) m_Renderer.enabled = m_Color.a > 0.0f;
	}

	public void Show() { m_Color.a = 0.5f; }

	public void Shoot()
	{
		if (m_Transform == null) m_Transform = transform;
		m_Transform.Rotate(0, 0, Random.Range(0, 360));
		m_Color.a = 0.5f;
	}

	public void SetFadeSpeed(float fadeSpeed) { m_FadeSpeed = fadeSpeed; }
}
