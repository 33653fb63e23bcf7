/*
 * Locks the player into a room once they step inside and keeps them there until its enemies are
 * cleared. For every placed room with spawners, LoadAllData builds a hidden cube over each
 * attached doorway and a filtered spawner list, sometimes with a copied second wave. Update waits
 * until the player is in a listed room and clear of its doorways, then raises every cube and,
 * after a short random delay, turns the spawners on. It watches the tracked enemies, and when none
 * are alive it moves on to the second wave, then to monster closets, and finally lowers the cubes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

// Modal sinks ready to activate on a player entering them 
public class LockAndLoadController : MonoBehaviour
{
    protected static LockAndLoadController _instance;
    protected List<SECTR_Portal> Portals; // Usable Portals
    protected List<GameObject> Locks = new List<GameObject>(); // Objects that act as our lock
    protected List<LevelNode1> Nodes; // Nodes in level
    protected Dictionary<LevelNode1, SectrSpawner[]> SpawnersInRoom; // Spawners per node
    protected LevelNode1 ActiveRound; // Current Node with live spawners
    protected List<Enemy_Controller> ActiveEnemies; // Alive enemies
    /// <summary>
    /// Second wave for the current round; null when the room has none or once it has been started.
    /// </summary>
    protected List<SectrSpawner> roundTwo;
    protected Dictionary<LevelNode1, List<SectrSpawner>> RoundTwoInRoom; // Second wave per node

    public static LockAndLoadController Instance
    {
        get
        {
            if (_instance == null)
            {
                // Created on first access as a component on the level generator's object.
                _instance = LevelGenManager.TheLevelGenManager.gameObject.AddComponent<LockAndLoadController>();
            }

            return _instance;
        }
    }

    public void LoadAllData()
    {
        // Above level 1, this handler removes itself from DoneGenerating when it runs.
        if (LevelGenManager.CurrentLevel > 1)
        {
            LevelGenManager.TheLevelGenManager.DoneGenerating -= LoadAllData;
        }

        // Every collection is replaced here, so a second call forgets the earlier rooms, cubes and
        // waves.
        Portals = new List<SECTR_Portal>(FindObjectsOfType<SECTR_Portal>());
        Nodes = LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.CurrentlyPlacedNodes;

        SpawnersInRoom = new Dictionary<LevelNode1, SectrSpawner[]>();
        Locks = new List<GameObject>();
        ActiveEnemies = new List<Enemy_Controller>();
        RoundTwoInRoom = new Dictionary<LevelNode1, List<SectrSpawner>>();

        foreach (LevelNode1 node in Nodes)
        {
            if (node == null) // Empty Node
            {
                continue;
            }

            SectrSpawner[] AllSpawners = node.GetComponentsInChildren<SectrSpawner>(true);
            // Rooms without spawners get no lock cubes and never enter SpawnersInRoom, so Update
            // ignores them.
            if (AllSpawners == null || AllSpawners.Length == 0)
                continue;

            for (int j = 0; j < node.readonlyDoors.Count; j++)
            {
                DoorWay1 properDoor = node.readonlyDoors[j];

                // Only doorways connected to another room are sealed.
                if (!properDoor.attached)
                    continue;
                
                Bounds bound = properDoor.myPortal.HullMesh.bounds;
                Vector3 actualCenter = properDoor.myPortal.transform.TransformPoint(bound.center);

                GameObject myCube = GameObject.CreatePrimitive(PrimitiveType.Cube);
                // The cube takes the portal hull's bounds size, converted by the doorway's
                // transform, and is centred on the hull's world-space centre; it stays inactive
                // until Lock.
                myCube.transform.localScale = properDoor.transform.InverseTransformVector(bound.size);
                myCube.transform.position = actualCenter;
                Locks.Add(myCube);
                myCube.SetActive(false);
            }

            // Spawners are filtered after the cubes are made, so a room whose spawners are all
            // filtered out still locks; finding no live enemies, it then moves straight through
            // its later stages.
            AllSpawners = AllSpawners.Where(n => n.transform.childCount > 0 && !n.transform.GetChild(0).name.Contains("arrier") && !n.name.Contains("BrickSpawner")).ToArray();
            // With 60% odds this room gets a copied second wave, stored per room in RoundTwoInRoom.
            if(UnityEngine.Random.value < 00.6)
            { // Double number of spawners!

                // The roundTwo field serves as a scratch list for each room here; Update reloads
                // it from RoundTwoInRoom when a round starts.
                roundTwo = new List<SectrSpawner>();
                foreach(SectrSpawner spawn in AllSpawners)
                {
                    GameObject copy = Instantiate(spawn.gameObject);
                    copy.SetActive(true);
                    roundTwo.Add(copy.GetComponent<SectrSpawner>());
                }
                RoundTwoInRoom[node] = roundTwo;
            }
            Debug.Log(node.name + " with "+AllSpawners.Length);
            SpawnersInRoom.Add(node, AllSpawners);
        }
    }

    public void Update()
    {
        // No active Rounds, find a room
        if (ActiveRound == null && StrafeMan_Controller.playerComponent.CurrentRoom != null && SpawnersInRoom.ContainsKey(StrafeMan_Controller.playerComponent.CurrentRoom) && Nodes.Contains(StrafeMan_Controller.playerComponent.CurrentRoom))
        {
            LevelNode1 node = StrafeMan_Controller.playerComponent.CurrentRoom;

            // This returns early every frame while the player is within 4 units of any attached
            // doorway's portal box; locking goes ahead once they move further in.
            for (int j = 0; j < node.readonlyDoors.Count; j++)
            {
                DoorWay1 properDoor = node.readonlyDoors[j];
                if (!properDoor.attached)
                    continue;

                Vector3 bounds = properDoor.myPortal.BoundingBox.ClosestPoint(StrafeMan_Controller.playerComponent.transform.position);
                if (Vector3.Distance(bounds, StrafeMan_Controller.playerComponent.transform.position) < 4)
                {
                    return; // Too close to a portal, wait to lock in.
                }
            }

            // So we don't trigger twice
            Nodes.Remove(node);

            Lock();

            Debug.Log(node + "caused lock");
            // The cubes rise at once, but the spawners start after a random delay of 0 to 3
            // seconds. ActiveRound stays null until then, and the room is already out of Nodes, so
            // it cannot retrigger.
            vp_Timer.In(UnityEngine.Random.value * 3, delegate
            {
                SectrSpawner[] TheseNodes = SpawnersInRoom[node];

                ActiveRound = node;
                // TryGetValue leaves roundTwo null when this room drew no second wave.
                RoundTwoInRoom.TryGetValue(node, out roundTwo);

                // Turn On
                foreach (SectrSpawner a in TheseNodes)
                {
                    a.ShouldLockAndLoad = true;
                    if (a.transform.childCount > 0)
                    {
                        // The tracked enemy is searched for under each spawner's first child,
                        // inactive objects included.
                        ActiveEnemies.Add(a.transform.GetChild(0).GetComponentInChildren<Enemy_Controller>(true));
                    }
                    a.TurnOn();
                }

                foreach (Enemy_Controller e in ActiveEnemies)
                {
                    if (e != null)
                    e.sendAudioAggro(100000000, StrafeMan_Controller.playerGameObject, "Player");
                }
            });
        }
        else if (ActiveRound != null) // Waiting for Existing Round
        {
            int NumAlive = 0;
            bool clean = false;
            // Destroyed or dead enemies are left out of the count and set to null; clean asks for
            // the list to be compacted after this pass.
            for (int i = 0; i < ActiveEnemies.Count; i++)
            {
                Enemy_Controller n = ActiveEnemies[i];
                if (n == null)
                {
                    clean = true;
                    continue;
                }

                if (n.isDead)
                {
                    ActiveEnemies[i] = null;
                    clean = true;
                    continue;
                }

                NumAlive++;
            }

            if (NumAlive == 0) // If we're all clear, unlock
            {
                // With no second wave pending, the room's monster closets are searched for
                // enemies, and each closet holding any is force-activated with its enemies
                // tracked. The round closes and the cubes drop only when no closet supplies any
                // enemies.
                if (roundTwo == null)
                {
                    MonsterCloset[] closets = ActiveRound.MyClosets;

                    bool foundAny = false;
                    foreach (MonsterCloset closet in closets)
                    {
                        bool addAny = false;
                        if (closet.myInsides != null)
                            foreach (GameObject g in closet.myInsides)
                            {
                                Enemy_Controller ec = g.GetComponent<Enemy_Controller>();
                                if (ec != null)
                                {

                                    addAny = true;
                                    ActiveEnemies.Add(ec);
                                    foundAny = true;
                                }
                            }

                        if (addAny)
                        {
                            closet.ForceActivate();
                        }
                    }

                    if (!foundAny)
                    {
                        ActiveRound = null;
                        UnLock();
                        ActiveEnemies.Clear();
                    }
                }
                else
                {
                    // The second wave replaces the tracked list; setting roundTwo to null
                    // afterwards sends the next all-clear on to the closets.
                    ActiveEnemies.Clear();

                    foreach (SectrSpawner a in roundTwo)
                    {
                        a.ShouldLockAndLoad = true;
                        if (a.transform.childCount > 0)
                        {
                            // Here the enemy is searched for on the copied spawner itself and all
                            // its children.
                            ActiveEnemies.Add(a.GetComponentInChildren<Enemy_Controller>(true));
                        }
                        a.TurnOn();
                    }

                    foreach (Enemy_Controller e in ActiveEnemies)
                    {
                        if (e != null)
                        {
                            e.sendAudioAggro(100000000, StrafeMan_Controller.playerGameObject, "Player");
                        }
                    }

                    roundTwo = null;
                }
            }

            // Remove dead
            if (clean)
            {
                // Compaction drops the null entries left by destroyed or dead enemies.
                ActiveEnemies = ActiveEnemies.Where(n => n != null).ToList();
            }

        }
    }
    public void Lock()
    {
        // Raises the cubes of every room, not only the current one.
        foreach (GameObject lockG in Locks)
        {
            lockG.SetActive(true);

        }
        Debug.Log("Locking you in!");
    }

    public void UnLock()
    {
        foreach (GameObject lockG in Locks)
        {
            lockG.SetActive(false);

        }
        Debug.Log("Unlocking you");
    }
}
