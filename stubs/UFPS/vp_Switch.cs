// Stand-in for vp_Switch (UFPS): an interactable that sends a message to its target when used.
using System.Collections.Generic;
using UnityEngine;

public class vp_Switch : vp_Interactable
{
	public GameObject Target;
	public string TargetMessage = "";
	public AudioSource AudioSource;
	public Vector2 SwitchPitchRange = new Vector2(1.0f, 1.5f);
	public List<AudioClip> SwitchSounds = new List<AudioClip>();

	protected override void Start()
	{
		base.Start();
		if (AudioSource == null) AudioSource = GetComponent<AudioSource>();
	}

	public override bool TryInteract(vp_FPPlayerEventHandler player)
	{
		if (Target == null) return false;
		SetPlayer(player);
		vp_Utility.PlayRandomSound(AudioSource, SwitchSounds, SwitchPitchRange);
		Target.SendMessage(TargetMessage, SendMessageOptions.DontRequireReceiver);
		return true;
	}

	protected virtual void OnCollisionEnter(Collision col)
	{
		if (InteractType != vp_InteractType.CollisionTrigger) return;
		foreach (string s in RecipientTags)
			if (col.gameObject.tag == s)
			{
				vp_FPPlayerEventHandler p = col.transform.root.GetComponentInChildren<vp_FPPlayerEventHandler>();
				if (p != null) TryInteract(p);
				return;
			}
	}
}
