using UnityEngine;

/// <summary>
/// Wall spawn set against a flat wall close above a floor, facing out along the wall normal.
/// </summary>
public class SpawnableOre : MonoBehaviour, ISpawnable
{
    public Material[] MatsICanSpawnOn;

    public Material PizzaSauce;

    public GameObject SpawnableType
    { get { return this.gameObject; } }

    public string SpawnID
    { get { return this.gameObject.name; } }//i.e. id for normal spawns in level

    public bool AcceptableSpawntype(SpawnType type)
    {
        if (type == SpawnType.Wall)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Test the color at the Looper tool's baked ray.  True if match.
    /// </summary>
    public ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 Node, Spawner1 spawn)
    {
        // Needs an even wall, and rejects spots within 4 units of any crust PizzaInteractable,
        // which scans the scene on every call.
        if (!Spawner1.DoesSurfaceBreakHeightVariance(Hit, Hit.point + Hit.normal, 2f, 0.1f))//minimum point amount for an elevation variation
        {
            PizzaInteractable[] PII = FindObjectsOfType<PizzaInteractable>();
            for(int i = 0; i < PII.Length; i ++)
            {
                if(PII[i].isCrust && Vector3.Distance(PII[i].transform.position, Hit.point) < 4f)
                {
                    return null;
                }
            }
            Ray DownRay = new Ray(Hit.point + Hit.normal, Vector3.down);
            RaycastHit DownHit;
            // Rejects when there is no ground below the spot or it uses PizzaSauce.
            if (!Physics.Raycast(DownRay, out DownHit) || CanyonSpawnHelper.MaterialFromRayHit(DownHit) == PizzaSauce)
            {
                return null;
            }
            DownRay.origin = DownHit.point + DownHit.normal * 0.3f;
            if (!CanyonSpawnHelper.DoesRayHitUseMaterial(Hit, MatsICanSpawnOn))
            {
                return null;
            }
            if (Physics.Raycast(DownRay, out DownHit))
            {
                // Rejects a PizzaBarrel directly below; the floor must be closer than 1.5.
                if (DownHit.collider.gameObject.GetComponent<PizzaBarrel>())
                {
                    return null;
                }
                if (DownHit.distance < 1.5f)
                {
                    Ray WallRay = new Ray(DownHit.point + Vector3.up * 2.3f, -Hit.normal);
                    RaycastHit WallHit;
                    // A second ray into the wall from the final height, at most 1.2 long, must hit
                    // an even surface as well.
                    if (Physics.Raycast(WallRay, out WallHit, 1.2f) && !Spawner1.DoesSurfaceBreakHeightVariance(WallHit, WallRay.origin, 2f, 0.1f))
                    {
                        // The position is 2.3 above the floor hit, pulled 0.8 back against the
                        // wall normal.
                        return new ValidSpawn(SpawnableType, Quaternion.LookRotation(Hit.normal, Vector3.up), DownHit.point + Vector3.up * 2.3f - Hit.normal * 0.8f, Node, spawn);
                    }
                }
            }

        }
        return null;
    }

    public Vector3 prevPos;
    public void PlacedByGeneration(ValidSpawn VS)
    {
        prevPos = transform.position;
    }

    /// <summary>
    /// Spawnables with this interface are spawned at runtime. This test happens to see 
    /// if we can still place the object where it was spawned in geometry gen last load.
    /// 
    /// THIS IS FALSE IF THE PLACEMENT TEST FORBIDS THIS CONTENT TO BE IN THIS ROOM.
    /// 
    /// IN SAID CASE, IT ABORTS/DESTROYS THE GAMEOBJECT.
    /// </summary>
    public bool RuntimeSpawnTest(ValidSpawn Spawn, GameObject G)
    {
        PointOctree<GameObject> RoomOctree = Spawn.Owner.myOctree;
        Vector3 PosCopy = Spawn.GetPositionInRoom();
        Quaternion RotationCopy = Spawn.GetRotationInRoom();
        // Both runtime checks only run when the room has an octree; without one the spawn is
        // always kept.
        if(RoomOctree != null)
        {
            if(!Spawn.Owner.HasSufficientSpace(PosCopy, new System.Type[] { typeof(SpawnableOre) }, new float[] { 10f }))
            {
                return false;
            }
            // Also needs a wall within 1 unit behind the stored spot.
            if(!Physics.Raycast(PosCopy, RotationCopy * -transform.forward, 1f, Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
            {
                return false;
            }
           
        }
        return true;
    }

    public void StoreBakedData(System.Collections.Generic.List<ValidSpawn> Spawns)
    {
    
    }
    /// <summary>
    /// This is the open spawn pass. Nothing spawns here. Only Spawnables.SpawnOnWake.cs objects do.
    /// </summary>
    public ValidSpawn SuggestSpawn(System.Collections.Generic.List<RoomWithRelevantSpawner> RoomsAndSpawners)
    {
        return null;
    }
}
