/*
 * Extends vp_MuzzleFlash with a timed fade, an optional light and a particle emitter. Shoot sets
 * the inherited m_Color alpha to 1 and turns the light and emission on. Each Update then lowers
 * the alpha, dims the light with it and writes the tint into every child renderer, switching the
 * light and emission off once alpha reaches 0. It also reparents itself to forceParent whenever
 * that changes, taking its shooter's MuzzleFlashPosition.
 */
using UnityEngine;
public class StrafeMuzzleFlash : vp_MuzzleFlash 
{
	ParticleEmitter emit;
	Vector3 initialPos = Vector3.zero;
	float defaultIntensity;
	public Transform forceParent;
	public GameObject MuzzleLight;
	Light muzzleLightComponent;
	/// <summary>
	/// These are gathered once in Awake, so renderers added later get no tint.
	/// </summary>
	Renderer[] muzzleFlashRenderers; //cache these
	Transform lastParent;
    public bool MatchChildLayersToBase;
	bool off;
	protected void Awake()
	{
		emit = GetComponentInChildren<ParticleEmitter> ();
        if (MuzzleLight != null)
        {
            muzzleLightComponent = MuzzleLight.GetComponent<Light>();
            defaultIntensity = muzzleLightComponent.intensity;
        }

        m_Transform = transform;
		Material mtl = gameObject.GetComponentInChildren<Renderer>().material;
		if (mtl.HasProperty("_TintColor"))
		{
			Color c = mtl.GetColor("_TintColor");
			m_Color.a = 0.0f;
		}

		m_ForceShow = false;

		// Collect all Renderer components
		muzzleFlashRenderers = gameObject.GetComponentsInChildren<Renderer>();
	}
	protected void Update()
	{
		UpdateMuzzleFlash ();
	}
	/// <summary>
	/// At 60 fps each frame subtracts m_FadeSpeed from the alpha, since the step is scaled by
	/// deltaTime times 60, so 0.1 fades out in 10 such frames. The light intensity follows the
	/// alpha linearly.
	/// </summary>
	protected virtual void UpdateMuzzleFlash()
	{
		// if this gameobject has just been enabled...
		if (m_ForceShow)
		{
			Show();
		}
		// do the muzzle flash fade-out sequence
		else if (m_Color.a > 0.0f)
		{
			// reduce the alpha
			m_Color.a -= m_FadeSpeed * (Time.deltaTime * 60);
			if (muzzleLightComponent != null)
            {
                muzzleLightComponent.intensity = m_Color.a * defaultIntensity;
            }
		}
		// ...or done fading out. fade out quit
		else
		{
			m_Color.a = 0.0f;

			if (muzzleLightComponent != null)
            {
                muzzleLightComponent.enabled = false;
            }

			if (emit != null)
            {
                emit.emit = false;
            }
		}
		if (initialPos == Vector3.zero)
        {
            initialPos = m_Transform.localPosition;
        }
		// Tint writes continue until a frame ends with alpha at 0, and off then stops them until
		// Shoot clears it.
		if (!off) 
		{
			for (int i = 0; i < muzzleFlashRenderers.Length; i++)
			{
				Renderer flashRenderer = muzzleFlashRenderers[i];
				if (flashRenderer.material.HasProperty("_TintColor"))
				{
					flashRenderer.material.SetColor("_TintColor", m_Color);
				}
				
			}
		}
		if (!off && m_Color.a == 0.0f) {
			off = true;
		}
		if (lastParent != forceParent && forceParent != null)
		{
			m_Transform.parent = forceParent;
			m_Transform.localRotation = Quaternion.Euler (Vector3.zero);
			// The new parent must carry a vp_FPWeaponShooter, which supplies the local position.
			m_Transform.localPosition = m_Transform.parent.GetComponent<vp_FPWeaponShooter>().MuzzleFlashPosition;
			lastParent = forceParent;
		}
        if (transform.childCount != 0 && MatchChildLayersToBase)
            Strafe_Utils.RecursiveSetLayer(transform, gameObject.layer);
	}
	public void Shoot()
	{
		off = false;
		if (emit != null)
        {
            emit.emit = true; //call from other scripts to start emitting particles
        }
        m_Color.a = 1.0f;

        if (muzzleLightComponent != null)
        {
            muzzleLightComponent.enabled = true;
            muzzleLightComponent.intensity = defaultIntensity;
        }
    }
}
