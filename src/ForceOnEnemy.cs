/*
 * Bundles a force to apply to an enemy: the transform, a time, a local point, a force vector, the
 * collider and a ForceMode.
 */
using UnityEngine;

public struct ForceOnEnemy
{
    public Transform transform;
    public float time;
    public Vector3 localPos;
    public Vector3 forceDir;
    public Collider Collider;
    public ForceMode ForceMode;
    public ForceOnEnemy(Transform Transform, float Time, Vector3 LocalPos, Vector3 ForceDir, Collider collider)
    {
        transform = Transform;
        time = Time;
        localPos = LocalPos;
        forceDir = ForceDir;
        Collider = collider;
        // The five-argument constructor defaults the mode to ForceMode.Force.
        ForceMode = ForceMode.Force;
    }
    public ForceOnEnemy(Transform Transform, float Time, Vector3 LocalPos, Vector3 ForceDir, Collider collider, ForceMode forceMode)
    {
        transform = Transform;
        time = Time;
        localPos = LocalPos;
        forceDir = ForceDir;
        Collider = collider;
        ForceMode = forceMode;
    }
}
