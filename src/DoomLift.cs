/*
 * Works a two-trigger lift: Bottom plays the ScriptedMovement unless its playhead is at 2, and Top
 * plays it only at 2. Bottom is unparented so it doesn't move with the lift.
 */
using UnityEngine;

public class DoomLift : MonoBehaviour
{

	public PlayerTrigger Top;
	public PlayerTrigger Bottom;
	
	private ScriptedMovement myMovement;
	void OnEnable()
	{
		Top.triggerCallbacks += TopTrigger;
		Bottom.triggerCallbacks += BottomTrigger;
	}
	
	void OnDisable()
	{
		Top.triggerCallbacks -= TopTrigger;
		Bottom.triggerCallbacks -= BottomTrigger;
	}
	
	void Start () 
	{
		myMovement = GetComponent<ScriptedMovement>();
		Bottom.transform.parent = null;
	}
	
	void BottomTrigger()
	{
		if(myMovement.getPlayhead()!=2)
			myMovement.play();
	}
	
	void TopTrigger()
	{
		if(myMovement.getPlayhead()==2)
			myMovement.play();
	}
}
