/*
 * Restart here differs from the cave generator's in two ways. StartNode is also detached, and
 * three empty placement lists are created instead of one. The nodes kept out of NonPlacedNodes are
 * the same: class F nodes and class G nodes other than FirstTrackPiece. Other generation and light
 * behaviour comes from the base class.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelGeoGeneratorCaveThree : LevelGeoGeneratorCave
{
    public int MinHubDistance;
    public int MaxHubDistance;
    public int SecondBranchDist;
    public int ThirdBranchDist;
    protected LevelNode1 HubBase;

    protected override void Restart()
    {

        LevelNode1[] allnodes = UnityEngine.Object.FindObjectsOfType<LevelNode1>();
        foreach (LevelNode1 currentNode in allnodes)
        {
            if (currentNode.nodeClass == LevelNode1.NodeClass.F) continue;
            if (currentNode.nodeClass == LevelNode1.NodeClass.G && currentNode != FirstTrackPiece) continue;

            currentNode.DetachFromAll();
        }

        // Three lists are created, so PlacedNodes[0] through [2] exist after every restart.
        PlacedNodes = new List<System.Collections.Generic.List<LevelNode1>>();
        PlacedNodes.Add(new List<LevelNode1>());
        PlacedNodes.Add(new List<LevelNode1>());
        PlacedNodes.Add(new List<LevelNode1>());
        NonPlacedNodes.Clear();

        List<LevelNode1> deduct = new List<LevelNode1>();

        foreach (LevelNode1 currentNode in allnodes)
        {
            if ((currentNode.nodeClass == LevelNode1.NodeClass.G &&
                    currentNode != FirstTrackPiece) || currentNode.nodeClass == LevelNode1.NodeClass.F)
                deduct.Add(currentNode);
        }


        NonPlacedNodes.AddRange(allnodes);
        foreach (LevelNode1 d in deduct)
        {
            NonPlacedNodes.Remove(d);
        }
        connectedDoorWays.Clear();
    }
}
