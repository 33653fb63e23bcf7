/*
 * Replaces the spawnable of randomly chosen spawn tasks with distinct prefabs drawn from a
 * shuffled copy of Enemies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EnemieSet : MonoBehaviour
{
	public GameObject[] Enemies;

	public void RandomizeEnemies(List<SpawnTask> SpawnTask)
	{
		// Eligible tasks have a spawnable with a SectrSpawner whose ToSpawn lacks a
		// Glutton2_Controller; all others keep their enemy.
		List<int> eligibleSlots = new List<int>();
		for (int i = 0; i < SpawnTask.Count; i++)
		{
			var spawnTask = SpawnTask[i];
			if (spawnTask != null && !(spawnTask.Spawnable == null))
			{
				SectrSpawner sectrSpawner = spawnTask.Spawnable.GetComponent<SectrSpawner>();
				if (sectrSpawner != null && sectrSpawner.ToSpawn.GetComponent<Glutton2_Controller>() == null)
				{
					eligibleSlots.Add(i);
				}
			}
		}
		List<GameObject> replacements = this.RetrieveRandomizedEnemies(eligibleSlots.Count);
		// Slots are shuffled because replacements may be fewer than slots: with 5 slots and 3
		// enemies, only 3 random slots change.
		vp_Utility.RandomizeList<int>(eligibleSlots);
		for (int j = 0; j < replacements.Count; j++)
		{
			SpawnTask[eligibleSlots[j]].Spawnable = replacements[j];
		}
	}

	protected List<GameObject> RetrieveRandomizedEnemies(int NumberToFind)
	{
		List<GameObject> list = new List<GameObject>(this.Enemies);
		vp_Utility.RandomizeList<GameObject>(list);
		// Clamped so GetRange never asks for more prefabs than exist.
		NumberToFind = Mathf.Clamp(NumberToFind, 0, list.Count);
		return list.GetRange(0, NumberToFind);
	}
}
