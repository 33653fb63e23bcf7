/*
 * When F4 is pressed, scans every Rigidbody in the scene. If LogActive is set, it logs each one
 * that is not sleeping, with its GameObject as context.
 */
using UnityEngine;

public class CheckActiveRigids : MonoBehaviour 
{
	public bool LogActive = true;

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.F4, false))
		{
			Rigidbody[] rigids = GameObject.FindObjectsOfType<Rigidbody>();
			int active = 0;
			foreach (Rigidbody rigid in rigids)
			{
				if (!rigid.IsSleeping())
				{
					active++;
					if (LogActive)
					{
						Debug.Log(rigid.gameObject + " is active", rigid.gameObject);
					}
				}
			}
		}
	}
}
