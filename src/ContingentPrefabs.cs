/*
 * Hides this object unless every door listed as having to be open is attached and no door listed
 * as having to be closed is attached; null entries are ignored.
 */
using UnityEngine;
using System.Collections.Generic;

public class ContingentPrefabs : MonoBehaviour {
	public List<DoorWay1> haveToBeOpen;
	public List<DoorWay1> haveToBeClosed;

	public virtual void checkContingency () {
		foreach (var door in haveToBeOpen) {
			if (door != null && !door.attached) {
				gameObject.SetActive(false);
				return;
			}
		}
		
		foreach (var door in haveToBeClosed) {
			if (door != null && door.attached) {
				gameObject.SetActive(false);
				return;
			}	
		}
	}
}
