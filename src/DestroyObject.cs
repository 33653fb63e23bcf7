/*
 * Wraps Unity's Destroy in a public method that takes the object to remove.
 */
using UnityEngine;

public class DestroyObject : MonoBehaviour {

	public void DestroyObj (GameObject obj)
	{
		Destroy(obj);
	}
}
