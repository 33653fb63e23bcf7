/*
 * Runs a one-shot cinematic when the player enters this trigger or when ForceTrigger is called.
 * The player is locked and pinned to where they stood while the camera turns toward CameraTarget.
 * An optional Title image then fades in, holds and fades out. The player is released at the end
 * unless KeepPlayerLocked holds them. The Used flag keeps the sequence from ever starting twice.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class CinematicCameraMovement : MonoBehaviour{
	/// <summary>
	/// Set by whichever entry point runs first; both return early once it is true.
	/// </summary>
	bool Used = false;
	public GameObject CameraTarget;
	public Image Title;
	public bool KeepPlayerLocked = false;
	float TimeBeforeEnd = 3.5f;
	public float LerpSpeed = 0.5f;
	float FadeSpeed = 2f;
	/// <summary>
	/// When true, touching the trigger does nothing and only ForceTrigger can start the sequence.
	/// </summary>
	public bool OnlyAllowForcedTrigger = false;
	
	void Start(){
		// Removes a first child named "Cube" if there is one; other children are left alone.
		if(transform.childCount > 0 && transform.GetChild(0).gameObject.name == "Cube"){
			Destroy(transform.GetChild(0).gameObject);
		}
	}
	
	void OnTriggerEnter(Collider col){
		if(OnlyAllowForcedTrigger){
			return;
		}
		if(Used){
			return;
		}
		Used = true;
		StartCoroutine(LerpView());
	}
	
	public void ForceTrigger(){
		if(Used) 
			return;
		
		Used = true;
		StartCoroutine(LerpView());
	}
	
	/// <summary>
	/// Drives the whole sequence; each phase yields per fixed update and re-applies the saved
	/// position so the player cannot drift.
	/// </summary>
	IEnumerator LerpView(){
		StrafeMan_Controller.playerComponent.LockPlayer();
		Vector3 tempPos = StrafeMan_Controller.playerComponent.transform.position;
		float lerpTimer = 0;
		// The target rotation is computed once from the camera's starting position, so it does not
		// follow CameraTarget if it moves.
		Quaternion TargetRotation = Quaternion.LookRotation(CameraTarget.transform.position - StrafeMan_Controller.playerComponent.myCamera.transform.position, Vector3.up);
		Quaternion StartingRotation = StrafeMan_Controller.playerComponent.myCamera.transform.rotation;
		// lerpTimer goes from 0 to 1 at LerpSpeed per second; at the default 0.5 the turn takes
		// about two seconds.
		while(lerpTimer < 1){
			lerpTimer += Time.deltaTime * LerpSpeed;
			Quaternion NewRotation = Quaternion.Slerp(StartingRotation, TargetRotation, lerpTimer);
			StrafeMan_Controller.playerComponent.myCamera.SetRotation(new Vector2(NewRotation.eulerAngles.x, NewRotation.eulerAngles.y), true, true);
			yield return new WaitForFixedUpdate();
			StrafeMan_Controller.playerComponent.SetPosition(tempPos);
		}
		
		// With a title: a 0.5 s pause, a fade-in over 1/FadeSpeed seconds (0.5 s at 2), a
		// TimeBeforeEnd hold (3.5 s), then a fade-out of the same length.
		if(Title != null){
			float timer = 0;
			while(timer < 0.5f){
				StrafeMan_Controller.playerComponent.SetPosition(tempPos);
				timer += Time.deltaTime;
				yield return new WaitForFixedUpdate();
			}
			lerpTimer = 0;
			while(lerpTimer < 1){
				StrafeMan_Controller.playerComponent.SetPosition(tempPos);
				lerpTimer += Time.deltaTime * FadeSpeed;
				Title.color = new Color(255, 255, 255, lerpTimer);
				yield return new WaitForFixedUpdate();
			}
			timer = 0;
			while(timer < TimeBeforeEnd){
				StrafeMan_Controller.playerComponent.SetPosition(tempPos);
				timer += Time.deltaTime;
				yield return new WaitForFixedUpdate();
			}
			// Fades out by counting lerpTimer back down from the value the fade-in left it at.
			while(lerpTimer > 0){
				StrafeMan_Controller.playerComponent.SetPosition(tempPos);
				lerpTimer -= Time.deltaTime * FadeSpeed;
				Title.color = new Color(255, 255, 255, lerpTimer);
				yield return new WaitForFixedUpdate();
			}
		}
		// Holds the player until some other code clears KeepPlayerLocked; if it is never cleared,
		// UnlockPlayer is never reached.
		while(KeepPlayerLocked){
			StrafeMan_Controller.playerComponent.SetPosition(tempPos);
			yield return new WaitForFixedUpdate();
		}
		StrafeMan_Controller.playerComponent.UnlockPlayer();
	}
}
