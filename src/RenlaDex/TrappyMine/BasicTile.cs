/*
 * When killed, it drops its loot, frees its map cell and returns itself to the pool.
 */
using UnityEngine;

namespace RenlaDex.TrappyMine
{
	public class BasicTile : Tile
	{
		protected override void OnKill(DamageType damageType)
		{
			SpawnLoot();
			map.HandleDisabledTile (x,  y);
			ObjectPoolController.Destroy (gameObject);
		}
	}
}
