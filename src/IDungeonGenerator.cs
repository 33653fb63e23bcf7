/*
 * Declares a single method that builds and returns a DungeonData layout.
 */
using Dungeonator;

public interface IDungeonGenerator
{
	DungeonData GenerateDungeonLayout();
}
