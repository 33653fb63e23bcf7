/*
 * Lets the level generator place a teleporter piece only at runtime. The baking and suggestion
 * hooks return null or false, and RuntimeSpawnTest decides using saved progress and free space.
 */
using System.Collections.Generic;
using UnityEngine;
using DIE.AE;
using System;

public class TeleporterPiece : MonoBehaviour, ISpawnable {
    public enum TeleZone
    {
        Icarus,
        Canyon,
        Burbs
    }
    
    public TeleZone ZoneFoundIn = TeleZone.Icarus;

    public enum TeleID
    {
        two = 1,
        three = 2
    }
    
    public TeleID PieceID;

    public GameObject SpawnableType
    {
        get
        {
            return gameObject;
        }
    }

    public string SpawnID
    {
        get
        {
            return "crate_openable";
        }
    }

    public bool AcceptableSpawntype(SpawnType type)
    {
        return false;
    }

    public ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 Node, Spawner1 spawn)
    {
        return null;
    }

    public void PlacedByGeneration(ValidSpawn VS)
    {
        Rigidbody rb = GetComponentInChildren<Rigidbody>();
        rb.isKinematic = false;
    }

    public bool RuntimeSpawnTest(ValidSpawn Spawn, GameObject G)
    {
        // Each zone owns four save slots, and the piece's slot is zone * 4 + PieceID. It spawns
        // only if that slot is false and the slot before it is true. For example, Canyon (1) with
        // piece three (2) checks slot 6 and needs slot 5 to be set.
        if (STRAFESave.GetCachedSave().teleporterParts[((int)ZoneFoundIn * 4) + (int)PieceID] == true || STRAFESave.GetCachedSave().teleporterParts[(((int)ZoneFoundIn * 4) + (int)PieceID) - 1] == false)
        {
            return false;
        }
        PointOctree<GameObject> octree = Spawn.Owner.myOctree;
        Vector3 start = G.transform.position;
        Vector3 position = Spawn.GetPositionInRoom(G);
        // With no octree the space check is skipped; otherwise WoodenCrate is passed with a
        // distance of 5.
        if (object.Equals(octree, null) || Spawn.Owner.HasSufficientSpace(position, new Type[] { typeof(WoodenCrate) }, new float[] { 5f }))
        {
            return true;
        }
        return false;
    }

    public void StoreBakedData(List<ValidSpawn> Spawns)
    {
        //Not needed, PlacedByGeneration executes
    }

    public ValidSpawn SuggestSpawn(List<RoomWithRelevantSpawner> RoomsAndSpawners)
    {
        return null;
    }
}
