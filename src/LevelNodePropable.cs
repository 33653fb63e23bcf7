/// <summary>
/// A room built from a prefab onto a doorway (merchant and end rooms of the Complex and Icarus
/// generators) rather than loaded from its own scene.
/// </summary>
public class LevelNodePropable : LevelNode1
{
}
