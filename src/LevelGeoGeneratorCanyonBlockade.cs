using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pathfinding;


/// <summary>
/// Generator that grows a level outward from the start room, then splits the placed rooms into a
/// main branch ending at a blockade room and a second branch beyond it, and finally lays beacons
/// along a path through the main branch.
/// </summary>
public class LevelGeoGeneratorCanyonBlockade : LevelGeoGenerator
{


    /// <summary>
    /// PodMin used for selecting from a random number to ensure cascading pods. Pods can appear anywhere in time, then go off once the next has appeared.
    /// Two pods can never appear in the same room at the same time.
    /// </summary>
    public int PodMin;
    /// <summary>
    /// PodMax used for selecting from a random number to ensure cascading pods. Pods can appear anywhere in time, then go off once the next has appeared.
    /// Two pods can never appear in the same room at the same time.
    /// </summary>
    public int PodMax;

    /// <summary>
    /// The minimum number of rooms the player must travel back up to find the blockade
    /// </summary>
    public int minDepthForBlockade;

    /// <summary>
    /// The maximum number of rooms from the end the blockade can be
    /// </summary>
    public int maxDepthForBlockade;

    public bool StartPreviouslyExists;
    public GameObject Beacon;
    protected Seeker OurSeeker;

    public GameObject Blockade;

    /// <summary>
    /// When the levelgen gets reset, make sure all the doorsways get set back.
    /// </summary>
    public List<DoorWay1> DoorsToReset; 

    protected List<EscapePodSpawnable> ChoosenPods = new List<EscapePodSpawnable>();

    protected int pathAttempted = -1;

    public bool FirstDoorTutorial;


    public bool useSecondBranch;

