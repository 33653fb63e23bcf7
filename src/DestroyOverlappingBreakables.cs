/*
 * Breaks every minor breakable whose rigidbody overlaps this object's rigidbody, passing the
 * vector from this body's centre to theirs. Unless everyFrame is set, the component disables
 * itself after one Update.
 */
using System.Collections.Generic;
using UnityEngine;

public class DestroyOverlappingBreakables : BraveBehaviour
{
	public void Update()
	{
		List<SpeculativeRigidbody> overlappingRigidbodies = PhysicsEngine.Instance.GetOverlappingRigidbodies(this.specRigidbody, int.MaxValue);
		for (int i = 0; i < overlappingRigidbodies.Count; i++)
		{
			SpeculativeRigidbody speculativeRigidbody = overlappingRigidbodies[i];
			if (speculativeRigidbody && speculativeRigidbody.minorBreakable)
			{
				speculativeRigidbody.minorBreakable.Break(speculativeRigidbody.UnitCenter - this.specRigidbody.UnitCenter);
			}
		}
		if (!this.everyFrame)
		{
			base.enabled = false;
		}
	}

	public bool everyFrame;
}
