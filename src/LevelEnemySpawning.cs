/*
 * Places the objects of each SpawnTask in the placed rooms, then shares scrap and credits among
 * the enemies. Internal_SpawnEnemies maps scene build indices to rooms and runs PickSpawns for one
 * task per frame, recording the spots in SpawnableToRebuildSet. It then instantiates one object
 * per recorded spot, rebuilds Enemy_Controller.EnemiesInLevel, and hands out scrap and credits by
 * weighted random picks from LevelGenManager.enemyDict. Internal_ReSpawnEnemies replays those
 * recorded spots and the room map without picking again, so it must follow a run of
 * Internal_SpawnEnemies. Both rebuild LevelGenManager.Random from each spot's stored state before
 * placing it, and the scrap and credit rolls continue from that generator.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using SharpNeat.Utility;

using Pathfinding;

using Random = UnityEngine.Random;

/// <summary>
/// ExecuteInEditMode makes Unity run Start in the editor as well, which resets
/// SpawnableObjectTpSectrSpawner there too.
/// </summary>
[ExecuteInEditMode]
public class LevelEnemySpawning : MonoBehaviour
{
    /// <summary>
    /// Tasks run in list order both when spots are picked and when objects are instantiated; two
    /// tasks with the same Spawnable share one entry in SpawnableToRebuildSet.
    /// </summary>
    [Tooltip("Spawns objects top to bottom in these ranges")]
    public List<SpawnTask> ToSpawnInLevel = new List<SpawnTask>();

    /// <summary>
    /// Bounds for the random draws at the end of spawning: the scrap total, the credit total
    /// (floored to a multiple of 5) and the number of distinct enemies that credits may go to.
    /// </summary>
    public int scrapMin, scrapMax, creditsMin, creditsMax, creditDropsMin, creditDropsMax;

    public Dictionary<GameObject, SectrSpawner> SpawnableObjectTpSectrSpawner = new Dictionary<GameObject, SectrSpawner>();

    /// <summary>
    /// Recorded spots per spawnable prefab, filled by PickSpawns; Internal_ReSpawnEnemies replays
    /// these, so it depends on an earlier Internal_SpawnEnemies.
    /// </summary>
    protected Dictionary<GameObject, List<RebuildSpawnable>> SpawnableToRebuildSet;
    /// <summary>
    /// Snapshot of the dictionary's values taken once picking is done; its order follows the
    /// dictionary, not ToSpawnInLevel.
    /// </summary>
    protected List<List<RebuildSpawnable>> ToRebuild;

    protected List<Tuple<string, Vector3>> DebugPositions;
    public bool SuperDebugLog = false;

    public delegate void _PlacedEvent();
    /// <summary>
    /// Static, so every instance shares the same subscribers; raised through SendPlacedMessage.
    /// </summary>
    public static _PlacedEvent PlacedEvent;


    public int speedzonerun = -1;

    public void Start()
    {
        SpawnableObjectTpSectrSpawner = new Dictionary<GameObject, SectrSpawner>();
    }

    /// <summary>
    /// Coroutine in three phases: pick spots per task, instantiate every recorded spot, then share
    /// scrap and credits among the enemies found in the scene.
    /// </summary>
    public IEnumerator Internal_SpawnEnemies()
    {
        Debug.Log("Spawn it Fucker!");

        EnemieSet EnemySet = null;

        // Clamps each task's Min and Max before any count is rolled from them.
        VerifySpawnRangeIntegrity();
        // A fresh record each run, so spots from an earlier level are dropped and a later rebuild
        // replays only this run's picks.
        SpawnableToRebuildSet = new Dictionary<GameObject, List<RebuildSpawnable>>();
        // (Icarus Four's list holds its merchant room, null where it placed none.)
        List<LevelNode1> placedRooms = LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.CurrentlyPlacedNodes.Where(r => r != null).ToList();
        // The spawning below and a rebuild find each spot's spawner through the room of its scene (the end room too, where
        // a generator hangs it off the main path).
        ReGeneratorController regen = LevelGenManager.TheLevelGenManager.RegenController;
        // Keyed by scene build index; a later room of the same scene overwrites an earlier one,
        // and the end room is written last.
        regen.BuildIndexToNode = new Dictionary<int, LevelNode1>();
        foreach (LevelNode1 room in placedRooms.Concat(new[] { LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.EndNode }).Where(r => r != null))
            regen.BuildIndexToNode[room.gameObject.scene.buildIndex] = room;

        // Picks each task's spots, one task per yield; the step length is 25 on quick restart and 3 otherwise.
        for (int SpawnableIndex = 0; SpawnableIndex < ToSpawnInLevel.Count; SpawnableIndex++)
        {
            if (ToSpawnInLevel[SpawnableIndex].Spawnable != null)
                PickSpawns(ToSpawnInLevel[SpawnableIndex], placedRooms);
            if (LevelGenManager.QuickRestart)
            {
                LevelGenManager.GenerationStepLength = 25;
            }
            else
            {
                LevelGenManager.GenerationStepLength = 3;
            }

            yield return null;
        }

        ToRebuild = SpawnableToRebuildSet.Values.ToList();

        for (int index = 0; index < ToSpawnInLevel.Count; index++)
        {
            // A task whose spawnable got no spots (PickSpawns returned before recording) has no
            // entry and is skipped.
            if (ToSpawnInLevel[index].Spawnable == null || !SpawnableToRebuildSet.ContainsKey(ToSpawnInLevel[index].Spawnable))
                continue;

            List<RebuildSpawnable> arrayAtIndex = SpawnableToRebuildSet[ToSpawnInLevel[index].Spawnable];

            SpawnTask spawn = ToSpawnInLevel[index];

            if (spawn.Spawnable == null)
                continue;

            var sectrSpawner = spawn.Spawnable.GetComponent<SectrSpawner>();
            var SpawnScript = spawn.Spawnable.GetComponent(typeof(ISpawnable)) as ISpawnable;

            /*If its a SectrSpawner we instantiate the SectrSpawner itself not it's child*/
            if (sectrSpawner != null && sectrSpawner.EnableInsteadOfInstantiate)
            {
                SpawnScript = sectrSpawner.ToSpawn.GetComponent(typeof(ISpawnable)) as ISpawnable;
            }


            // One object per recorded spot, in the order PickSpawns added them.
            for (int instance = 0; instance < arrayAtIndex.Count; instance++)
            {
                // The object comes from SpawnScript.SpawnableType, not the task's prefab; with
                // EnableInsteadOfInstantiate the spawner prefab is cloned as well and set to
                // control the new object.
                GameObject ToSpawn = Instantiate(SpawnScript.SpawnableType);
                SectrSpawner NewSpawner = null;
                if (sectrSpawner != null && sectrSpawner.EnableInsteadOfInstantiate)
                {
                    GameObject instantiated = Instantiate(sectrSpawner.gameObject);
                    NewSpawner = instantiated.GetComponent<SectrSpawner>();
                    NewSpawner.toControl = ToSpawn;
                }
                ToSpawn.transform.position = arrayAtIndex[instance].Position;
                ToSpawn.transform.rotation = arrayAtIndex[instance].Rotation;



                ISpawnable spawnable = ToSpawn.GetComponent<ISpawnable>();

                // Swaps the shared generator for one built from the spot's own RandomState, so
                // PlacedByGeneration draws from the state recorded for that spot; the scrap and
                // credit rolls below continue from the last spot's generator.
                LevelGenManager.Random = new FastRandom(arrayAtIndex[instance].RandomState);

                // Takes the first Spawner1 under the scene's room whose ObjectToSpawn matches the
                // spot's object type; it is null when none matches, which also skips the owner
                // check below.
                Spawner1 realInstance =
                LevelGenManager.TheLevelGenManager.RegenController.BuildIndexToNode[arrayAtIndex[instance].SceneIndex].GetComponentsInChildren<Spawner1>().Where(n => n.ObjectToSpawn == arrayAtIndex[instance].VS.ObjectType).FirstOrDefault();
                // A scene of several rooms (Icarus Two's) gives its node for them all: the spot keeps its own room's spawner.
                if (realInstance != null && realInstance.MyNode != arrayAtIndex[instance].VS.Owner) realInstance = arrayAtIndex[instance].VS.MySpawner;

                arrayAtIndex[instance].VS.MySpawner = realInstance;

                // Placement runs before the owner takes the object and before the controlling
                // spawner clone is parented under the owner's transform.
                spawnable.PlacedByGeneration(arrayAtIndex[instance].VS);
                arrayAtIndex[instance].VS.Owner.giveOwner(spawnable);
                if (NewSpawner != null)
                    NewSpawner.transform.parent = arrayAtIndex[instance].VS.Owner.transform;
            }
        }

        // Gathers every Enemy_Controller in the scene, not only those just spawned, into a new
        // EnemiesInLevel set.
        Enemy_Controller[] sortedEnemies = FindObjectsOfType<Enemy_Controller>();
        Enemy_Controller.EnemiesInLevel = new HashSet<Enemy_Controller>();

        for (int index = 0; index < sortedEnemies.Length; index++)
        {
            Enemy_Controller.EnemiesInLevel.Add(sortedEnemies[index]);
        }
        #region SCRAP DISTRIBUTION

        int s = 0;
        int cap = 0;
        List<int> weightArray = new List<int>();
        List<int> creditArray = new List<int>();

        List<List<Enemy_Controller>> lists = new List<List<Enemy_Controller>>();
        List<List<Enemy_Controller>> creditLists = new List<List<Enemy_Controller>>();

        // Each value of enemyDict becomes one group with its own list copies for scrap and
        // credits, so removing a full enemy leaves enemyDict unchanged. The group's weight and cap
        // use the first enemy's DropChance, CreditsDropChance and maxScrap for the whole group.
        foreach (var list in LevelGenManager.enemyDict.Values)
        {
            lists.Add(new List<Enemy_Controller>(list));
            creditLists.Add(new List<Enemy_Controller>(list));
            var chanceScrap = list[0].DropChance;
            var chanceCredits = list[0].CreditsDropChance;

            // Weight is count times percent chance, truncated after multiplying: 4 enemies at
            // 0.255 give (int)102.0 = 102.
            weightArray.Add((int)(list.Count * (chanceScrap * 100)));
            creditArray.Add((int)(list.Count * (chanceCredits * 100)));
            // Each scrap unit given takes 325 off the total, so the cap is the units a group can
            // hold times 325: 4 enemies with maxScrap 3 give 3900.
            cap += list.Count * list[0].maxScrap * 325;

        }

        int scrapToDistribute = LevelGenManager.Random.Next(scrapMin, scrapMax);
        // The division is integer, so the roll is floored to a multiple of 5 before RoundToInt: 47
        // gives 9, then 45.
        int creditsToDistribute = Mathf.RoundToInt(LevelGenManager.Random.Next(creditsMin, creditsMax) / 5) * 5;

        if (scrapToDistribute > cap)
        {
            Debug.Log("There are less enemies than could possibly hold this amount of scrap: " + scrapToDistribute);
            scrapToDistribute = cap;
        }

        int drops = LevelGenManager.Random.Next(creditDropsMin, creditDropsMax);
        // 25 is what one enemy's first three credit units subtract (5 + 10 + 10), so the total is
        // capped at that much per drop: 4 drops allow 100.
        if (creditsToDistribute > drops * 25)
        {
            Debug.Log(drops + " credit drops can not hold " + creditsToDistribute + "number of credits.");
            creditsToDistribute = drops * 25;
        }

        // Bounds each loop to 10000 passes, since picking an empty group or a full enemy makes no
        // progress.
        int limiter = 0;
        while (scrapToDistribute > 0)
        {
            limiter++;
            if (limiter > 10000)
            {
                Debug.LogError("Distributing scrap is taking waayyyyy too long");
                break;
            }

            // Picks a group by weight, then an enemy in it; the weights stay as first set, so an
            // emptied group can still be chosen and just costs a pass.
            var enemyList = SeededRandom.GetWeightedSeededRandom(lists.ToArray(), weightArray.ToArray(), LevelGenManager.Random.NextDouble());

            if (enemyList.Count <= 0)
            {
                continue;
            }

            var enemy = SeededRandom.GetSeededRandom(enemyList, LevelGenManager.Random.NextDouble());

            if (enemy == null)
                continue;

            // One unit per pass; the last unit can take the total below zero, which ends the loop:
            // 700 left becomes 375, then 50, then -275.
            if (enemy.scrapAmount + 1 <= enemy.maxScrap)
            {
                enemy.scrapAmount += 1;
                scrapToDistribute -= 325;
            }

            // A full enemy leaves its group's copy so it is not picked again.
            if (enemy.scrapAmount >= enemy.maxScrap)
            {
                enemyList.Remove(enemy);
            }
        }

        // Distinct enemies that have received a credit pick; its size is compared with drops to
        // limit how many enemies carry credits.
        List<Enemy_Controller> implenmetedenemies = new List<Enemy_Controller>();
        // Latches true once drops distinct enemies are chosen; from then on credits go only to
        // those enemies.
        var allFalseBound = false;

        limiter = 0;
        while (creditsToDistribute > 0)
        {
            limiter++;
            if (limiter > 10000)
            {
                Debug.LogError("Distributing Credits Taking wayyyyy too long");
                break;
            }

            List<Enemy_Controller> enemyList = null;
            Enemy_Controller enemy = null;

            if (allFalseBound || implenmetedenemies.Count >= drops)
            {
                allFalseBound = true;
                enemy = SeededRandom.GetSeededRandom(implenmetedenemies.ToArray(), LevelGenManager.Random.NextDouble());
                if (enemy == null)
                    continue;
            }
            else
            {
                enemyList = SeededRandom.GetWeightedSeededRandom(creditLists.ToArray(), creditArray.ToArray(), LevelGenManager.Random.NextDouble());

                if (enemyList.Count <= 0)
                {
                    // An empty credit group is removed together with its weight, keeping both
                    // lists aligned so it cannot be chosen again.
                    int emptyIndex = creditLists.IndexOf(enemyList);
                    creditLists.RemoveAt(emptyIndex);
                    creditArray.RemoveAt(emptyIndex);
                    continue;
                }

                enemy = SeededRandom.GetSeededRandom(enemyList, LevelGenManager.Random.NextDouble());
                if (enemy == null)
                    continue;

                // An enemy is added only the first time it is picked, so it counts toward drops
                // once.
                if (!implenmetedenemies.Contains(enemy))
                    implenmetedenemies.Add(enemy);
            }


            // Only the first three units subtract, 5, then 10, then 10; a fourth unit, where
            // maxCredits allows it, subtracts nothing.
            if (enemy.creditsAmount + 1 <= enemy.maxCredits)
            {
                enemy.creditsAmount += 1;


                if (enemy.creditsAmount == 1)
                {
                    creditsToDistribute -= 5;
                }
                else if (enemy.creditsAmount == 2)
                {
                    creditsToDistribute -= 10;
                }
                else if (enemy.creditsAmount == 3)
                {
                    creditsToDistribute -= 10;
                }
            }


            // A full enemy is dropped from the pool it came from: the chosen set in the second
            // phase, its group's copy in the first.
            if (allFalseBound && enemy.creditsAmount >= enemy.maxCredits)
            {
                implenmetedenemies.Remove(enemy);
            }
            else if (!allFalseBound && enemy.creditsAmount >= enemy.maxCredits)
            {
                creditLists[creditLists.IndexOf(enemyList)].Remove(enemy);
            }
        }
        Debug.Log("Finished distributing scrap AND credits");

        #endregion
    }

    /// <summary>
    /// Replays the spots recorded by the last Internal_SpawnEnemies without picking again, yielding
    /// before each task and each object so the work is spread over frames, then rolls scrap and
    /// credits the same way.
    /// </summary>
    public IEnumerator Internal_ReSpawnEnemies()
    {
        if (LevelGenManager.QuickRestart)
        {
            LevelGenManager.GenerationStepLength = 25;
        }
        else
        {
            LevelGenManager.GenerationStepLength = 3;
        }

        yield return null;

        List<List<RebuildSpawnable>> rebuildLists = SpawnableToRebuildSet.Values.ToList();

        for (int index = 0; index < ToSpawnInLevel.Count; index++)
        {
            yield return null;

            if (ToSpawnInLevel[index].Spawnable == null || !SpawnableToRebuildSet.ContainsKey(ToSpawnInLevel[index].Spawnable))
                continue;

            List<RebuildSpawnable> arrayAtIndex = SpawnableToRebuildSet[ToSpawnInLevel[index].Spawnable];

            SpawnTask spawn = ToSpawnInLevel[index];

            if (spawn.Spawnable == null)
                continue;

            SectrSpawner sectrSpawner = spawn.Spawnable.GetComponent<SectrSpawner>();
            ISpawnable spawnScript = spawn.Spawnable.GetComponent(typeof(ISpawnable)) as ISpawnable;

            if (sectrSpawner != null && sectrSpawner.EnableInsteadOfInstantiate)
            {
                spawnScript = sectrSpawner.ToSpawn.GetComponent(typeof(ISpawnable)) as ISpawnable;
            }

            for (int instance = 0; instance < arrayAtIndex.Count; instance++)
            {
                RebuildSpawnable rebuild = arrayAtIndex[instance];
                yield return null;

                GameObject toSpawn = Instantiate(spawnScript.SpawnableType);
                SectrSpawner newSpawner = null;

                if (sectrSpawner != null && sectrSpawner.EnableInsteadOfInstantiate)
                {
                    GameObject instantiated = Instantiate(sectrSpawner.gameObject);
                    newSpawner = instantiated.GetComponent<SectrSpawner>();
                    newSpawner.toControl = toSpawn;
                }

                toSpawn.transform.position = rebuild.Position;
                toSpawn.transform.rotation = rebuild.Rotation;

                ISpawnable spawnable = toSpawn.GetComponent<ISpawnable>();

                // As on first spawn, each object's placement draws from a generator rebuilt from
                // that spot's stored state.
                LevelGenManager.Random = new FastRandom(rebuild.RandomState);

                // Takes the first matching Spawner1 under the scene's room; null when none
                // matches.
                Spawner1 realInstance =
                    LevelGenManager.TheLevelGenManager.RegenController.BuildIndexToNode[rebuild.SceneIndex].GetComponentsInChildren<Spawner1>().Where(n => n.ObjectToSpawn == rebuild.VS.ObjectType).FirstOrDefault();

                rebuild.VS.MySpawner = realInstance;

                spawnable.PlacedByGeneration(rebuild.VS);
                rebuild.VS.Owner.giveOwner(spawnable);

                if (newSpawner != null)
                    newSpawner.transform.parent = rebuild.VS.Owner.transform;
            }
        }

        Enemy_Controller.EnemiesInLevel = new HashSet<Enemy_Controller>();
        Enemy_Controller[] sortedEnemies = FindObjectsOfType<Enemy_Controller>();

        for (int index = 0; index < sortedEnemies.Length; index++)
        {
            Enemy_Controller.EnemiesInLevel.Add(sortedEnemies[index]);
        }
        #region SCRAP DISTRIBUTION

        int cap = 0;
        List<int> weightArray = new List<int>();
        List<int> creditArray = new List<int>();

        List<List<Enemy_Controller>> lists = new List<List<Enemy_Controller>>();
        List<List<Enemy_Controller>> creditLists = new List<List<Enemy_Controller>>();

        foreach (var list in LevelGenManager.enemyDict.Values)
        {
            lists.Add(new List<Enemy_Controller>(list));
            creditLists.Add(new List<Enemy_Controller>(list));
            var chanceScrap = list[0].DropChance;
            var chanceCredits = list[0].CreditsDropChance;

            // Here the chance is truncated before multiplying by the count: 4 enemies at 0.255
            // give 4 * 25 = 100.
            weightArray.Add(list.Count * (int)(chanceScrap * 100));
            creditArray.Add(list.Count * (int)(chanceCredits * 100));
            cap += list.Count * list[0].maxScrap * 325;
        }

        int scrapToDistribute = LevelGenManager.Random.Next(scrapMin, scrapMax);
        int creditsToDistribute = Mathf.RoundToInt(LevelGenManager.Random.Next(creditsMin, creditsMax) / 5) * 5;

        if (scrapToDistribute > cap)
        {
            Debug.Log("There are less enemies than could possibly hold this amount of scrap: " + scrapToDistribute);
            scrapToDistribute = cap;
        }

        int drops = LevelGenManager.Random.Next(creditDropsMin, creditDropsMax);
        if (creditsToDistribute > drops * 25)
        {
            Debug.Log(drops + " credit drops can not hold " + creditsToDistribute + "number of credits.");
            creditsToDistribute = drops * 25;
        }

        int limiter = 0;
        // Same scrap and credit passes as in Internal_SpawnEnemies.
        while (scrapToDistribute > 0)
        {
            limiter++;
            if (limiter > 10000)
            {
                Debug.LogError("Distributing scrap is taking waayyyyy too long");
                break;
            }

            var enemyList = SeededRandom.GetWeightedSeededRandom(lists.ToArray(), weightArray.ToArray(), LevelGenManager.Random.NextDouble());

            if (enemyList.Count <= 0)
            {
                continue;
            }

            var enemy = SeededRandom.GetSeededRandom(enemyList, LevelGenManager.Random.NextDouble());

            if (enemy == null)
                continue;

            if (enemy.scrapAmount + 1 <= enemy.maxScrap)
            {
                enemy.scrapAmount += 1;
                scrapToDistribute -= 325;
            }

            if (enemy.scrapAmount >= enemy.maxScrap)
            {
                enemyList.Remove(enemy);
            }
        }

        List<Enemy_Controller> implenmetedenemies = new List<Enemy_Controller>();
        var allFalseBound = false;

        limiter = 0;
        while (creditsToDistribute > 0)
        {
            limiter++;
            if (limiter > 10000)
            {
                Debug.LogError("Distributing Credits Taking wayyyyy too long");
                break;
            }

            List<Enemy_Controller> enemyList = null;
            Enemy_Controller enemy = null;

            if (allFalseBound || implenmetedenemies.Count >= drops)
            {
                allFalseBound = true;
                enemy = SeededRandom.GetSeededRandom(implenmetedenemies.ToArray(), LevelGenManager.Random.NextDouble());
                if (enemy == null)
                    continue;
            }
            else
            {
                enemyList = SeededRandom.GetWeightedSeededRandom(creditLists.ToArray(), creditArray.ToArray(), LevelGenManager.Random.NextDouble());

                if (enemyList.Count <= 0)
                {
                    int emptyIndex = creditLists.IndexOf(enemyList);
                    creditLists.RemoveAt(emptyIndex);
                    creditArray.RemoveAt(emptyIndex);
                    continue;
                }

                enemy = SeededRandom.GetSeededRandom(enemyList, LevelGenManager.Random.NextDouble());
                if (enemy == null)
                    continue;

                if (!implenmetedenemies.Contains(enemy))
                    implenmetedenemies.Add(enemy);
            }

            if (enemy.creditsAmount + 1 <= enemy.maxCredits)
            {
                enemy.creditsAmount += 1;

                if (enemy.creditsAmount == 1)
                {
                    creditsToDistribute -= 5;
                }
                else if (enemy.creditsAmount == 2)
                {
                    creditsToDistribute -= 10;
                }
                else if (enemy.creditsAmount == 3)
                {
                    creditsToDistribute -= 10;
                }
            }

            if (allFalseBound && enemy.creditsAmount >= enemy.maxCredits)
            {
                implenmetedenemies.Remove(enemy);
            }
            else if (!allFalseBound && enemy.creditsAmount >= enemy.maxCredits)
            {
                creditLists[creditLists.IndexOf(enemyList)].Remove(enemy);
            }
        }
        Debug.Log("Finished distributing scrap AND credits");

        #endregion
    }

    // Picks the task's number of spots among the baked spots (closet sections aside) of the placed rooms' spawners
    // of its spawnable, or where the spawnable suggests, keeps those its RuntimeSpawnTest accepts, and records each
    // with a random state of its own for the spawning and for a rebuild of the level.
    protected void PickSpawns(SpawnTask task, List<LevelNode1> rooms)
    {
        SectrSpawner sectrSpawner = task.Spawnable.GetComponent<SectrSpawner>();
        ISpawnable spawnScript = task.Spawnable.GetComponent(typeof(ISpawnable)) as ISpawnable;
        if (sectrSpawner != null && sectrSpawner.EnableInsteadOfInstantiate)
            spawnScript = sectrSpawner.ToSpawn.GetComponent(typeof(ISpawnable)) as ISpawnable;
        List<RoomWithRelevantSpawner> relevant = new List<RoomWithRelevantSpawner>();
        List<ValidSpawn> spots = new List<ValidSpawn>();
        foreach (LevelNode1 room in rooms)
        {
            RoomWithRelevantSpawner entry = new RoomWithRelevantSpawner(room);
            foreach (Spawner1 spawner in room.GetComponentsInChildren<Spawner1>())
            {
                if (spawner.ObjectToSpawn != task.Spawnable)
                    continue;
                entry.MySpawns.Add(spawner);
                foreach (Serializable.SerializableList sector in spawner.spawnsBySector)
                    spots.AddRange(sector.myList.Where(vs => vs.mySection == null || vs.mySection.contingentObject == null));
            }
            if (entry.MySpawns.Count > 0)
                relevant.Add(entry);
        }
        if (spawnScript == null || relevant.Count == 0)
            return;

        // One roll per task sets how many spots it aims for.
        float roll = (float)LevelGenManager.Random.NextDouble();
        // Level-size mode scales per 100 candidate spots: scales 2 and 6 with the default linear
        // curve and roll 0.5 give 4, and 250 spots then give 10. Otherwise the curve picks between
        // Min and Max: 3 and 7 with roll 0.25 give 4.
        float count = task.useLevelSize
            ? Mathf.Lerp(task.levelSizeMinScale, task.levelSizeMaxScale, task.LevelSizeMinMaxCurve.Evaluate(roll)) * spots.Count / 100f
            : Mathf.Lerp(task.Min, task.Max, task.MinMaxCurve.Evaluate(roll));
        int target = Mathf.RoundToInt(count);
        // A negative MaximumCountToSpawn (default -1) means no cap.
        if (task.MaximumCountToSpawn >= 0)
            target = Mathf.Min(target, task.MaximumCountToSpawn);

        List<RebuildSpawnable> picked;
        // Tasks with the same Spawnable append to one list, so a later task cannot repeat a spot
        // an earlier one took.
        if (!SpawnableToRebuildSet.TryGetValue(task.Spawnable, out picked))
            SpawnableToRebuildSet[task.Spawnable] = picked = new List<RebuildSpawnable>();
        int placed = 0, fails = 0;
        // fails counts all rejections, not consecutive ones, so a task stops after failThreshhold
        // rejections even when it has placed some.
        while (placed < target && fails < task.failThreshhold)
        {
            // The spawnable's own suggestion comes first; a uniform pick among the gathered spots
            // is used only when that returns null.
            ValidSpawn spot = spawnScript.SuggestSpawn(relevant);
            if (spot == null && spots.Count > 0)
                spot = spots[LevelGenManager.Random.Next(0, spots.Count)];
            if (spot == null || picked.Exists(p => p.VS == spot) || !spawnScript.RuntimeSpawnTest(spot, spawnScript.SpawnableType))
            {
                fails++;
                continue;
            }
            // Position and rotation are read now, and each spot gets its own generator seeded from
            // the shared one, used later when the object is placed.
            picked.Add(new RebuildSpawnable
            {
                Position = spot.GetPositionInRoom(),
                Rotation = spot.GetRotationInRoom(),
                RandomState = new FastRandom(LevelGenManager.Random.Next()),
                SceneIndex = spot.Owner.gameObject.scene.buildIndex,
                VS = spot
            });
            placed++;
        }
    }

    protected void VerifySpawnRangeIntegrity()
    {
        var ToBeRemoved = new List<SpawnTask>();

        for (int i = 0; i < ToSpawnInLevel.Count; i++)
        {
            SpawnTask spawnRange = ToSpawnInLevel[i];

            // A null spawnable is only logged and stays in the list; the spawn loops skip it.
            if (spawnRange.Spawnable == null)
            {
                Debug.Log("Spawnable is null? this is baddddddd " + spawnRange + " at index " + i);
                continue;
            }

            // Min becomes at least 0 and Max at least Min: Min -2, Max 1 give 0 and 1; Min 5, Max
            // 3 give 5 and 5.
            spawnRange.Min = Mathf.Clamp(spawnRange.Min, 0, +2147483647);
            spawnRange.Max = Mathf.Clamp(spawnRange.Max, spawnRange.Min, +2147483647);
        }
        foreach (var TOBEE in ToBeRemoved)
        {
            ToSpawnInLevel.Remove(TOBEE);
        }
    }

    protected void SendPlacedMessage()
    {
        // Does nothing when no handler is subscribed.
        if (PlacedEvent != null)
            PlacedEvent();
    }
}
