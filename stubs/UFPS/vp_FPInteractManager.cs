// Stand-in for vp_FPInteractManager (UFPS): finds the interactable in front of the player's camera and uses it when the Interact activity starts.
using UnityEngine;

public class vp_FPInteractManager : MonoBehaviour
{
	public float InteractDistance = 2;
	public float MaxInteractDistance = 25;
	public float CrosshairTimeoutTimer = 0.0f;

	protected vp_FPPlayerEventHandler m_Player;
	protected vp_FPCamera m_Camera;
	protected vp_Interactable m_CurrentInteractable;
	protected vp_Interactable m_LastInteractable;
	protected vp_Interactable m_Found;   // the one in view when Interact starts (the held one is m_CurrentInteractable)

	protected virtual void Awake()
	{
		m_Player = GetComponent<vp_FPPlayerEventHandler>();
		if (m_Player == null) m_Player = (vp_FPPlayerEventHandler)transform.root.GetComponentInChildren(typeof(vp_FPPlayerEventHandler), true);
		m_Camera = transform.root.GetComponentInChildren<vp_FPCamera>(true);
	}

	protected virtual void OnEnable() { if (m_Player != null) m_Player.Register(this); }
	protected virtual void OnDisable() { if (m_Player != null) m_Player.Unregister(this); }

	public virtual bool FindInteractable(out vp_Interactable interactable)
	{
		interactable = null;
		if (m_Camera == null) return false;
		// The nearest hit that is solid or an interactable: a trigger of something else (a pickup's touch sphere) is seen through.
		var hits = Physics.RaycastAll(m_Camera.transform.position, m_Camera.transform.forward, MaxInteractDistance);
		System.Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
		int n = 0;
		while (n < hits.Length && hits[n].collider.isTrigger && hits[n].collider.GetComponent<vp_Interactable>() == null) n++;
		if (n == hits.Length) return false;
		RaycastHit hit = hits[n];
		interactable = hit.collider.GetComponent<vp_Interactable>();
		if (interactable == null) return false;
		float max = interactable.InteractDistance > 0 ? interactable.InteractDistance : InteractDistance;
		if (hit.distance > max || interactable.InteractType != vp_Interactable.vp_InteractType.Normal) { interactable = null; return false; }
		return true;
	}

	protected virtual bool CanStart_Interact()
	{
		if (m_Player.Interactable.Get() != null) return true;
		vp_Interactable i;
		if (!FindInteractable(out i)) return false;
		m_Found = i;
		return true;
	}

	protected virtual void OnStart_Interact()
	{
		vp_Interactable current = m_Player.Interactable.Get();
		if (current != null) { current.FinishInteraction(); m_Player.Interactable.Set(null); return; }
		if (m_Found != null && m_Found.TryInteract(m_Player)) m_LastInteractable = m_Found;
		m_Found = null;
	}

	protected virtual bool OnValue_CanInteract { get { vp_Interactable i; return FindInteractable(out i); } }
	protected virtual vp_Interactable OnValue_Interactable { get { return m_CurrentInteractable; } set { m_CurrentInteractable = value; } }
}
