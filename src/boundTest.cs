using UnityEngine;
using System.Collections.Generic;

public class boundTest : MonoBehaviour {

	public GameObject other;
	// Use this for initialization
	void Start () {
		// Needs teleportActions and a Collider on this object.
		gameObject.GetComponent<teleportActions>().teleport();
	}
	
	// Update is called once per frame
	void Update () {
	GameObject thisOne = gameObject;
		// Each frame the whole collider bounds are compared first. Any custom colliders then
		// replace the base collider for the finer test. Both objects need a LevelNode.
		if (thisOne.GetComponent<Collider>().bounds.Intersects(other.GetComponent<Collider>().bounds))
		{
			//find out whether or not the host or duplicated one has any custom colliders
			List<Collider> thisOneColliders = new List<Collider>();
			List<Collider> otherOneColliders = new List<Collider>();
			
			LevelNode thisOneLevelNode = thisOne.GetComponent<LevelNode>();
			LevelNode otherLevelNode = other.GetComponent<LevelNode>();
			
			if (thisOneLevelNode.getCustomColliders().Count > 0)
			{
				foreach (CustomCollider i in thisOneLevelNode.getCustomColliders())
				{
					Collider currentCollider = i.gameObject.GetComponent<Collider>();
					thisOneColliders.Add(currentCollider);
				}
			}
			else
			{
				thisOneColliders.Add(thisOne.GetComponent<Collider>());
			}
			if (otherLevelNode.getCustomColliders().Count > 0)
			{
				foreach (CustomCollider i in otherLevelNode.getCustomColliders())
				{
					Collider currentCollider = i.gameObject.GetComponent<Collider>();
					otherOneColliders.Add(currentCollider);
				}
			}
			else
			{
				//base collider
				otherOneColliders.Add(other.GetComponent<Collider>());

			}
			//test for collisions
			//debug the error
			foreach (Collider i in thisOneColliders)
			{
				foreach (Collider j in otherOneColliders)
				{
					// These are world axis-aligned boxes, so rotated shapes can report overlap
					// early; the first overlapping pair logs once and stops.
					if (i.bounds.Intersects(j.bounds))
					{
						Debug.Log("ouch");
						return;
					}
				}
			}
		}
	}
}
