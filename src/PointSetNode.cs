using UnityEngine;

/// <summary>
/// One node of a room's baked point graph: its position in the room's space, the indices of the
/// nodes it links to and the cost of each link (distance in thousandths).
/// </summary>
public struct PointSetNode
{
    public Vector3 Position;
    public int[] Connections;
    public uint[] ConnectionCosts;
}
