// Stand-in for vp_Interactable (UFPS): base of the things the player can use: interaction by key, trigger or collision, with references to the interacting player's parts.
using System.Collections.Generic;
using UnityEngine;

public abstract class vp_Interactable : MonoBehaviour
{
	public enum vp_InteractType { Normal, Trigger, CollisionTrigger }
	public vp_InteractType InteractType = vp_InteractType.Normal;
	public List<string> RecipientTags = new List<string>();
	public float InteractDistance = 0;
	public Texture InteractCrosshair;
	public string InteractText = "";
	public float DelayShowingText = 2.0f;

	protected Transform m_Transform;
	protected vp_FPController m_Controller;
	protected vp_FPCamera m_Camera;
	protected vp_FPWeaponHandler m_WeaponHandler;
	protected vp_FPPlayerEventHandler m_Player;

	protected virtual void Start()
	{
		m_Transform = transform;
		if (RecipientTags.Count == 0) RecipientTags.Add("Player");
	}

	protected virtual void OnEnable() { }
	protected virtual void OnDisable() { }

	protected void SetPlayer(vp_FPPlayerEventHandler player)
	{
		m_Player = player;
		if (player == null) return;
		m_Controller = player.GetComponent<vp_FPController>();
		m_Camera = player.GetComponentInChildren<vp_FPCamera>();
		m_WeaponHandler = player.GetComponentInChildren<vp_FPWeaponHandler>();
	}

	public virtual bool TryInteract(vp_FPPlayerEventHandler player) { return false; }

	protected virtual void OnTriggerEnter(Collider col)
	{
		if (InteractType != vp_InteractType.Trigger) return;
		foreach (string s in RecipientTags)
			if (col.gameObject.tag == s)
			{
				vp_FPPlayerEventHandler p = col.transform.root.GetComponentInChildren<vp_FPPlayerEventHandler>();
				if (p != null) TryInteract(p);
				return;
			}
	}

	public virtual void FinishInteraction() { }
}
