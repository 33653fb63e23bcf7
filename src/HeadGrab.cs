/*
 * Makes a head a pickup that the player carries as the HeadKeyCards weapon. Update keeps the head
 * moving with ScriptedMovement platforms and drives a nearby description prompt. TryInteract runs
 * a chain of refusals; on the first grab it calls PickUp, which hides the head and equips the
 * card. HeadKeyCardController later returns the head through Reset, which keeps it grabbable with
 * DroppedActiveMaterial, or through ResetRuin, which restores the start material and removes this
 * component.
 */
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine;
using Pathfinding;
using App42.Storage.Attachments;
using com.gallardo.billing;
using ProBuilder2.Common;
using DG.Tweening;
using App42.Social;
using OnScreenDebug;
using Strafe_CSThrowing;
using Rewired;
using PathologicalGames;
using bolt;
using DG.Tweening.Core;
using UI;

public class HeadGrab : vp_Interactable
{
	public bool grabbed;
	public string prevWeapon;
	
	/// <summary>
	/// Seconds since this component began updating; TryInteract refuses any grab during the first 2
	/// seconds.
	/// </summary>
	protected float lifeTime;
	public int HeadID;
	/// <summary>
	/// Stays true until the first successful interaction, and gates both the prompt and the rip-off
	/// effect.
	/// </summary>
	public bool FirstInteraction = true;
	public Material DroppedActiveMaterial;
	protected Material startMat;
	protected Ray ElevatorCheck;
	protected RaycastHit Hit;
	public UnityEngine.Audio.AudioMixerGroup Mixer;

	public void Update()
	{
		lifeTime += Time.deltaTime;

		ElevatorCheck.origin = transform.position;
		// Casts 1 unit down on the World layer only. The ray direction is set once in Start, and
		// its origin is updated every frame.
		if(Physics.Raycast( ElevatorCheck, out Hit, 1f, Strafe_Utils.OnlyTheseLayers(new int[]{ LayerNumber.World }) ))
		{
			ScriptedMovement Check1 = Hit.collider.GetComponent<ScriptedMovement>();
			if(Check1 != null)
			{
				// Parenting to a ScriptedMovement collider makes the head move with it;
				// TryInteract clears the parent again on grab.
				transform.parent = Hit.collider.transform;
			}
		}
		
		if(Vector3.Distance(transform.position, StrafeMan_Controller.playerComponent.transform.position) < 14f)
		{
			RaycastHit _hit;
			Ray Line = new Ray(StrafeMan_Controller.playerComponent.myCameraComponent.transform.position - StrafeMan_Controller.playerComponent.CameraForward, StrafeMan_Controller.playerComponent.CameraForward);
			string CurrentText = string.Empty;
			// Appends one "~~~" per HeadID, so each head's prompt key differs. ShowText strips the
			// markers, and StopShowingMyText clears only a matching key, so heads do not clear
			// each other's prompt.
			for (int i = 0; i < HeadID; i++)
            {
				CurrentText += "~~~";
            }
			// The prompt shows only within 10 units, before the first interaction, and while no
			// head card or teleporter part is held. Between 10 and 14 units, or when any condition
			// fails, it is cleared.
			if(Vector3.Distance(transform.position, StrafeMan_Controller.playerComponent.transform.position) < 10f && FirstInteraction && StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send("HeadKeyCards") == 0 && StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send("TeleporterPartInHand") == 0)
			{
				StrafeMan_Controller.playerComponent.MyDescriptionText.ShowText("0008" + CurrentText);
			}
			else
			{
				StrafeMan_Controller.playerComponent.MyDescriptionText.StopShowingMyText("0008" + CurrentText);
			}
		}
	}
	
	protected override void Start()
	{
		base.Start();

		ElevatorCheck = new Ray( transform.position,  Vector3.down);
		startMat = GetComponent<MeshRenderer>().sharedMaterial;
	}

