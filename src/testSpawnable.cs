/*
 * A minimal ISpawnable that identifies itself by its GameObject name, accepts only ground spawns,
 * places itself at the raycast hit facing the surface, and suggests a default spawn.
 */
using System.Collections.Generic;
using UnityEngine;

public class testSpawnable : MonoBehaviour, ISpawnable {
    public GameObject SpawnableType
    {
        get
        {
            return this.gameObject;
        }
    }

    public string SpawnID
    {
        get
        {
            return gameObject.name;
        }
    }

    public bool AcceptableSpawntype(SpawnType type)
    {
        // Every spawn type other than Ground is refused.
        if (type == SpawnType.Ground)
            return true;
        return false;
    }

    public ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 owner, Spawner1 Spawner)
    {
        // The position is Hit.point and the forward direction points along Hit.normal.
        return new ValidSpawn(gameObject, Quaternion.LookRotation(Hit.normal), Hit.point, owner, Spawner);
    }

    public void PlacedByGeneration(ValidSpawn VS)
    {
      
    }

    public bool RuntimeSpawnTest(ValidSpawn Spawn, GameObject G)
    {
        return false;
    }

    public void StoreBakedData(List<ValidSpawn> spawns)
    {
     
    }

    public ValidSpawn SuggestSpawn(List<RoomWithRelevantSpawner> RoomsAndSpawners)
    {
        return default(ValidSpawn);
    }
}
