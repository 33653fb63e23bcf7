/*
 * A stickable explosive built on C4 that arms after minLifeTime and goes off when Secondary is
 * pressed again. life grows only while the mine has a parent, so the arming time counts from then;
 * arming turns on the light, swaps the material and plays a sound. The static Count is raised once
 * per mine, when Secondary is released or the player reloads or unwields, and lowered 0.2 s after
 * a mine is disabled; MineLauncher refuses to fire while it is positive.
 */
using System.Collections.Generic;
using UnityEngine;

public class Mine : C4 {

	public static int Count = 0;

	protected float life = 0;
	public float minLifeTime = 1; //in seconds
	protected bool Detonate = false;
	protected bool counted = false;
	protected bool MouseDown = true;

	public AudioClip mineMount, mineArm;

	public Light myLight;
	public Material EnabledMat;


	public override void OnDisable() {
		vp_Timer.In(.2f, removeMine);
	}

	protected void Update() {
		if (transform.parent != null) {
			life += Time.deltaTime;
		}
		if (life > minLifeTime && !myLight.enabled) {
			myLight.enabled = true;
			myLight.gameObject.transform.parent.GetComponent<Renderer>().material = EnabledMat;
			Strafe_Utils.PlayAudioAt(mineArm, transform.position, 1f, 8f, mixer: group, pitchRandMin: 1.0f, pitchRandMax: 1.01f);
		}

		if (Input.GetButtonUp("Secondary")) {
			if (!counted) {
				Count++;
				counted = true;
			}
			MouseDown = false;
		}
		if (StrafeMan_Controller.playerComponent.myEventHandler.Reload.Active || !StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeaponWielded.Get()) {
			if (!counted) {
				Count++;
				counted = true;
			}
		}
		if (Input.GetButton("Secondary") && !MouseDown) { //Detonate
			Detonate = true;
		}
		// A press registered before arming is kept, so the mine explodes as soon as it arms.
		if (Detonate && life > minLifeTime) {
			// A destroyed first entry compares equal to null, so the list is replaced with an
			// empty one before exploding.
			if (LivingC4.Count > 0 && LivingC4[0] == null)
				LivingC4 = new List<C4>();
			Explode();
		}
	}

	public static void removeMine() {
		Count--;
	}

	protected override void OnCollisionEnter(Collision col) {
		// Contacts with either enemy layer skip the base handling and the mount sound.
		if (col.gameObject.layer == LayerNumber.Enemies || col.gameObject.layer == LayerNumber.EnemiesFlying)
			return;
		base.OnCollisionEnter(col);
		Strafe_Utils.PlayAudioAt(mineMount, transform.position, 1f, 8f, mixer: group, pitchRandMin: 1.0f, pitchRandMax: 1.01f);
	}

	protected override void Explode() {
		base.Explode();
		//Spawn Splat decal if you can
		Ray toSlimeData = new Ray(transform.position, -transform.up);
		RaycastHit hit;
		// Looks up to 1 unit along the mine's local down for World geometry to place a scorch
		// decal on.
		if (Physics.Raycast(toSlimeData, out hit,
			1f, Strafe_Utils.OnlyTheseLayers(LayerNumber.World))) {
			if (Spawner1.DoesSurfaceBreakHeightVariance(hit, toSlimeData.origin)) {
				return;
			}
			//Is a surface, is close enough, no other clip directly below hit. Put decal.
			var decalRotation = Quaternion.LookRotation(hit.normal); //Up is where the normal goes
			decalRotation *= Quaternion.AngleAxis(UnityEngine.Random.value * 360, Vector3.forward); //Z is + in, mult after normal rotation, "local rotation"
			// The decal sits 0.05 along the normal, spun randomly around it, at twice scale, and
			// parented to the hit object so it moves with that object.
			GameObject NewHole = Instantiate(ExplosionDecal, hit.point + hit.normal * .05f, decalRotation) as GameObject;
			NewHole.transform.localScale = Vector3.one * 2;
			NewHole.transform.SetParent(hit.transform, true);
		}
	}
}
