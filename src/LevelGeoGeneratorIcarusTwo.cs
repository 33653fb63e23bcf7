/*
 * Generates the Icarus Two layout in two stages from the scene's level nodes. The first stage
 * restarts the layout, attaches a node whose name contains "Open" to the grid's top node, sets a
 * free player start and fills holes. The second moves ClosingKeyNode away, rebuilds it and
 * attaches a "Closed" node to that open-door node, then fills holes again. Restart detaches every
 * LevelNode1, returns them all to NonPlacedNodes and leaves two empty placed stages, which the
 * first loop's condition reads.
 */
using SharpNeat.Utility;

using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Pathfinding;
using Vectrosity;

using Random = UnityEngine.Random;


public class LevelGeoGeneratorIcarusTwo : LevelGeoGenerator
{
    public int MerchantIndex;
    public int secondBranchDist;
    protected LevelNode1 Merchant;

    public int MinDistanceForSecondBranch;
    public int MaxDistanceForSecondBranch;
    
    protected LevelNode1 StartCardBranch;

    public GameObject DOORBLOCKER;

    public override IEnumerator Internal_GenerateLevelGEO()
    {
        #region Open keypad door thing
        List<LevelNode1> returnTargets = new List<LevelNode1>();

        // Retries from a fresh layout (Restart makes the stages) until stage one holds at least two
        // placed nodes whose names contain "Open", or until an open-door node attaches and the loop breaks early.
        while (PlacedNodes.Count < 2 || PlacedNodes[1].Count(s=> s.name.Contains("Open")) < 2)
        {
            Restart();
            // Waits a frame at a time until an unplaced node named with "Open" exists.
            while (NonPlacedNodes.FirstOrDefault(s=> s.name.Contains("Open")) == null)
            {
                yield return null;
            }

            LevelNode1 openKeyDoorStart = DragNewNodeOntoOpenDoor(NonPlacedNodes.First(s => s.name.Contains("Open")), LevelGenManager.TheLevelGenManager.gridLyout.TopNode);
            yield return null;
            PlaceNodes(1, true);
            LevelGenManager.TheLevelGenManager.playerStart = "FREE_SPAWN";
            LevelGenManager.TheLevelGenManager.playerStartNode = "Start";
            if (openKeyDoorStart != null)
            {
                returnTargets.Add(openKeyDoorStart);
                break;
            }
        }
        // FillHoles is retried once per frame until it reports success.
        while (!FillHoles(m => m * 2))
        {
            yield return null;
        }

        yield return null;
        #endregion

        #region Close keypad door thing

        // Waits until the last placed stage holds as many nodes as remain unplaced.
        while (PlacedNodes.Last().Count != NonPlacedNodes.Count)
        {
            yield return null;
        }

        // Both exits of the body break, so it runs at most once.
        while (PlacedNodes.Last().Count == NonPlacedNodes.Count)
        {
            ClosingKeyNode.transform.position = new Vector3(100f, 100f, 100f);
            yield return null;
            RebuildClosingKey();
            yield return null;

            while (NonPlacedNodes.First(s => s.name.Contains("Closed")).gameObject == null)
            {
                yield return null;
            }
            // The closed-door node is attached to the open-door node kept from stage one.
            LevelNode1 closedDoorThingStart = DragNewNodeOntoClosedDoor(NonPlacedNodes.First(s => s.name.Contains("Closed")), returnTargets[0]);
            yield return null;

            if (closedDoorThingStart == null)
            {
                break;
            }

            returnTargets.Add(closedDoorThingStart);
            break;

        }
        yield return null;
        while (!FillHoles(m => m*2))
        {
            yield return null;
        }
        #endregion
    }

    public GameObject KeyCard;

    public GameObject arcadeMachine;
    protected override void Restart()
    {
        LevelNode1[] levelNodes = FindObjectsOfType<LevelNode1>();

        for (int i = 0; i < levelNodes.Length; i++)
        {
            LevelNode1 node = levelNodes[i];
            node.DetachFromAll();
        }
        // Two empty stages, as the first loop in Internal_GenerateLevelGEO expects.
        PlacedNodes = new List<List<LevelNode1>>();
        PlacedNodes.Add(new List<LevelNode1>());
        PlacedNodes.Add(new List<LevelNode1>());
        NonPlacedNodes.Clear();
        NonPlacedNodes.AddRange(levelNodes);
        connectedDoorWays.Clear();

        Debug.Log("Restarting");
    }
    private int doorColor = 0;
}
