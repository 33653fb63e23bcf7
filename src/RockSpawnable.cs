/*
 * Decides where a rock may be placed during level generation and finishes it once placed.
 * BakedPlacementTest turns a ground raycast hit into a candidate ValidSpawn, then drops it if the
 * surface is too uneven, uses a material not in MatsICanSpawnOn, or has a collider above it.
 * RuntimeSpawnTest later refuses rooms of class B and spots too close to certain other spawned
 * types. PlacedByGeneration turns on one weighted-random child, then sinks and spins the rock.
 */
using UnityEngine;
using System.Collections.Generic;

public class RockSpawnable : MonoBehaviour, ISpawnable {
	public Material[] MatsICanSpawnOn;

    public GameObject SpawnableType {
        get { return gameObject;  }
    }

    public string SpawnID {
        get { return gameObject.name; }
    }

    public bool AcceptableSpawntype(SpawnType type) {
        if (type == SpawnType.Ground)
            return true;

        return false;
    }

    public ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 Node, Spawner1 spawner) {

        // The candidate is built before any test runs. Its yaw comes from UnityEngine.Random, not
        // LevelGenManager.Random, and it sits 0.3 above the hit point.
        ValidSpawn temp = new ValidSpawn(gameObject,
                                               Quaternion.Euler(0,360 * Random.value, 0),
                                               Hit.point + new Vector3(0, 0.3f, 0),
                                               Node,
                                               spawner);

        if (Spawner1.DoesSurfaceBreakHeightVariance(Hit, Position, 3, 0.75f)) {
			return null;
		}

        if (!CanyonSpawnHelper.DoesRayHitUseMaterial(Hit, MatsICanSpawnOn)) {
			return null;
		}

        // A sphere of radius 1.5 centred 1.7 above the hit covers heights 0.2 to 3.2 above the
        // point. Any collider overlapping that space rejects the spot.
        bool Found = Physics.CheckSphere(Hit.point + new Vector3(0, 1.7f, 0), 1.5f);

        if (Found) {
            return null;
        }

        return temp;
    }

    public void PlacedByGeneration(ValidSpawn VS) {
        // The child choice and the rotation on the later line both draw from
        // LevelGenManager.Random, in this order.
        GameObject G = (GameObject)GetComponent<WeightedRandom>().RandomObject(LevelGenManager.Random.NextDouble());
        G.SetActive(true);
        transform.position += Vector3.down * 0.5f;
        transform.Rotate(new Vector3(0, (float)(LevelGenManager.Random.NextDouble() * 360), 0));
    }

    public bool RuntimeSpawnTest(ValidSpawn Spawn, GameObject G) {
        if (Spawn.Owner.nodeClass == LevelNode1.NodeClass.B)
            return false;
		
		PointOctree<GameObject> Octree = Spawn.Owner.myOctree;
        Vector3 PosInRoom = Spawn.GetPositionInRoom(G);

        if(Octree != null) {
            // The type and distance arrays pair by index, so Hive1 goes with 6 and RockSpawnable
            // with 20. Adding a type needs a distance at the same position. This check only runs
            // when the room has an octree.
            if(!Spawn.Owner.HasSufficientSpace(PosInRoom,
                new System.Type[] { typeof(Glutton2_Controller), typeof(Turret_Controller), typeof(Hive1), typeof(BigFire), typeof(Brick_Controller), typeof(RockSpawnable) },
                new float[] { 10f, 10f, 6f, 4, 20f, 20 })) {
                return false;
            }
        }

        return true;
    }

    public void StoreBakedData(List<ValidSpawn> Spawns) {
       
    }

    public ValidSpawn SuggestSpawn(List<RoomWithRelevantSpawner> RoomsAndSpawners) {
        return null;
    }
}
