/*
 * Slows the airborne player while inside this trigger, with a push that grows with each
 * consecutive physics step. In normal runs FallSpeed is reduced; in Copter mode ExternalForces is
 * pushed against this object's up axis. FixedUpdate counts the steps spent inside and clears the
 * flag, which OnTriggerStay sets again.
 */
using UnityEngine;
public class SoftCeiling : MonoBehaviour
{
	public bool ReplicateSelf;

	protected bool inside;

	protected int consecutive;

	public float initialPenalty = 0.002f;

	public float consecutivePenalty = 0.001f;

	private void OnEnable()
	{
		if (!ReplicateSelf)
		{
			return;
		}
		// Adds a sibling trigger with the same footprint whose box starts at the same bottom but
		// reaches 40 units higher: the centre moves up 20 and the height grows by 40.
		GameObject replica = new GameObject();
		replica.transform.position = base.gameObject.transform.position;
		replica.transform.parent = base.gameObject.transform.parent;
		BoxCollider replicaCollider = replica.AddComponent<BoxCollider>();
		BoxCollider ownCollider = base.gameObject.GetComponent<BoxCollider>();
		replicaCollider.center = ownCollider.center;
		replicaCollider.center += Vector3.up * 20f;
		replicaCollider.size = ownCollider.size;
		replicaCollider.size = new Vector3(replicaCollider.size.x, replicaCollider.size.y + 40f, replicaCollider.size.z);
		replicaCollider.isTrigger = true;
		SoftCeiling original = GetComponent<SoftCeiling>();
		SoftCeiling softCeiling = replica.AddComponent<SoftCeiling>();
		// The replica never replicates itself.
		softCeiling.ReplicateSelf = false;
		softCeiling.consecutivePenalty = original.consecutivePenalty;
		softCeiling.initialPenalty = original.initialPenalty;
	}

	private void FixedUpdate()
	{
		if (inside)
		{
			consecutive++;
		}
		else
		{
			consecutive = 0;
		}
		inside = false;
	}

	private void OnTriggerStay(Collider other)
	{
		if (LevelGenManager.TheLevelGenManager != null && (LevelGenManager.TheLevelGenManager.isGenerating || LevelGenManager.TheLevelGenManager.isUnloading))
		{
			return;
		}
		if (other.transform.root == StrafeMan_Controller.playerComponent.transform && !StrafeMan_Controller.playerComponent.Grounded)
		{
			inside = true;
			if (LevelGenManager.CurrentMod != LevelGenManager.RunMod.Copter)
			{
				// For example, after 10 steps inside: 0.002 + 0.001 × 10 = 0.012 per call.
				StrafeMan_Controller.playerComponent.FallSpeed -= initialPenalty + consecutivePenalty * (float)consecutive;
			}
			else
			{
				StrafeMan_Controller.playerComponent.ExternalForces -= (initialPenalty + consecutivePenalty * (float)consecutive) * base.transform.up;
			}
		}
	}
}
