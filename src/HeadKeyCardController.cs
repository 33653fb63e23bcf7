/*
 * Drives the carried-head weapon and hands the head back to the world. OnEnable takes the HeadGrab
 * from the player's interactable slot, shows its matching model through HeadRef and clears the
 * slot. A successful fire drops the head as reusable after 0.7 s, and SuccessfulDrop drops it
 * ruined after 1.3 s. Both restore the weapon saved at pickup and remove the card item and its
 * ammo.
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
using Pathfinding.Util;

public class HeadKeyCardController : MonoBehaviour
{
	protected Animator myAnim;
	
	public GameObject HeadDrop;
	public GameObject HeadRef;
	
	/// <summary>
	/// Returns -1 when no head is held.
	/// </summary>
	public int _CurrentHeadID
	{
		get
		{
			if(_head != null)
			{
				return _head.HeadID;
			}
            else
            {
                return -1;
            }
		}
	}

	protected vp_Interactable interactable;
	private HeadGrab _head;
	
    void OnEnable()
    {
		// Registered here and unregistered in OnDisable, so the parent handler reaches this
		// component only while it is enabled.
		GetComponentInParent<vp_EventHandler>().Register(this);
        myAnim = GetComponentInChildren<Animator>();
		
		if(StrafeMan_Controller.playerComponent != null)
		{
			if(StrafeMan_Controller.playerComponent.myEventHandler != null)
			{
				if(StrafeMan_Controller.playerComponent.myEventHandler.Interactable != null)
				{
					interactable = StrafeMan_Controller.playerComponent.myEventHandler.Interactable.Get();
					// The cast relies on the slot still holding the HeadGrab that TryInteract
					// stored before equipping this weapon.
					_head = (HeadGrab)interactable;
					
					HeadRef refHead = GetComponentInChildren<HeadRef>();
					if(refHead != null) { refHead.SetHead(_head.HeadID); }
					StrafeMan_Controller.playerComponent.myEventHandler.Interactable.Set(null);
				}
			}
		}
    }
    void OnDisable()
    {
		StrafeMan_Controller.playerComponent.myEventHandler.Interactable.Set(null);
		GetComponentInParent<vp_EventHandler>().Unregister(this);
    }
	
	protected void OnStart_SuccessFire()
	{
		myAnim.SetTrigger("Discard");
		if(_head != null)
		{
			// Nested timers: the weapon switch and drop run at 0.7 s, then ammo and item removal
			// 0.5 s later, which is 1.2 s after the trigger.
			vp_Timer.In( 0.7f, delegate()
			{
				StrafeMan_Controller.playerComponent.myEventHandler.SetWeaponByName.Try(_head.prevWeapon);
				DropAndResetHead();
				vp_Timer.In(0.5f, delegate()
				{
					StrafeMan_Controller.playerComponent.myEventHandler.SetLoadedAmmo.Try(new object[]{"HeadKeyCards", 0});
					StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try(new object[]{"HeadKeyCards", 1});
				});
			});
		}
	}
	
	public void SuccessfulDrop()
	{
		myAnim.SetTrigger("Discard");
		if(_head != null)
		{
			vp_Timer.In( 1.3f, delegate()
			{
				StrafeMan_Controller.playerComponent.myEventHandler.SetWeaponByName.Try(_head.prevWeapon);
				DropAndMakeUseless();
			});
		}
		// Unlike OnStart_SuccessFire, the ammo and item are cleared right away rather than after
		// the drop.
		StrafeMan_Controller.playerComponent.myEventHandler.SetLoadedAmmo.Try(new object[]{"HeadKeyCards", 0});
		StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try(new object[]{"HeadKeyCards", 1});
	}
	
	private void DropAndResetHead()
	{
		// The head reappears 2 units above and 0.5 behind the player; at the origin facing +z,
		// that is (0, 2, -0.5).
		_head.transform.position = StrafeMan_Controller.playerGameObject.transform.position + Vector3.up * 2 - StrafeMan_Controller.playerGameObject.transform.forward * 0.5f;
		_head.Reset();
		// Clearing _head makes _CurrentHeadID return -1 and later fire or drop calls skip their
		// timers.
		_head = null;
	}

	private void DropAndMakeUseless()
	{
		_head.transform.position = StrafeMan_Controller.playerGameObject.transform.position + Vector3.up * 2 - StrafeMan_Controller.playerGameObject.transform.forward * 0.5f;
		_head.ResetRuin();
		_head = null;
	}

	void Update()
	{
		if(Input.GetButtonDown("Interact"))
		{
			myAnim.SetTrigger("Use");
		}
	}

	protected virtual bool CanStart_SetWeapon()
	{
		// Blocks weapon switching while the item named like this GameObject has loaded ammo.
		// PickUp loads 1, and the drop paths set it back to 0.
		if(StrafeMan_Controller.playerComponent.myEventHandler.GetLoadedAmmo.Send(this.gameObject.name) > 0)
		{
			return false;
		}
		return true;
	}
}
