/*
 * Moves the inactive siblings of each active door under that door when Do is ticked, then logs how
 * many objects were moved.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class RepositionDisabledGos : MonoBehaviour {
	public bool Do;

	void Update () 
    {
        if (Do)
        {
            Do = false;
            int count = 0;
            // FindObjectsOfType returns only active doors, so a door never lands in its own
            // disabled list.
            DoorWay1[] doors = GameObject.FindObjectsOfType<DoorWay1>();
            foreach (DoorWay1 door in doors)
            {
                List<Transform> disabled = new List<Transform>();
                Transform holder = door.gameObject.transform.parent;
                // The holder's inactive children are gathered first because reparenting inside
                // this loop would shift child indices.
                for (int i = 0; i < holder.childCount; i++)
                {
                    if (!holder.GetChild(i).gameObject.activeSelf)
                        disabled.Add(holder.GetChild(i));
                }
                foreach (Transform child in disabled)
                {
                    child.parent = door.transform;
                    count++;
                    Debug.Log("Reparenting " + child.gameObject.name);
                }
            }
            Debug.Log(count + "  completed");
        }
	}
}