    /// <summary>
    /// Builds the room layout. The while loop only exits through the break at the end of the body
    /// or through a yield break on a bad setting; a room that fails to connect clears the layout
    /// and starts a new pass.
    /// </summary>
    public override IEnumerator Internal_GenerateLevelGEO()
    {
        // Yields once so the caller's coroutine is running before any generation work starts.
        yield return new YieldInstruction();

        bool isGenerating = true;

        int completeFails = 0;


        List<LevelNode1> RoomsToRandomlyPlace;

        while (isGenerating)
        {

            termination:
            // Counts passes through the outer loop, the retries after a room failed to connect too.
            completeFails++;
            if (completeFails > 50)
            {
                Strafe_Utils.RestartLevel();
            }
            RoomsToRandomlyPlace = new List<LevelNode1>();
            if (StartPreviouslyExists)
            {
                RoomsToRandomlyPlace.Add(StartNode);
            }

            if (LevelGenManager.TheLevelGenManager.AttemptsAtCurrentGeneration % 5 == 0 && LevelGenManager.TheLevelGenManager.AttemptsAtCurrentGeneration != 0)
            {
                StartOver();
            }


            {
                int RoomMin;
                int RoomMax;

                int roomQty;

                int podQty;

                int poddifference;

                //Make some basic evaluations based on avaialble nodes
                switch (LevelGenManager.TheLevelGenManager.DifficultyOfGenerator)
                {
                    case Difficulty.Easy:
                        if (minDepthForBlockade <= 0)
                        {
                            Debug.LogError("Error: minDepthForBlockade must be greater than 0");
                            RestartImmediate();
                            yield break;
                        }
                        // On Easy there must be at least five spare rooms beyond the blockade
                        // depth, for example minDepthForBlockade 3 needs at least 8 unplaced
                        // nodes.
                        if (minDepthForBlockade + 5 > NonPlacedNodes.Count)
                        {
                            RestartImmediate();
                            yield break;
                        }
                        if (PodMin >= PodMax)
                        {
                            Debug.LogError("Error: PodMin is equal or greater to PodMax!");
                            RestartImmediate();
                            yield break;
                        }

                        RoomMin = minDepthForBlockade;
                        RoomMax = NonPlacedNodes.Count;

                        break;
                    case Difficulty.Normal:
                        if (minDepthForBlockade <= 0)
                        {
                            Debug.LogError("Error: minDepthForBlockade must be greater than 0");
                            RestartImmediate();
                            yield break;
                        }

                        RoomMin = minDepthForBlockade + 5;
                        RoomMax = NonPlacedNodes.Count;
                        break;

                    case Difficulty.Hard:
                        if (minDepthForBlockade <= 0)
                        {
                            Debug.LogError("Error: minDepthForBlockade must be greater than 0");
                            RestartImmediate();
                            yield break;
                        }

                        RoomMin = minDepthForBlockade;
                        RoomMax = NonPlacedNodes.Count;

                        break;
                    default:
                        RestartImmediate();
                        yield break;
                }

                
                // The pod spread is taken from the inspector values before PodMin and PodMax are
                // overwritten below, so it stays fixed across attempts.
                poddifference = PodMax - PodMin;

                
                // Unity's integer Random.Range excludes the maximum, so roomQty lies in RoomMin up
                // to NonPlacedNodes.Count - 1 when RoomMin is below the count.
                roomQty = Random.Range(RoomMin, RoomMax);
                roomQty = Mathf.Clamp(roomQty, 1, NonPlacedNodes.Count);
                // Pods fall inside the last stretch of rooms: with roomQty 12 and a spread of 3,
                // PodMax becomes 10 and PodMin 7, both held at 1 or more.
                PodMax = Mathf.Clamp(roomQty - 2, 1, 10000);
                PodMin = Mathf.Clamp(roomQty - 2 - poddifference, 1, 10000);
                podQty = Random.Range(1, PodMax - PodMin + 1);


                if (NonPlacedNodes.Count != 0)
                {
                    for (int i = 0; i < roomQty; i++)
                    {
                        // Only rooms not yet laid this pass: the end of the pass takes each laid room out of NonPlacedNodes once.
                        LevelNode1 node = LevelGenManager.PickRandomFromList(NonPlacedNodes.Except(RoomsToRandomlyPlace).ToList());
                        node.Randomize(LevelGenManager.Random);
                        // A random already placed room is chosen as the anchor on each try (the new room snaps onto it). The
                        // loop yields a frame between tries and only gives up early when the new
                        // room has at most one door.
                        while (!TryExhuastAllPermutations(RoomsToRandomlyPlace[LevelGenManager.Random.Next(0, RoomsToRandomlyPlace.Count)], node, RoomsToRandomlyPlace))
                        {
                            yield return 0;
                            if (node.readonlyDoors.Count <= 1)
                            {
                                break;
                            }
                        }
                        // A room with no attached neighbours did not join the layout, so the layout
                        // is cleared and a new pass starts.
                        if (node.getNeighbors.Count == 0)
                        {
                            if (StrafeDeviceRunner.TheRunner.previousSaveManager.DebugText)
                            {
                                StrafeDeviceRunner.TheRunner.PopUp("Node " + node.name + " did not connect to the generated level!");
                            }

                            Restart();
                            goto termination;


                        }
                        else
                        {

                            if (StrafeDeviceRunner.TheRunner.previousSaveManager.DebugText)
                            {
                                StrafeDeviceRunner.TheRunner.PopUp("Node " + node.name + "  CONNECTED TO THE GENERATED LEVEL!");
                            }

                            RoomsToRandomlyPlace.Add(node);
                        }
                    }
                }

                List<int> podNumbersToSpawn = new List<int>();

                for (int i = 0; i < podQty; i++)
                {
                    // Draws distinct room indices from PodMin up to, but not including, Count - 2.
                    // This loop only ends if that range holds at least podQty distinct values.
                    int chosenNumber = Random.Range(PodMin, RoomsToRandomlyPlace.Count - 2);
                    while (podNumbersToSpawn.Contains(chosenNumber))
                    {
                        chosenNumber = Random.Range(PodMin, RoomsToRandomlyPlace.Count - 2);
                    }
                    podNumbersToSpawn.Add(chosenNumber);
                }


                // The blockade index falls within Count - 5 to Count - 2 of the placed rooms,
                // because the maximum is excluded, and is never below minDepthForBlockade.
                int blockadeNumber = Random.Range(Mathf.Max(RoomsToRandomlyPlace.Count - 5, minDepthForBlockade), RoomsToRandomlyPlace.Count - 1);
                
                for (int i = 0; i < podNumbersToSpawn.Count; i++)
                {
                    EscapePodSpawnable pod = RoomsToRandomlyPlace[podNumbersToSpawn[i]].GetComponentInChildren<EscapePodSpawnable>();
                    if (pod != null)
                    {
                        ChoosenPods.Add(pod);
                        EscapePodSpawnable.ChosenPods.Add(pod);
                    }
                }

                EscapePodSpawnable.SpawnAllPods();

                // Without the tutorial door, the last room in the list is not removed from the
                // unplaced pool or assigned to the second branch.
                int roomsPlaced = FirstDoorTutorial ? RoomsToRandomlyPlace.Count : RoomsToRandomlyPlace.Count - 1;

                for (int i = 0; i < roomsPlaced; i++)
                {
                    // FindIndex returns -1 for a missing node, and RemoveAt throws on it, so every
                    // room counted here must still be in NonPlacedNodes.
                    NonPlacedNodes.RemoveAt(NonPlacedNodes.FindIndex(x => x == RoomsToRandomlyPlace[i]));
                }
                //If there's two branches then allocate the pre-blocade rooms to the first branch, it will charge ahead and finsih the level.
                //Then allocate the indiscriminate rooms as a smaller branch leading off the main branch towards the blockade
                    for (int i = 0; i < blockadeNumber; i++)
                    {
                        PlacedNodes[0].Add(RoomsToRandomlyPlace[i]);

                        foreach (Doorway1_EndDoor door in RoomsToRandomlyPlace[i].GetComponentsInChildren<Doorway1_EndDoor>() )
                        {
                            // The end door's bounds are stored before its collider is switched on.
                            door.readOnlyLocalBounds = door.ColliderReference.bounds;
                            door.ColliderReference.enabled = true;
                        }
                    }
                    if (useSecondBranch)
                    {
                        PlacedNodes.Add(new List<LevelNode1>());

                        List<LevelNode1> toRemoveFirstBranch = new List<LevelNode1>();
                        foreach (LevelNode1 node in PlacedNodes[0])
                        {
                            // A neighbour of the blockade room moves to the second branch only
                            // when neither door of their link is an end door.
                            if (node.getNeighbors.Any(x => x.neighborNode == RoomsToRandomlyPlace[blockadeNumber]))
                            {
                                LevelNodeLink link = node.getNeighbors.FirstOrDefault(x => x.neighborNode == RoomsToRandomlyPlace[blockadeNumber]);
                                if (link.neighborDoor.GetComponent<Doorway1_EndDoor>() == null && link.neighborDoor.attachedTo.GetComponent<Doorway1_EndDoor>() == null)
                                {
                                    toRemoveFirstBranch.Add(node);
                                }
                            }
                        }
                        foreach (LevelNode1 node in toRemoveFirstBranch)
                        {
                            PlacedNodes[1].Add(PlacedNodes[0].Find(x => x == node));
                            PlacedNodes[0].Remove(node);

                        }
                    }
                    else
                    {
                        PlacedNodes.Add(new List<LevelNode1>());
                    }

                // Rooms from the blockade index onward form the second branch, so
                // PlacedNodes[1][0] is the blockade room unless neighbours were moved in first.
                for (int i = 0; i < roomsPlaced - blockadeNumber; i++)
                {
                    PlacedNodes[1].Add(RoomsToRandomlyPlace[blockadeNumber + i]);
                    foreach (Doorway1_EndDoor door in RoomsToRandomlyPlace[blockadeNumber + i].GetComponentsInChildren<Doorway1_EndDoor>())
                    {
                        door.readOnlyLocalBounds = door.ColliderReference.bounds;
                        door.ColliderReference.enabled = true;
                    }
                }

                // The blockade is placed on the first room of the second branch.
                Blockade.transform.position = LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.PlacedNodes[1][0].transform.position;

                Debug.Log(LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.PlacedNodes[1][0].name);

                // The level ends on the main branch's last room, the one the beacons lead to and the unload keeps; the
                // manager's last step puts the save tube in it.
                EndNode = PlacedNodes[0].Last();

            }

            break;
        }



    }

