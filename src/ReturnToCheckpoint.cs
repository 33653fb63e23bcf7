/*
 * Sends the player back to the current checkpoint when an object whose root has a
 * StrafeMan_Controller enters this trigger, or when ForceTeleport is called. A coroutine fades a
 * full-screen image to white, counts an attempt, destroys queued decals, then moves, turns and
 * locks the player. It also strips a held bazooka and restores its pickup, then fades back and
 * unlocks the player. The static fields are shared by every instance: the first Start fills the
 * checkpoint, Update copies the fade image from JumpMapController, and CurrentlyTeleporting blocks
 * a second teleport until the first ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class ReturnToCheckpoint : MonoBehaviour {
	
	public static Transform FirstCheckpoint;
	public static ReturnToCheckpoint FirstReturn;

	public static Transform Checkpoint = null;
	public static Image TransitionEffect;


	public static bool CurrentlyTeleporting = false;

	float TransitionSpeed = 4f;

	void Start(){
		// Checkpoint is static, so only the first instance to start looks up "Checkpoint Position
		// #0". That transform is also kept as FirstCheckpoint.
		if(Checkpoint == null){
			Checkpoint = GameObject.Find ("Checkpoint Position #0").transform;
			ReturnToCheckpoint.FirstCheckpoint = ReturnToCheckpoint.Checkpoint;
		}
		if(ReturnToCheckpoint.FirstReturn == null){
			ReturnToCheckpoint.FirstReturn = this;
		}
	}

	void OnTriggerEnter(Collider other){
		// Any other collider, such as loose physics objects, is ignored.
		if(other.transform.root.GetComponent<StrafeMan_Controller>() == null){
			return;
		}
		ForceTeleport ();
	}

	public void Update(){
		if(TransitionEffect == null && JumpMapController.TheController != null){
			TransitionEffect = JumpMapController.TheController.TransitionEffect;
		}
	}

	/// <summary>
	/// Passing false skips the CurrentAttempt increment, which suits a reset that is not a failed
	/// try.
	/// </summary>
	public void ForceTeleport(bool Attempt = true){
		if (ReturnToCheckpoint.CurrentlyTeleporting) {
			return;
		}
		StartCoroutine (Teleport (Attempt));
	}

	IEnumerator Teleport(bool Attempt = true){
		ReturnToCheckpoint.CurrentlyTeleporting = true;

		// If the image is already partly visible, this run leaves its alpha alone. It also does
		// not unlock the player or hide the image at the end.
		bool AlreadyWhite = false;

		if(TransitionEffect.color.a > 0f){
			AlreadyWhite = true;
		}

		//Play Sound
		AudioSource sfx = (Strafe_Utils.PlayAudioAt (JumpMapController.TheController.TeleportSFX [Random.Range(0,JumpMapController.TheController.TeleportSFX.Length)], transform.position, 0.8f, 1f, 0f, JumpMapController.TheController.SFXMixer));
		sfx.spatialBlend = 0f;

		if (!AlreadyWhite) {
			TransitionEffect.color = new Color (1f, 1f, 1f, 0f);
		}
		TransitionEffect.enabled = true;
		float timer = 0f;
		while (true) {
			yield return new WaitForFixedUpdate ();
			// At a TransitionSpeed of 4, alpha climbs from 0 to 1 in about a quarter second. With
			// 0.02 s steps, that is 13 steps.
			timer += Time.deltaTime * TransitionSpeed;
			if (!AlreadyWhite) {
				TransitionEffect.color = new Color (1f, 1f, 1f, timer);
			}
			if (timer >= 1f) {
				break;
			}
		}

		if (Attempt == true) {
			JumpMapController.TheController.CurrentAttempt++;

		}

		if (JumpMapController.TheController.DecalsToDestroy != null && JumpMapController.TheController.DecalsToDestroy.Count > 0) {
			for (int i = 0; i < JumpMapController.TheController.DecalsToDestroy.Count; i++) {
				Destroy (JumpMapController.TheController.DecalsToDestroy [i]);
			}
			JumpMapController.TheController.DecalsToDestroy.Clear ();
		}

		StrafeMan_Controller.playerComponent.ResetStrafeJump ();
		StrafeMan_Controller.playerComponent.doubleJumpSilent (0f);
		StrafeMan_Controller.playerComponent.IgnoreFallCollisions (0.75f);
		// These moves happen while the screen is white. The camera takes only the checkpoint's
		// yaw, with pitch zero, and the player stays locked until the fade-out ends.
		StrafeMan_Controller.playerComponent.SetPosition (Checkpoint.position);
		StrafeMan_Controller.playerComponent.myCamera.resetInitialRotation ();
		StrafeMan_Controller.playerComponent.myCamera.SetRotation (new Vector2 (0f, Checkpoint.rotation.eulerAngles.y),true,true);
		StrafeMan_Controller.playerComponent.LockPlayer ();

		//Reset World Here, If Necessary
		if (StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeaponName.Get.Invoke() == "StrafeBazooka") {
			StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try.Invoke(new object[]{"StrafeBazooka",1});
			StrafeMan_Controller.playerComponent.myEventHandler.SetWeapon.TryStart(0);
			StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try.Invoke(new object[]{"StrafeBazookaNoAmmo",1});





			// For each empty ItemsToRespawn slot holding a bazooka pickup clone, the hidden pickup
			// is reactivated and recorded there. A new inactive copy then takes its place in
			// SpawnedItems as the next spare.
			for (int i = 0; i < JumpMapController.TheController.SpawnedItems.Length; i++) {
				if(JumpMapController.TheController.ItemsToRespawn[i] == null){
					if(JumpMapController.TheController.SpawnedItems[i].name == "BazookaPickUp(Clone)"){
						JumpMapController.TheController.SpawnedItems[i].SetActive(true);
						JumpMapController.TheController.ItemsToRespawn[i] = JumpMapController.TheController.SpawnedItems[i];
						
						GameObject go = Instantiate(JumpMapController.TheController.ItemsToRespawn[i],JumpMapController.TheController.ItemsToRespawn[i].transform.position,JumpMapController.TheController.ItemsToRespawn[i].transform.rotation) as GameObject;
						JumpMapController.TheController.SpawnedItems[i] = go;
						go.SetActive(false);
					}
				}
			}
		}

		// A short hold at full white before fading back.
		yield return new WaitForSeconds(0.15f);

		timer = 1f;
		while (true) {
			yield return new WaitForFixedUpdate ();
			timer -= Time.deltaTime * TransitionSpeed;

			if (!AlreadyWhite) {
				TransitionEffect.color = new Color (1f, 1f, 1f, timer);
			}
			if (timer <= 0f) {
				break;
			}
		}
		if (!AlreadyWhite) {
			StrafeMan_Controller.playerComponent.UnlockPlayer ();
			TransitionEffect.enabled = false;
		}

		// Cleared only at the very end, so calls to ForceTeleport are ignored for the whole fade.
		ReturnToCheckpoint.CurrentlyTeleporting = false;
	}
}
