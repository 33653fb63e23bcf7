/*
 * A grabbable world barrel, or another item set by itemToPickUp, that turns into a held weapon.
 * TryInteract runs a chain of refusals: enabled under two seconds, missing player components, a
 * held interactable, certain items or weapons. It then claims the player's interactable slot and
 * calls PickUp on the first grab. PickUp saves the weapon to go back to and copies this barrel's
 * type and fuse health into BarrelRef's statics. It then gives the player the item, loaded and
 * equipped, and removes or hides this object. TryInteractWithoutPickup runs much the same checks
 * but only claims the slot.
 */
using UnityEngine;

public class BarrelNewGrab : vp_Interactable {
	public BarrelRef.BarrelType MyType;
	public string itemToPickUp = "BarrelThrow";
	public bool InEscapePod = false;
	private bool grabbed;
	public string prevWeapon;
	/// <summary>
	/// Seconds since the last OnEnable; both Try methods refuse until it reaches 2.
	/// </summary>
	protected float lifeTime;
	public static float fuseBarrelHealth = 0f;
	private HealthHandler hh;
	
	// Use this for initialization
	protected override void Start () {
		base.Start();
		hh = GetComponent<HealthHandler>();
	}
	
	protected override void OnEnable() {
		base.OnEnable();
		// Reset on each enable, so a reused object starts ungrabbed and must wait two seconds
		// again.
		grabbed = false;
		lifeTime = 0f;
	}
	
	public void Update() {
		lifeTime += Time.deltaTime;
	}
	
	public override bool TryInteract( vp_FPPlayerEventHandler player ) {
		if(lifeTime < 2f)
			return false;
		
		// Only the first non-null player is cached; later calls check the passed player for null
		// but act on the cached one.
		if( m_Player == null )
			m_Player = player;
		if( player == null )
			return false;
		
		if( m_Controller == null )
			m_Controller = m_Player.GetComponent<vp_FPController>();
		if( m_Controller == null )
			return false;
		if( m_Camera == null )
			m_Camera = m_Player.GetComponentInChildren<vp_FPCamera>();
		if( m_Camera == null )
			return false;
		if( m_WeaponHandler == null )
			m_WeaponHandler = m_Player.GetComponentInChildren<vp_FPWeaponHandler>();
		
		if( m_Player.Interactable.Get() != null)
			return false;

		// Refuses while the player already carries a thrown barrel or a StrafeJoby, so only one is
		// held at a time.
		if( m_Player.GetItemCount.Send( "BarrelThrow" ) > 0)
			return false;
		
		if( m_Player.GetItemCount.Send( "StrafeJoby" ) > 0)
			return false;

		//no barrels when superhot is equipped
		string c = m_Player.CurrentWeaponName.Get();
		if (c == "Superhot" || c == "StrafeGibHard" || c == "StrafeSkeletor" || c == "SeriousCannon" || c == "DevilDagger" )
			return false;

		//no barrels when head key cards are present
		if (m_Player.GetItemCount.Send( "HeadKeyCards" ) > 0)
			return false;
		
		//no barrels when throw barrel is equipped
		if (m_Player.CurrentWeaponName.Get() == "BarrelThrow")
			return false;
		
		//nothing else equipped
		if (m_Player.Interactable.Get() != null)
			return false;

		// Only the first successful call runs PickUp; later ones just set the interactable again,
		// and both return true.
		if(!grabbed) {
			m_Player.Interactable.Set( this );
			PickUp();
		} else {
			m_Player.Interactable.Set( this );
		}
		return true;
	}
	
