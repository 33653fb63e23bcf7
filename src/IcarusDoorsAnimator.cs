/*
 * Opens and closes a door through the Animator on the parent object while a player controller is
 * inside this trigger. Each collider is sorted once into a controller owner or not and cached.
 * Enter and exit add or drop one holding entry per collider, and Update drops entries whose
 * controller was destroyed or disabled. The door opens when the holding list goes from empty to
 * non-empty and closes when it empties.
 */
using UnityEngine;
using System.Collections.Generic;

public class IcarusDoorsAnimator : MonoBehaviour {

	public bool Open;
	protected Animator anim;

	/// <summary>
	/// Colliders found to have no vp_FPController are kept here, so GetComponent runs only once per
	/// collider.
	/// </summary>
	protected HashSet<Collider> RejectedCols;
	protected Dictionary<Collider, vp_FPController> AcceptedCols;

	protected List<int> toRemove;
	protected List<vp_FPController> HoldingDoorOpen;

	protected void Start () {
		toRemove = new List<int> ();
		anim = transform.parent.GetComponent<Animator>();
		HoldingDoorOpen = new List<vp_FPController>();

		RejectedCols = new HashSet<Collider>();
		AcceptedCols = new Dictionary<Collider, vp_FPController>();

		// Speed stays 0 until the first opening sets it to 1; closing sets it to -1.
		anim.SetFloat ("Speed", 0.0f);
	}

	protected void Update () {
		int previousCount = HoldingDoorOpen.Count;
		for (int i = HoldingDoorOpen.Count-1; i > -1; i--) {
			if( HoldingDoorOpen[i] == null ){
				toRemove.Add(i);
				continue;
			}

			if( !HoldingDoorOpen[i].enabled ){
				toRemove.Add(i);
				continue;
			}
		}

		// The indices were gathered from the end of the list backwards, so removing them in this
		// order leaves the remaining indices valid.
		foreach ( int i in toRemove ) {
			HoldingDoorOpen.RemoveAt(i);
		}

		// The index list is only replaced when something was removed, which is the only case in
		// which it holds entries.
		if (HoldingDoorOpen.Count != previousCount) {
			toRemove = new List<int>();
			if (HoldingDoorOpen.Count == 0) {
				Open = false;
				anim.SetBool("Open", Open);
				anim.SetFloat ("Speed", -1.0f);
			}	
		}
	}

	protected void OnTriggerEnter(Collider Col){
		int previousCount = HoldingDoorOpen.Count;

		if( !RejectedCols.Contains( Col ) && !AcceptedCols.ContainsKey( Col ) ){
			vp_FPController col = Col.GetComponent<vp_FPController>();
			if( col != null ){
				AcceptedCols.Add( Col, col );
			}
			else
			{
				RejectedCols.Add( Col );
			}
		}

		if( AcceptedCols.ContainsKey( Col ) ){
			// The same controller can own several colliders, so it is held once per collider inside
			// and a second collider entering does not restart the door.
			if( !HoldingDoorOpen.Contains( AcceptedCols[ Col ] ) ){
				HoldingDoorOpen.Add( AcceptedCols[ Col ] );
			}
			else{
				HoldingDoorOpen.Add( AcceptedCols[ Col ] );
				return;
			}
		}
		else{
			return;
		}

		// Only the move from no holders to one opens the door; a holder that was already present
		// returned above.
		if ( previousCount == 0 && HoldingDoorOpen.Count > 0 ) {
			Open = true;
			anim.SetBool("Open", Open);
			anim.SetFloat ("Speed", 1.0f);
		}
	}

	protected void OnTriggerExit(Collider Col){
		// A collider can exit without its enter having been seen, so it is sorted here in the same
		// way.
		if( !RejectedCols.Contains( Col ) && !AcceptedCols.ContainsKey( Col ) ){
			vp_FPController col = Col.GetComponent<vp_FPController>();
			if( col != null ){
				AcceptedCols.Add( Col, col );
			}
			else
			{
				RejectedCols.Add( Col );
			}	
		}

		if( AcceptedCols.ContainsKey( Col ) ){
			// One entry of the controller is dropped per collider that exits, so it stays held while
			// another of its colliders is still inside.
			if( HoldingDoorOpen.Contains( AcceptedCols[ Col ] ) ){
				HoldingDoorOpen.Remove( AcceptedCols[ Col ] );
			}
			else{
				return;
			}
		}
		else{
			return;
		}

		Debug.Log("Exit");
		// The door closes only once the last holding entry is gone.
		if (HoldingDoorOpen.Count == 0) {
			Open = false;
			anim.SetBool("Open", Open);
			anim.SetFloat ("Speed", -1.0f);	
		}
	}

}
