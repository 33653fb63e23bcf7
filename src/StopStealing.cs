/*
 * Holds a static stealing flag that other code can read, with public methods to clear and set it.
 */
using UnityEngine;

public class StopStealing : MonoBehaviour
{
	
	public static bool AllowStealing = true;
		
	public void DisableStealing()
	{
			AllowStealing = false;
	}
		
	public void EnableStealing()
	{
			AllowStealing = true;
	}
}
