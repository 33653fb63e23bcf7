using System.Collections;
using UnityEngine;

namespace RenlaDex.TrappyMine
{
	/// <summary>
	/// A screen of the mini game (intro, menu, game, game over): TrappyMine points its camera at the
	/// shared low-resolution texture and runs Play until the screen is done.
	/// </summary>
	public interface ITrappyMineScene
	{
		Camera RenderCamera { get; }

		IEnumerator Play();
	}
}
