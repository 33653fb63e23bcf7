/*
 * A falling tile whose kill adds a combo and plays the combo sound at its x position, then runs
 * the usual falling-tile kill.
 */
using UnityEngine;

namespace RenlaDex.TrappyMine
{
	public class ComboTile : FallingTile
	{
		protected override void OnKill(DamageType damageType)
		{
			GameController.Instance.AddCombo();
			TMAudioController.Play ("combo", transform.localPosition.x);
			base.OnKill (damageType);
		}
	}
}
