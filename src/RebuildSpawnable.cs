using SharpNeat.Utility;
using UnityEngine;

/// <summary>
/// One spawned instance as recorded for a rebuild of the same level: where it stood, the random
/// state it was set up with, the room scene it was in and its spawn spot.
/// </summary>
public class RebuildSpawnable
{
    public Vector3 Position;
    public Quaternion Rotation;
    public FastRandom RandomState;
    public int SceneIndex;
    public ValidSpawn VS;
}
