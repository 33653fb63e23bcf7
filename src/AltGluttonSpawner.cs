/*
 * Decides whether and where a ground-only spawnable object may be placed during level generation.
 * BakedPlacementTest builds a randomly rotated candidate just above the hit point. It rejects the
 * candidate if the surface height varies too much or a sphere check finds colliders, and it uses a
 * smaller, lower sphere inside monster closets. RuntimeSpawnTest later rejects a candidate when
 * the owning level node reports too little space around the listed spawner types. The storage,
 * placement and suggestion hooks do nothing or return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AltGluttonSpawner : MonoBehaviour, ISpawnable
{
    public GameObject SpawnableType
    {
        get
        {
            // Objects whose name contains "Hungry" report a null spawnable type, and all others
            // offer their own GameObject.
            if (this.name.Contains("Hungry"))
            {
                return null;
            }
            return this.gameObject;
        }
    }
    public string SpawnID
    {
        get
        {
            return this.gameObject.name;
        }
    }

    public bool AcceptableSpawntype(SpawnType type)
    {
        if (type == SpawnType.Ground)
            return true;
        else
            return false;
    }
    public ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 owner, Spawner1 spawner)
    {
        // Yaw is drawn uniformly from 0 to 360 degrees, and the candidate sits 0.3 units above the
        // hit point.
        ValidSpawn validSpawn = new ValidSpawn(this.gameObject, Quaternion.Euler(0, 360 * UnityEngine.Random.value, 0), Hit.point + new Vector3(0, 0.3f,0), owner, spawner);
        var t = Spawner1.GetSectionType(owner, validSpawn);
        // Monster closets check a sphere of radius 0.6 centred 0.7 up, and other sections check
        // radius 1.5 centred 1.7 up.
        if (t == LevelSection.SectionType.MonsterCloset)
        {
            if (Spawner1.DoesSurfaceBreakHeightVariance(Hit, Position, 0.3f, 0.5f))
                return null;
            if (Physics.CheckSphere(Hit.point + new Vector3(0, 0.7f, 0), 0.6f))
                return null;
            return validSpawn;
        }
        else
        {
            if (Spawner1.DoesSurfaceBreakHeightVariance(Hit, Position, 1f, 0.5f))
                return null;
            bool tooClose = Physics.CheckSphere(Hit.point + new Vector3(0, 1.7f, 0), 1.5f);
            if (tooClose)
                return null;
            return validSpawn;
        }
    }
    public bool RuntimeSpawnTest(ValidSpawn Spawn, GameObject G)
    {
        PointOctree<GameObject> octree = Spawn.Owner.myOctree;
        var oldPos = G.transform.position;
        var newPos = Spawn.GetPositionInRoom(G);

        // The type and distance arrays pair by index, so Hive1 goes with 6 and BigFire with 4. The
        // space check is skipped entirely when the owner has no octree.
        if (octree != null && !Spawn.Owner.HasSufficientSpace(newPos, new Type[] { typeof(AltGluttonSpawner), typeof(Turret_Controller), typeof(Hive1), typeof(BigFire) }, new float[] { 10, 10, 6, 4 }))
            return false;
        return true;
    }
    public void StoreBakedData(List<ValidSpawn> spawns)
    {
    }
    public void PlacedByGeneration(ValidSpawn VS)
    {
    }
    public ValidSpawn SuggestSpawn(List<RoomWithRelevantSpawner> RoomsAndSpawners)
    {
        return null;
    }

}
