using UnityEngine;
using System.Collections.Generic;
using IxdaRen.DynamicWaterSystem;

/// <summary>
/// Barrel spawn rules for the level generator. Each candidate ground hit is tried as a corner, then
/// a ledge, then open floor, and the first that passes wins.
/// </summary>
public class BarrelSpawn : MonoBehaviour, ISpawnable
{

    /// <summary>
    /// These counters are static and shared by every barrel, and nothing shown here changes them.
    /// </summary>
    public static int CornerSpawns = 0;
    public static int LedgeSpawns = 0;
    public static int MiddleSpawn = 0;

    /// <summary>
    /// Ran first in rigging up placement
    /// </summary>
	public static readonly float cornerRatio = 0.4f;
    /// <summary>
    /// These three ratios add up to 1, with 0.4 for corners, 0.4 for ledges and 0.2 for the middle.
    /// Nothing in this class reads them.
    /// </summary>
    public static readonly float ledgeRatio = 0.4f;
    public static readonly float middleRatio = 0.2f;

    /// <summary>
    /// Holds one probe ray with its hit and whether that hit counts as a wall. It is a class, so
    /// the loops below write into the array entries rather than copies.
    /// </summary>
    public class RayCastHelper
    {
        public Ray myRay;
        public RaycastHit myHit;

        public bool didHit;

        public RayCastHelper(Ray r)
        {
            myRay = r;
        }
    }

