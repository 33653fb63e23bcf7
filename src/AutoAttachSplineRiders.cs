/*
 * Editor-time tool: ticking Do gives each JumpPad the SplineRider of the first found
 * PlaygroundSpline whose origin lies under 5 units away. Pads with no spline that close keep their
 * current rider.
 */
using UnityEngine;
using System;
using PlaygroundSplines;
using Random = UnityEngine.Random;

[ExecuteInEditMode]
public class AutoAttachSplineRiders : MonoBehaviour {

	public bool Do;

	void Update () {
		if (Do)
		{
			Do = false;
			Perform();
		}
	}

	void Perform()
	{
		var jumpPads = GameObject.FindObjectsOfType<JumpPad>();
		var splines = GameObject.FindObjectsOfType<PlaygroundSpline>();

		foreach(var j in jumpPads)
		{
			foreach(var s in splines)
			{
				if (Vector3.Distance(s.transform.position, j.transform.position)<5)
				{
					j.rider = s.gameObject.GetComponent<SplineRider>();
					break;
				
				}
			}
		}
	}
}
