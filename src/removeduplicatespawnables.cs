/*
 * Edit-mode toggle that removes duplicate Spawner1 objects in each LevelNode1, grouping them by
 * ObjectToSpawn.
 */
using UnityEngine;
using System.Linq;

[ExecuteInEditMode]
public class removeduplicatespawnables : MonoBehaviour {

    public bool perform;

    void Update () {
        if (perform)
        {
            perform = false;

            // Get all the nodes
            LevelNode1[] allnodes = FindObjectsOfType<LevelNode1>();

            // For each node, look at the children spawners, go through list, if already exists delete the gameobject
            for (int i = 0; i < allnodes.Length; i++)
            {
                Spawner1[] spawners = allnodes[i].GetComponentsInChildren<Spawner1>();

                Spawner1[] distinctspawners = spawners.GroupBy(s=>s.ObjectToSpawn).Select(g=>g.First<Spawner1>()).ToArray();

                foreach (Spawner1 distinctspawn in distinctspawners)
                {
                    // Within a group, the first spawner with a non-empty spawnsBySector is kept.
                    // Every later one is destroyed, as is every empty one found before it. For [A
                    // empty, B with 2 sectors, C with 1 sector], A and C are destroyed and B is
                    // kept.
                    Spawner1[] spawnertype = spawners.Where(s => s.ObjectToSpawn == distinctspawn.ObjectToSpawn).ToArray();
                    bool first = false;
                    for (int j = 0; j < spawnertype.Length; j++)
                    {
                        if (first == true || spawnertype[j].spawnsBySector.Count == 0)
                        {
                            Debug.Log("destroying " + spawnertype[j].gameObject);
                            // DestroyImmediate is used because this runs in edit mode, where
                            // Destroy cannot be used.
                            DestroyImmediate(spawnertype[j].gameObject);
                        }
                        else
                        {
                            first = true;
                        }
                    }

                }
            }
        }

    }
}
