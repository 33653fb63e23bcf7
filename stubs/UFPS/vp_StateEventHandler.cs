// Stand-in for vp_StateEventHandler (UFPS): an event handler whose activities switch the same-named states of the vp_Components below it.
using System.Collections.Generic;
using UnityEngine;

public abstract class vp_StateEventHandler : vp_EventHandler
{
	protected List<vp_Component> m_StateTargets = new List<vp_Component>();

	protected override void Awake()
	{
		base.Awake();
		m_StateTargets = new List<vp_Component>(transform.root.GetComponentsInChildren<vp_Component>(true));
		foreach (vp_Event e in m_HandlerEvents.Values)
		{
			vp_Activity a = e as vp_Activity;
			if (a == null) continue;
			string name = a.EventName;
			a.StartCallbacks += () => SetState(name, true, true, true);
			a.StopCallbacks += () => SetState(name, false, true, true);
		}
	}

	public void SetState(string state, bool setActive = true, bool recursive = true, bool includeDisabled = false)
	{
		foreach (vp_Component c in m_StateTargets)
			if (c != null && (includeDisabled || c.enabled && c.gameObject.activeInHierarchy)) c.SetState(state, setActive, false, includeDisabled);
	}
}
