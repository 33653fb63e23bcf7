using UnityEngine;
using Serializable;
using System.Collections.Generic;
using System.Linq;

public class BigFire : MonoBehaviour, ISpawnable {

    public GameObject WallBurn;

    protected float WallChance = 0.85f;

    #region ISpawnable implementation

    public virtual GameObject SpawnableType {
        get {
            return gameObject;
        }
    }

    public virtual string SpawnID {
        get {
            return gameObject.name;
        }
    }

    public virtual bool AcceptableSpawntype(SpawnType type) {
        if (type == SpawnType.Wall ||
            type == SpawnType.Ground) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// This funciton should quickly and quietly test to see if an asset of this type can be placed here.
    /// Additionally, if the function is succesful, it should provide a ValidSpawn structure.
    /// </summary>
    /// <returns>The placement test.</returns>
    /// <param name="Position">
    /// Position to be tested
    /// </param>
    /// <param name="Hit">
    /// The RaycastHit that states where the raycast to determine position hit
    /// </param>
    /// <param name="Node">
    /// The LevelNode that's being considered
    /// </param>
    public virtual ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 Node, Spawner1 Spawner) {
        // Direction from the test position to the surface decides whether this counts as a wall or
        // ground placement.
        Vector3 Orientation = (Hit.point - Position).normalized;
        SpawnType myType = Spawner1.ConvertToSpawnType(Orientation);

        // if it's not more than height variance don't bother
        if (Spawner1.DoesSurfaceBreakHeightVariance(Hit, Position, 1f, .01f))
            return null;
        // Rejects spots where a sphere of radius 1 just off the surface already overlaps a
        // collider.
        if (Physics.CheckSphere(Hit.point + Hit.normal * 1.01f, 1f)) {
            return null;
        }
        // Wall fires need at least 1 unit of clearance below and 2 above, and a surface within 30
        // units in both directions.
        if (myType == SpawnType.Wall) {
            Ray ray = new Ray(Hit.point + Hit.normal * .1f, Vector3.down);
            RaycastHit hit2;

            if (Physics.Raycast(ray, out hit2, 30f)) {
                if (hit2.distance < 1f) {
                    return null;
                }
            }
            else {
                return null;
            }
            ray = new Ray(Hit.point + Hit.normal * .1f, Vector3.up);

            if (Physics.Raycast(ray, out hit2, 30f)) {
                if (hit2.distance < 2f) {
                    return null;
                }
            } else {
                return null;
            }
        }
        // savedParams[0] marks the placement kind, 0 for wall and 1 for ground, and SuggestSpawn
        // filters on that value.
        if (myType == SpawnType.Wall) {
            return new ValidSpawn(
                gameObject,
                Quaternion.LookRotation(Hit.normal),
                Hit.point + Hit.normal * .5f,
                Node, Spawner) { savedParams = new float[] { 0f } };
        } else if (myType == SpawnType.Ground) {
            // Casts down from 2 units above the spot, hitting triggers too, so a ground fire is
            // never baked on top of an existing PainTouch trigger.
            Ray ray = new Ray(Hit.point + Hit.normal * 0.65f + Vector3.up * 2f, Vector3.down);
            RaycastHit hit2;
            if (Physics.Raycast(ray, out hit2, 10f, Strafe_Utils.AllLayersExcept(), QueryTriggerInteraction.Collide)) {
                if (hit2.collider.isTrigger && hit2.collider.GetComponent<PainTouch>() != null) {
                    return null;
                }
            }
            return new ValidSpawn(
                gameObject,
                Quaternion.LookRotation(Hit.normal),
                Hit.point,
                Node, Spawner) { savedParams = new float[] { 1f } };
        }
        return null;
    }

