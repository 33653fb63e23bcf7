/*
 * Extends StrafeButton so a press can spawn a prefab beside the button, offset, rotated and scaled
 * evenly, and can then destroy the button.
 */
using UnityEngine;

public class ButtonExtras : StrafeButton {

	public bool SpawnObject;

	public GameObject ObjectToSpawn;
	public Vector3 SpawnPositionOffset = Vector3.zero;
	public Vector3 SpawnRotationOffset = Vector3.zero;
	public float SpawnScale = 1;

	public bool DestroyAfterSpawn;

	void OnEnable()
	{
		if (SpawnObject) 
		{
			// Removing the handler before adding it stops repeated enables from subscribing it
			// twice.
			onPressed -= InstantiateObject;
			onPressed += InstantiateObject;
		}
	}

	public void InstantiateObject()
	{
		GameObject thisClone = Instantiate (ObjectToSpawn, transform.position, transform.rotation,transform.parent) as GameObject;
		thisClone.transform.Translate (SpawnPositionOffset);
		thisClone.transform.Rotate (SpawnRotationOffset);
		thisClone.transform.localScale = Vector3.one * SpawnScale;
		if (DestroyAfterSpawn)
			Destroy (this.gameObject);
	}

}
