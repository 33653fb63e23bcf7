using UnityEngine;

public class TestSpawn : MonoBehaviour {
	
	
	private Ray ray;
	private RaycastHit hit;
	
	public GameObject whatToSpawn;
	private Vector3 random ;
	
	private GameObject ourSpawned;
	
	
		
	
	// Use this for initialization
	void Start () {
		StartCoroutine("trySpawn");
		
		
	}//start
		
	
	
	/// <summary>
	/// Needs ourSpawned set before the call; every check is in the object's own local axes.
	/// </summary>
	bool CheckHappy()
	{

		
		//can ray check for both topsides and validate doors?
		Vector3 rayPos = ourSpawned.transform.position;
		// Rays start 2 units above the object and 0.2 ahead of it, so they clear its own base.
		rayPos = rayPos + (ourSpawned.transform.up* 2);
		rayPos= rayPos+( ourSpawned.transform.forward* .2f);
		
		Vector3 basePosition = new Vector3(rayPos.x, rayPos.y, rayPos.z);
		
		
		
		
		
		ray = new Ray( rayPos, ourSpawned.transform.right);
		// Anything within 2 units to either side fails the placement.
		if (Physics.Raycast(ray, out hit,2f))
		{
			return false;
		}
		
		ray = new Ray( rayPos, -ourSpawned.transform.right);
		if (Physics.Raycast(ray, out hit,2f))
		{
			return false;
		}

		//now we"re capped, check for escape
		
		
		//right escape
		
		rayPos=basePosition;
		rayPos =rayPos+ourSpawned.transform.right ;
		ray = new Ray( rayPos, -ourSpawned.transform.forward);
		// Both sides, one unit out, must have something within 0.5 behind them; an open side
		// fails.
		if (!Physics.Raycast(ray, out hit,.5f))
		{
			return false;
		}

		//left
		
		rayPos=basePosition;
		rayPos =rayPos+ourSpawned.transform.right*-1 ;
		ray = new Ray( rayPos, -ourSpawned.transform.forward);
		if (!Physics.Raycast(ray, out hit,.5f))
		{
			return false;
		}
		
		
		//give it a sphere scan
		
		Collider[] hitColliders = Physics.OverlapSphere(basePosition, .5f);
		
		
		
		//check for a floor
		rayPos=basePosition;
		ray = new Ray( rayPos, -ourSpawned.transform.up);
		// A floor must be within 3 units below the raised point, about 1 unit under the object's
		// base.
		if (!Physics.Raycast(ray, out hit,3f))
		{
			
			return false;
		}
		
		
		
		
		
		//check the colliders for 
			//no foodDispenser
			//no monster target presence
			//no player presence
		foreach(Collider c in hitColliders)
		{
				// The object's own FoodDispenser is skipped so it does not block itself.
				if(c.gameObject.GetComponent<FoodDispenser>()!=null && c.gameObject != ourSpawned)
				{
					return false;
				}
				if(c.gameObject.GetComponent<ActivateMovement>())
				{
					return false;
				}
			
		}
		
		
		return true;
	}
	
}
