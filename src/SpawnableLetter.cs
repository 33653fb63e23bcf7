using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// One MainLetter per level resets the shared Letters list; every other letter adds itself in
/// OnEnable.
/// </summary>
public class SpawnableLetter : MonoBehaviour, ISpawnable
{
    public static List<SpawnableLetter> Letters;
    protected List<SpawnableLetter> orderedLetters;
    public bool MainLetter;
    protected int letterCount;
    /// <summary>
    /// Call only on the MainLetter, the only one that creates orderedLetters. Letters are ordered
    /// by the nodes in PlacedNodes[0], and the Nth letter shows child N, so each letter needs a
    /// child for every letter found.
    /// </summary>
    public void SetLetters()
    {
        LevelGeoGenerator LGG = LevelGenManager.TheLevelGenManager.CurrentGeoGenerator;
        foreach(LevelNode1 L in LGG.PlacedNodes[0])
        {
            foreach(SpawnableLetter SL in Letters)
            {
                if(SL.transform.parent == L.transform)
                {
                    orderedLetters.Add(SL);

                }
            }
        }
        foreach(SpawnableLetter SL in orderedLetters)
        {
            SL.transform.GetChild(letterCount).gameObject.SetActive(true);
            letterCount++;
        }
    }
    public void OnEnable()
    {
        // The MainLetter counts one secret unless it is about to be destroyed, and starts fresh
        // lists. It must enable before the others, or they return early while Letters is null or
        // join an older list.
        if(MainLetter)
        {
            if(LevelGenManager.TheLevelGenManager.loops <= 0)
            {
                LevelGenManager.TheLevelGenManager.SecretsInThisLevel++;
            }
            Letters = new List<SpawnableLetter>();
            orderedLetters = new List<SpawnableLetter>();
        }
        if(Letters == null)
        {
            return;
        }
        if(!MainLetter)
        {
            Letters.Add(this);
        }
        // On any later loop the letter is destroyed, but only after it was added to Letters.
        if(LevelGenManager.TheLevelGenManager.loops > 0)
        {
            Destroy(gameObject);
            return;
        }
    }
    public GameObject SpawnableType
    { get { return this.gameObject; } }

    public string SpawnID
    { get { return "Standard-Biped"; } }//i.e. id for normal spawns in level

    public bool AcceptableSpawntype(SpawnType type)
    {
        if (type == SpawnType.Ground)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Test the color at the Looper tool's baked ray.  True if match.
    /// </summary>
    public ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 owner, Spawner1 Spawner)
    {
        if (Spawner1.DoesSurfaceBreakHeightVariance(Hit, Position, 1f, 0.5f))//minimum point amount for an elevation variation
        {
            return null;
        }
        // Rejects spots where a 1.5 radius sphere centered 1.7 above the hit touches anything.
        if(Physics.CheckSphere(Hit.point + new Vector3(0f, 1.7f, 0), 1.5f))
        {
            return null;
        }
        // Random yaw, placed 0.3 above the ground hit.
        return new ValidSpawn(gameObject, Quaternion.Euler(0, 360 * Random.value, 0), Hit.point + new Vector3(0, 0.3f, 0), owner, Spawner);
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
        Vector3 AdjustedPosition = G.transform.position;
        Vector3 PosCopy = Spawn.GetPositionInRoom(G);
        if(RoomOctree != null)
        {
            // Spacing is checked only against other SpawnableLetter objects, at 15.
            if(!Spawn.Owner.HasSufficientSpace(PosCopy, new System.Type[]{typeof(SpawnableLetter)}, new float[]{15f}))
            {
                return false;
            }
           
        }
        return true;
    }

    public void StoreBakedData(List<ValidSpawn> spawns)
    {
        
    }
    public void PlacedByGeneration(ValidSpawn VS)
    {
        // Raised 3 units and parented to the owning node.
        transform.position += Vector3.up * 3;
        transform.SetParent(VS.Owner.transform);
    }
    /// <summary>
    /// This is the open spawn pass. Nothing spawns here. Only Spawnables.SpawnOnWake.cs objects do.
    /// </summary>
    public ValidSpawn SuggestSpawn(List<RoomWithRelevantSpawner> RoomsAndSpawners)
    {
        return null;
    }
}