    /// <summary>
    /// This should perform any last second testing, both for placing and for returning an GameObject.
    /// Ex: A mine shouldn't be placed to close to the player, even if originally laid before the player got there.
    /// If this test succeeds, it must assign the rotation, position, and parent itself.
    /// </summary>
    /// <returns><c>true</c>, if placement test was passed, <c>false</c> otherwise.</returns>
    /// <param name="Spawn">The ValidSpawn object storing the data.</param>
    /// <param name="G">The new GameObject
    /// </param>
    public virtual bool RuntimeSpawnTest(ValidSpawn Spawn, GameObject G) {
        Vector3 Normal = Spawn.GetRotationInRoom() * Vector3.forward;
        Vector3 Position = Spawn.GetPositionInRoom(G);
        PointOctree<GameObject> customOctree = Spawn.Owner.myOctree;
        // Keeps this fire at least 5 units from other fires, benches, upgrades, food dispensers
        // and crates already in the octree.
        if (customOctree != null &&
            !Spawn.Owner.HasSufficientSpace(
                Position,
                new System.Type[] { typeof(BigFire), typeof(Bench), typeof(UpgradeSpawnable), typeof(FoodDispenser), typeof(PowerUpCrate) },
                new float[] { 5, 5, 5, 5, 5 }
            )
        ) {
            return false;
        }
        // The fire must sit within 1 unit of a default-layer surface along its facing; it is
        // parented to that collider so it moves with it.
        Ray ray = new Ray(Position + Normal * 0.1f, -Normal);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 1f, Strafe_Utils.OnlyTheseLayers(LayerNumber.World))) {
            G.transform.parent = hit.collider.transform;
            return true;
        }
        return false;
    }

    public virtual void StoreBakedData(List<ValidSpawn> Spawns) {
        
    }

    public virtual void PlacedByGeneration(ValidSpawn VS) {

        // Probes from 0.2 in front back along -forward for up to 0.7 to find the surface the fire
        // was placed against.
        Ray ray = new Ray(transform.position + transform.forward * .2f, -transform.forward);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, .7f, Strafe_Utils.OnlyTheseLayers(LayerNumber.World))) {

            if (Spawner1.DoesSurfaceBreakHeightVariance(hit, ray.origin, 1.3f, .01f)) {
                Destroy(gameObject);
                return;
            } else {
                Quaternion rot = Quaternion.LookRotation(hit.normal);
                rot *= Quaternion.AngleAxis(Random.value * 360, Vector3.forward);
                // Adds a scorch decal just off the surface with random spin about the normal,
                // parented to the hit object.
                GameObject going = Instantiate(WallBurn, hit.point + hit.normal * .05f, rot) as GameObject;
                going.transform.localScale = Vector3.one * 5;
                going.transform.parent = hit.transform;
            }
        } else {
            Destroy(gameObject);
        }
        // Undoes the 0.2 forward offset and resets rotation so the fire stands upright regardless
        // of the surface normal.
        transform.position -= transform.forward*.2f;
        transform.rotation = Quaternion.identity;
    }

    public virtual ValidSpawn SuggestSpawn(List<RoomWithRelevantSpawner> RoomsAndSpawners) {
        if (LevelGenManager.CurrentZone == LevelGenManager.eCurrentZone.SpeedZone) {
            return null;
        }
        // Throws if RoomsAndSpawners is empty or the chosen room has no spawner for this prefab,
        // since First() needs a match.
        var roomSpawner = RoomsAndSpawners[LevelGenManager.Random.Next(0, RoomsAndSpawners.Count)];
        // we don't do a width and height test. There's no space for those in the specified halls.
        Spawner1 Spawner = roomSpawner.MySpawns.Where(s =>  s.ObjectToSpawn == gameObject).First();
        LevelGeoGenerator LGG = LevelGenManager.TheLevelGenManager.CurrentGeoGenerator;
        SerializableList list = Spawner.spawnsBySector[0];
        // we don't do a vertical test, they're the same for every instance of this object.
        List<ValidSpawn> ValidSpawnList = new List<ValidSpawn>();
        // With WallChance 0.85, about 85 of every 100 suggestions draw from wall spots and the
        // rest from ground spots.
        if (LevelGenManager.Random.NextDouble() < WallChance) {
            ValidSpawnList = list.myList.Where(v => v.savedParams[0] == 0).ToList();
        } else {
            ValidSpawnList = list.myList.Where(v => v.savedParams[0] == 1).ToList();
        }
        if (ValidSpawnList.Count == 0)
            return null;
        // if there's any more we want to check keep adding it here.
        return ValidSpawnList[LevelGenManager.Random.Next(0, ValidSpawnList.Count)];
    }

    #endregion
}