	/// <summary>
	/// Same gate as TryInteract but always checks HeadKeyCards first, and never calls PickUp or
	/// changes grabbed.
	/// </summary>
	public bool TryInteractWithoutPickup( vp_FPPlayerEventHandler player ) {
		if(lifeTime < 2f)
			return false;
		
		if( m_Player == null )
			m_Player = player;
		if( player == null )
			return false;
		
		if( m_Controller == null )
			m_Controller = m_Player.GetComponent<vp_FPController>();
		if( m_Controller == null )
			return false;
		if( m_Camera == null )
			m_Camera = m_Player.GetComponentInChildren<vp_FPCamera>();
		if( m_Camera == null )
			return false;
		if( m_WeaponHandler == null )
			m_WeaponHandler = m_Player.GetComponentInChildren<vp_FPWeaponHandler>();
		
		if( m_Player.Interactable.Get() != null)
			return false;

		if( m_Player.GetItemCount.Send( "BarrelThrow" ) > 0)
			return false;
		if( m_Player.GetItemCount.Send( "HeadKeyCards" ) > 0)
			return false;
		if( m_Player.GetItemCount.Send( "StrafeJoby" ) > 0)
			return false;
		if (m_Player.CurrentWeaponName.Get() == "BarrelThrow")
			return false;
		if (m_Player.CurrentWeaponName.Get() == "Superhot")
			return false;


		//no barrels when superhot is equipped
		string c = m_Player.CurrentWeaponName.Get();
		if (c == "Superhot" || c == "StrafeGibHard" || c == "StrafeSkeletor" || c == "SeriousCannon" || c == "DevilDagger" )
			return false;

		if (m_Player.Interactable.Get() != null)
			return false;
		
		m_Player.Interactable.Set( this );
		return true;
	}
	
	public void PickUp() {
		grabbed = true;
		// While a consumable is held, the weapon recorded is the one from before the consumable,
		// not the consumable itself.
		if(StrafeMan_Controller.consumableController.holdingConsumable)
			prevWeapon = StrafeMan_Controller.consumableController.prevWeaponName;
		else
			prevWeapon = m_Player.CurrentWeaponName.Get();
		
		StrafeMan_Controller.barrelThrow.prevWeapon = prevWeapon;
		// BarrelRef.TurnOn reads this static type to choose which barrel model to show.
		BarrelRef.MyType = MyType;
		if(BarrelRef.MyType == BarrelRef.BarrelType.FuseBarrel)
		{
			// Saves this barrel's current health for BarrelRef.TurnOn to write into the fuse
			// barrel's HealthHandler.
			BarrelRef.mostRecentPickedUpFuseBarrelTime = HealthHandler.getHandler(gameObject).health;
			// The flag is cleared here, so the release sound plays only on the first pickup from
			// the pod.
			if(InEscapePod)
			{
				InEscapePod = false;
				Strafe_Utils.PlayAudioAt(NoRefSFX.GetClip("FusionRelease"), transform.position, 1f, 1f, 0, StrafeMan_Controller.playerComponent.sounds.EnvironmentReactions, true, 1f, 1.01f);
			}
		}
		if(itemToPickUp == "StrafeJoby")
			StrafeMan_Controller.playerComponent.jobyHits = Mathf.Clamp(Mathf.RoundToInt((hh.health)/(hh.MaxHealth/3)), 1, 3);
		
		
		// Gives one of the item, loads one round into it, then switches to it by name.
		StrafeMan_Controller.playerComponent.myEventHandler.AddItem.Try(itemToPickUp, 1 );
		StrafeMan_Controller.playerComponent.myEventHandler.SetLoadedAmmo.Try(itemToPickUp, 1 );
		StrafeMan_Controller.playerComponent.myEventHandler.SetWeaponByName.Try(itemToPickUp);
		
		// A StrafeJoby is destroyed; a BarrelThrow only hides its renderer, collider, Barrel
		// component and children, so the object stays in the scene.
		if(itemToPickUp == "StrafeJoby") {
			Destroy(gameObject);
		}
		if(itemToPickUp == "BarrelThrow") {
			GetComponent<Renderer>().enabled = false;
			GetComponent<Collider>().enabled = false;
			GetComponent<Barrel>().enabled = false;
			foreach(Transform t in transform) {
				t.gameObject.SetActive(false);
			}
		}
	}
	
}
