/*
 * Holds a ragdoll frozen until ApplyGravity releases its bodies. After 3 seconds it moves every
 * child onto the Static layer, and after 15 seconds it destroys the object.
 */
using UnityEngine;
using System.Collections.Generic;

public class MannequinControl : MonoBehaviour {

	bool LayersChanged;

	List<Rigidbody> MyRBs = new List<Rigidbody> ();
	List<Transform> MyTrans = new List<Transform> ();

	/// <summary>
	/// A value of -1 means the ragdoll has not been released yet; ApplyGravity sets it to 0 so that
	/// Update starts counting.
	/// </summary>
	float Timer = -1f;

	void Start () {
		MyRBs.AddRange(GetComponentsInChildren<Rigidbody>());
		MyTrans.AddRange (GetComponentsInChildren<Transform> ());
		for (int x = 0; x < MyRBs.Count; x++) 
		{
			if (MyRBs [x] != null) 
			{
				MyRBs [x].isKinematic = true;
			}
		}
	}

	public void ApplyGravity()
	{
		Timer = 0;
		for (int x = 0; x < MyRBs.Count; x++) 
		{
			if (MyRBs [x] != null) 
			{
				MyRBs [x].useGravity = true;
				MyRBs [x].isKinematic = false;
			}
		}
	}

	void Update()
	{
		if (Timer > -1) 
		{
			Timer += Time.deltaTime;
		}

		if (Timer >= 3f) 
		{
			// The flag makes the layer change run once rather than on every frame after 3 seconds.
			if (!LayersChanged) 
			{
				ChangeLayer ();
			}
		}
		if (Timer >= 15f) 
		{
			Destroy (this.gameObject);
		}
	}

	public void ChangeLayer()
	{
		LayersChanged = true;
		for (int x = 0; x < MyTrans.Count; x++) 
		{
			if (MyTrans [x] != null) 
			{
				MyTrans[x].gameObject.layer = LayerNumber.Static;
			}
		}
	}
}
