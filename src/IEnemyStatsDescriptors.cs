/// <summary>
/// Supplies an enemy name and sets of melee and ranged death strings for stats.
/// </summary>
public interface IEnemyStatsDescriptors
{
	string StatsEnemyName { get; }

	string[] StatsMeleeDeaths { get; }

	string[] StatsRangedDeaths { get; }
}
