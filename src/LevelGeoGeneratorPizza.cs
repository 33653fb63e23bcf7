/*
 * Lays out a level from the scene's LevelNode1 rooms and places an instance of the pizzaman prefab
 * in it. Internal_GenerateLevelGEO draws a random room count and snaps each new room onto a random
 * room already laid, through TryExhuastAllPermutations. A room that fails to attach calls Restart,
 * which detaches every room but StartNode and refills NonPlacedNodes, and the pass begins again.
 * The laid rooms are then split between PlacedNodes[0] and PlacedNodes[1]. Internal_SpawnPizzaMan
 * creates the character far away and hides the player; Internal_PlacePizzaMan later moves it to a
 * PizzaStart marker in the first placed room.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
public class LevelGeoGeneratorPizza : LevelGeoGenerator {


    /// <summary>
    /// When true, StartNode is the first entry of each pass's room list, so it is the only anchor
    /// the first snapped room can attach to.
    /// </summary>
    public bool StartPreviouslyExists;


    /// <summary>
    /// When the levelgen gets reset, make sure all the doorsways get set back.
    /// </summary>
    public List<DoorWay1> DoorsToReset;


    /// <summary>
    /// When true, rooms in the first branch that touch the first listed room through a door that is
    /// not an end door are moved to the second branch.
    /// </summary>
    public bool useSecondBranch;

    public GameObject pizzaman;
    /// <summary>
    /// Made by Internal_SpawnPizzaMan and moved by Internal_PlacePizzaMan, so the spawn has to run
    /// first.
    /// </summary>
    protected GameObject freshPizzaMan;

    public IEnumerator Internal_SpawnPizzaMan()
    {
        yield return new YieldInstruction();

        // The character waits at a far-off point, with the player object and its HUD turned off,
        // until Internal_PlacePizzaMan moves it.
        freshPizzaMan = Instantiate(pizzaman, new Vector3(-8000,-8000,-8000), Quaternion.identity) as GameObject;
        StrafeMan_Controller.playerComponent.gameObject.SetActive(false);
        StrafeMan_Controller.playerComponent.HudGameObject.SetActive(false);
    }

    public void Internal_PlacePizzaMan()
    {

        // Unsubscribes itself first, so it runs once for each subscription to DoneGenerating.
        LevelGenManager.TheLevelGenManager.DoneGenerating -= Internal_PlacePizzaMan;

        GameObject pizzastart = GameObject.Find("PizzaStart");

        // A PizzaStart outside the first placed room is destroyed at once; DestroyImmediate lets
        // the next GameObject.Find skip it and return another marker.
        if (pizzastart.transform.root != LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.PlacedNodes[0][0].transform)
        {
            DestroyImmediate(pizzastart.gameObject);
            pizzastart = GameObject.Find("PizzaStart");
        }

        freshPizzaMan.transform.position = pizzastart.transform.position;
        PizzaManController.ThePizzaMan.FallSpeed = 0;
        // The camera takes only the marker's yaw, with a pitch of 0.
        PizzaManController.ThePizzaMan.myCamera.SetRotation(new Vector2(0, pizzastart.transform.rotation.eulerAngles.y), true, true);
        PizzaManController.ThePizzaMan.myCamera.resetInitialRotation();


        LevelGenManager.AddToWhiteList(PizzaManController.ThePizzaMan.gameObject);
        LevelGenManager.AddToWhiteList(PizzaManController.ThePizzaMan.HUD.gameObject);
    }

    public override IEnumerator Internal_GenerateLevelGEO()
    {

        yield return new YieldInstruction();

        bool isGenerating = true;

        int completeFails = 0;

        List<LevelNode1> RoomsToRandomlyPlace;

        while (isGenerating)
        {

            // goto termination lands here after a room fails to attach, so the retry counts toward
            // completeFails and rebuilds the room list. The loop only ends through the break at
            // the end of the body.
            termination:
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

            // StartOver runs on every fifth attempt of the manager (5, 10, 15 and so on), never on
            // attempt 0.
            if (LevelGenManager.TheLevelGenManager.AttemptsAtCurrentGeneration % 5 == 0 && LevelGenManager.TheLevelGenManager.AttemptsAtCurrentGeneration != 0)
            {
                StartOver();
            }


            // Random.Range with ints excludes the maximum: RoomMin 3 and RoomMax 6 give 3, 4 or 5
            // rooms.
            int roomQty = Random.Range(RoomMin, RoomMax);


            for (int i = 0; i < roomQty; i++)
            {
                // Only rooms not yet laid this pass: the end of the pass takes each laid room out of NonPlacedNodes once.
                LevelNode1 node = LevelGenManager.PickRandomFromList(NonPlacedNodes.Except(RoomsToRandomlyPlace).ToList());

                node.Randomize(LevelGenManager.Random);
                // Same anchoring as the blockade generator (the new room snaps onto the anchor): it yields a frame between failed tries
                // and gives up only on rooms with at most one door.
                while (!TryExhuastAllPermutations(RoomsToRandomlyPlace[LevelGenManager.Random.Next(0, RoomsToRandomlyPlace.Count)], node, RoomsToRandomlyPlace))
                {
                    yield return 0;
                    if (node.readonlyDoors.Count <= 1)
                    {
                        break;
                    }
                }
                // A room with no neighbours never attached, so the layout is cleared and the pass
                // starts over.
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


            // The first listed room, StartNode when StartPreviouslyExists is set, is the one room
            // this pass adds to the first branch.
            PlacedNodes[0].Add(RoomsToRandomlyPlace[0]);

            foreach (Doorway1_EndDoor door in RoomsToRandomlyPlace[0].GetComponentsInChildren<Doorway1_EndDoor>())
            {
                door.readOnlyLocalBounds = door.ColliderReference.bounds;
                door.ColliderReference.enabled = true;
            }


            if (useSecondBranch)
            {
                PlacedNodes.Add(new List<LevelNode1>());


                // Rooms are gathered first and moved afterwards, because removing from
                // PlacedNodes[0] inside its own foreach would throw.
                List<LevelNode1> toRemoveFirstBranch = new List<LevelNode1>();
                foreach (LevelNode1 node in PlacedNodes[0])
                {
                    if (node.getNeighbors.Any(x => x.neighborNode == RoomsToRandomlyPlace[0]))
                    {
                        LevelNodeLink link = node.getNeighbors.FirstOrDefault(x => x.neighborNode == RoomsToRandomlyPlace[0]);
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
                // An empty second list is added so PlacedNodes[1] exists for the loop below.
                PlacedNodes.Add(new List<LevelNode1>());
            }

            // Takes list entries 1 to roomQty - 1. With StartPreviouslyExists the list holds
            // roomQty + 1 rooms: for roomQty 4 and the list [Start, A, B, C, D], the second branch
            // gets A, B and C, and D is in neither branch.
            for (int i = 0; i < roomQty - 1; i++)
            {
                PlacedNodes[1].Add(RoomsToRandomlyPlace[1 + i]);

                foreach (Doorway1_EndDoor door in RoomsToRandomlyPlace[1 + i].GetComponentsInChildren<Doorway1_EndDoor>())
                {
                    door.readOnlyLocalBounds = door.ColliderReference.bounds;
                    door.ColliderReference.enabled = true;
                }
            }

            // Removes list entries 0 to roomQty - 1 from NonPlacedNodes, which are the rooms the
            // two branches received.
            for (int i = 0; i < roomQty; i++)
            {
                NonPlacedNodes.RemoveAt(NonPlacedNodes.FindIndex(x => x == RoomsToRandomlyPlace[i]));
            }


            break;
        }



    }




    protected override void Restart()
    {

        // Every LevelNode1 in the scene, placed or not; all of them, StartNode included, go back
        // into NonPlacedNodes below.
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
            // Each door set aside for reset gets its width set back to 20 before the list is
            // emptied.
            DoorsToReset[i].Dimension.x = 20;
        }

        DoorsToReset.Clear();

        PlacedNodes = new List<List<LevelNode1>>();

        PlacedNodes.Add(new List<LevelNode1>());
        if (useSecondBranch)
        {
            PlacedNodes.Add(new List<LevelNode1>());
        }

        NonPlacedNodes.Clear();


        NonPlacedNodes.AddRange(nodesAlreadyPlaced);

        connectedDoorWays.Clear();




    }








    protected override bool TryExhuastAllPermutations(LevelNode1 node1, LevelNode1 node2, List<LevelNode1> RelevantRoomsForCollision = null)
    {


        //Start off checking if either of the nodes are the start or end room.
        //We have to ensure that those nodes stays on the OUTSIDE of the level
        bool node1IsStartRoom = false;
        bool node2IsStartRoom = false;

        // Only the first door is checked. A start or end door there marks a room that must stay on
        // the outside of the level, so node1 then offers only its start doors and node2 only its
        // end doors. readonlyDoors must hold at least one door.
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
            firstNodeDoors = firstNodeDoors.Where(n => n.GetComponent<Doorway1_StartDoor>() != null).ToList();
        }

        List<DoorWay1> secondNodeDoors = node2.readonlyDoors.ToList();

        if (node2IsStartRoom)
        {
            secondNodeDoors = secondNodeDoors.Where(n => n.GetComponent<Doorway1_EndDoor>() != null).ToList();
        }


        // Keeps one door per distinct Dimension, widest first, so larger openings are tried before
        // smaller ones; doors 4, 4 and 2 wide give the sizes 4, then 2.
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

            List<DoorWay1> copyDoors2 = new List<DoorWay1>(node2Doors);


            // Each node1 door of this size is paired with a fresh copy of all node2 doors of that
            // size. A failed snap drops only that node2 door, and a node1 door is dropped once all
            // its pairings fail, so two node1 doors and three node2 doors allow up to six snaps.
            while (doors.Count > 0)
            {
                DoorWay1 doorway = doors[LevelGenManager.Random.Next(0, doors.Count)];
                copyDoors2 = new List<DoorWay1>(node2Doors);

                while (copyDoors2.Count > 0)
                {
                    DoorWay1 doorway2 = copyDoors2[LevelGenManager.Random.Next(0, copyDoors2.Count)];
                    // With no collision list given, the rooms of the first branch are used for the
                    // collision check.
                    if (RelevantRoomsForCollision == null)
                    {
                        RelevantRoomsForCollision = PlacedNodes[0];
                    }
                    if (!node1.SnapToMyDoor(doorway, node2, doorway2, RelevantRoomsForCollision.ToArray(), true))
                    {
                        copyDoors2.Remove(doorway2);
                    }
                    else
                    {

                        // Only node1's door is added to connectedDoorWays before returning true.
                        connectedDoorWays.Add(doorway);

                        return true;
                    }

                }

                doors.Remove(doorway);
            }
        }

        // Reached when every size and every door pairing has failed.
        return false;


    }

}
