using UnityEngine;

/// <summary>
/// Ground spawn on an uneven edge next to PizzaSauce, turned toward the sauce.
/// </summary>
public class SpawnablePump : MonoBehaviour, ISpawnable
{
    public Material PizzaSauce;
    public float GroundToSauceMaxDist = 3;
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
            return this.gameObject.name;
        }
    }//i.e. id for normal spawns in level

    public bool AcceptableSpawntype(SpawnType type) {
        if(type == SpawnType.Ground)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Test the color at the Looper tool's baked ray.  True if match.
    /// </summary>
    public ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 Node, Spawner1 spawn) {
        // Never placed on PizzaSauce itself or on a PainTouch collider.
        if (CanyonSpawnHelper.DoesRayHitUseMaterial(Hit, new Material[] { PizzaSauce }))
        {
            return null;
        }
        if (Hit.collider.GetComponent<PainTouch>())
        {
            return null;
        }
        // Unlike ore and stalactites, only surfaces that do break the height variance qualify
        // here.
        if (Spawner1.DoesSurfaceBreakHeightVariance(Hit, Hit.point + Hit.normal, 0.5f, 0.5f))//minimum point amount for an elevation vr
        {
            // Probes 1 unit left, right, forward and back from 1 above the hit. The first ray in
            // that order reaching PizzaSauce within GroundToSauceMaxDist + 1 (4 by default) sets
            // the direction.
            Ray[] RaysDown = new Ray[4]
            {
                new Ray(Hit.point + Vector3.up + Vector3.left, Vector3.down),
                new Ray(Hit.point + Vector3.up + Vector3.right, Vector3.down),
                new Ray(Hit.point + Vector3.up + Vector3.forward, Vector3.down),
                new Ray(Hit.point + Vector3.up + Vector3.back, Vector3.down)
            };
            RaycastHit[] rhits = new RaycastHit[4];
            int RightRay = -1;
            for(int i = 0; i < 4; i ++)
            {
                if(Physics.Raycast(RaysDown[i], out rhits[i], GroundToSauceMaxDist + 1) && rhits[i].distance <= GroundToSauceMaxDist + 1)
                {
                    if(CanyonSpawnHelper.MaterialFromRayHit(rhits[i]) == PizzaSauce)
                    {
                        RightRay = i;
                        break;
                    }
                }
            }
            if(RightRay == -1)
            {
                return null;
            }
            // Steps toward the sauce point in tenths: 0, 0.1 up to 0.9 of the way, always at hit
            // height plus 1.
            for(float Last2Checks = 0; Last2Checks < 10; Last2Checks ++)
            {
                Vector3 Tp = rhits[RightRay].point;
                Tp.y = Hit.point.y + 1f;
                Ray Spot = new Ray(Vector3.Lerp(Hit.point + Vector3.up, Tp, Last2Checks/10f), Vector3.down);
                RaycastHit SpotHit;
                if(Physics.Raycast(Spot, out SpotHit))
                {
                    if ( CanyonSpawnHelper.MaterialFromRayHit(SpotHit) == PizzaSauce)
                    {
                        // Both lerp ends sit 1 above the hit, so 1.96 lower puts the pump 0.96
                        // below hit height. It faces the sauce, turned -45 degrees about Y.
                        return new ValidSpawn(this.SpawnableType,
                                                Quaternion.LookRotation((Tp - (Hit.point + Vector3.up)).normalized) * Quaternion.AngleAxis(-45f, Vector3.up),
                                                Spot.origin + Vector3.down * 1.96f,
                                                Node,
                                                spawn);

                    }
                }
            }
           
        }
        return null;
    }

    /// <summary>
    /// Called when the object is spawned successfully by geometry generation. Use PlacedByGeneration(VS) to customize the spawned object accordingly with scripting.
    /// </summary>
	public void PlacedByGeneration(ValidSpawn VS)
    {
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
        PointOctree<GameObject> BarrelRoomOctree = Spawn.Owner.myOctree;
        Vector3 Pos = Spawn.GetPositionInRoom();
        if (BarrelRoomOctree != null)
        {
            // Without a room octree the space check is skipped and the spawn is kept.
            if (!Spawn.Owner.HasSufficientSpace(Pos, new System.Type[1] { typeof(SpawnableOre) }, new float[1] { 10f }))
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
