using UnityEngine;
using System.Collections.Generic;

public class scanSiblings : MonoBehaviour {

	public bool doIt=false;
	
	//temp values for testing
	public int scanDepth=1;
	
	
	// Update is called once per frame
	void Update () {
	
	
	
		if(doIt)
		{
			
			// Reset first so the scan runs once per inspector toggle, not every frame.
			doIt=false;
			List<GameObject> siblings = new List<GameObject>();
			
			// Needs a LevelNode on the same object, or this throws.
			gameObject.GetComponent<LevelNode>().findSiblingsToDepth(scanDepth, siblings);
			
			
			foreach(GameObject g in siblings)
			{
				Debug.Log(g.name);
				
			}
			
		}
		
		
		
	}//update
}
