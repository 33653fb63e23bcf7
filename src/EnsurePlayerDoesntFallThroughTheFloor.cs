using System;
using UnityEngine;

public class EnsurePlayerDoesntFallThroughTheFloor : MonoBehaviour
{
	public bool m_initialized;

	private void Update()
	{
		// Runs once on the first frame: copies the root CharacterController's shape onto this one,
		// then removes this script.
		if (!this.m_initialized)
		{
			this.m_initialized = true;
			CharacterController component = base.transform.root.GetComponent<CharacterController>();
			CharacterController component2 = base.GetComponent<CharacterController>();
			component2.center = component.center;
			component2.slopeLimit = component.slopeLimit;
			component2.skinWidth = component.skinWidth;
			component2.radius = component.radius;
			component2.height = component.height;
			component2.stepOffset = component.stepOffset;
			UnityEngine.Object.Destroy(this);
		}
	}
}
