/*
 * Drives the player HUD each frame: cash and scrap readouts count toward the inventory totals at
 * set speeds, health and shield feed HudText readouts and two HealthScaler bars, and the ammo
 * readouts follow the current weapon. Unity runs Awake before OnEnable, so myHealth is found
 * before PerformHealthIncrease subscribes to its heal callbacks. Start needs
 * StrafeMan_Controller.playerComponent already set. A heal value of -1 advances the health-upgrade
 * bars, and the call after the fourth bar raises max health.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Audio;

public class HudAnimator : MonoBehaviour {

	public float ScrapUpSpeed   = 1000f; //while climbing deltascrap
	public float ScrapDownSpeed = 3000f; //while dropping deltascrap
	public float CashUpSpeed    = 75f;
	public float CashDownSpeed  = 100f;
	public float TopHudFinal = 0.1f;
	public float BottomHudFinal = -0.05f;
	/// <summary>
	/// Starting local y of each HudTargets entry; its fixed length of two matches the indices 0 and
	/// 1 that SetHudSize writes, so HudTargets needs exactly two entries.
	/// </summary>
	protected float[] HudTargetDefaults = new float[2];
	protected float TopHudDefault;
	protected float BottomHudDefault;

	//HUDBars
	public WeightedRandom HudBars;
	public AudioClip barInit;
	public AudioClip[] barClicks;
	public AudioClip maxHealthBoost;
	public AudioMixerGroup group;

	int shield;
	int DisplayScrap;
	int DisplayCash;
	HealthHandler myHealth;
	PkShield pkkShield;
	vp_FPPlayerEventHandler playerInvetory;

	void Start(){
		playerInvetory = StrafeMan_Controller.playerComponent.myEventHandler;
		pkkShield = StrafeMan_Controller.playerComponent.GetComponent<PkShield>();
		// Saved so Update can put the shield bar group back after hiding it on an empty shield.
		shieldPos = shieldBar.transform.parent.transform.localPosition;
		if (TopHud != null) {
			TopHudDefault = TopHud.localPosition.y;
		}
		if (BottomHud != null) {
			BottomHudDefault = BottomHud.localPosition.y;
		}
		for (int i = 0; i < HudTargets.Length; i++) {
			HudTargetDefaults [i] = HudTargets [i].localPosition.y;
		}
		SetHudSize(STRAFESave.GetCachedSave().HudSize);
	}

	void Awake(){
		myHealth = transform.root.gameObject.GetComponent<HealthHandler>();
	}

	void OnEnable(){
		myHealth.HealCallbacks += PerformHealthIncrease;
	}

	void OnDisable(){
		myHealth.HealCallbacks -= PerformHealthIncrease;
	}

	public HudText Life;
	public HudText Shield;
	public HudText Scrap;
	public HudText Cash;
	public HudText ClipCount;
	public HudText LoadedAmmo;

	/// <summary>
	/// Snaps both counters to the inventory totals, so the next Update has nothing left to animate.
	/// </summary>
	public void SetInstantly(){
		DisplayCash = playerInvetory.GetItemCount.Send("Credit");
		DisplayScrap = playerInvetory.GetItemCount.Send("Scrap");
	}

	protected float _hudSize;

	void Update(){
		float newSize = STRAFESave.GetCachedSave().HudSize;
		// _hudSize starts at zero, so the first Update reapplies the layout unless the saved size
		// is zero; after that it only reruns when the setting changes.
		if (_hudSize != newSize) {
			_hudSize = newSize;
			SetHudSize (_hudSize);
		}

		int currentCash = playerInvetory.GetItemCount.Send("Credit");
		int currentScrap = playerInvetory.GetItemCount.Send("Scrap");

		if( DisplayCash < currentCash ){
			// Ceil makes each frame move at least one unit: at 60 fps, 0.0167 × 75 = 1.25 rounds
			// up to 2 credits per frame. The clamp stops the climb at the current total.
			DisplayCash = DisplayCash + (int)Mathf.Ceil( Time.deltaTime * CashUpSpeed );
			DisplayCash = Mathf.Clamp( DisplayCash, 0, currentCash );
		}
		if (DisplayCash > currentCash) {
			DisplayCash = DisplayCash - (int)Mathf.Ceil (Time.deltaTime * CashDownSpeed);
			DisplayCash = Mathf.Clamp (DisplayCash, 0, int.MaxValue);
		}

		if( DisplayScrap < currentScrap ){
			DisplayScrap = DisplayScrap + (int)Mathf.Ceil( Time.deltaTime * ScrapUpSpeed );
			DisplayScrap = Mathf.Clamp( DisplayScrap, 0, currentScrap );
		}
		if (DisplayScrap > currentScrap) {
			DisplayScrap = DisplayScrap - (int)Mathf.Ceil (Time.deltaTime * ScrapDownSpeed);
			DisplayScrap = Mathf.Clamp (DisplayScrap, 0, int.MaxValue);
		}

		Life.Num = (int)myHealth.health;

		// Health maps to ten segments: 45 health gives ceil(4.5) = 5, so h = 5, and any health
		// above 90 gives h = 0.
		int half = Mathf.CeilToInt(  (myHealth.health/100f)*10f  );//set 10 = to h3.barCount bug prevention: to max h3.widthScale
		half = Mathf.Clamp(half,0,10);
		healthBar.h = 10 - half;

		// Shield uses fourteen segments of its fraction: 50 of 100 gives ceil(7) = 7, so h = 7;
		// unlike health this result is not clamped.
		half = Mathf.CeilToInt(  (pkkShield.shield / (pkkShield).maxShield) * 14f   );//set 14 = to h3.barCount bug prevention: to max h3.widthScale
		shieldBar.h = 14 - half;

		// An empty shield hides the bar group by moving it to a far world position, and any shield
		// of 1 or more restores the saved local position.
		if (pkkShield.shield < 1)
			shieldBar.transform.parent.transform.position = new Vector3 (-100f, -100f, -100f);
		else
			shieldBar.transform.parent.transform.localPosition = shieldPos;
		
		Scrap.Num = DisplayScrap;
		Cash.Num = DisplayCash;
		Shield.Num = (int)pkkShield.shield;

		// LoadedAmmo and ClipCount
		var currentWeapon = playerInvetory.CurrentWeapon.Get();
		var loadedAmmo = 0;
		var clipCount = 0;
		// The reserve count is read only for the Ammo clip type, and a clip type of "-" always
		// shows zero loaded rounds.
		if (currentWeapon != null) {
			var weaponType = playerInvetory.CurrentWeaponClipType.Get();
			if (weaponType == "Ammo") {
				clipCount = playerInvetory.GetItemCount.Send("Ammo");
			}

			if (weaponType == "-") {
				loadedAmmo = 0;
			} else {
				if (currentWeapon != null) {
					loadedAmmo = playerInvetory.GetLoadedAmmo.Send (currentWeapon.name);
				}
			}
			LoadedAmmo.Num = loadedAmmo;
		} else {
			LoadedAmmo.Num = 0;
		}

		ClipCount.Num = clipCount;

	}

	/// <summary>
	/// Only -1 is acted on. Below four bars, each call adds a bar and restarts the blink. The call
	/// after the fourth resets the bars to zero, adds 10 to MaxHealth, heals 10 and shows the
	/// zero-bar material.
	/// </summary>
	void PerformHealthIncrease(float incoming){
		if (incoming == -1f ) {
			if (StrafeMan_Controller.playerComponent.HealthUpgradeBars < 4) {
				StrafeMan_Controller.playerComponent.HealthUpgradeBars++;
				// Stopping the running blink first keeps it from overwriting the material this
				// call sets.
				StopAllCoroutines ();
				StartCoroutine (BlinkHudBars ());
			} else {
				AudioSource s = Strafe_Utils.PlayAudioAt (maxHealthBoost, this.transform.position, 0.3f, 1f, 0f, group, true, 1f, 1.01f, 0);
				s.outputAudioMixerGroup = group;
				s.spatialBlend = 0f;
				s.panStereo = 0f;
				StopAllCoroutines ();
				StrafeMan_Controller.playerComponent.HealthUpgradeBars = 0;
				StrafeMan_Controller.playerComponent.CompletedHealthUpgrades = 1;
				myHealth.MaxHealth += 10f;
				myHealth.sendHealth (10f, false);
				// Integer bars divided by 5D gives a double: 0 here, and for example 3 / 5 = 0.6
				// for three bars.
				HudBars.GetComponent<Renderer> ().sharedMaterial =(Material) HudBars.RandomObject (StrafeMan_Controller.playerComponent.HealthUpgradeBars / 5D);
			}
		}
	}

	/// <summary>
	/// Flashes between the materials for the new and the previous bar count twice, at 0.15 s steps.
	/// It then plays the click for the new count and settles on the new material.
	/// </summary>
	IEnumerator BlinkHudBars(){
		yield return new WaitForEndOfFrame ();
		AudioSource bOne = Strafe_Utils.PlayAudioAt (barInit, this.transform.position, 0.1f, 1f, 0f, group, true, 1f, 1.01f, 0);
		bOne.outputAudioMixerGroup = group;
		bOne.spatialBlend = 0f;
		bOne.volume = 0.15f;
		bOne.panStereo = 0f;
		Renderer hudBarRenderer = HudBars.GetComponent<Renderer> ();

		hudBarRenderer.sharedMaterial = (Material) HudBars.RandomObject (StrafeMan_Controller.playerComponent.HealthUpgradeBars / 5D);
		yield return new WaitForSeconds (0.15f);
		hudBarRenderer.sharedMaterial = (Material) HudBars.RandomObject ((StrafeMan_Controller.playerComponent.HealthUpgradeBars-1) / 5D);
		yield return new WaitForSeconds (0.15f);
		hudBarRenderer.sharedMaterial = (Material) HudBars.RandomObject (StrafeMan_Controller.playerComponent.HealthUpgradeBars / 5D);
		yield return new WaitForSeconds (0.15f);
		hudBarRenderer.sharedMaterial = (Material) HudBars.RandomObject ((StrafeMan_Controller.playerComponent.HealthUpgradeBars-1)  / 5D);
		yield return new WaitForSeconds (0.15f);
		// The click index is bars minus one, so four bars need at least four clips in barClicks.
		AudioSource click = Strafe_Utils.PlayAudioAt (barClicks[StrafeMan_Controller.playerComponent.HealthUpgradeBars - 1], this.transform.position, 0.6f, 1000f, 0f, group, true, 1f, 1.01f, 0);
		click.spatialBlend = 0f;
		click.outputAudioMixerGroup = group;
		click.panStereo = 0f;
		hudBarRenderer.sharedMaterial = (Material) HudBars.RandomObject (StrafeMan_Controller.playerComponent.HealthUpgradeBars / 5D);

	}

	/// <summary>
	/// The factor 1 - size / 9 goes into Lerp, which clamps it to 0..1. Size 9 keeps the default
	/// heights, and size 4.5 moves the top by 0.05 and the bottom by -0.025. Both HudTargets use
	/// the bottom offset.
	/// </summary>
	public void SetHudSize( float size ){
		if (TopHud == null) {
			return;
		}
		TopHud.localPosition = new Vector3( TopHud.localPosition.x, TopHudDefault + Mathf.Lerp( 0, TopHudFinal, 1f-(size / 9f) ), TopHud.localPosition.z ) ;
		BottomHud.localPosition = new Vector3( BottomHud.localPosition.x, BottomHudDefault + Mathf.Lerp( 0, BottomHudFinal, 1f-(size / 9f) ), BottomHud.localPosition.z ) ;
		HudTargets [0].localPosition = new Vector3 (HudTargets [0].localPosition.x, HudTargetDefaults[0] + Mathf.Lerp (0, BottomHudFinal, 1f - (size / 9f)), HudTargets [0].localPosition.z);
		HudTargets [1].localPosition = new Vector3 (HudTargets [1].localPosition.x, HudTargetDefaults[1] + Mathf.Lerp (0, BottomHudFinal, 1f - (size / 9f)), HudTargets [1].localPosition.z);
	}

	public HealthScaler healthBar;
	public HealthScaler shieldBar;
	public Transform TopHud;
	public Transform BottomHud;
	public Transform[] HudTargets;
	Vector3 shieldPos;
}
