/*
 * A checkpoint that switches between its active and inactive visuals and calls
 * CheckpointHitCallback when the player enters its trigger.
 */
using UnityEngine;

public class MoveZoneCheckpoint : MonoBehaviour
{
	public delegate void CheckpointHit();

	[SerializeField]
	GameObject Active;
	[SerializeField]
	GameObject Inactive;

	public CheckpointHit CheckpointHitCallback;

	public BoxCollider boxCollider
	{
		// Looks up the BoxCollider on first use and caches it.
		get
		{
			if(_boxCollider == null)
					_boxCollider = GetComponent<BoxCollider>();
			return _boxCollider;
		}
	}
	BoxCollider _boxCollider;

	public void SetActiveCheckpoint(bool active)
	{
		Active.SetActive(active);
		Inactive.SetActive(!active);
	}

	void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.layer != LayerNumber.Player)
			return;

		if(CheckpointHitCallback != null)
			CheckpointHitCallback();
	}
}
