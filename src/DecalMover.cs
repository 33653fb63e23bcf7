/*
 * Editor toggle: setting Do, even outside play mode, moves every qd_Decal 0.05 units along its
 * forward axis once and then clears Do.
 */
using UnityEngine;
using App42.Common;
using App42.Service.Storage;
#pragma warning disable 0618
using ProBuilder2.Common;

[ExecuteInEditMode]
public class DecalMover : MonoBehaviour {

	public bool Do;
	
	void Update () 
	{
	
		if(Do)
		{
			Do = false;
			
			qd_Decal[] Decals = FindObjectsOfType<qd_Decal>();
		
			foreach(qd_Decal i in Decals)
			{
				i.transform.position = i.transform.position + i.transform.forward*0.05f;
			}
			
			Debug.Log("Successfuly moved decals");
		}
	}
}
