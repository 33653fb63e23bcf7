/*
 * Spawns enemies at one cheese point of the rats map. It registers with the controller once the
 * controller exists and spawns one enemy at once. After that it spawns another each SpawnCooldown
 * while below a cap that grows as other spawners stop. After StopSpawning it waits until its own
 * enemies are dead or destroyed, then decrements SpawnsWithEnemiesAlive and removes its component.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Audio;

public class RatsMapSpawner : MonoBehaviour {
    public Transform SpawnPoint;
    private float SpawnTimer;
    private int TotalSpawned;
    [HideInInspector]
    private List<Enemy_Controller> SpawnedEnemies = new List<Enemy_Controller>();
    private bool m_initialized = false; private bool Spawn = true;

    void Update()
    {
        if (!m_initialized && RatsMapController.TheController != null)
        {  
            m_initialized = true;
            RatsMapController.TheController.SpawnPositions.Add(this);
            SpawnEnemy(); 
        }

        if (RatsMapController.TheController == null) return;

        for (int i = 0; i < SpawnedEnemies.Count; i++)
        {
            if (SpawnedEnemies[i] == null || SpawnedEnemies[i].isDead)
            {
                SpawnedEnemies.RemoveAt(i);
                i = 0;
            }
        }

        if (!Spawn)
        {
            if (SpawnedEnemies.Count <= 0){
                RatsMapController.TheController.SpawnsWithEnemiesAlive--; Destroy(this); }
            return;
        }
        
        // Each spawner makes at most MaxTotalSpawnsPerCheese enemies, counting the first one.
        if (TotalSpawned >= RatsMapController.TheController.MaxTotalSpawnsPerCheese) { return; }
        
        SpawnTimer += Time.deltaTime;

        // The cap rises as spawners leave the list, counting from five. With the defaults 4 and 1
        // and three spawners left, Max = 4 + 1 * (5 - 3) = 6.
        int Max = RatsMapController.TheController.MaxEnemiesPerCheese + (RatsMapController.TheController.MaxAddedPerCheeseGone * (5 - RatsMapController.TheController.SpawnPositions.Count));

        if (SpawnTimer >= RatsMapController.TheController.SpawnCooldown)
        {
            if (SpawnedEnemies.Count < Max) { SpawnEnemy(); }
            // The timer resets even when the cap blocks a spawn, so the next try waits a full
            // cooldown.
            SpawnTimer = 0;
        }
    }

    public void SpawnEnemy()
    {
        TotalSpawned++;
        GameObject V = Instantiate(RatsMapController.TheController.Enemies.RandomObject(Random.value), SpawnPoint.position, SpawnPoint.rotation) as GameObject;
        SpawnedEnemies.Add(V.GetComponentInChildren<Enemy_Controller>());
    }

    public void StopSpawning() { RatsMapController.TheController.CrossOutCheese(); RatsMapController.TheController.SpawnPositions.Remove(this); Spawn = false; }
}
