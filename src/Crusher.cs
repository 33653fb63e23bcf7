/*
 * Kills a grounded player caught under this object while it is moving downward. Update compares
 * the height with last frame to track direction, and the trigger reads that flag.
 */
using UnityEngine;

public class Crusher : MonoBehaviour{
	ScriptedMovement movement;
	bool goingDown = false;
	float lastY;
	
	// Use this for initialization
	void Start () {
		movement = GetComponent<ScriptedMovement>();
		lastY = transform.position.y;
	}
	
	void Update(){
		// If the height is unchanged while movement plays, goingDown keeps its previous value.
		if(lastY > transform.position.y){
			goingDown = true;
		}
		if(lastY < transform.position.y){
			goingDown = false;
		}
		// A stopped ScriptedMovement never counts as going down.
		if(!movement.isPlaying){
			goingDown = false;
		}
		lastY = transform.position.y;
	}
	
	void OnTriggerEnter(Collider col){
		if(goingDown){
			StrafeMan_Controller temp = col.transform.root.GetComponent<StrafeMan_Controller>();
			if(temp != null){
				if(temp.Grounded){
					// Only applies when the player's position is at least 44.5 units above this
					// object's pivot; the 10000 damage is sent with the player as its own
					// recipient.
					if (temp.transform.position.y - transform.position.y >= 44.5f)
					{
						temp.hh.sendDamage(gameObject, temp.hh, "Crusher", 10000);
					}
				}        
			}
		}
	}
}
