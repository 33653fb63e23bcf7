/*
 * Turns the fire input into melee swings for a weapon built on vp_FPWeaponShooter. TryFire lets a
 * swing through only after the button was released, while an input frame is open, past the
 * cooldown and while wielded; Fire then picks one of three attack animations and closes the input
 * frame. The frame reopens when the child MeleeDamager reports an attack start through
 * StartAttackCallbacks, or after 0.8 s if no attack starts. Enabling the weapon spawns a
 * camera-parented crosshair and subscribes to the callback; disabling unsubscribes and destroys
 * the crosshair.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MeleeWrench : vp_FPWeaponShooter {
	[SerializeField]
	public GameObject CrossHair, VisibleCrosshair;
	[SerializeField]
	public Vector2 CrosshairScale;
	[SerializeField]
	public Vector3 CrossHair_ScreenPos = new Vector3(.506f, .5f, .2f);

	protected float startingRotation;
	protected Animator meleeAnimator;
	protected MeleeDamager meleeDamager;
	private float nextAllowedMeleeTime;
	private bool fireButtonHeldDown;
	private int lastAttackType;
	private bool inputFrameAvailable = true;

	//Event Handling
	private void OnStartAttack() {
		inputFrameAvailable = true;
		vp_Value<int> fired = StrafeMan_Controller.playerComponent.myEventHandler.BulletsShotThisLevel;
		fired.Set(fired.Get() + 1);
	}

	protected override void Start() {
		base.Start();
		startingRotation = MotionRotationRecoil.y;
	}

	protected override void OnEnable() {
		base.OnEnable();
		inputFrameAvailable = true;
		if (CrossHair != null) {
			VisibleCrosshair = Instantiate(CrossHair);
			VisibleCrosshair.transform.rotation = StrafeMan_Controller.playerComponent.myCamera.transform.rotation;
			VisibleCrosshair.transform.position = StrafeMan_Controller.playerComponent.myCameraComponent.ViewportToWorldPoint(CrossHair_ScreenPos); //put on the gun to follow suit with visual recoil
			VisibleCrosshair.transform.parent = StrafeMan_Controller.playerComponent.myCamera.mainCamera.transform;
			VisibleCrosshair.transform.localScale = new Vector3(CrosshairScale.x, CrosshairScale.y, 1);
			VisibleCrosshair.transform.localPosition = new Vector3(VisibleCrosshair.transform.localPosition.x, VisibleCrosshair.transform.localPosition.y, CrossHair_ScreenPos.z);
		}
		// Without an animator the child references are not known yet, so subscribing waits for the
		// coroutine.
		if (meleeAnimator == null) {
			StartCoroutine(GrabRenderingPrefabReferences());
		} else {
			meleeDamager.StartAttackCallbacks += OnStartAttack;
		}
	}

	protected override void OnDisable() {
		base.OnDisable();
		if (meleeDamager != null) {
			meleeDamager.StartAttackCallbacks -= OnStartAttack;
		}
		if(VisibleCrosshair != null) {
			Destroy(VisibleCrosshair);
		}
	}

	IEnumerator GrabRenderingPrefabReferences() {
		// Polls once per frame until an Animator child exists.
		while (base.GetComponentInChildren<Animator>() == null) {
			yield return null;
		}
		meleeAnimator = base.GetComponentInChildren<Animator>();
		meleeDamager = base.GetComponentInChildren<MeleeDamager>();
		meleeDamager.StartAttackCallbacks += OnStartAttack;
	}

	protected override void Fire() {
		if (meleeAnimator == null) {
			meleeAnimator = base.GetComponentInChildren<Animator>();
		}
		// Random.Range with int arguments excludes the upper bound, so this is 0, 1 or 2.
		lastAttackType = UnityEngine.Random.Range(0, 3);
		meleeAnimator.SetInteger("AttackType", lastAttackType);
		meleeAnimator.SetTrigger("Attack");
		StartCoroutine(ResetAttackState(lastAttackType, 0.8f));

		inputFrameAvailable = false;
		StartCoroutine(PlayWhiffWhenTriggerIsReset());

		m_LastFireTime = Time.time;
		nextAllowedMeleeTime = Time.time + ProjectileFiringRate;

		if (SoundFireDelay == 0f) {
			PlayFireSound();
		} else {
			vp_Timer.In(SoundFireDelay, new vp_Timer.Callback(PlayFireSound));
		}
		if (ProjectileSpawnDelay == 0f) {
			SpawnProjectiles();
		} else {
			vp_Timer.In(ProjectileSpawnDelay, new vp_Timer.Callback(SpawnProjectiles));
		}
		if (ShellEjectDelay == 0f) {
			EjectShell();
		} else {
			vp_Timer.In(ShellEjectDelay, new vp_Timer.Callback(EjectShell));
		}
		if (MuzzleFlashDelay == 0f) {
			ShowMuzzleFlash();
		} else {
			vp_Timer.In(MuzzleFlashDelay, new vp_Timer.Callback(ShowMuzzleFlash));
		}
		Strafe_Utils.applyAudioAggro(transform.position, 20, 1, null);
		fireButtonHeldDown = true;
	}

	IEnumerator PlayWhiffWhenTriggerIsReset() {
		// The whiff plays once the animator has consumed the Attack trigger.
		while (meleeAnimator.GetBool("Attack")) { //Wait for attack reset
			yield return null;
		}
		meleeDamager.PlayMeleeSound(MeleeHitType.Whiff);
	}

	/// <summary>
	/// Reopens input after timeLimit unless a later Fire picks a different attack type first; a
	/// later Fire that repeats the type leaves this wait running.
	/// </summary>
	IEnumerator ResetAttackState(int lastAttack, float timeLimit) {
		float resetAttackTime = Time.time + timeLimit;
		while (Time.time < resetAttackTime && lastAttackType == lastAttack) { //If haven't hit target
			yield return null;
		}
		if (Time.time >= resetAttackTime && lastAttackType == lastAttack) { //If haven't hit target
			inputFrameAvailable = true;
		}
	}

	protected override void Update() {
		base.Update();

		if (fireButtonHeldDown) {
			// Stays set until Shoot is released, so holding the button does not repeat swings.
			fireButtonHeldDown = Input.GetButton("Shoot");
		}
	}

	public override void TryFire() {
		if (fireButtonHeldDown) { return; }
		if (!inputFrameAvailable) { return; }
		if (Time.time < nextAllowedMeleeTime) { return; }
		if (Player.SetWeapon.Active) { return; }
		if (!m_FPSWeapon.Wielded) { return; }
		Player.SuccessFire.Start();
		Player.SuccessFire.Stop();
		Fire();
	}

	public virtual void Recoil() {
		ApplyRecoil();
	}
}
