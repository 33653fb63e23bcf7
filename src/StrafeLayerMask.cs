/// <summary>
/// Layer numbers by role, for Strafe_Utils.OnlyTheseLayers / AllLayersExcept.
/// </summary>
public static class StrafeLayerMask
{
	public const int Hostile = LayerNumber.Enemies;
	public const int HostileFlying = LayerNumber.EnemiesFlying;
	// Level geometry: the world and the locked doors taken out of it.
	public static readonly int[] FullEnvironment = { LayerNumber.World, LayerNumber.LockedDoors };
}
