/*
 * Edit-mode debug toggle: setting b logs once the sibling Spawner1's first saved parameter, as an
 * int.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ReadBoxed : MonoBehaviour {

    public bool b;
	void Update () {
        if(b)
        {
            b = false;
            Spawner1 spawner = GetComponent<Spawner1>();

            Debug.Log((int)spawner.spawnsBySector[0].myList[0].savedParams[0]);
        }
	}
}
