/*
 * Tracks what share of the level's enemies are dead. Start builds a static list of enemies and
 * spawners, Update recomputes the percentage each frame, and other classes read the static
 * deadPercent to gate the exit.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpeedRunController : MonoBehaviour
{
    public static int deadPercent = 0;
    /// <summary>
    /// Static and shared. indexEnemies replaces it when a controller starts.
    /// </summary>
    static List<GameObject> enemies = new List<GameObject>();

	// Use this for initialization
	void Start ()
    {
        indexEnemies();
    }
	
	// Update is called once per frame
	void Update ()
    {
        deadPercent = GetPercentDead();
    }

    void indexEnemies()
    {
        enemies = new List<GameObject>();
        Enemy_Controller[] enemycs = FindObjectsOfType<Enemy_Controller>();
        for (int i = 0; i < enemycs.Length; i++)
        {
            // Objects that also carry Enemy_Exploder are left out of the count.
            if (enemycs[i].gameObject.GetComponent<Enemy_Exploder>() == null)
            {
                enemies.Add(enemycs[i].gameObject);
            }
        }

        Hive[] hivecs = FindObjectsOfType<Hive>();
        for (int j = 0; j < hivecs.Length; j++)
        {
            // Spawners count as one entry each, but only if they can have spawns out.
            if (hivecs[j].maxSpawnedAtOnce > 0)
            {
                enemies.Add(hivecs[j].gameObject);
            }
        }
        Debug.Log("This is how many enemies we have " + enemies.Count);
    }

    public static int GetPercentDead()
    {
        int deadCount = 0;
        // An entry counts as dead if it is destroyed (Unity's overloaded null comparison), has no
        // HealthHandler, or has health at or below zero.
        foreach(GameObject s in enemies)
        {
            if(s==null)
            {
                deadCount++;
            }
            if (s != null)
            {
                HealthHandler H = s.GetComponent<HealthHandler>();
                if (H != null)
                {
                    if (H.health <= 0)
                    {
                        deadCount++;
                    }
                }
                else
                {
                    deadCount++;
                }
            }
        }
        // An empty list has no enemies left alive, so it counts as all dead.
        float ratio = enemies.Count == 0 ? 1f : (float)deadCount / (float)enemies.Count;
        // Truncates the percentage. For example, 7 of 9 dead is 77.7%, which becomes 77, so
        // reaching 90 needs at least 9 of every 10 entries dead.
        int deadpercent = (int)(ratio * 100f);
        return deadpercent;
    }
}
