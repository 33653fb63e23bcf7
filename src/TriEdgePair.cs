/// <summary>
/// A nav-mesh edge where a room's doorway joins: the triangle and which of its edges.
/// </summary>
[System.Serializable]
public struct TriEdgePair
{
}
