/*
 * Exposes an object's pixel colliders, its primary collider, and a per-rigidbody check for whether
 * collision applies.
 */
using System.Collections.Generic;

public interface ICollidableObject
{
	bool CanCollideWith(SpeculativeRigidbody rigidbody);

	List<PixelCollider> GetPixelColliders();

	PixelCollider PrimaryPixelCollider { get; } 
}
