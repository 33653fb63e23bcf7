/*
 * Editor-time tool that runs once each time Perform is ticked. It scans every GameObject in the
 * scene and adds trigger BoxColliders with GroundedDamage. Escape pods whose parent has a
 * LevelNode1 get a new child "DamageVolume" shaped like this object's first BoxCollider. Objects
 * named exactly "door_part_1" get the collider on themselves, shaped like the second.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AddPodDamagers : MonoBehaviour {
	public bool Perform = false;


	void Update () {
		if(this.Perform == true) {
			// Cleared before the work runs, so one tick of the box gives exactly one pass.
			Perform = false;
			this._Perform();
		}
	}
	void _Perform() {
		// This object needs at least two BoxColliders: index 0 is the template for pods and index
		// 1 for doors.
		BoxCollider[] assignToPods = this.GetComponents<BoxCollider>();
		GameObject[] gameObs = GameObject.FindObjectsOfType<GameObject>();
		foreach(GameObject gameOb in gameObs) {
			if(gameOb.name.Contains("escape pod")) {
				if(gameOb.transform.parent != null) {
					if(gameOb.transform.parent.GetComponent<LevelNode1>() != null) {
						// Zero local position and rotation and unit scale make the template's
						// center and size apply in the pod's own space.
						GameObject DamageObj = new GameObject();
						DamageObj.transform.parent = gameOb.transform;
						DamageObj.transform.localPosition = Vector3.zero;
						DamageObj.transform.localRotation = Quaternion.identity;
						DamageObj.name = "DamageVolume";
						DamageObj.transform.localScale = Vector3.one;

						BoxCollider damageCol = DamageObj.AddComponent<BoxCollider>();
						damageCol.center = assignToPods[0].center;
						damageCol.size = assignToPods[0].size;
						damageCol.isTrigger = true;

						DamageObj.AddComponent<GroundedDamage>();
					}
				}
			}
			if(gameOb.name == "door_part_1") {
				BoxCollider damageCol = gameOb.AddComponent<BoxCollider>();
				damageCol.center = assignToPods[1].center;
				damageCol.size = assignToPods[1].size;
				damageCol.isTrigger = true;

				gameOb.AddComponent<GroundedDamage>();
			}
		}
	}

}