    /// <summary>
    /// Callback from the seeker. An empty path steps back one room along the main branch and
    /// retries. A found path gets a beacon every 9 or 10 path points, starting at point 3 to 7.
    /// </summary>
    void BeaconPathFinished(Path p)
    {

        if (p.path.Count == 0)
        {
            Debug.Log("Path Failed " + PlacedNodes[0][pathAttempted].gameObject.name);
            // Each failure moves the target one room nearer the start. If pathAttempted reaches
            // below 0, indexing throws.
            pathAttempted--;
            
            OurSeeker.StartPath(PlacedNodes[0][0].getNeighbors[0].neighborDoor.transform.position, PlacedNodes[0][pathAttempted].getNeighbors[0].neighborDoor.transform.position); return;
        }
        else
        {
            Debug.Log("Path Succeeded " + PlacedNodes[0][pathAttempted].gameObject.name);
            {
                int pathCount = p.path.Count;
                List<GameObject> g = new List<GameObject>();

                    for (int i = Random.Range(3, 8); i < pathCount; i += Random.Range(9, 11))
                {

                    GameObject beacon = (GameObject)GameObject.Instantiate(Beacon);
                    beacon.transform.position = p.vectorPath[i];

                    // Casts 4 units above the point, straight down, up to 10 units, hitting the
                    // world layer only. Beacons with no ground below are destroyed.
                    Ray r = new Ray(beacon.transform.position + Vector3.up * 4, Vector3.down);
                    RaycastHit hit;
                    if (Physics.Raycast(r, out hit, 10, Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
                    {
                        // Sinks the beacon up to 0.25 units into the ground.
                        beacon.transform.position = hit.point + (Random.value / 4) * Vector3.down;
                        g.Add(beacon);
                    }
                    else
                    {
                        Destroy(beacon);
                    }
                }


                    for (int i = 0; i < g.Count; i++)
                    {
                        Vector3 itemPosition;
                        Vector3 nextPosition;
                        if (i + 1 != g.Count)
                        {
                            itemPosition = g[i].transform.position;
                            nextPosition = g[i + 1].transform.position;
                        }
                        else
                        {
                            itemPosition = g[i].transform.position;
                            // The last beacon points at the doorway of the last room in the main
                            // branch.
                            nextPosition = PlacedNodes[0][PlacedNodes[0].Count - 1].getNeighbors[0].neighborDoor.transform.position;
                        }

                        //Doing this to make the compass point evenly
                        nextPosition.y = itemPosition.y;


                        Vector3 forwardDirection = (nextPosition - itemPosition).normalized;
                        g[i].transform.rotation = Quaternion.LookRotation(forwardDirection, Vector3.up);


                        //Adding random rotations on each axis to make it look nicer


                        int randomAxisMultiple = (int)(Random.value * 40) - 20;

                        int randomYAxisMultiple = (int)(Random.value * 40) - 20;

                        int randomZAxisMultiple = (int)(Random.value * 40) - 20;

                        Quaternion randomRotation = Quaternion.Euler(randomAxisMultiple, randomYAxisMultiple, randomZAxisMultiple);
                        g[i].transform.rotation *= randomRotation;
                    }
            }
            // Drops the seeker reference once beacons are placed. The "Beacon" GameObject that
            // holds the seeker is left in the scene.
            OurSeeker = null;
            return;
        }

    }

    /// <summary>
    /// Starts the beacon path from the first main-branch room's door to the last room's door. The
    /// callback is registered after StartPath, so StartPath must not finish synchronously.
    /// </summary>
    public override IEnumerator Internal_LightPick()
    {
        yield return new YieldInstruction();

        


        GameObject Auto = new GameObject("Beacon", typeof(Seeker));
        OurSeeker = Auto.GetComponent<Seeker>();
        Vector3 StartPath =  PlacedNodes[0][0].getNeighbors[0].neighborDoor.transform.position;

        Vector3 endPath =  PlacedNodes[0][PlacedNodes[0].Count - 1].getNeighbors[0].neighborDoor.transform.position;

        pathAttempted = PlacedNodes[0].Count - 1;

        OurSeeker.drawGizmos = true;

        OurSeeker.StartPath(StartPath, endPath);

        OurSeeker.pathCallback += BeaconPathFinished;
    }



    /// <summary>
    /// Detaches every room except the start room and returns them all to the unplaced pool. The
    /// start room is still found by FindObjectsOfType, so it is also put back into NonPlacedNodes.
    /// </summary>
    protected override void Restart()
    {

        LevelNode1[] nodesAlreadyPlaced = FindObjectsOfType<LevelNode1>();


        for (int i = 0; i < nodesAlreadyPlaced.Length; i++)
        {

            var node = nodesAlreadyPlaced[i];
            if (node == StartNode)
            {
                continue;
            }
            else
            {
                node.DetachFromAll();
            }

        }

        for (int i = 0; i < DoorsToReset.Count; i++)
        {
            // Reset doors get a width of 20 again.
            DoorsToReset[i].Dimension.x = 20;
        }

        DoorsToReset.Clear();

        PlacedNodes = new List<List<LevelNode1>>();
        
        PlacedNodes.Add(new List<LevelNode1>());
        if(useSecondBranch)
        {
            PlacedNodes.Add(new List<LevelNode1>());
        }

        NonPlacedNodes.Clear();


        NonPlacedNodes.AddRange(nodesAlreadyPlaced);

        connectedDoorWays.Clear();




    }

    public override void Reset()
    {
        base.Reset();
        DoorsToReset.Clear();
        ChoosenPods.Clear();
    }

    /// <summary>
    /// Tries door pairs between node1 and node2, widest door size first. Returns true on the first
    /// snap that succeeds and records node1's door in connectedDoorWays.
    /// </summary>
    protected override bool TryExhuastAllPermutations(LevelNode1 node1, LevelNode1 node2, List<LevelNode1> RelevantRoomsForCollision = null)
    {
        Debug.Log("node1");
        Debug.Log(node1);
        Debug.Log("node2");
        Debug.Log(node2);
        //Start off checking if either of the nodes are the start or end room.
        //We have to ensure that those nodes stays on the OUTSIDE of the level
        bool node1IsStartRoom = false;
        bool node2IsStartRoom = false;

        // Only door 0 is checked to decide whether a room is a start or end room. This throws if
        // the node has no doors.
        if (node1.readonlyDoors[0].GetComponent<Doorway1_EndDoor>() != null || node1.readonlyDoors[0].GetComponent<Doorway1_StartDoor>() != null)
        {
            node1IsStartRoom = true;
        }

        if (node2.readonlyDoors[0].GetComponent<Doorway1_EndDoor>() != null || node2.readonlyDoors[0].GetComponent<Doorway1_StartDoor>() != null)
        {
            node2IsStartRoom = true;
        }

        List<DoorWay1> firstNodeDoors = node1.readonlyDoors.ToList();

        if (node1IsStartRoom)
        {
            // In a start or end room, node1 may use only its start door and node2 only its end
            // door, so these rooms stay on the outside of the level.
            firstNodeDoors = firstNodeDoors.Where(n => n.GetComponent<Doorway1_StartDoor>() != null).ToList();
        }

        List<DoorWay1> secondNodeDoors = node2.readonlyDoors.ToList();

        if (node2IsStartRoom)
        {
            secondNodeDoors = secondNodeDoors.Where(n => n.GetComponent<Doorway1_EndDoor>() != null).ToList();
        }


        // Keeps one door for each distinct Dimension so each size is tried once. Equal Dimension
        // values are grouped by value equality.
        List<DoorWay1> simplifiedListNode1Doors = firstNodeDoors.GroupBy(n => n.Dimension).Select(n => n.First()).ToList();

        simplifiedListNode1Doors = simplifiedListNode1Doors.OrderByDescending(d => d.Dimension.x).ToList();

        foreach (DoorWay1 Dimension in simplifiedListNode1Doors)
        {
            List<DoorWay1> doors = firstNodeDoors.Where(d => d.Dimension == Dimension.Dimension && !d.attached).ToList();
            List<DoorWay1> node2Doors = secondNodeDoors.Where(d => d.Dimension == Dimension.Dimension && !d.attached).ToList();


            if (doors.Count < 1 || node2Doors.Count < 1)
            {
                continue;
            }

            // The copy of node2's doors is refilled for each node1 door, so every node1 door of this
            // size is tried against all node2 doors of that size.
            List<DoorWay1> copyDoors2 = new List<DoorWay1>(node2Doors);


                while (doors.Count > 0)
                {
                    DoorWay1 doorway = doors[LevelGenManager.Random.Next(0, doors.Count)];
                    copyDoors2 = new List<DoorWay1>(node2Doors);

                    while (copyDoors2.Count > 0)
                    {
                        DoorWay1 doorway2 = copyDoors2[LevelGenManager.Random.Next(0, copyDoors2.Count)];
                        if (RelevantRoomsForCollision == null)
                        {
                            // When no collision set is given, collisions are tested against the
                            // main branch only.
                            RelevantRoomsForCollision = PlacedNodes[0];
                        }
                        if (!node1.SnapToMyDoor(doorway, node2, doorway2, RelevantRoomsForCollision.ToArray(), true))
                        {
                            copyDoors2.Remove(doorway2);
                        }
                        else
                        {

                            connectedDoorWays.Add(doorway);

                            return true;
                        }

                    }

                    doors.Remove(doorway);
                }
            }

        return false;


    }

}
