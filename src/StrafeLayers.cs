namespace Strafe
{
	/// <summary>
	/// Layer numbers as an enum (cast to int).
	/// </summary>
	public enum Layers
	{
		World = LayerNumber.World,
		DebrisBouncer = LayerNumber.DebrisBouncer,
		Enemies = LayerNumber.Enemies,
		IgnorePlayerWeapons = LayerNumber.IgnorePlayerWeapons,
		Items = LayerNumber.Items,
		Gibs = LayerNumber.Gibs,
		Player = LayerNumber.Player,
	}
}
