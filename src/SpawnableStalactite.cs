using UnityEngine;
/// <summary>
/// Ceiling spawn on ProBuilder meshes, hanging over open floor between minDist and maxDist below.
/// </summary>
public class SpawnableStalactite : MonoBehaviour, ISpawnable
{
    public GameObject SpawnableType
    { get { return this.gameObject; } }

    public string SpawnID
    { get { return this.gameObject.name; } }//i.e. id for normal spawns in level

    public bool AcceptableSpawntype(SpawnType type)
    {
        if(type == SpawnType.Ceil)
        {
            return true;
        }
        return false;
    }
    public float minDist = 3f;
    public float maxDist = 5f;
    /// <summary>
    /// Test the color at the Looper tool's baked ray.  True if match.
    /// </summary>
    public ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 Node, Spawner1 spawn)
    {
        if(Hit.collider.gameObject.GetComponent<pb_Object>() == null)
        {
            return null;//not spawning alpha ceilings.
        }
        if (!Spawner1.DoesSurfaceBreakHeightVariance(Hit, Hit.point + Hit.normal, 1.25f, 0.1f))//minimum point amount for an elevation variation
        {
            // Casts straight down from the ceiling hit to find the floor beneath. With no floor
            // hit the spot is rejected.
            Ray RayFromBenith = new Ray(Hit.point, Vector3.down);
            RaycastHit rhit;
            if(Physics.Raycast(RayFromBenith, out rhit))
            {
                // Rejects PainTouch floors below and ceilings marked ManualSpawnSection.
                if(rhit.collider.gameObject.GetComponent<PainTouch>())
                {
                    return null;
                }
                if(Hit.collider.gameObject.GetComponent<ManualSpawnSection>())
                {
                    return null;
                }
                // The floor must be 3 to 5 units down by default, and a 1.5 radius sphere centered
                // 3.1 below the floor hit must touch nothing.
                if(rhit.distance >= minDist && rhit.distance <= maxDist)
                {
                    if(Physics.CheckSphere(rhit.point + Vector3.down * 3.1f, 1.5f))
                    {
                        return null;
                    }
                    // Stored 1 below the hit; PlacedByGeneration raises it by 1 again.
                    return new ValidSpawn(SpawnableType, Quaternion.identity, Hit.point + Vector3.down, Node, spawn);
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
        transform.position += Vector3.up;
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
            // Spacing is checked only against other stalactites at 10, and only when the room has
            // an octree.
            if (!Spawn.Owner.HasSufficientSpace(Pos, new System.Type[1] { typeof(SpawnableStalactite) }, new float[1] { 10f }))
            {
                return false;
            }

        }
        return true;
    }

    public void StoreBakedData(System.Collections.Generic.List<ValidSpawn> Spawns)
    {
        
    }
    public ValidSpawn SuggestSpawn(System.Collections.Generic.List<RoomWithRelevantSpawner> RoomsAndSpawners)
    {
        return null;
    }
}
