using UnityEngine;
using Rewired;

public class DisplaySlowMoText : MonoBehaviour
{	
	public string Key = "0784";//Inspect the oozing drone. It's full of information!
	
	public void OnTriggerStay (Collider other)
	{
		//check if player is inside volume. if not then return
		if(other.transform.root != StrafeMan_Controller.playerGameObject.transform)
			return;
		
		Camera cam = StrafeMan_Controller.playerComponent.myCameraComponent;
		// z is depth in front of the camera; points behind it give z of zero or less.
		Vector3 screenPos = cam.WorldToScreenPoint(transform.position);
		//If the point is in front of the player
		if(screenPos.z > 0) 
		{
			//Display the key thing, If we're within the middle of where they're facing
			float screenPosx = screenPos.x / cam.pixelWidth;
			// Pixels over width gives 0..1; only the middle 40% counts, e.g. 960 of 1920 is 0.5.
			if(screenPosx < .7 && screenPosx > .3)
			{
				float screenPosy = screenPos.y / cam.pixelHeight;
				if(screenPosy < .7 && screenPosy > .3)
				{
					StrafeMan_Controller.playerComponent.MyDescriptionText.ShowText(Key, false);
					return;
				}
			}
		}
		// Player is inside but not looking near the centre, so hide the hint.
		StrafeMan_Controller.playerComponent.MyDescriptionText.StopShowingMyText(Key);
	}
	
	public void OnTriggerExit (Collider other)
	{
		StrafeMan_Controller.playerComponent.MyDescriptionText.StopShowingMyText(Key);
	}

	public void OnDisable ()
	{
		if(StrafeMan_Controller.playerComponent != null)
			StrafeMan_Controller.playerComponent.MyDescriptionText.StopShowingMyText(Key);
	}
}
