/*
 * Lets the player stick a trip mine to world geometry. Pressing Secondary casts a ray from the
 * camera; a World-layer hit within maxDistance records the point, normal and hit object, plays the
 * attach animation and starts a half-second timer. When the timer runs out it spawns the mine,
 * removes its Rigidbody, pins it to the surface, parents it to the hit object and takes one
 * StrafeTripBomb from loaded ammo.
 */
using UnityEngine;

public class PlaceTripMine : MonoBehaviour {

	float timer = 0f;
	float delay = 0.5f;
	
	public float maxDistance = 0.75f;
	
	public GameObject tripmine;
	
	
	Vector3 point;
	Vector3 hitForward;
	
	Animator anim;
	
	Transform hitParent;
	
	ConsumableAnimation consumable;
	
	void OnEnable() {
		if (anim == null)
			anim = GetComponentInChildren<Animator>();
		consumable = GetComponentInChildren<ConsumableAnimation>();
	}
		
	void Update () {
		// The timer also acts as a busy flag: a new placement is accepted only while it is exactly
		// zero, and the spawn branch sets it back to zero.
		if (timer == 0 && Input.GetButtonDown("Secondary")) {
			Ray ray = new Ray(StrafeMan_Controller.playerComponent.myCamera.transform.position, StrafeMan_Controller.playerComponent.myCamera.transform.forward);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, maxDistance, Strafe_Utils.OnlyTheseLayers(new int[] { LayerNumber.World }))) {
				timer = delay;
				

				point = hit.point;
				hitParent = hit.transform;
				hitForward = hit.normal;
				anim.SetTrigger("Attach");
				StartCoroutine(consumable.RemoveWeapon(0.7f));
				StrafeMan_Controller.consumableController.useDelay = 1.6f;
			}
		}
		
		if(timer > 0) {
			timer -= Time.deltaTime;
			if(timer <= 0) {
				GameObject g = Instantiate(tripmine, point, Quaternion.LookRotation(hitForward) * Quaternion.AngleAxis(90, Vector3.up)) as GameObject;
				TripBombToss tripbomb = g.GetComponent<TripBombToss>();
				tripbomb.Velocity = 0;
				tripbomb.AngularVelocity = Vector3.zero;
				tripbomb.forcedVelocity = StrafeMan_Controller.playerComponent.myCamera.transform.forward * 30;
				Rigidbody rigid = g.GetComponent<Rigidbody>();
				Destroy(rigid);
				consumable.ForceToggle();
				StrafeMan_Controller.playerComponent.myEventHandler.SetLoadedAmmo.Try("StrafeTripBomb", StrafeMan_Controller.playerComponent.myEventHandler.GetLoadedAmmo.Send("StrafeTripBomb") - 1);
				timer = 0;
				// The mine is held 0.2 units out from the surface along the hit normal, and its
				// rotation is rebuilt with the camera's up vector plus a 90 degree turn.
				tripbomb.forcedPosition = point + hitForward * 0.2f;
				g.transform.rotation = Quaternion.LookRotation(hitForward, StrafeMan_Controller.playerComponent.myCameraComponent.transform.up) * Quaternion.AngleAxis(90, Vector3.up);
				tripbomb.onWall = true;
				// Parenting to the hit transform makes the mine move with that object.
				g.transform.parent = hitParent;

			}	
		}
	}
}
