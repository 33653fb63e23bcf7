/*
 * Every frame, keeps this object's Camera enabled only while the "Map" input button is held.
 */
using UnityEngine;

public class toggle : MonoBehaviour
{
	public toggle()
	{}

	void Start()
	{}

	void Update()
    {
        if (Input.GetButton("Map"))
        {
            (GetComponent<Camera>()).enabled = true;
        }
        else
        {
            (GetComponent<Camera>()).enabled = false;
        }
    }

}
