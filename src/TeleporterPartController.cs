/*
 * Drives the hand-held copy of a teleporter part. On enable it takes the part just grabbed from
 * the player's Interactable slot, clears that slot, sets the hand model's material from the part's
 * ID, and keeps the world object on LevelGenManager's white list until disabled. While the part is
 * held, Update copies the world part's acid gauge onto the hand model. Firing or dropping removes
 * the hand item and switches back to the weapon stored on the part; after the discard animation
 * delay, the world part returns near the player, either reset for another pickup or ruined.
 */
using UnityEngine;

public class TeleporterPartController : MonoBehaviour
{
    protected Animator myAnim;

    public GameObject acid;
    private MeshRenderer acidRend;
    public GameObject PartDrop;
    public GameObject PartRef;
    protected vp_Interactable interactable;

    public TeleporterPartGrab _part;

    private void OnEnable()
    {
        StrafeMan_Controller.playerComponent.myEventHandler.Register(this);
        myAnim = GetComponentInChildren<Animator>();
        if (StrafeMan_Controller.playerComponent != null && StrafeMan_Controller.playerComponent.myEventHandler != null && StrafeMan_Controller.playerComponent.myEventHandler.Interactable != null)
        {
            interactable = StrafeMan_Controller.playerComponent.myEventHandler.Interactable.Get();
            _part = (TeleporterPartGrab)interactable;
            TeleporterPartRef myRef = GetComponentInChildren<TeleporterPartRef>(true);
            if (myRef != null)
            {
                myRef.SetPart(_part.PartID);
                acid = myRef.acid;
                acidRend = acid.GetComponent<MeshRenderer>();
            }
            // Emptying the slot matters because TeleporterPartGrab.TryInteract refuses any pickup
            // while an interactable is set.
            StrafeMan_Controller.playerComponent.myEventHandler.Interactable.Set(null);
            if (interactable != null)
            {
                LevelGenManager.AddToWhiteList(interactable.gameObject);
            }
        }
    }

    private void OnDisable()
    {
        StrafeMan_Controller.playerComponent.myEventHandler.Unregister(this);

        if (interactable != null && interactable.gameObject != null)
        {
            LevelGenManager.RemoveFromWhiteList(interactable.gameObject);
        }
    }

    protected void OnStart_SuccessFire()
    {
        myAnim.SetTrigger("Discard");
        if (_part != null)
        {
            vp_Timer.In(.7f, delegate
            {
                StrafeMan_Controller.playerComponent.myEventHandler.SetWeaponByName.Try(_part.prevWeapon);
                DropAndResetHead();
            });
        }
        StrafeMan_Controller.playerComponent.myEventHandler.SetLoadedAmmo.Try("TeleporterPartInHand",0);
        StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try("TeleporterPartInHand", 1);
    }

    public void SuccessfulDrop(bool destroy = false)
    {
        // Copied to a local so the delayed callback restores this weapon even if _part has been
        // cleared by the time it runs.
        string wep = _part.prevWeapon;
        if (!destroy)
        {
            myAnim.SetTrigger("Discard");
            if (_part != null)
            {
                vp_Timer.In(1.3f, delegate
                {
                    StrafeMan_Controller.playerComponent.myEventHandler.SetWeaponByName.Try(wep);
                    DropAndMakeUseless(false);
                });
            }
        }
        StrafeMan_Controller.playerComponent.myEventHandler.SetLoadedAmmo.Try("TeleporterPartInHand", 0);
        StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try("TeleporterPartInHand", 1);
        if (destroy && _part != null)
        {
            StrafeMan_Controller.playerComponent.myEventHandler.SetWeaponByName.Try(wep);

            DropAndMakeUseless(destroy);
        }
    }

    void DropAndResetHead()
    {
        // Places the part half a unit above, ahead of and to the left of the player. Reset sets
        // its lifeTime to zero, so it cannot be grabbed again for two seconds.
        _part.transform.position = StrafeMan_Controller.playerGameObject.transform.position + Vector3.up * 0.5f + StrafeMan_Controller.playerGameObject.transform.forward * 0.5f + StrafeMan_Controller.playerGameObject.transform.right * -0.5f;
        _part.Reset();
        _part = null;
        acid = null;
    }

    public void DropAndMakeUseless(bool destroy = false)
    {
        _part.transform.position = StrafeMan_Controller.playerGameObject.transform.position + Vector3.up * 2f - StrafeMan_Controller.playerGameObject.transform.forward * 1f;
        _part.ResetRuin();
        if (destroy)
        {
            Destroy(_part.gameObject);
        }
        _part = null;
        acid = null;
    }

    private void Update()
    {
        if(acid != null)
        {
            // The world part's Update skips draining while it is grabbed, so these mirrored values
            // hold the battery level at pickup.
            acid.transform.localScale = _part.acid.transform.localScale;
            acidRend.material.mainTextureScale = _part.acidRend.material.mainTextureScale;
        }
    }

    protected virtual bool CanStart_SetWeapon()
    {
		// Blocks a weapon switch while ammo is loaded for the weapon named after this object.
		// PickUp loads 1, and firing or dropping sets it back to 0.
		if (StrafeMan_Controller.playerComponent.myEventHandler.GetLoadedAmmo.Send(gameObject.name) > 0)
		{
			return false;
		}
        return true;
		
	}
}
