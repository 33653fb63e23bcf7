/*
 * Sets the Dimension of every active door whose parent's name contains doorName to width by height
 * when Perform is ticked.
 */
using UnityEngine;

[ExecuteInEditMode]
public class fixComplexDoors : MonoBehaviour {
	public string doorName;
	public int width;
	public int height;
	public bool Perform;

	void Update () 
    {
        if (Perform)
        {
            Perform = false;
            DoorWay1[] doors = GameObject.FindObjectsOfType<DoorWay1>();
            foreach (DoorWay1 door in doors)
            {
                // Matching uses the parent's name, not the door's own.
                if (door.transform.parent.name.Contains(doorName))
                {
                    door.Dimension = new Vector2(width, height);
                }
            }
        }
	}
}
