/*
 * Collects loot that enters this trigger: it bumps the matching counter on the game controller,
 * plays the pickup sound, adds the loot's value to the score, returns the loot object to the pool
 * and emits one score particle.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RenlaDex.TrappyMine
{
	public class LootCollection : MonoBehaviour
	{
		[SerializeField]
		private ParticleSystem sparkles;
		[SerializeField]
		private ParticleSystem points10;
		[SerializeField]
		private ParticleSystem points50;
		[SerializeField]
		private ParticleSystem points100;

		/// <summary>
		/// Maps a loot value to the particle system that shows it; only 10, 50 and 100 have
		/// entries, so any other loot.Value throws KeyNotFoundException at the Emit lookup.
		/// </summary>
		private Dictionary<int, ParticleSystem> particleSystems;

		private void Awake()
		{
			particleSystems = new Dictionary<int, ParticleSystem>();
			particleSystems.Add(10, points10);
			particleSystems.Add(50, points50);
			particleSystems.Add(100, points100);
		}
	
		private void OnTriggerEnter2D(Collider2D collider)
		{
			Loot loot = collider.GetComponent<Loot>();
			if(loot != null)
			{
				if(loot.lootType == LootType.Diamond)
					GameController.Instance.DiamondCount++;
				else if(loot.lootType == LootType.Coal)
					GameController.Instance.CoalCount++;
				else if(loot.lootType == LootType.Coin)
					GameController.Instance.CoinCount++;
			
				TMAudioController.Play(loot.pickupSound, transform.parent.localPosition.x);
				GameController.AddScore(loot.Value);
				ObjectPoolController.Destroy(collider.gameObject);
				particleSystems[loot.Value].Emit(1);
			}
		}
	}
}
