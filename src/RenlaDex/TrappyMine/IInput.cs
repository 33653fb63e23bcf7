using UnityEngine;

namespace RenlaDex.TrappyMine
{
	/// <summary>
	/// The player's controls as Motor, Pickaxe and ThrowBomb read them each frame.
	/// </summary>
	public interface IInput
	{
		bool Jump { get; }

		bool Dig { get; }

		bool Bomb { get; }

		float Horizontal { get; }

		Vector3 DigDirection { get; }
	}
}
