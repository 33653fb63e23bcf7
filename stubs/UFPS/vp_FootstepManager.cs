// Stand-in for vp_FootstepManager (UFPS): tells the player's SurfaceType from the ground under it and plays a footstep sound per step while walking.
using System.Collections.Generic;
using UnityEngine;

public class vp_FootstepManager : MonoBehaviour
{
	[System.Serializable]
	public class vp_SurfaceTypes
	{
		public string SurfaceName = "";
		public List<AudioClip> Sounds = new List<AudioClip>();
	}

	public List<vp_SurfaceTypes> SurfaceTypes = new List<vp_SurfaceTypes>();
	public Vector2 RandomPitch = new Vector2(1.0f, 1.5f);
	public float StepDistance = 1.8f;

	protected vp_FPPlayerEventHandler m_Player;
	protected vp_FPController m_Controller;
	protected AudioSource m_Audio;
	protected vp_SurfaceIdentifier m_Surface;
	protected float m_Walked;

	protected virtual void Awake()
	{
		m_Player = (vp_FPPlayerEventHandler)transform.root.GetComponentInChildren(typeof(vp_FPPlayerEventHandler), true);
		m_Controller = transform.root.GetComponentInChildren<vp_FPController>(true);
		m_Audio = GetComponent<AudioSource>();
	}

	protected virtual void OnEnable() { if (m_Player != null) m_Player.Register(this); }
	protected virtual void OnDisable() { if (m_Player != null) m_Player.Unregister(this); }

	protected virtual void FixedUpdate()
	{
		if (m_Controller == null) return;
		m_Surface = null;
		if (m_Controller.Grounded && m_Controller.m_GroundHit.collider != null)
			m_Surface = m_Controller.m_GroundHit.collider.GetComponent<vp_SurfaceIdentifier>();
		if (!m_Controller.Grounded) return;
		Vector3 v = m_Controller.Velocity; v.y = 0;
		// One footstep sound plays per StepDistance of horizontal travel. UFPS's footstep manager
		// instead plays each step from the first-person camera's bob-step callback.
		m_Walked += v.magnitude * Time.fixedDeltaTime;
		if (m_Walked < StepDistance) return;
		m_Walked = 0;
		int id = m_Surface != null ? m_Surface.SurfaceID : 0;
		if (id >= 0 && id < SurfaceTypes.Count) vp_Utility.PlayRandomSound(m_Audio, SurfaceTypes[id].Sounds, RandomPitch);
	}

	protected virtual vp_SurfaceIdentifier OnValue_SurfaceType { get { return m_Surface; } }
}
