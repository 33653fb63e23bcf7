/// <summary>
/// Layer numbers as an enum (cast to int).
/// </summary>
public enum Layers
{
	World = LayerNumber.World,
	Enemy = LayerNumber.Enemies,
	Player = LayerNumber.Player,
}
