using UnityEngine;
using System.Collections.Generic;

public class WallFire : MonoBehaviour, ISpawnable
{
    #region PROPERTIES
    //Spawnable is a prefab that specifies what particular prefab is to spawn.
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
    }

    public bool AcceptableSpawntype(SpawnType type)
    {
        if (type == SpawnType.Wall) { return true; }
        return false;
    }
    #endregion

    #region METHODS

    public ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 owner, Spawner1 Spawner)
    {
        // Rejects walls whose surface varies more than allowed around the hit.
        if (Spawner1.DoesSurfaceBreakHeightVariance(Hit, Position, 3f, 1f))
        {
            return null;
        }

        // The 3-unit sphere centred 3.2 units off the wall must be empty, leaving 0.2 units of
        // clearance from the wall itself.
        if (Physics.CheckSphere(Hit.point + Hit.normal * 3.2f, 3f))
        {
            return null;
        }

        Ray toGround = new Ray(Hit.point + Hit.normal * .1f, Vector3.down);
        RaycastHit HitGround;

        // The spot must sit at least 4 units above floor found within 30; no floor at all also
        // rejects it.
        if (Physics.Raycast(toGround, out HitGround, 30f)) {
            if (HitGround.distance < 4f)
            {
                return null;
            }
        }
        else
        {
            return null;
        }

        toGround =  new Ray(Hit.point + Hit.normal * .1f, Vector3.up);
        // Likewise needs a ceiling within 30 units but no closer than 3.5.
        if (Physics.Raycast(toGround, out HitGround, 30f))
        {
            if (HitGround.distance < 3.5f)
            {
                return null;
            }
        }
        else
        {
            return null;
        }
        return new ValidSpawn(this.gameObject, Quaternion.LookRotation(Hit.normal), Hit.point, owner, Spawner);
    }

    public bool RuntimeSpawnTest(ValidSpawn Spawn, GameObject G)
    {
        // Only nodes of class C accept wall fires at runtime.
        if (Spawn.Owner.nodeClass != LevelNode1.NodeClass.C) { return false; }
        Vector3 forward = Spawn.GetRotationInRoom() * Vector3.forward;
        Vector3 pos = Spawn.GetPositionInRoom(G);
        // Casts back toward the wall from just in front of it so the fire is parented to whatever
        // collider it sits on, moving with it.
        Ray secondPlayerRay = new Ray(pos + forward * .1f, -forward);

        RaycastHit hit;
        // Layers 18 and 19 are ignored so those objects cannot become the parent.
        if (Physics.Raycast(secondPlayerRay, out hit, .5f, Strafe_Utils.AllLayersExcept(LayerNumber.IgnorePlayerWeapons, LayerNumber.Items)))
        {
            G.transform.parent = hit.collider.transform;
            return true;
        }
        return false;
    }

    //Takes the full list of baked spawns in an ILevelNodeComponent and reduces the list down to just what should be saved on the IComponent
    public void StoreBakedData(List<ValidSpawn> spawn)
    {

    }

    //Called when a spawn is placed by the generation process (after it has been validated). 
    //Should be used to set the object up; parenting or activating subobjects
    public void PlacedByGeneration(ValidSpawn VS)
    {

    }

    public ValidSpawn SuggestSpawn(List<RoomWithRelevantSpawner> RoomsAndSpawners)
    {
        return null;
    }
    #endregion
}