    /// <summary>
    /// tries to find a corner
    /// </summary>
    /// <returns>The corner.</returns>
    /// <param name="Position">Position.</param>
    /// <param name="Hit">Hit.</param>
    /// <param name="Node">Node.</param>
    /// <param name="spawner">Spawner.</param>
    public virtual ValidSpawn GetCorner(Vector3 Position, RaycastHit Hit, LevelNode1 Node, Spawner1 spawner)
    {
        // All probes start 1.1 units above the floor hit, which is roughly barrel height.
        Vector3 pos = Hit.point + Vector3.up * 1.1f;
        Vector3 newPos = pos;

        RayCastHelper[] rays = new RayCastHelper[4];
        rays[0] = new RayCastHelper(new Ray(pos, Vector3.left));
        rays[1] = new RayCastHelper(new Ray(pos, Vector3.right));
        rays[2] = new RayCastHelper(new Ray(pos, Vector3.forward));
        rays[3] = new RayCastHelper(new Ray(pos, Vector3.back));

        for (int i = 0; i < rays.Length; i++)
        {
            RayCastHelper helper = rays[i];
            // Layer 0 only. A non-convex mesh, or any collider that is not a mesh, counts as a
            // wall. Convex mesh props are ignored, so loose objects never make a corner.
            if (Physics.Raycast(helper.myRay, out helper.myHit, 1.5f, Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
            {
                MeshCollider mc = helper.myHit.collider as MeshCollider;
                if (mc != null)
                {
                    if (mc.convex == false)
                    {
                        helper.didHit = true;
                    }
                }
                else
                {
                    helper.didHit = true;
                }

                if (helper.didHit)
                {
                    // This uses the wall hit's distance, so the position shifts toward each wall
                    // found until it sits 1 unit from it. The second pass and the checks below
                    // then judge the result.
                    float dist = helper.myHit.distance - 1;
                    newPos += dist * helper.myRay.direction;
                }

                // The flag is reset so that only the second pass, run from the shifted position,
                // decides the corner.
                helper.didHit = false;
            }
        }

        // Second pass: the same four directions are cast again from the shifted position and the
        // results are kept.
        for (int i = 0; i < rays.Length; i++)
        {
            RayCastHelper helper = rays[i];
            helper.myRay.origin = newPos;
            if (Physics.Raycast(helper.myRay, out helper.myHit, 1.5f, Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
            {
                MeshCollider mc = helper.myHit.collider as MeshCollider;
                if (mc != null)
                {
                    if (mc.convex == false)
                    {
                        helper.didHit = true;
                    }
                }
                else
                {
                    helper.didHit = true;
                }
            }
        }

        //now we have 4 rays and we know the collision status of 4 walls surrounding the object at the spawn
        if ((rays[0].didHit ^ rays[1].didHit) && (rays[2].didHit ^ rays[3].didHit))
        {
            // Reject if anything already overlaps the barrel's base. The capsule runs from 0.1
            // above to 0.2 below the position, with radius 0.3.
            if (Physics.CheckCapsule(newPos + Vector3.up * 0.1f, newPos + Vector3.down * 0.2f, 0.3f))
            {
                return null;
            }

            // Reject if the floor is not within 1.4 units below, which happens when the shift
            // pushed the spot off the floor or through a wall.
            if (!Physics.Raycast(new Ray(newPos, Vector3.down), 1.4f, Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
            {
                return null;
            }

            // Cast down from 3 units above, including triggers, so that hazard volumes get hit.
            // Barrels must not spawn in damage zones or in water.
            Ray triggerTest = new Ray((newPos + Hit.normal + Vector3.up * 3f), Vector3.down);
            RaycastHit triggerCast;
            if (Physics.Raycast(triggerTest, out triggerCast, 10f, Strafe_Utils.AllLayersExcept(), QueryTriggerInteraction.Collide) && triggerCast.collider.isTrigger)
            {
                if (triggerCast.collider.GetComponent<PainTouch>() != null)
                {
                    return null;
                }

                if (triggerCast.collider.GetComponent<DynamicWater>() != null)
                {
                    return null;
                }
            }

            // savedParams 1 marks a corner spawn. Ledge spawns use 2 and center spawns use 3.
            return new ValidSpawn(SpawnableType, Quaternion.identity, newPos, Node, spawner) { savedParams = new float[] { 1f } };
        }

        return null;
    }

    /// <summary>
    /// tries to find a valid edge
    /// </summary>
    /// <returns>The edge.</returns>
    /// <param name="Position">Position.</param>
    /// <param name="Hit">Hit.</param>
    /// <param name="Node">Node.</param>
    /// <param name="spawner">Spawner.</param>
    public virtual ValidSpawn FindEdge(Vector3 Position, RaycastHit Hit, LevelNode1 Node, Spawner1 spawner)
    {
        // A ledge must be flat. The spot is rejected if the surface height varies by more than the
        // allowed tolerances.
        if (Spawner1.DoesSurfaceBreakHeightVariance(Hit, Position, 0.6f, 0.01f))
        {
            return null;
        }

        MeshCollider mc = Hit.collider as MeshCollider;
        if (mc != null)
        {
            // Convex meshes are treated as props, not level geometry, so nothing spawns on top of
            // them.
            if (mc.convex == true)
            {
                return null;
            }
        }

        Vector3 poseur = Hit.point + Vector3.up * 1.1f;

        // A sphere of radius 1 must be empty, so no wall or other object can sit right next to the
        // spot.
        if (Physics.CheckSphere(poseur + Vector3.up * 0.2f, 1f))
        {
            return null;
        }

        Ray test = new Ray(poseur, Vector3.down);
        RaycastHit hit;
        if (!Physics.Raycast(test, out hit, 1.4f, Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
        {
            return null;
        }

        // "rays" cast downward from 1 unit out in each direction, to find where the floor drops
        // away. "rays2" cast sideways and flag a wall in that direction.
        RayCastHelper[] rays = new RayCastHelper[4];
        float radius = 1f;
        rays[0] = new RayCastHelper(new Ray(poseur + Vector3.left * radius, Vector3.down));
        rays[1] = new RayCastHelper(new Ray(poseur + Vector3.right * radius, Vector3.down));
        rays[2] = new RayCastHelper(new Ray(poseur + Vector3.forward * radius, Vector3.down));
        rays[3] = new RayCastHelper(new Ray(poseur + Vector3.back * radius, Vector3.down));
        RayCastHelper[] rays2 = new RayCastHelper[4];
        float radius2 = 1f;
        rays2[0] = new RayCastHelper(new Ray(poseur, Vector3.left));
        rays2[1] = new RayCastHelper(new Ray(poseur, Vector3.right));
        rays2[2] = new RayCastHelper(new Ray(poseur, Vector3.forward));
        rays2[3] = new RayCastHelper(new Ray(poseur, Vector3.back));

        for (int i = 0; i < rays2.Length; i++)
        {
            RayCastHelper helper = rays2[i];
            if (Physics.Raycast(helper.myRay, out helper.myHit, radius2, Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
            {
                helper.didHit = true;
            }
        }

        for (int i = 0; i < rays.Length; i++)
        {
            RayCastHelper helper = rays[i];
            if (Physics.Raycast(helper.myRay, out helper.myHit, 2f, Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
            {
                MeshCollider mc2 = helper.myHit.collider as MeshCollider;
                // This tests the floor hit's mesh collider (mc), not mc2. mc can only be null or
                // non-convex at this point, so any downward hit counts as floor.
                if (mc != null)
                {
                    if (mc.convex == false)
                    {
                        helper.didHit = true;
                    }
                }
                else
                {
                    helper.didHit = true;
                }
            }
            else
            {
                // Reaching this branch means no floor within 2 units on that side, so the spot is
                // a drop-off. The base must still be free of overlaps.
                if (Physics.CheckCapsule(poseur + Vector3.up * 0.1f, poseur + Vector3.down * 0.3f, 0.3f))
                {
                    return null;
                }

                // A ledge needs a drop on a side with no wall, so an open edge is accepted but a
                // gap beside a wall is not. The first open side found wins.
                if (!rays2[i].didHit)
                {
                    return new ValidSpawn(SpawnableType, Quaternion.identity, poseur, Node, spawner) { savedParams = new float[] { 2f } };
                }
            }
        }

        return null;
    }
	/// <summary>
    ///  tries to find a valid center
    /// </summary>
    /// <returns>The center.</returns>
    /// <param name="Position">Position.</param>
    /// <param name="Hit">Hit.</param>
    /// <param name="Node">Node.</param>
    /// <param name="spawner">Spawner.</param>
    public virtual ValidSpawn FindCenter(Vector3 Position, RaycastHit Hit, LevelNode1 Node, Spawner1 spawner)
    {
        // Open floor needs a clear sphere of radius 2.5, centred 2.6 units up, so the barrel
        // stands well away from everything.
        Vector3 poseur = Hit.point + Vector3.up * 2.6f;
        if (Physics.CheckSphere(poseur, 2.5f))
        {
            return null;
        }

        // The same hazard test as for corners, but cast from Position rather than from the hit
        // point, starting 4 units up.
        Ray triggerTest = new Ray((Position + Hit.normal + Vector3.up * 4), Vector3.down);
        RaycastHit triggerCast;
        if (Physics.Raycast(triggerTest, out triggerCast, 10f, Strafe_Utils.AllLayersExcept(), QueryTriggerInteraction.Collide))
        {
            if (triggerCast.collider.isTrigger)
            {
                if (triggerCast.collider.GetComponent<PainTouch>() != null)
                {
                    return null;
                }

                if (triggerCast.collider.GetComponent<DynamicWater>() != null)
                {
                    return null;
                }
            }
        }

        // Position is used here, not Hit.point, so the spawn sits 1.1 units above the original
        // sample point.
        return new ValidSpawn(SpawnableType, Quaternion.identity, Position + Vector3.up * 1.1f, Node, spawner) { savedParams = new float[] { 3f } };
    }

    #region ISpawnable implementation

    /// <summary>
    /// returns your prefab
    /// </summary>
    /// <value>The type of the spawnable.</value>
    public virtual GameObject SpawnableType
    {
        get
        {
            return gameObject;
        }
    }

    /// <summary>
    /// returns your name at the end of the day
    /// </summary>
    /// <value>The spawn I.</value>
    public virtual string SpawnID
    {
        get
        {
            return this.gameObject.name;
        }
    }

    /// <summary>
    /// checks its type - ground, wall, roof type
    /// </summary>
    /// <returns><c>true</c>, if spawntype was acceptabled, <c>false</c> otherwise.</returns>
    /// <param name="type">Type.</param>
    public virtual bool AcceptableSpawntype(SpawnType type)
    {
        // Barrels only spawn on ground samples, never on walls or roofs.
        if (type == SpawnType.Ground)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// this runs finds a spawn that works.
    /// </summary>
    /// <returns>The corner.</returns>
    /// <param name="Position">Position.</param>
    /// <param name="Hit">Hit.</param>
    /// <param name="Node">Node.</param>
    /// <param name="spawner">Spawner.</param>
    public virtual ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 Node, Spawner1 spawner)
    {
        // The order sets the priority: a corner beats a ledge, and a ledge beats open floor.
        ValidSpawn corner = GetCorner(Position, Hit, Node, spawner);
        if (corner != null)
        {
            return corner;
        }

        ValidSpawn edge = FindEdge(Position, Hit, Node, spawner);
        if (edge != null)
        {
            return edge;
        }

        ValidSpawn center = FindCenter(Position, Hit, Node, spawner);
        if (center != null)
        {
            return center;
        }

        return null;
    }


    /// <summary>
    /// then we make sure it can spawn
    /// </summary>
    /// <returns><c>true</c>, if spawn test was runtimed, <c>false</c> otherwise.</returns>
    /// <param name="Spawn">Spawn.</param>
    /// <param name="G">G.</param>
    public virtual bool RuntimeSpawnTest(ValidSpawn Spawn, GameObject G)
    {
        Vector3 dir = Spawn.GetRotationInRoom() * Vector3.forward;
        Vector3 pos = Spawn.GetPositionInRoom(G);

        PointOctree<GameObject> waypointTree = Spawn.Owner.myOctree;
        // Rejects spots too close to other barrels or wooden crates, with a 5 unit spacing for
        // each. The check is skipped entirely when the room has no octree.
        if (waypointTree != null && !Spawn.Owner.HasSufficientSpace(pos, new System.Type[] { typeof(BarrelSpawn), typeof(WoodenCrate) }, new float[] { 5f, 5f }))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// this lets you run any finishing functions and optimize your cached scene data here
    /// </summary>
    /// <param name="Spawns">Spawns.</param>
    public virtual void StoreBakedData(List<ValidSpawn> Spawns) { }

    /// <summary>
    /// this lets you do anything you want with your gameobjects when it spawns in
    /// </summary>
    /// <param name="VS">V.</param>
    public virtual void PlacedByGeneration(ValidSpawn VS)
    {
        // Loose children are released from the barrel so they no longer follow it.
        this.transform.DetachChildren();
    }

    #endregion
    #region AI implementation

    /// <summary>
    /// Suggests the spawn can be overridden for AI controlled modifications as it sees fit when it sees fit
    /// </summary>
    /// <param name="Spawns">Spawns.</param>
    public virtual ValidSpawn SuggestSpawn(List<RoomWithRelevantSpawner> Spawns)
    {
        return null;
    }
    #endregion
}
