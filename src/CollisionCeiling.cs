using UnityEngine;

/// <summary>
/// Marks the object that holds a moving piece's ceiling colliders, switched off while blood maps are built.
/// </summary>
public class CollisionCeiling : MonoBehaviour
{
}
