/*
 * When Interact is pressed while the main camera looks at this object, spawns the thingToSpawn
 * held by a beenInRoom component. It is placed at a random entry of spawns with a random yaw, and
 * its Enemy_Controller is set to start Idle.
 */
using UnityEngine;
using System.Collections.Generic;

public class spawngluttons : MonoBehaviour {

	
	public Transform centerTransform;
	public List<GameObject> spawns;
	
	
	// Update is called once per frame
	void Update () {
	
		if(Input.GetButtonDown("Interact"))
		{
		
		
			RaycastHit hitFound;
			// Uses the camera tagged MainCamera; the order of Camera.allCameras is not deterministic.
			Camera cameraUsed = Camera.main;
			if(cameraUsed == null)
			{
				return;
			}
			Ray rayToTest = new Ray(cameraUsed.transform.position,cameraUsed.transform.forward);
			// Only a hit on this object's own collider within 2 units triggers a spawn.
			if(Physics.Raycast(rayToTest,out hitFound,2) && hitFound.collider == GetComponent<Collider>())
			{
			
				GameObject thingToSpawn = FindObjectOfType<beenInRoom>().thingToSpawn;
				
				Vector3 thisPosition=  spawns.RandomObject().transform.position;
				
				GameObject hi = Instantiate(
					thingToSpawn,
					thisPosition, 
					Quaternion.Euler( new Vector3(0, Random.value*360, 0)))
					as GameObject;
				
				try
				{
					Enemy_Controller thisOne = hi.GetComponentInChildren<Enemy_Controller>();
					thisOne.startState= Enemy_Controller.StartState.Idle;
				}
				catch(UnityException e)
				{
						Debug.LogError(e);
				}
			
			
			}
		}
	
	}
}
