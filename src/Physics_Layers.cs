/// <summary>
/// Layer numbers of the player's parts (triggers test layer 30 for the player).
/// </summary>
public static class Physics_Layers
{
	public const int Player = LayerNumber.Player;
}
