// Stand-in for Vectrosity (line drawing asset): the game imports the namespace only; nothing is drawn.
namespace Vectrosity
{
	public class VectorLine
	{
	}
}
