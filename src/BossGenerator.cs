/*
 * Builds a boss level by loading scenes additively, one at a time, until a start node and an end
 * node are found. It then lifts the start node, indexes it and records both nodes as the only
 * placed layer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class BossGenerator : LevelGeoGenerator {

    public override IEnumerator Internal_GenerateLevelGEO() {
        // Layer 0 is created here so the two boss nodes can be added to it after the loop.
        PlacedNodes.Add(new List<LevelNode1>());

        LevelGenManager.GenerationStepLength = 2;
        //do until we get start and end boss nodes
        while (StartNode == null || EndNode == null) {
            yield return new YieldInstruction();
            if (AO == null) {
                if (StartNode == null) {
                    sceneIndex = startingNode;
                } else if (EndNode == null) {
                    sceneIndex = endingNode;
                } else {
                    sceneIndex = ValidNodes[LevelGenManager.Random.Next(0, ValidNodes.Count)];
                }
                // sceneIndex is set before the load so the node found later is recorded against
                // this scene.
                AO = Application.LoadLevelAdditiveAsync(sceneIndex);
            }
            if (!AO.isDone) {
                yield return new YieldInstruction();
            } else {
                if (StartNode != null && EndNode != null) {
                    LevelNode1 NewNode = FindAndStoreAndReturnNewLevelNode();
                    if (NewNode != null && NewNode.nodeClass != LevelNode1.NodeClass.B) {
                        ValidNodes.Remove(sceneIndex);
                        NumPlaced++;
                    }
                } else {
                    // If the loaded scene yields no usable node, the slot stays null and the next
                    // pass loads the same scene again.
                    if (StartNode == null) {
                        AO = null;
                        StartNode = FindAndStoreAndReturnNewLevelNode();
                    } else if (EndNode == null) {
                        EndNode = FindAndStoreAndReturnNewLevelNode();
                        AO = null;
                    }
                    AO = null;
                }
                //try again
                AO = null;
            }
        }
        // Only the start node is moved up 300 units before it indexes itself; the end node keeps
        // its loaded position.
        StartNode.transform.position = Vector3.up * 300;
        StartNode.indexSelf();
        PlacedNodes[0].Add(StartNode);
        PlacedNodes[0].Add(EndNode);
    }

    protected override LevelNode1 FindAndStoreAndReturnNewLevelNode() {
        var nodes = GameObject.FindObjectsOfType<LevelNode1>();
        foreach (LevelNode1 node in nodes) {
            // Nodes already taken are skipped, so each load returns a node from the newly added
            // scene or one that is still unclaimed.
            if (!NonPlacedNodes.Contains(node)) {
                // Nodes of class F, G or E are never picked here.
                if (node.nodeClass == LevelNode1.NodeClass.F ||
                   node.nodeClass == LevelNode1.NodeClass.G ||
                    node.nodeClass == LevelNode1.NodeClass.E) {
                    continue;
                }
                // The node is claimed before returning, and its use is logged with the scene it
                // came from.
                NonPlacedNodes.Add(node);
                LevelGenManager.TheLevelGenManager.RecordLevelUseID(sceneIndex, node.name, node.nodeClass);
                return node;
            }
        }
        return null;
    }
}
