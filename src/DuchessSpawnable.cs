/*
 * Its only working check is the runtime spawn test. The type check returns false, the baked test
 * and suggestion return null, and the store and placement hooks are empty. The runtime test
 * rejects spots that are crowded by the listed types. It then needs three parallel rays, cast
 * against the room's forward direction, to each hit something without a KeyDoor within 1.5 units.
 * Finally it parents the object to whatever lies below.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DuchessSpawnable : MonoBehaviour, ISpawnable
{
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
            return "UpgradeMachineSpawnable";
        }
    }

    public bool AcceptableSpawntype(SpawnType type)
    {
        return false;
    }

    public ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 Node, Spawner1 Spawner)
    {
        return null;
    }

    public void PlacedByGeneration(ValidSpawn VS)
    {
    }

    public bool RuntimeSpawnTest(ValidSpawn Spawn, GameObject G)
    {
        var rotationInRoom = Spawn.GetRotationInRoom() * Vector3.forward;
        var vector3_1 = Spawn.GetRotationInRoom() * Vector3.right;
        var positionInRoom = Spawn.GetPositionInRoom(G);
        positionInRoom = positionInRoom + Vector3.up;
        var myOctree = Spawn.Owner.myOctree;
        // The space check runs only when the owner has an octree. Each type pairs with the float
        // at the same index, so Bench gets 10 and the other five get 5.
        if (myOctree != null && !Spawn.Owner.HasSufficientSpace(positionInRoom, new System.Type[6]
        {
            typeof (Bench),
            typeof (ScrapCrate),
            typeof (TestKeyCard),
            typeof (BigFire),
            typeof (SparkSpawnable),
            typeof (UpgradeSpawnable)
        }, new[]
        {
            10f,
            5f,
            5f,
            5f,
            5f,
            5f
        }))
            return false;
        // All three rays start one unit above the spawn position. They are spread along the room's
        // rotated right vector (left, centre, right) and point opposite its rotated forward
        // vector.
        var ray1 = new Ray(positionInRoom - vector3_1, -rotationInRoom);
        var ray2 = new Ray(positionInRoom, -rotationInRoom);
        var ray3 = new Ray(positionInRoom + vector3_1, -rotationInRoom);
        RaycastHit hitInfo;
        // The test fails if any ray misses, or if any hit's root object carries a KeyDoor.
        if (!Physics.Raycast(ray1, out hitInfo, 1.5f) || hitInfo.collider.transform.root.GetComponent<KeyDoor>() != null || (!Physics.Raycast(ray2, out hitInfo, 1.5f) || hitInfo.collider.transform.root.GetComponent<KeyDoor>() != null || (!Physics.Raycast(ray3, out hitInfo, 1.5f) || hitInfo.collider.transform.root.GetComponent<KeyDoor>() != null)))
            return false;
        // Parenting is optional: if nothing lies within 4 units below, the object keeps its parent
        // and the test still passes.
        if (Physics.Raycast(new Ray(positionInRoom, Vector3.down), out hitInfo, 4f))
            G.transform.parent = hitInfo.collider.transform;
        return true;
    }

    public void StoreBakedData(List<ValidSpawn> Spawns)
    {
    }

    public ValidSpawn SuggestSpawn(List<RoomWithRelevantSpawner> RoomsAndSpawners)
    {
        return null;
    }
}
