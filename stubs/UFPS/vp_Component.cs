// Stand-in for vp_Component (UFPS): base of the player and weapon components; finds its event handler, registers with it while enabled, and keeps named states.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class vp_Component : MonoBehaviour
{
	public bool Persist = false;
	public List<vp_State> States = new List<vp_State>();
	public vp_State DefaultState;
	public bool Initialized { get { return m_Initialized; } }
	protected bool m_Initialized = false;

	protected vp_EventHandler m_EventHandler;
	public vp_EventHandler EventHandler { get { return m_EventHandler; } set { m_EventHandler = value; } }

	protected Transform m_Transform, m_Parent, m_Root;
	protected AudioSource m_Audio;
	protected Collider m_Collider;
	protected Rigidbody m_Rigidbody;
	public Transform Transform { get { if (m_Transform == null) m_Transform = transform; return m_Transform; } }
	public Transform Parent { get { if (m_Parent == null) m_Parent = transform.parent; return m_Parent; } }
	public Transform Root { get { if (m_Root == null) m_Root = transform.root; return m_Root; } }
	public AudioSource Audio { get { if (m_Audio == null) m_Audio = GetComponent<AudioSource>(); return m_Audio; } }
	public Collider Collider { get { if (m_Collider == null) m_Collider = GetComponent<Collider>(); return m_Collider; } }
	public Rigidbody Rigidbody { get { if (m_Rigidbody == null) m_Rigidbody = GetComponent<Rigidbody>(); return m_Rigidbody; } }

	protected List<vp_Component> m_Children = new List<vp_Component>();
	public List<vp_Component> Children { get { return m_Children; } }
	readonly HashSet<string> m_EnabledStates = new HashSet<string>();

	public float Delta { get { return Time.deltaTime * 60.0f; } }
	public float SDelta { get { return Time.smoothDeltaTime * 60.0f; } }

	// the game's own: a component can keep its states through Awake and Start
	protected bool ResetsState = true;
	protected bool DefaultSetStateOnAwake = true;

	protected virtual void Awake()
	{
		m_Transform = transform;
		m_Parent = transform.parent;
		m_Root = transform.root;
		m_Audio = GetComponent<AudioSource>();
		if (DefaultSetStateOnAwake)
		{
			m_EnabledStates.Clear();
			m_EnabledStates.Add("Default");
		}
		if (m_EventHandler == null)
		{
			m_EventHandler = GetComponentInParent<vp_EventHandler>();
			if (m_EventHandler == null) m_EventHandler = (vp_EventHandler)transform.root.GetComponentInChildren(typeof(vp_EventHandler), true);
		}
		CacheChildren();
		m_DefaultPreset = new List<KeyValuePair<FieldInfo, object>>();
		foreach (FieldInfo f in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			if (f.DeclaringType == typeof(vp_FPController) && !f.Name.StartsWith("m_") && f.FieldType.IsValueType)
				m_DefaultPreset.Add(new KeyValuePair<FieldInfo, object>(f, f.GetValue(this)));
	}

	// the Default state's preset as the component woke, which ResetState puts back: held for the motor's parameters only
	List<KeyValuePair<FieldInfo, object>> m_DefaultPreset;

	protected void CacheChildren()
	{
		m_Children = new List<vp_Component>();
		foreach (vp_Component c in GetComponentsInChildren<vp_Component>(true))
			if (c != this && c.transform.parent == transform) m_Children.Add(c);
	}

	protected virtual void Start() { if (ResetsState) ResetState(); }
	protected virtual void Init() { }

	protected virtual void OnEnable() { if (m_EventHandler != null) m_EventHandler.Register(this); }
	protected virtual void OnDisable() { if (m_EventHandler != null) m_EventHandler.Unregister(this); }

	protected virtual void Update()
	{
		if (!m_Initialized) { Init(); m_Initialized = true; }
	}

	protected virtual void FixedUpdate() { }
	protected virtual void LateUpdate() { }

	// state presets are assets that the project doesn't hold: a state is only remembered as on or off
	public void SetState(string state, bool enabled = true, bool recursive = false, bool includeDisabled = false)
	{
		if (enabled) m_EnabledStates.Add(state); else m_EnabledStates.Remove(state);
		foreach (vp_State s in States) if (s.Name == state) s.Enabled = enabled;
		if (recursive)
			foreach (vp_Component c in m_Children)
				if (c != null && (includeDisabled || c.enabled && c.gameObject.activeInHierarchy)) c.SetState(state, enabled, true, includeDisabled);
		Refresh();
	}

	public void ResetState()
	{
		m_EnabledStates.Clear();
		m_EnabledStates.Add("Default");
		foreach (vp_State s in States) s.Enabled = s.Name == "Default";
		if (m_DefaultPreset != null) foreach (var p in m_DefaultPreset) p.Key.SetValue(this, p.Value);
		Refresh();
	}

	public bool StateEnabled(string state) { return m_EnabledStates.Contains(state); }

	public virtual void Refresh() { }
}
