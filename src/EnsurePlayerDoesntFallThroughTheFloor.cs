/*
 * On its first Update, copies the root's CharacterController shape settings onto this object's own
 * CharacterController, then removes this component; both objects need a CharacterController.
 */
using System;
using UnityEngine;

public class EnsurePlayerDoesntFallThroughTheFloor : MonoBehaviour
{
	public bool m_initialized;

	private void Update()
	{
		if (!this.m_initialized)
		{
			this.m_initialized = true;
			CharacterController rootController = base.transform.root.GetComponent<CharacterController>();
			CharacterController ownController = base.GetComponent<CharacterController>();
			ownController.center = rootController.center;
			ownController.slopeLimit = rootController.slopeLimit;
			ownController.skinWidth = rootController.skinWidth;
			ownController.radius = rootController.radius;
			ownController.height = rootController.height;
			ownController.stepOffset = rootController.stepOffset;
			// Destroys only this script; the copied controller settings remain.
			UnityEngine.Object.Destroy(this);
		}
	}
}
