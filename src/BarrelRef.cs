/*
 * A static MyType, shared by every instance and written by BarrelNewGrab.PickUp, selects which of
 * the three barrel objects is shown. TurnOn hides all three, shows the chosen one and keeps it in
 * UsedBarrel. For the fuse type it also starts the child FuseController and sets the child
 * HealthHandler's health from a static value saved at pickup.
 */
using UnityEngine;

public class BarrelRef : MonoBehaviour {
	
	public enum BarrelType {
		Barrel,
		FuseBarrel,
		ToxicBarrel,
	};
	
	/// <summary>
	/// Static, so changing it affects what every BarrelRef shows on its next TurnOn, TurnOff or
	/// isShowing read.
	/// </summary>
	public static BarrelType MyType = BarrelType.Barrel;
	public GameObject Barrel, FuseBarrel, ToxicBarrel;
	[HideInInspector]
	public GameObject UsedBarrel = null;
	
	public bool isShowing
	{
		get
		{
			if(MyType == BarrelType.Barrel)
				return Barrel.activeInHierarchy;
			if(MyType == BarrelType.FuseBarrel)
				return FuseBarrel.activeInHierarchy;
			if(MyType == BarrelType.ToxicBarrel)
				return ToxicBarrel.activeInHierarchy;

			return false;
		}
	}

	/// <summary>
	/// Holds the fuse barrel's health copied by BarrelNewGrab.PickUp, not a time; TurnOn writes it
	/// into the child HealthHandler.
	/// </summary>
	public static float mostRecentPickedUpFuseBarrelTime = -1f;
	
	public void TurnOn() {
		Barrel.SetActive(false);
		FuseBarrel.SetActive(false);
		ToxicBarrel.SetActive(false);
		
		
		if(MyType == BarrelType.Barrel) {
			Barrel.SetActive(true);
			UsedBarrel = Barrel;
		}
		if(MyType == BarrelType.FuseBarrel)
		{
			UsedBarrel = FuseBarrel;
			FuseBarrel.SetActive(true);
			GetComponentInChildren<FuseController>().FuseStarted = true;
			GetComponentInChildren<HealthHandler>().health = mostRecentPickedUpFuseBarrelTime;
		}
		if(MyType == BarrelType.ToxicBarrel) {
			ToxicBarrel.SetActive(true);
			UsedBarrel = ToxicBarrel;
		}
		
	}
	
	/// <summary>
	/// Hides only the object for the current MyType; the other two objects are left as they are.
	/// </summary>
	public void TurnOff() {
		if(MyType == BarrelType.Barrel) {
			Barrel.SetActive(false);
		}
		if(MyType == BarrelType.FuseBarrel) {
			FuseBarrel.SetActive(false);
		}
		if(MyType == BarrelType.ToxicBarrel) {
			ToxicBarrel.SetActive(false);
		}
	}
}
