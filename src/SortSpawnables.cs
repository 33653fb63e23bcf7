/*
 * When update is ticked, reorders the sibling LevelEnemySpawning's ToSpawnInLevel: tasks whose
 * Spawnable has a SectrSpawner first, then the others, then the first task named UpgradeMachine
 * last. Where keeps each group in its original order.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[ExecuteInEditMode]
public class SortSpawnables : MonoBehaviour
{
    public bool update;

    void Update()
    {
        if (update)
        {
            // Reset first, so the sort runs once per tick, because ExecuteInEditMode keeps calling
            // Update in the editor.
            update = false;
            Sort();
        }
    }

    /// <summary>
    /// Sort the level's spawnables so that the UpgradeMachine spawns last and the Sectrs first.
    /// </summary>
    void Sort()
    {
        LevelEnemySpawning spawner = GetComponent<LevelEnemySpawning>();
        List<SpawnTask> tasks = new List<SpawnTask>(spawner.ToSpawnInLevel);

        List<SpawnTask> sectrs = tasks.Where(n => n.Spawnable.GetComponent<SectrSpawner>() != null).ToList();
        List<SpawnTask> nonSectrs = tasks.Where(n => n.Spawnable.GetComponent<SectrSpawner>() == null && !n.Spawnable.name.Contains("UpgradeMachine")).ToList();
        // Only the first UpgradeMachine match is kept, so any further ones drop out of the list.
        SpawnTask upgradeMachine = tasks.Where(n => n.Spawnable.name.Contains("UpgradeMachine")).FirstOrDefault();

        tasks.Clear();
        tasks.AddRange(sectrs);
        tasks.AddRange(nonSectrs);
        if (upgradeMachine != null) tasks.Add(upgradeMachine);

        spawner.ToSpawnInLevel = tasks;
    }
}
