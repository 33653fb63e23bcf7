/*
 * Builds a level on top of the base generator's placement, using PlacedNodes[0] as the main path
 * in placement order. After the base pass it may restart and regenerate once, runs the special
 * placement and connection steps, then optionally sets a merchant room behind a free doorway near
 * MerchantIndex, hands it to MakeLaserTower with the path minus that room's neighbours, and caps
 * the path's last room with an end room. Internal_LightPick later places laser doors at the
 * configured depths. Rooms of class E, F or G are neither detached by Restart nor handed out as
 * new rooms.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Graphs;
using UnityEngine;

public class LevelGeoGeneratorComplex : LevelGeoGenerator
{
    public bool
        spawnMerchant;
    public int
        MerchantIndex;
    protected LevelNode1 Merchant;
    public GameObject[]
        LaserDoors;
    public int[]
        LaserDoorDepths;
    public int
        MaxInfernoRooms = 1;
    public bool
        HaveInfernoRooms;
    public int
        MinInfernoRooms;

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
        if (spawnMerchant)
        {
            // Searches outward from MerchantIndex, trying index - Dist then index + Dist, for a
            // main-path room with a free enabled doorway; if none exists MerchantIndex keeps its
            // value. With MerchantIndex 5 and rooms 3 and 7 both valid, Dist 2 moves it to 3, and
            // the following check looks at 3 + 2 = 5, which already failed at Dist 0, so the lower
            // side wins.
            int Dist = 0;
            bool foundValidIndex = false;
            while (!foundValidIndex && Dist <= PlacedNodes[0].Count - 1)
            {
                if (MerchantIndex - Dist >= 0)
                {
                    if (PlacedNodes[0][MerchantIndex - Dist].HasAnyUnAttachedandEnabledDoorWays())
                    {
                        MerchantIndex -= Dist;
                        foundValidIndex = true;
                    }
                }

                if (MerchantIndex + Dist <= PlacedNodes[0].Count - 1)
                {
                    if (PlacedNodes[0][MerchantIndex + Dist].HasAnyUnAttachedandEnabledDoorWays())
                    {
                        MerchantIndex += Dist;
                        foundValidIndex = true;
                    }
                }
                Dist++;
            }

            bool bossIsValid = false;
            int i = 0;
            // The room's first free enabled door is locked, hidden and disabled, and the merchant
            // room from VendorNodes[0] is set behind it facing away, pushed 35 along that facing
            // and 20 down: a door at the origin facing +z puts it at (0, -20, -35).
            while (!bossIsValid && i < PlacedNodes[0][MerchantIndex].readonlyDoors.Count)
            {
                if (PlacedNodes[0][MerchantIndex].readonlyDoors[i].attachedTo == null && PlacedNodes[0][MerchantIndex].readonlyDoors[i].enabled)
                {
                    PlacedNodes[0][MerchantIndex].readonlyDoors[i].Locked = true;
                    PlacedNodes[0][MerchantIndex].readonlyDoors[i].gameObject.SetActive(false);
                    PlacedNodes[0][MerchantIndex].readonlyDoors[i].enabled = false;
                    Merchant = PlacedNodes[0][MerchantIndex].readonlyDoors[i].LevelNodeInstanceFabric(VendorNodes[0]);
                    Merchant.transform.position = PlacedNodes[0][MerchantIndex].readonlyDoors[i].transform.position;
                    Merchant.transform.forward = -PlacedNodes[0][MerchantIndex].readonlyDoors[i].transform.forward;
                    Merchant.transform.position += (Merchant.transform.forward.normalized * 35) - new Vector3(0, 20, 0);
                    Merchant.transform.parent = PlacedNodes[0][MerchantIndex].readonlyDoors[i].transform.parent;
                    // For sceneIndex 3 the door is unlocked again but stays inactive.
                    if (sceneIndex == 3)
                        PlacedNodes[0][MerchantIndex].readonlyDoors[i].Locked = false;
                    bossIsValid = true;
                }
                i++;
            }
            List<LevelNode1> NodesOfInterest = new List<LevelNode1>(PlacedNodes[0]);
            // Removes the rooms on either side of the merchant room. The higher index is removed
            // first, so the lower index still points at the same room. A MerchantIndex of 0 or of
            // the last index has only one neighbour, and the missing side is skipped.
            if (MerchantIndex + 1 < NodesOfInterest.Count)
                NodesOfInterest.RemoveAt(MerchantIndex + 1);
            if (MerchantIndex - 1 >= 0)
                NodesOfInterest.RemoveAt(MerchantIndex - 1);
            yield return MakeLaserTower(Merchant, NodesOfInterest);
        }

        bool validEnd = false;
        // The end room from EndNodes[0] is skipped when exactly one room is placed.
        if (PlacedNodes[0].Count != 1)
        {
            // The last room is retried while it has an unconnected enabled doorway. Its doors are
            // scanned from the last back, and the first free enabled one is locked and gets the
            // end room 35 units out along its reversed facing; a room whose doors are all attached
            // is dropped, making the previous room the next candidate.
            while (!validEnd && (ln = PlacedNodes[0].Last()).HasAnyUnConnectedandEnabledDoorWays())
            {
                for (int i = ln.readonlyDoors.Count - 1; i >= 0; i--)
                {
                    if (ln.readonlyDoors[i].attachedTo == null && ln.readonlyDoors[i].enabled)
                    {
                        ln.readonlyDoors[i].Locked = true;
                        var newNode = ln.readonlyDoors[i].LevelNodeInstanceFabric(EndNodes[0]);
                        newNode.transform.position = ln.readonlyDoors[i].transform.position;
                        newNode.transform.forward = -ln.readonlyDoors[i].transform.forward;
                        newNode.transform.position += (newNode.transform.forward.normalized * 35);
                        newNode.transform.parent = ln.readonlyDoors[i].transform.parent;
                        EndNode = (LevelNodePropable)newNode;
                        validEnd = true;
                        break;
                    }
                }
                if (ln.readonlyDoors.All(d => d.attachedTo != null))
                {
                    PlacedNodes[0].RemoveAt(PlacedNodes[0].IndexOf(ln));
                }
            }
        }

        yield return null;
    }

    public override IEnumerator Internal_LightPick()
    {
        yield return new YieldInstruction();
        PlaceLaserDoors();
    }

    protected void PlaceLaserDoors()
    {
        try
        {
            // For each configured depth, walks the main path from index 1, counting down only on
            // rooms whose class is not B; the room where the count hits 0 gets the laser door.
            // Depth 2 over classes [B, other, other] at indices 1 to 3 stops at index 3. If the
            // loop ends without the count reaching 0, trueDist stays 0 and the first room is used.
            for (int i = 0; i < LaserDoorDepths.Length; i++)
            {
                int Depth = LaserDoorDepths[i];
                int trueDist = 0;
                for (int j = 1; j < PlacedNodes[0].Count; j++)
                {
                    if (PlacedNodes[0][j].nodeClass != LevelNode1.NodeClass.B)
                        Depth--;
                    if (Depth == 0)
                    {
                        trueDist = j;
                        break;
                    }
                }

                LevelNode1 ln = PlacedNodes[0][trueDist];
                // The laser door sits on the doorway that leads to the next main-path room; First
                // throws if there is none, and the catch below logs it.
                DoorWay1 dw = ln.readonlyDoors.Where(d => d.attachedTo != null)
                    .Where(d => d.attachedTo.myLevelNode == PlacedNodes[0][trueDist + 1]).First();
                int doorIndex = 0;
                // Doorways wider than 12 use the second laser door prefab.
                if (dw.Dimension.x > 12)
                    doorIndex = 1;
                GameObject lockDown = Instantiate(LaserDoors[doorIndex]);
                LaserGrid lg = lockDown.GetComponentInChildren<LaserGrid>();
                lg.LockDownNode = ln;
                lockDown.transform.position = dw.transform.position;
                lockDown.transform.rotation = Quaternion.LookRotation(-dw.transform.forward);
                // Every room after the locked one is added to UnAggroableNodes.
                for (int j = trueDist + 1; j < PlacedNodes[0].Count; j++)
                {
                    UnAggroableNodes.Add(PlacedNodes[0][j]);
                }
            }
        }
        catch (Exception e)
        {
            // Any exception is logged and swallowed, which also skips the remaining depths.
            UnityEngine.Debug.LogError(e + " Caught and thrown manually");
        }
    }

    protected override LevelNode1 FindAndStoreAndReturnNewLevelNode()
    {
        // Returns the first scene room that is not yet in NonPlacedNodes and not of class E, F or
        // G, after adding it to NonPlacedNodes and recording its use; null when none remains.
        var lvlNodes = GameObject.FindObjectsOfType<LevelNode1>();
        for (int i = 0; i < lvlNodes.Length; i++)
        {
            var ln = lvlNodes[i];
            if (NonPlacedNodes.Contains(ln) == false)
            {
                if (ln.nodeClass == LevelNode1.NodeClass.F) continue;
                if (ln.nodeClass == LevelNode1.NodeClass.G) continue;
                if (ln.nodeClass == LevelNode1.NodeClass.E) continue;
                NonPlacedNodes.Add(ln);
                LevelGenManager.TheLevelGenManager.RecordLevelUseID(sceneIndex, ln.name, ln.nodeClass);
                return ln;
            }
        }

        return null;
    }

    protected override void Restart()
    {
        // E, F and G rooms keep their attachments; all others are detached, the main path is reset
        // to one empty list, and NonPlacedNodes is refilled with every scene room except the E, F
        // and G ones.
        var lvlNodes = GameObject.FindObjectsOfType<LevelNode1>();
        for (int i = 0; i < lvlNodes.Length; i++)
        {
            var ln = lvlNodes[i];
            if (ln.nodeClass == LevelNode1.NodeClass.F || ln.nodeClass == LevelNode1.NodeClass.G || ln.nodeClass == LevelNode1.NodeClass.E)
                continue;
            else
                ln.DetachFromAll();
        }
        PlacedNodes = new List<List<LevelNode1>>();
        PlacedNodes.Add(new List<LevelNode1>());
        NonPlacedNodes.Clear();
        List<LevelNode1> Miniboss = new List<LevelNode1>();
        foreach (var ln in lvlNodes)
            if (ln.nodeClass == LevelNode1.NodeClass.G || ln.nodeClass == LevelNode1.NodeClass.F || ln.nodeClass == LevelNode1.NodeClass.E)
                Miniboss.Add(ln);
        NonPlacedNodes.AddRange(lvlNodes);
        foreach (var ln in Miniboss)
            NonPlacedNodes.Remove(ln);
        connectedDoorWays.Clear();
    }
}
