/// <summary>
/// The project's physics layers by number, as its literals and comments use them. 19 (items) and 18
/// (ignored by player weapons) are read from the code's comments; no layer name in the code says so.
/// </summary>
public static class LayerNumber
{
	public const int World = 0;
	public const int Bullets = 8;
	public const int MapUI = 9;
	public const int LockedDoors = 10;
	public const int Interactable = 12;
	public const int DebrisBouncer = 13;
	public const int Enemies = 14;
	public const int EnemiesFlying = 15;
	public const int IgnorePlayerWeapons = 18;
	public const int Items = 19;
	public const int Gibs = 23;
	public const int Static = 29;
	public const int Player = 30;
}
