/*
 * Gives implementers an owner GameObject that can be both read and reassigned.
 */
using UnityEngine;

public interface IBulletOwner
{
	GameObject owner { get; set; }
}
