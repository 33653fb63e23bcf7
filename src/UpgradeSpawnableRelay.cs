/*
 * Forwards animation events raised on this object to the nearest UpgradeSpawnable on itself or a
 * parent.
 */
using UnityEngine;

public class UpgradeSpawnableRelay : MonoBehaviour {
	
	UpgradeSpawnable Par;
	
	// Use this for initialization
	void Start () {
		Par = GetComponentInParent<UpgradeSpawnable>();
	}
	
	/// <summary>
	/// Unity's animation events call these by name, so private methods still receive them.
	/// </summary>
	private void AE_OpenTrap() {
		Par.AE_OpenTrap();
	}
	private void AE_CloseTrap(){
		Par.AE_CloseTrap();
	}
	private void AE_StartRumble() {
		Par.AE_StartRumble();
	}
	private void AE_DoneWait() {
		Par.AE_DoneWait();
	}
}
