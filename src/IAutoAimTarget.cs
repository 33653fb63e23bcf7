/*
 * Declares what an aim target reports: whether it is valid, its center point and its 2D velocity.
 */
using UnityEngine;

public interface IAutoAimTarget
{
	bool IsValid { get; }

	Vector2 AimCenter { get; }

	Vector2 Velocity { get; }
}
