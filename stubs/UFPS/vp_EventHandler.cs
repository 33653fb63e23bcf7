// Stand-in for vp_EventHandler (UFPS): creates its vp_Event fields on Awake and binds registered objects to them by method name.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public abstract class vp_EventHandler : MonoBehaviour
{
	protected bool m_Initialized = false;
	protected Dictionary<string, vp_Event> m_HandlerEvents = new Dictionary<string, vp_Event>();
	protected List<object> m_PendingRegistrants = new List<object>();
	protected List<object> m_Registrants = new List<object>();
	object m_InitializedFor;
	bool Ready { get { return m_Initialized && ReferenceEquals(m_InitializedFor, this); } }

	protected vp_EventHandler() { StoreHandlerEvents(); }

	// events are made anew here (a clone must not share its original's), then the early registrants are bound
	protected virtual void Awake()
	{
		List<object> pending = new List<object>(m_PendingRegistrants);
		m_PendingRegistrants = new List<object>();
		m_Registrants = new List<object>();
		m_HandlerEvents = new Dictionary<string, vp_Event>();
		StoreHandlerEvents();
		m_Initialized = true;
		m_InitializedFor = this;
		foreach (object o in pending) Register(o);
	}

	protected void StoreHandlerEvents()
	{
		for (Type t = GetType(); t != null && t != typeof(vp_EventHandler); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!typeof(vp_Event).IsAssignableFrom(f.FieldType) || m_HandlerEvents.ContainsKey(f.Name)) continue;
				vp_Event e = (vp_Event)Activator.CreateInstance(f.FieldType, f.Name);
				f.SetValue(this, e);
				m_HandlerEvents[f.Name] = e;
			}
	}

	public vp_Event GetEvent(string name)
	{
		vp_Event e;
		m_HandlerEvents.TryGetValue(name, out e);
		return e;
	}

	public void Register(object target)
	{
		if (target == null) return;
		if (!Ready) { if (!m_PendingRegistrants.Contains(target)) m_PendingRegistrants.Add(target); return; }
		if (m_Registrants.Contains(target)) return;
		m_Registrants.Add(target);
		foreach (vp_Event e in m_HandlerEvents.Values) e.Register(target);
	}

	public void Unregister(object target)
	{
		if (target == null) return;
		m_PendingRegistrants.Remove(target);
		if (!m_Registrants.Remove(target)) return;
		foreach (vp_Event e in m_HandlerEvents.Values) e.Unregister(target);
	}
}
