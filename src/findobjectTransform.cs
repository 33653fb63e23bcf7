/*
 * Logs the number of active Transforms on every Update, in edit mode too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class findobjectTransform : MonoBehaviour {
	public bool find;

	void Update () 
    {
        Transform[] trans = GameObject.FindObjectsOfType(typeof(Transform)) as Transform[];
        Debug.Log(trans.Length);
	}
}
