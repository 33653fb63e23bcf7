/*
 * Component with empty Start and Update; attaching it adds no behavior.
 */
using UnityEngine;

public class BloodWaterFall : MonoBehaviour
{
	void Start ()
	{
		
	}
	void Update ()
	{
		
	}
}
