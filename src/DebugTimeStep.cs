using UnityEngine;

public class DebugTimeStep : MonoBehaviour
{
	public bool Do30 = false;
	public bool Do50 = false;
	public static bool PS4RATE = false;
	public static bool PCRATE = false;
	void Start()
	{
		PS4RATE = false;
		PCRATE = true;
	}
	
	// Update is called once per frame
	void Update () {
		if(Do30)
		{
			// Each flag clears itself, so ticking it in the Inspector switches the timestep once.
			Do30 = false;
			PS4RATE = true;
			PCRATE = false;
			//min for 30 fps
			Time.fixedDeltaTime = .033333335f;
		}
		if(Do50)
		{
			PS4RATE = false;
			PCRATE = true;
			Do50 = false;
			//min for 50 fps
			Time.fixedDeltaTime = .020f;
		}
	}
}
