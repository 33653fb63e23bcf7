using UnityEngine;

/// <summary>
/// Used for Brick's arms to pop up from whatever surface he's on using pre-determined
/// force and direction.
/// </summary>
public class ExplodeCamoflauge : MonoBehaviour
{
	public Rigidbody[] StageOne;
	public Rigidbody[] StageTwo;
	public float ExplosiveForce = 10f;
	public float UpwardsModifier = 3f;
	
	
	public void ExplodeStageOne()
	{
		ExplodeRigidbodies(StageOne);
	}
	
	public void ExplodeStageTwo()
	{
		ExplodeRigidbodies(StageTwo);
	}
	
	protected void ExplodeRigidbodies(Rigidbody[] bodies)
	{
		Vector3 center = transform.position;
		
		for (int i = 0; i < bodies.Length; i++)
		{
			Rigidbody rb = bodies[i];
			rb.isKinematic = false;
			
			// Every body is released from kinematic first, then pushed away from this object's
			// position within a radius of 5.
			rb.AddExplosionForce(ExplosiveForce, center, 5f, UpwardsModifier, ForceMode.Impulse);
		}
	}
}
