/// <summary>
/// The kind of surface a spawn spot faces (Spawner1.ConvertToSpawnType); All and Default are what some
/// spawnables accept besides.
/// </summary>
public enum SpawnType
{
	Wall,
	Ceil,
	Ground,
	Air,
	Error,
	All,
	Default
}
