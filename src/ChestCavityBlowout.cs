using UnityEngine;

/// <summary>
/// Keeps a set of chest and gut pieces kinematic until DoBlowout is set, then
/// releases them all with a forward impulse.
/// </summary>
public class ChestCavityBlowout : MonoBehaviour
{
	public Transform ChestRoot;
	public Transform GutsRoot;
	public Transform Root;

	public float ForceMultiplier = 10f;
	public bool DoBlowout = false;

	protected Rigidbody[] chestPieces;
	protected Rigidbody[] gutPieces;
	
	void Start ()
	{
		// Pieces are collected once in Start, so pieces added later are never blown out.
		chestPieces = ChestRoot.GetComponentsInChildren<Rigidbody>();
		gutPieces = GutsRoot.GetComponentsInChildren<Rigidbody>();
		
		foreach (Rigidbody rb in chestPieces)
		{
			rb.isKinematic = true;
		}
		
		foreach (Rigidbody rb in gutPieces)
		{
			rb.isKinematic = true;
		}
	}
	
	void FixedUpdate ()
	{
		if (DoBlowout)
		{
			Vector3 forward = transform.forward;
			
			foreach (Rigidbody rb in chestPieces)
			{
				rb.isKinematic = false;
				rb.AddForce(forward * ForceMultiplier, ForceMode.Impulse);
			}
			
			foreach (Rigidbody rb in gutPieces)
			{
				rb.isKinematic = false;
				rb.AddForce(forward * ForceMultiplier, ForceMode.Impulse);
			}
			
			// Cleared at once, so setting DoBlowout gives exactly one impulse.
			DoBlowout = false;
		}
	}
}