	public override bool TryInteract(vp_FPPlayerEventHandler player)
	{
		// Player components are looked up on demand and cached; a missing controller or camera
		// refuses the grab.
		if( lifeTime < 2f) { return false; }
		if (m_Player == null)
		{
			m_Player = player;
		}

		if (player == null)
			return false;
		
		if (m_Controller == null)
		{
			m_Controller = m_Player.GetComponent<vp_FPController>();
		}

		if (m_Controller == null)
			return false;
		
		if (m_Camera == null)
		{
			m_Camera = m_Player.GetComponentInChildren<vp_FPCamera>();
		}
		
		if (m_Camera == null)
			return false;

		if (m_WeaponHandler == null)
		{
			m_WeaponHandler = m_Player.GetComponentInChildren<vp_FPWeaponHandler>();
		}
		
		// Refuses while the player already has an interactable, holds a head card, teleporter
		// part, barrel or StrafeJoby item, or has one of the listed weapons equipped.
		if (m_Player.Interactable.Get() != null)
			return false;

		if (m_Player.GetItemCount.Send("HeadKeyCards") > 0)
			return false;

		if(m_Player.GetItemCount.Send("TeleporterPartInHand") > 0)
		{
			return false;
		}
		
		if(m_Player.GetItemCount.Send("BarrelThrow") > 0)
		{
			return false;
		}
		
		string weaponName = m_Player.CurrentWeaponName.Get();
		if(weaponName == "Superhot" || weaponName == "StrafeGibHard" || weaponName == "StrafeSkeletor" || weaponName == "SeriousCannon" || weaponName == "DevilDagger")
        {
			return false;
        }

		if (m_Player.CurrentWeaponName.Get() == "BarrelThrow") {
			return false;
		}

		if(m_Player.GetItemCount.Send("StrafeJoby") > 0)
		{
			return false;
		}
		
		if (m_Player.Interactable.Get() != null)
		{
			return false;
		}
		
		// Both branches store this head as the player's interactable, which HeadKeyCardController
		// reads when it is enabled. Only an ungrabbed head calls PickUp.
		if(!grabbed) 
		{	
			 m_Player.Interactable.Set(this);
			PickUp(); 
		}
		else
		{
			m_Player.Interactable.Set(this);
		}

		transform.parent = null;
		// Sound and particles play only on the first interaction, even when the head is later
		// reset and grabbed again.
		if(FirstInteraction)
		{
			FirstInteraction = false;
			RipOffHeadFX();
		}

		return true;
}

	void RipOffHeadFX()
	{
		Strafe_Utils.PlayAudioAt( GetComponent<WeightedRandom>().QuickRandom<AudioClip>(), transform.position, 1f, 1f, 0f, Mixer, true);
		GetComponentInChildren<ParticleSystem>().Play();
	}

	void PickUp()
	{
		grabbed = true;
		// With a consumable in hand, the weapon it replaced is saved instead, so dropping the head
		// returns to that weapon.
		if(StrafeMan_Controller.consumableController.holdingConsumable)
		{
			prevWeapon = StrafeMan_Controller.consumableController.prevWeaponName;
		}
		else
		{
			prevWeapon = m_Player.CurrentWeaponName.Get();
		}
		// Adds one card, loads 1 round and equips it; HeadKeyCardController removes the card and
		// clears the round when the head is dropped.
		StrafeMan_Controller.playerComponent.myEventHandler.AddItem.Try( new object[]{"HeadKeyCards", 1});
		StrafeMan_Controller.playerComponent.myEventHandler.SetLoadedAmmo.Try( new object[]{"HeadKeyCards", 1});
		StrafeMan_Controller.playerComponent.myEventHandler.SetWeaponByName.Try("HeadKeyCards");
		// The head stays in the scene but is hidden, non-colliding and kinematic while carried.
		var renderers = GetComponentsInChildren<Renderer>();
		for (int i = 0; i < renderers.Length;i++) {
			renderers[i].enabled = false;
		}
		GetComponent<Collider>().enabled = false;
		var rigidbody = GetComponent<Rigidbody>();
		if (rigidbody != null)
			rigidbody.isKinematic = true;
	}

	public void Reset()
	{
		grabbed = false;
		var renderers = GetComponentsInChildren<Renderer>();
		for (int i = 0; i < renderers.Length; i++)
		{
			renderers[i].enabled = true;
		}
		// A dropped head gets DroppedActiveMaterial and stays grabbable. Its velocity is zeroed,
		// so it starts at rest.
		GetComponent<Renderer>().sharedMaterial = DroppedActiveMaterial;
		GetComponent<Collider>().enabled = true;
		var rigidbody = GetComponent<Rigidbody>();
		if (rigidbody != null)
		{
			rigidbody.isKinematic = false;
			rigidbody.velocity = Vector3.zero;
		}
	}

	public void ResetRuin()
	{
		grabbed = false;
		var renderers = GetComponentsInChildren<Renderer>();
		for (int i = 0; i < renderers.Length; i++)
		{
			renderers[i].enabled = true;
		}
		GetComponent<Renderer>().sharedMaterial = startMat;
		GetComponent<Collider>().enabled = true;
		var rigidbody = GetComponent<Rigidbody>();
		if (rigidbody != null)
		{
			rigidbody.isKinematic = false;
			rigidbody.velocity = Vector3.zero;
		}
		// Removes only this HeadGrab component, so the head stays visible and colliding but can no
		// longer be picked up.
		Destroy(this);
	}
}
