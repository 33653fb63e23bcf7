/*
 * How a run of the mini game ended, Win among them.
 */
namespace RenlaDex.TrappyMine
{
	public enum GameOverType
	{
		Exploded,
		Squished,
		TimeUp,
		OutOfBounds,
		Win
	}
}
