/*
 * Generates a level that adds two key-card branches and a vendor end room on top of the base
 * placement. After the special placement and connection steps, it finds a branch level for each
 * key from fixed ranges, then puts a blocker door and its key on the first free "DoorWay" doorway
 * found from level 0 up to that level. The main path's last room is then capped with a vendor room
 * whose free doorways get yellow-key blockers. CurrentlyPlacedNodes returns the rooms of every
 * level in order, and Restart clears all links and leaves three empty levels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = System.Random;

public class LevelGeoGeneratorIcarusThree : LevelGeoGenerator
{

    public int
    secondBranchDist;
    public int
        thirdBranchDist;
    protected LevelNode1 StartCardBranch;
    protected LevelNode1 StartCardBranch2;

    public GameObject DOORBLOCKER;
    public GameObject KeyCard;
    public GameObject DOORBLOCKER2;
    public GameObject KeyCard2;
    private int doorColor;
    private int doorColor2;

    /// <summary>
    /// Flattens every level in order, level 0 first.
    /// </summary>
    public override List<LevelNode1> CurrentlyPlacedNodes
    {
        get
        {
            List<LevelNode1> temp = new List<LevelNode1>();
            for (int i = 0; i < PlacedNodes.Count; i++)
            {
                temp.AddRange(PlacedNodes[i]);
            }
            return temp;
        }
    }

    public override IEnumerator Internal_GenerateLevelGEO()
    {
        LevelNode1 ln;
        IEnumerator basePlacement = base.Internal_GenerateLevelGEO(); // the base placement this builds on (on the rooms GenerateLevelGEO loaded): lays the start
        while (basePlacement.MoveNext()) yield return basePlacement.Current;
        // If the base pass left fewer than MinNumOfNodes rooms on the main path, Restart clears
        // everything and GenerateRandomLevelNode runs once more.
        if (PlacedNodes[0].Count < MinNumOfNodes)
        {
            Restart();
            GenerateRandomLevelNode();
        }
        SpecialPlaceNodes();
        yield return null;
        ChangeNonPlaceNodesList();
        SpecialConnect();

        int indexOfKeyCardotherBranch = 0;
        int indexOfKeyCardotherBranch2 = 0;
        int doorColor = UnityEngine.Random.Range(0, 3);
        int doorColor2 = UnityEngine.Random.Range(0, 3);

        while (StartCardBranch == null)
        {
            // Range(3, 5) draws 3 or 4; from that level the search walks down to level 1 and takes
            // the first room holding both an unattached and an unconnected enabled doorway,
            // drawing again until one is found.
            secondBranchDist = UnityEngine.Random.Range(3, 5);
            bool skip = false;
            for (int nodes = secondBranchDist; nodes >= 1 && skip == false; nodes--)
            {
                for (int ln2 = 0; ln2 < PlacedNodes[nodes].Count; ln2++)
                {
                    LevelNode1 s = PlacedNodes[nodes][ln2];
                    if (s.HasAnyUnAttachedandEnabledDoorWays() && s.HasAnyUnConnectedandEnabledDoorWays())
                    {
                        StartCardBranch = s;
                        indexOfKeyCardotherBranch = nodes;
                        skip = true;
                        break;
                    }
                }
            }
        }
        doorColor = gameObject.GetComponent<LockedDoor>().DoorType;
        while (StartCardBranch2 == null)
        {
            // Draws a level from 6 to 13 and checks only that level, with no walk down, drawing
            // again until a room qualifies.
            thirdBranchDist = UnityEngine.Random.Range(6, 14);
            bool skip = false;
            for (int ln2 = 0; ln2 < PlacedNodes[thirdBranchDist].Count; ln2++)
            {
                LevelNode1 s = PlacedNodes[thirdBranchDist][ln2];
                if (s.HasAnyUnAttachedandEnabledDoorWays() && s.HasAnyUnConnectedandEnabledDoorWays())
                {
                    StartCardBranch2 = s;
                    indexOfKeyCardotherBranch2 = thirdBranchDist;
                    skip = true;
                    break;
                }
            }
        }

        doorColor2 = gameObject.GetComponent<LockedDoor>().DoorType;


        bool foundBreakpoint = false;
        bool foundBreakpoint2 = false;
        int lastInd = -1;
        int lastInd2 = -1;

        // The first free, enabled doorway with DoorID "DoorWay", scanning levels 0 up to the first
        // branch level and each room's doors in order, gets the blocker 15 up and 10 out along its
        // facing, and the key 5 above its room's origin.
        while (!foundBreakpoint)
        {
            for (int i = lastInd + 1; i <= indexOfKeyCardotherBranch; i++)//search from first node to (2nd/other branch first node)
            {

                for (int ind = 0; ind < PlacedNodes[i].Count; ind++)//search each node at each level for a node with an unattaced doorway
                {
                    if (PlacedNodes[i][ind].HasAnyUnAttachedandEnabledDoorWays())
                    {
                        for (int ds = 0; ds < PlacedNodes[i][ind].readonlyDoors.Count; ds++)
                        {
                            DoorWay1 dww = PlacedNodes[i][ind].readonlyDoors[ds];
                            if ((dww.attachedTo == null && dww.enabled) && dww.DoorID == "DoorWay")
                            {
                                GameObject door = Instantiate(DOORBLOCKER, (dww.transform.position + new Vector3(0, 15, 0)) + (dww.transform.forward * 10), DOORBLOCKER.transform.rotation);
                                door.GetComponentInChildren<LockedDoor>().DoorType = 0;
                                GameObject key = Instantiate(KeyCard, PlacedNodes[i][ind].transform.position + (new Vector3(0, 5, 0)), KeyCard.transform.rotation);
                                key.GetComponentInChildren<KeyCard>().Color = 0;

                                // The LockedDoor on the blocker's first child is set to require
                                // the name of the key's first child, so both prefabs must keep
                                // that child order.
                                CardRequirement req = door.transform.GetChild(0).gameObject.GetComponent<LockedDoor>().cardRequirement;
                                req.requirementType = CardRequirement.CardRequirementType.KeyRequired;
                                req.requiredKeyCardName = key.transform.GetChild(0).gameObject.name;

                                foundBreakpoint = true;
                                break;
                            }

                        }

                    }
                    if (foundBreakpoint == true)
                    {
                        break;
                    }
                }
                if (foundBreakpoint == true)
                {
                    break;
                }
            }
            // A full pass from level 0 that finds no doorway ends the search without placing
            // anything.
            if (!foundBreakpoint && lastInd == -1)
            {
                break;
            }
            if (!foundBreakpoint && lastInd + 1 <= indexOfKeyCardotherBranch - 1)
            {
                lastInd++;
            }
            if (!foundBreakpoint && lastInd + 1 == indexOfKeyCardotherBranch)
            {
                lastInd = -1;
            }
        }
        // The second key search mirrors the first up to the second branch level, using
        // DOORBLOCKER2, KeyCard2 and a DoorType and Color of 2.
        while (!foundBreakpoint2)
        {
            for (int i = lastInd2 + 1; i <= indexOfKeyCardotherBranch2; i++)
            {

                for (int ind = 0; ind < PlacedNodes[i].Count; ind++)
                {
                    if (PlacedNodes[i][ind].HasAnyUnAttachedandEnabledDoorWays())
                    {
                        for (int ds = 0; ds < PlacedNodes[i][ind].readonlyDoors.Count; ds++)
                        {
                            DoorWay1 dww = PlacedNodes[i][ind].readonlyDoors[ds];
                            if ((dww.attachedTo == null && dww.enabled) && dww.DoorID == "DoorWay")
                            {
                                GameObject door = Instantiate(DOORBLOCKER2, (dww.transform.position + new Vector3(0, 15, 0)) + (dww.transform.forward * 10), DOORBLOCKER2.transform.rotation);
                                door.GetComponentInChildren<LockedDoor>().DoorType = 2;
                                // The second key sits 18 up for a room at an even index within its
                                // level or one unit along the doorway's facing for an odd one,
                                // plus 5 up either way: index 0 gives 23 up, index 1 gives 1 out
                                // and 5 up.
                                GameObject key = Instantiate(KeyCard2, PlacedNodes[i][ind].transform.position + (ind % 2 == 0 ? new Vector3(0, 18, 0) : dww.transform.forward) + (new Vector3(0, 5, 0)), KeyCard2.transform.rotation);
                                key.GetComponentInChildren<KeyCard>().Color = 2;

                                CardRequirement req = door.transform.GetChild(0).gameObject.GetComponent<LockedDoor>().cardRequirement;
                                req.requirementType = CardRequirement.CardRequirementType.KeyRequired;
                                req.requiredKeyCardName = key.transform.GetChild(0).gameObject.name;

                                foundBreakpoint2 = true;
                                break;
                            }

                        }

                    }
                    if (foundBreakpoint2)
                    {
                        break;
                    }
                }
                if (foundBreakpoint2 == true)
                {
                    break;
                }
            }
            if (!foundBreakpoint2 && lastInd2 == -1)
            {
                break;
            }
            if (!foundBreakpoint2 && lastInd2 + 1 <= indexOfKeyCardotherBranch2 - 1)
            {
                lastInd2++;
            }
            if (!foundBreakpoint2 && lastInd2 + 1 == indexOfKeyCardotherBranch2)
            {
                lastInd2 = -1;
            }
        }


        bool validEnd = false;
        // Skipped when exactly one room is placed. The last room is retried while it has an
        // unconnected enabled doorway: its doors are scanned from the last back, and the first
        // free enabled one is locked and gets the vendor room 30 units out along its reversed
        // facing.
        if (PlacedNodes[0].Count != 1)
        {
            while (!validEnd && (ln = PlacedNodes[0].Last()).HasAnyUnConnectedandEnabledDoorWays())
            {
                for (int i = ln.readonlyDoors.Count - 1; i >= 0; i--)
                {
                    if (ln.readonlyDoors[i].attachedTo == null && ln.readonlyDoors[i].enabled)
                    {
                        ln.readonlyDoors[i].Locked = true;
                        var newNode = ln.readonlyDoors[i].LevelNodeInstanceFabric(VendorNodes[0]);
                        newNode.transform.position = ln.readonlyDoors[i].transform.position;
                        newNode.transform.forward = -ln.readonlyDoors[i].transform.forward;
                        newNode.transform.position += (newNode.transform.forward.normalized * 30);
                        newNode.transform.parent = ln.readonlyDoors[i].transform.parent;
                        // Each unattached doorway of the vendor room gets a blocker 15 up and 8
                        // out that requires the key card named "YellowKeyCard"; these doorways are
                        // not set Locked here.
                        foreach (var child in newNode.readonlyDoors)
                        {
                            if (child.attachedTo == null)
                            {
                                GameObject door = Instantiate(DOORBLOCKER, (child.transform.position + new Vector3(0, 15, 0)) + (child.transform.forward * 8), DOORBLOCKER.transform.rotation);
                                door.GetComponentInChildren<LockedDoor>().DoorType = 0;

                                CardRequirement req = door.transform.GetChild(0).gameObject.GetComponent<LockedDoor>().cardRequirement;
                                req.requirementType = CardRequirement.CardRequirementType.KeyRequired;
                                req.requiredKeyCardName = "YellowKeyCard";
                            }
                        }
                        // The cast throws InvalidCastException if the vendor prefab's room is not
                        // a LevelNodePropable.
                        EndNode = (LevelNodePropable)newNode;
                        validEnd = true;
                        break;
                    }
                }
                // A room whose doors are all attached is dropped from the main path, making the
                // previous room the next candidate.
                if (ln.readonlyDoors.All(d => d.attachedTo != null))
                {
                    PlacedNodes[0].RemoveAt(PlacedNodes[0].IndexOf(ln));
                }
            }
        }

        yield return null;
    }

    protected override void Restart()
    {
        // Detaches every scene room, resets PlacedNodes to three empty levels and returns all
        // rooms to NonPlacedNodes.
        var lvlNodes = GameObject.FindObjectsOfType<LevelNode1>();
        for (int i = 0; i < lvlNodes.Length; i++)
        {
            var ln = lvlNodes[i];
            ln.DetachFromAll();
        }
        PlacedNodes = new List<List<LevelNode1>>();
        PlacedNodes.Add(new List<LevelNode1>());
        PlacedNodes.Add(new List<LevelNode1>());
        PlacedNodes.Add(new List<LevelNode1>());
        NonPlacedNodes.Clear();
        NonPlacedNodes.AddRange(lvlNodes);
        connectedDoorWays.Clear();
    }
}
