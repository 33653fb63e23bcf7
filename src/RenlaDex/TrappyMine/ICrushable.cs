namespace RenlaDex.TrappyMine
{
	/// <summary>
	/// Something a falling tile flattens when it lands on it.
	/// </summary>
	public interface ICrushable
	{
		void Crush();
	}
}
