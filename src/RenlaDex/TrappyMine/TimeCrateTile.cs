/*
 * A falling crate that adds timeValue to the game's time when killed, then runs the usual
 * falling-tile kill.
 */
using UnityEngine;

namespace RenlaDex.TrappyMine
{
	public class TimeCrateTile : FallingTile
	{
		public float timeValue  = 5f;

		protected override void OnKill(DamageType damageType)
		{
			GameController.Instance.AddTime(timeValue);
			base.OnKill (damageType);
		}
	}
}
