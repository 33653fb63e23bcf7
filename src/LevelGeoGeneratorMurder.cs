/*
 * Extends the base generator with tile-connection limits, lock and start names and an airlock
 * list; ResetMZ clears only these and leaves base layout state alone.
 */
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

public class LevelGeoGeneratorMurder : LevelGeoGenerator {
    protected int tileConnection;
    public string StartingNodeName;
    public string smallLockIndex, bigLockIndex;
    public int minTileConnections = 1;
    public int maxTileConnections = 2;
    private List<LevelNode1> Airlocks = new List<LevelNode1>();

    public void ResetMZ()
    {
        // A fresh list rather than Clear, so any earlier reference keeps its old contents.
        Airlocks = new List<LevelNode1>();
        tileConnection = 0;
    }
    private string SceneName = string.Empty;
}
