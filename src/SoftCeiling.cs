using UnityEngine;
/// <summary>
/// Slows airborne players who stay inside the trigger, and the push grows the longer they remain.
/// </summary>
public class SoftCeiling : MonoBehaviour
{
	public bool ReplicateSelf;

	protected bool inside;

	protected int consecutive;

	public float initialPenalty = 0.002f;

	public float consecutivePenalty = 0.001f;

	/// <summary>
	/// With ReplicateSelf set, adds a sibling trigger 40 units taller and centred 20 units higher,
	/// so it spans 40 units above the original; the copy never replicates again.
	/// </summary>
	private void OnEnable()
	{
		if (!ReplicateSelf)
		{
			return;
		}
		GameObject gameObject = new GameObject();
		gameObject.transform.position = base.gameObject.transform.position;
		gameObject.transform.parent = base.gameObject.transform.parent;
		BoxCollider boxCollider = gameObject.AddComponent<BoxCollider>();
		BoxCollider boxCollider2 = base.gameObject.GetComponent<BoxCollider>();
		boxCollider.center = boxCollider2.center;
		boxCollider.center += Vector3.up * 20f;
		boxCollider.size = boxCollider2.size;
		boxCollider.size = new Vector3(boxCollider.size.x, boxCollider.size.y + 40f, boxCollider.size.z);
		boxCollider.isTrigger = true;
		SoftCeiling component = GetComponent<SoftCeiling>();
		SoftCeiling softCeiling = gameObject.AddComponent<SoftCeiling>();
		softCeiling.ReplicateSelf = false;
		softCeiling.consecutivePenalty = component.consecutivePenalty;
		softCeiling.initialPenalty = component.initialPenalty;
	}

	/// <summary>
	/// inside is reset every physics step and set again by OnTriggerStay, so consecutive counts
	/// unbroken steps spent inside.
	/// </summary>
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
				// With the default values, the first step takes 0.002 off FallSpeed, and the tenth
				// step takes 0.002 + 0.001*9 = 0.011.
				StrafeMan_Controller.playerComponent.FallSpeed -= initialPenalty + consecutivePenalty * (float)consecutive;
			}
			else
			{
				StrafeMan_Controller.playerComponent.ExternalForces -= (initialPenalty + consecutivePenalty * (float)consecutive) * base.transform.up;
			}
		}
	}
}
