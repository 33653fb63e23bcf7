/*
 * Logs the total mass of every active Rigidbody when Add is ticked; for example, masses 2 and 3.5
 * log 5.5.
 */
using UnityEngine;

[ExecuteInEditMode]
public class addweight : MonoBehaviour {
	public bool Add;

	void Update () 
    {
        if (Add)
        {
            Add = false;
            Rigidbody[] rigs = GameObject.FindObjectsOfType<Rigidbody>();
            float count = 0;
            foreach (var rig in rigs)
            {
                count += rig.mass;
            }
            Debug.Log(count);
        }
	}
}
