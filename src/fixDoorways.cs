/*
 * Wraps each door of every active level node in its own new DoorHolder, created at the node's
 * origin, when perform is ticked.
 */
using UnityEngine;

[ExecuteInEditMode]
public class fixDoorways : MonoBehaviour {
	public bool perform;

	void Update () 
    {
        if (perform)
        {
            perform = false;
            LevelNode1[] nodes = GameObject.FindObjectsOfType<LevelNode1>();
            foreach (LevelNode1 node in nodes)
            {
                DoorWay1[] doors = node.GetComponentsInChildren<DoorWay1>();
                foreach (DoorWay1 door in doors)
                {
                    // Each press adds another holder layer, since doors already in a holder are
                    // wrapped again.
                    GameObject holder = new GameObject("DoorHolder");
                    holder.transform.parent = node.transform;
                    holder.transform.localPosition = Vector3.zero;
                    door.transform.parent = holder.transform;
                }
            }
        }
	}
}
