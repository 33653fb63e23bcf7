/*
 * Gives the player a gun when the player's root, or the speed zone control's root, enters this
 * trigger, or when a parent PlayerTrigger calls PickUpGun. A normal pickup first removes the four
 * standard guns so the new one replaces them, and hides its own renderers while the player holds
 * that gun. A powerup pickup adds ammo instead and then destroys or deactivates itself. The
 * granted flag blocks repeat grants until OnEnable resets it, or until Update resets it when the
 * player holds another weapon.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Audio;

// Attach to any collider (trigger) that should activate a gun when the player
// enters it.
[RequireComponent(typeof(Collider))]
public class gunPickUp : MonoBehaviour
{

	public string gunName;
	[Tooltip("If this weapon is a powerup")]
	public bool PowerUp;
	[Tooltip("If this is a powerup how much ammo should this gun have loaded")]
	public int loadedAmmo;
	public bool CanReEnable;

	vp_FPPlayerEventHandler player;
	vp_FPWeaponHandler playerWeapons;

	public AudioClip pickupSFX;
	public AudioMixerGroup group;

	/// <summary>
	/// Static, so all pickups share one 0.75 second cooldown. Only the OnTriggerEnter path checks
	/// it.
	/// </summary>
	public static float MyCooldown = 0;
	protected Renderer[] renderers;
	protected Renderer cachedRenderer;
	public bool useParentCollider;
	public bool ForceSwitch;

	void Start()
	{
		player = StrafeMan_Controller.playerComponent.myEventHandler;
		playerWeapons = StrafeMan_Controller.playerGameObject.GetComponent<vp_FPWeaponHandler>();

		renderers = transform.gameObject.GetComponentsInChildren<Renderer>();
		cachedRenderer = transform.gameObject.GetComponent<Renderer>();
	}

	private void OnEnable()
	{
		// Lets a reactivated pickup grant again.
		granted = false;
	}
	private void OnDisable()
	{
		// Unsubscribes from the parent trigger so a disabled pickup gets no callbacks and
		// subscribes again when next updated.
		if (TriggerSet && ParentTrigger != null)
		{
			ParentTrigger.triggerCallbacks -= PickUpGun;
			TriggerSet = false;
		}
	}

	private PlayerTrigger ParentTrigger;
	private bool TriggerSet;
	void Update()
	{
		player = StrafeMan_Controller.playerComponent.myEventHandler;

		// The parent trigger is looked up lazily, and the subscription is renewed whenever
		// TriggerSet is false, including after each PickUpGun call.
		if (useParentCollider && ParentTrigger == null)
		{
			ParentTrigger = GetComponentInParent<PlayerTrigger>();
		}
		if (useParentCollider && ParentTrigger != null && !TriggerSet)
		{
			ParentTrigger.triggerCallbacks += PickUpGun;
			TriggerSet = true;
		}

		// Powerups keep their renderers visible at all times.
		if (PowerUp)
			return;
		// turn off this renderer and child renderers if I'm using this gun
		if (player.CurrentWeaponName.Get() == gunName)
		{
			if (cachedRenderer != null)
				cachedRenderer.enabled = false;
			for (int i = 0; i < renderers.Length; i++)
			{
				Renderer r = renderers[i];
				r.enabled = false;
			}
		}
		else
		{
			// Resetting granted here makes a weapon pickup usable again as soon as the player
			// switches to another weapon.
			granted = false;
			if (cachedRenderer != null)
				cachedRenderer.enabled = true;
			for (int i = 0; i < renderers.Length; i++)
			{
				Renderer r = renderers[i];
				r.enabled = true;
			}
		}
	}

	private bool granted = false;

	public void PickUpGun()
	{
		if (granted)
			return;

		if (useParentCollider)
		{
			// Unsubscribes so the parent trigger fires this once; Update subscribes it again on a
			// later frame, and granted blocks repeats meanwhile.
			ParentTrigger.triggerCallbacks -= PickUpGun;
			TriggerSet = false;
		}
		if (!PowerUp)
		{
			player.RemoveItem.Try("StrafeMachineGun", 1);
			player.RemoveItem.Try("StrafeRailgun", 1);
			player.RemoveItem.Try("StrafeShotgun", 1);
			player.RemoveItem.Try("MeleeFists", 1);
		}
		else
		{
			GiveAmmo();

			StrafeMan_Controller.playerComponent.DoPickUpPulse();
			StrafeMan_Controller.playerComponent.DoAmmoPickUpEffect();
			// Destroy takes effect at the end of the frame, so the grant and the switch below
			// still run.
			if (!CanReEnable)
				Destroy(gameObject);
			else
				gameObject.SetActive(false);
		}

		// Remember the gun they have
		player.AddItem.Try(gunName, 1);
		granted = true;
		// sound to play when the gun gets picked up.
		if (pickupSFX != null)
		{
			AudioSource src = Strafe_Utils.PlayAudioAt(pickupSFX, transform.position, 1.0f, 2f, 180f, group, true, .990f, 1.010f);
			// A spatial blend of 0 plays the pickup sound in 2D.
			src.spatialBlend = 0;
		}
		// While the player holds "PizzaHands", the gun is added but not switched to.
		if (player.CurrentWeaponName.Get() == "PizzaHands")
		{
			return;
		}
		// Powerups switch only when the pickup-switch setting is on, a JumpMapController exists or
		// the gun is in SpecialGuns, unless ForceSwitch is set. Normal guns always switch.
		if(PowerUp && !ForceSwitch)
		{
			if(SettingsController.PickupSwitch || JumpMapController.TheController != null || SpecialGuns.Contains(gunName))
			{
				player.SetWeaponByName.Try(gunName);
			}
		} else
		{
			player.SetWeaponByName.Try(gunName);
		}
	}

	private List<string> SpecialGuns = new List<string>() { "StrafeGibHard", "StrafeSkeletor", "StrafeWinGun", "SeriousCannon", "Superhot", "DevilDagger" };

	private void OnTriggerEnter(Collider other)
	{
		if(granted)
		{
			return;
		}
		// Compares transform roots, so any collider inside the player's or the speed zone's
		// hierarchy counts.
		if(other.gameObject.transform.root == StrafeMan_Controller.playerGameObject.transform
			||(TempSpeedZone.SpeedzoneControl != null
			&& other.gameObject.transform.root == TempSpeedZone.SpeedzoneControl.transform))
		{
			if (Time.time - MyCooldown < .75f)
			{
				return;
			}
			MyCooldown = Time.time;
			if (!PowerUp)
			{
				player.RemoveItem.Try("StrafeMachineGun", 1);
				player.RemoveItem.Try("StrafeRailgun", 1);
				player.RemoveItem.Try("StrafeShotgun", 1);
				player.RemoveItem.Try("MeleeFists", 1);
			}
			else
			{
				GiveAmmo();

				StrafeMan_Controller.playerComponent.DoPickUpPulse();
				StrafeMan_Controller.playerComponent.DoAmmoPickUpEffect();
				if (!CanReEnable)
					Destroy(gameObject);
				else
					gameObject.SetActive(false);
			}

			// Remember the gun they have
			player.AddItem.Try(gunName, 1);
			granted = true;
			// sound to play when the gun gets picked up.
			if (pickupSFX != null)
			{
				AudioSource src = Strafe_Utils.PlayAudioAt(pickupSFX, transform.position, 1.0f, 2f, 0f, group, true, .990f, 1.010f);
			}

			if(player.CurrentWeaponName.Get() == "PizzaHands")
			{
				return;
			}

			if (PowerUp && !ForceSwitch)
			{
				if (SettingsController.PickupSwitch || JumpMapController.TheController != null || SpecialGuns.Contains(gunName))
				{
					player.SetWeaponByName.Try(gunName);
				}
			} else
			{
				player.SetWeaponByName.Try(gunName);
			}
		}
	}

	/// <summary>
	/// Runs before AddItem, so hasGun reflects the state before this pickup. If the player lacks
	/// the gun but still has loaded ammo recorded, that ammo is replaced: a stale 5 becomes
	/// loadedAmmo. Otherwise loadedAmmo is added, so 5 plus 10 gives 15.
	/// </summary>
	protected void GiveAmmo()
	{
		// If the player has the pickup already, give ammo
		bool hasGun = (player.GetItemCount.Send(gunName) > 0);
		int loadedAmmoCount = player.GetLoadedAmmo.Send(gunName);
		bool loadedAmmoPositive = loadedAmmoCount > 0;
		if (!hasGun && loadedAmmoPositive)
		{
			player.SetLoadedAmmo.Try(gunName, loadedAmmo);
		}
		else
		{
			player.SetLoadedAmmo.Try(gunName, loadedAmmoCount + loadedAmmo);
		}
	}
	/// <summary>
	/// Reactivates a pickup that was deactivated because CanReEnable was set, and OnEnable then
	/// clears granted.
	/// </summary>
	public void ReEnable()
	{
		gameObject.SetActive(true);
	}
}
