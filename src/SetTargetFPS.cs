/*
 * Sets the application's target frame rate once at start, 60 by default.
 */
using UnityEngine;

public class SetTargetFPS : MonoBehaviour
{
	private void Start()
	{
		Application.targetFrameRate = this.TargetFrames;
	}

	public int TargetFrames = 60;
}
