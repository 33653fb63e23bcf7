/*
 * Destroys any object entering this trigger whose layer number is listed in Layers.
 */
using UnityEngine;
using System.Collections.Generic;

public class KillField : MonoBehaviour {

	public List<int> Layers;

	void OnTriggerEnter(Collider col)
	{
		if(!Layers.Contains(col.gameObject.layer)){ return; }

		Destroy(col.gameObject);
	}
}
