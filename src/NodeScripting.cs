using UnityEngine;
using System.Collections.Generic;

public class NodeScripting : MonoBehaviour {

/// <summary>
/// Only the default value is set in this file.
/// </summary>
public enum NClass
{
	A,B,C,D,E,F,G,H
}

public NClass NodeClass = NClass.A;
public GameObject debugObj;

//If this node is supposed to be limited - should it fail to connect
//what limitations it places on subsequent nodes.
public bool StrictConnector = false;


/// <summary>
/// Approves the GO.
/// </summary>
/// <returns><c>true</c>, if GO was approved, <c>false</c> otherwise.</returns>
/// <param name="go">Go.</param>

//Executed by LNM when looking for new nodes.
public virtual bool approveGO(GameObject go)
{
	// Refuses a node whose name starts with the same six characters as this one.
	if(isSameRoom(go))
	{
		return false;
	}

	return true;
}


/// <summary>
/// For hand-crafted add things in every nodescripting that narrows down ALL list to connectable only.
/// </summary>
/// <returns>The with rules.</returns>
/// <param name="All">All.</param>
public List<GameObject> NarrowDownWithRules(List<GameObject> All)
{
	List<GameObject> tempL = new List<GameObject>();

return tempL;
}


private bool isSameRoom(GameObject go)
{
	string t1 = new string(go.name.ToCharArray());
	string t2 = new string(gameObject.name.ToCharArray());
		
	// Compares at most the first six characters of each name.
	string n1 = t1.Length > 6 ? t1.Remove(6) : t1;
	string n2 = t2.Length > 6 ? t2.Remove(6) : t2;
	
	return n1.Equals(n2);
}


}
