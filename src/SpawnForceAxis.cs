/// <summary>
/// The local axis along which gibs are thrown.
/// </summary>
public enum SpawnForceAxis
{
	X,
	Y,
	Z
}
