/*
 * A door-way node whose Open, Close, SpawnLogic and PerformCustomAction do nothing. Attaching it
 * deactivates its parent. If a data object is set, the child SECTR_Portal is first moved up to the
 * grandparent, so it stays out of the deactivated hierarchy, and its front sector is set to the
 * data object's sector. Detaching reactivates the parent. Dimension defaults to 10 by 8.
 */
using UnityEngine;

public class TileDoorNode : MonoBehaviour, IDoorWay {
	
	bool attached;
	GameObject dataObject;
	Vector2 d = new Vector2(10,8);
	public Vector2 Dimension { get{return d;} set{ d = value;}}
	public void Open () { }

	public void Close () { }

	public void SpawnLogic ()
	{
		//do nothing really
	
	 try
		{
		}
		catch(UnityException e)
		{
			Debug.LogError(e);
		}
	}

	  

	public void  PerformCustomAction ()
	{
	}
	
	
	public void setAttached(bool a)
	{
		attached=a;
		if(attached)
		{
			//parent sleeps
			
				Transform parentT =  transform.parent;
			if(dataObject!=null)
			{
				
				SECTR_Portal door = GetComponentInChildren<SECTR_Portal>();
				if(door != null)
				{
				door.gameObject.transform.parent= this.transform.parent.gameObject.transform.parent;
				SECTR_Sector s = dataObject.GetComponentInParent<SECTR_Sector>();
				door.FrontSector =s;
					
				}
			}
			
			parentT.gameObject.SetActive(false);
			
		}
		
		if(!attached)
		{
			//reanimate parent
				transform.parent.gameObject.SetActive(true);
		}
		
		
	}
	
	public bool getAttached()
	{
			return attached;
	}
	
		
	public GameObject getDataObject(){ return dataObject;}

	public void setDataObject(GameObject dO){dataObject=dO;}
	
	
	void OnDrawGizmos()
	{
		Vector3 forward = transform.TransformDirection( Vector3.forward ) * 5;
    	Gizmos.DrawRay( transform.position, forward );
	}
	

}
