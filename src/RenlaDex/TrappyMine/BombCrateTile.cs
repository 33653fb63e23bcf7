/*
 * A falling crate that, when killed, adds one bomb to the active thrower, if there is one, and
 * then runs the usual falling-tile kill.
 */
using UnityEngine;

namespace RenlaDex.TrappyMine
{
	public class BombCrateTile : FallingTile 
	{
		protected override void OnKill (DamageType damageType)
		{
			if (ThrowBomb.Instance != null) {
				ThrowBomb.Instance.AddBomb ();
			}
			base.OnKill (damageType);
		}
	}
}
