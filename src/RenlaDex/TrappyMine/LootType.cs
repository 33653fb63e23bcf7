/*
 * The three kinds of loot in the mini game.
 */
namespace RenlaDex.TrappyMine
{
	public enum LootType
	{
		Diamond,
		Coal,
		Coin
	}
}
