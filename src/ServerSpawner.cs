/*
 * Decides where a server spawnable may go in a level and adjusts it once it is placed. GetCorner
 * looks for a floor corner and BakedPlacementTest looks for a wall spot; each uses rays and
 * overlap checks and returns a ValidSpawn or null. RuntimeSpawnTest rechecks a spawn against room
 * spacing and the wall behind it, then parents the object to that wall. PlacedByGeneration pulls
 * the object back, then hides or scatters its children. Only the Wall spawn type is accepted.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ServerSpawner : MonoBehaviour, ISpawnable {

    public GameObject SpawnableType
    {
        get { return gameObject; }
    }

    public string SpawnID
    {
        get { return gameObject.name; }
    }

    public ValidSpawn GetCorner(Vector3 Position, RaycastHit Hit, LevelNode1 Node, Spawner1 Spawner)
    {
        Vector3 p = Hit.point + Vector3.up * 1.1f;
        Vector3 np = p;
        BarrelSpawn.RayCastHelper[] rays = new BarrelSpawn.RayCastHelper[4];

        rays[0] = new BarrelSpawn.RayCastHelper(new Ray(p, Vector3.left));
        rays[1] = new BarrelSpawn.RayCastHelper(new Ray(p, Vector3.right));
        rays[2] = new BarrelSpawn.RayCastHelper(new Ray(p, Vector3.forward));
        rays[3] = new BarrelSpawn.RayCastHelper(new Ray(p, Vector3.back));

        for (int i = 0; i < rays.Length; i++)
        {
            BarrelSpawn.RayCastHelper ray = rays[i];
            // Only World-layer colliders within 1.5 count. A convex MeshCollider is ignored, while
            // a non-convex mesh or any other collider type counts as a wall.
            if (Physics.Raycast(ray.myRay, out ray.myHit, 1.5f, Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
            {
                MeshCollider thrownitencoll = ray.myHit.collider as MeshCollider;
                if (thrownitencoll != null)
                {
                    if (!thrownitencoll.convex)
                    {
                        ray.didHit = true;
                    }
                }
                else
                {
                    ray.didHit = true;
                }
                if (ray.didHit)
                {
                    // Pushes the point by the wall hit distance minus 1 along each wall
                    // direction; e.g. distance 1.3 moves it 0.3.
                    float PushoutDist = ray.myHit.distance - 1;
                    // Each hit leaves the point 1 unit from that wall, so a wall 0.4 away pushes
                    // the point 0.6 away from it.
                    np += PushoutDist * ray.myRay.direction;
                }

                ray.didHit = false;
            }
        }

        for (int i = 0; i < rays.Length; i++)
        {
            BarrelSpawn.RayCastHelper ray = rays[i];
            // The second pass recasts all four rays from the adjusted point to see which sides
            // still have a wall within 1.5.
            ray.myRay.origin = np;
            if (Physics.Raycast(ray.myRay, out ray.myHit, 1.5f, Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
            {
                MeshCollider thrownitencoll = ray.myHit.collider as MeshCollider;
                if (thrownitencoll != null)
                {
                    if (!thrownitencoll.convex)
                    {
                        ray.didHit = true;
                    }
                }
                else
                {
                    ray.didHit = true;
                }
            }
        }

        // The XOR on each axis requires a wall on exactly one of left/right and exactly one of
        // forward/back, which is a corner. Walls on both opposite sides, or on neither, fail.
        if (rays[0].didHit ^ rays[1].didHit)
        {
            if (rays[2].didHit ^ rays[3].didHit)
            {
                // The small capsule of radius 0.3 around the point must touch nothing on any
                // layer, and a World floor must lie within 1.4 below.
                if (Physics.CheckCapsule(np + Vector3.up *0.1f, (np + Vector3.down *0.2f),0.3f))
                {
                    return null;
                }

                if (!Physics.Raycast(new Ray(np, Vector3.down), 1.4f, Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
                {
                    return null;
                }

                return new ValidSpawn(SpawnableType, Quaternion.identity, np, Node, Spawner) { savedParams = new float[] { 1 } };
            }
        }

        return null;
    }

    public bool AcceptableSpawntype(SpawnType type)
    {
        if (type == SpawnType.Wall)
        {
            return true;
        }
        return false;
    }

    public ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 Node, Spawner1 Spawner)
    {
        //first, check if we're really close to the normal
        Vector3 myPoint = Vector3.zero;

        // Starts 0.2 out from the wall along its normal and looks down up to 2 for a floor; with
        // no floor there is no spawn.
        Ray r = new Ray(Hit.point + Hit.normal * 0.2f,Vector3.down);

        RaycastHit h;

        if (Physics.Raycast(r, out h, 2f))
        {
            Vector3 old = h.point;
            RaycastHit extra = h;
            // A copy of the floor hit, shifted 2.4 out from the wall, goes to
            // DoesSurfaceBreakHeightVariance with an origin 2.2 out. A true result rejects the
            // spot, and h.point is then set back to the real floor point.
            extra.point = h.point + Hit.normal * 2.4f;

            if (Spawner1.DoesSurfaceBreakHeightVariance(extra, r.origin + Hit.normal * 2.2f, 2.3f,0.1f))
            {
                return null;
            }
            h.point = old;
            //move you forward so you are actually straight on the ground instead of close to it
            myPoint = h.point - Hit.normal * 0.2f;
        }
        else
        {
            return null;
        }

        // The detector starts 2.5 above myPoint and 0.1 out from the wall. It is aimed along the
        // original probe direction from Position to Hit.point and must meet the wall within 0.5.
        Ray detector = new Ray(myPoint + Vector3.up * 2.5f + Hit.normal * 0.1f, (Hit.point - Position).normalized); 
        // A sphere of radius 1, centred 1.2 further out from the wall, must overlap nothing.
        if (Physics.CheckSphere(detector.origin + Hit.normal * 1.2f, 1f))
        {
            return null;
        }

        RaycastHit Data;

        if (Physics.Raycast(detector, out Data, 0.5f))
        {
            if (Spawner1.DoesSurfaceBreakHeightVariance(Data, detector.origin, 2.3f, 0.1f))
            {
                return null;
            }

            // Four capsules of radius 0.5 at height 1.1 must all be empty. One runs 1.5 each way
            // along the wall, one runs straight out from 0.65 to 6, and two more run out at 1.5 to
            // either side. Turning the normal ±90° about up gives the along-wall direction.
            if (Physics.CheckCapsule(myPoint + Data.normal * 0.65f + Vector3.up * 1.1f + Quaternion.AngleAxis(90, Vector3.up) * Data.normal * 1.5f, myPoint + Data.normal * 0.65f + Vector3.up * 1.1f + Quaternion.AngleAxis(-90f, Vector3.up) * Data.normal * 1.5f, 0.5f))
            {
                return null;
            }

            if (Physics.CheckCapsule(myPoint + Data.normal * 0.65f + Vector3.up * 1.1f, myPoint + Data.normal * 6f + Vector3.up * 1.1f, 0.5f))
            {
                return null;
            }

            if (Physics.CheckCapsule(myPoint + Quaternion.AngleAxis(90, Vector3.up) * Data.normal * 1.5f + Data.normal * 0.65f + Vector3.up * 1.1f, myPoint + Quaternion.AngleAxis(90, Vector3.up) * Data.normal * 1.5f + Data.normal * 6f + Vector3.up * 1.1f, 0.5f))
            {
                return null;
            }

            if (Physics.CheckCapsule(myPoint + Quaternion.AngleAxis(-90, Vector3.up) * Data.normal * 1.5f + Data.normal * 0.65f + Vector3.up * 1.1f, myPoint + Quaternion.AngleAxis(-90, Vector3.up) * Data.normal * 1.5f + Data.normal * 6f + Vector3.up * 1.1f, 0.5f))
            {
                return null;
            }

            Ray PainCheck = new Ray(myPoint + Vector3.up * 2f, Vector3.down);
            RaycastHit PainHit;

            // Casts down from 2 above with triggers included. If the first hit within 10 is a
            // trigger carrying PainTouch, the spot is rejected.
            if (Physics.Raycast(PainCheck, out PainHit, 10f, Strafe_Utils.AllLayersExcept(),QueryTriggerInteraction.Collide))
            {
                if (PainHit.collider.isTrigger && PainHit.collider.GetComponent<PainTouch>() != null)
                {
                    return null;
                }
            }

            return new ValidSpawn(gameObject, Quaternion.LookRotation(Data.normal, Vector3.up), myPoint + Data.normal * 0.4f
            , Node, Spawner);
        }

        return null;
    }

    public bool RuntimeSpawnTest(ValidSpawn Spawn, GameObject G)
    {
        // BakedPlacementTest sets a spawn's forward to the wall normal, so the rays below, cast
        // along -myOuterDirection, head back toward the wall.
        Vector3 myOuterDirection = Spawn.GetRotationInRoom() * Vector3.forward;

        Vector3 myRightDirection = Spawn.GetRotationInRoom() * Vector3.right;

        Vector3 myLocation = Spawn.GetPositionInRoom(G);

        if (Spawn.Owner.myOctree != null)
        {
            // Runs only when the owning room has an octree. Each type is listed at the same index
            // as its value: Bench 7, ScrapCrate 7, FoodDispenser 6, ServerSpawner 5,
            // UpgradeSpawnable 5.
            if (!Spawn.Owner.HasSufficientSpace(myLocation,
                                                new Type[]{
                typeof(Bench)
                , typeof(ScrapCrate)
                , typeof(FoodDispenser)
                , typeof(ServerSpawner),
                typeof(UpgradeSpawnable)
            },
                                                new float[]{
                7f
                , 7f
                , 6f
                , 5f,5f
            })
                )
            {
                return false;
            }
        }

        Ray r = new Ray(myLocation + Vector3.up * 0.5f, -myOuterDirection);

        RaycastHit Data;

        Transform parenttoSet;

        // Three rays start 0.5 up, one at the centre and one 2 to each side. Each must hit the
        // World layer within 2 on something that has no ScriptedMovement and is not a
        // MonsterCloset with a nonempty myInsides; any miss fails the test.
        if (Physics.Raycast(r, out Data, 2f, Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
        {
            //don't spawn on moving platforms
            if (Data.collider.gameObject.GetComponent<ScriptedMovement>())
            {
                return false;
            }
            //dont spawn in monster closets.
            MonsterCloset temp = Data.collider.gameObject.GetComponent<MonsterCloset>();
            if (temp != null && temp.myInsides.Count > 0)
            {
                return false;
            }

            // Only the centre hit supplies the parent, and it is applied only after all three rays
            // pass.
            parenttoSet = Data.collider.transform;
        }
        else
        {
            return false;
        }

        r.origin = myLocation + Vector3.up * 0.5f + myRightDirection * 2f;

        if (Physics.Raycast(r, out Data, 2f, Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
        {
            if (Data.collider.gameObject.GetComponent<ScriptedMovement>())
            {
                return false;
            }

            MonsterCloset temp = Data.collider.gameObject.GetComponent<MonsterCloset>();
            if (temp != null && temp.myInsides.Count > 0)
            {
                return false;
            }
        }
        else
        {
            return false;
        }


        r.origin = myLocation + Vector3.up * 0.5f + myRightDirection * -2f;

        if (Physics.Raycast(r, out Data, 2f, Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
        {
            if (Data.collider.gameObject.GetComponent<ScriptedMovement>())
            {
                return false;
            }

            MonsterCloset temp = Data.collider.gameObject.GetComponent<MonsterCloset>();
            if (temp != null && temp.myInsides.Count > 0)
            {
                return false;
            }
        }
        else
        {
            return false;
        }

        G.transform.parent = parenttoSet;

        return true;
    }

    public void StoreBakedData(List<ValidSpawn> spawns)
    {
        
    }

    public void PlacedByGeneration(ValidSpawn VS)
    {
        // Moves the object 0.4 back against its facing, opposite to the 0.4 outward offset that
        // BakedPlacementTest gives along the wall normal.
        transform.position -= transform.forward * 0.4f;

        //sometimes theyre full
        foreach (Transform T in transform.Cast<Transform>().ToList()) // makes box disappear sometimes.
        {
            // Children are walked from a copied list because reparenting removes them from this
            // transform mid-loop. Each is hidden about half the time, but only when
            // LevelGenManager.Random exists; otherwise none are hidden.
            if (LevelGenManager.Random != null && LevelGenManager.Random.NextDouble() > 0.5)
            {
                T.gameObject.SetActive(false);
                continue;
            }

            // Each kept child moves up to the grandparent and gets a non-kinematic Rigidbody, so
            // every child needs a Rigidbody.
            T.parent = T.parent.parent;
            T.GetComponent<Rigidbody>().isKinematic = false;

            // Both pickers give 0 to 59, so after subtracting 30 each angle is -30 to 29 degrees;
            // for example, a pick of 45 becomes a 15 degree turn.
            int leftright = LevelGenManager.Random != null ? LevelGenManager.Random.Next(0, 60) : UnityEngine.Random.Range(0, 60);
            int frontback = LevelGenManager.Random != null ? LevelGenManager.Random.Next(0, 60) : UnityEngine.Random.Range(0, 60);
            leftright -= 30;
            frontback -= 30;

            T.rotation *= Quaternion.Euler(new Vector3(0, leftright, frontback));
        }
    }

    public ValidSpawn SuggestSpawn(List<RoomWithRelevantSpawner> RoomsAndSpawners)
    {
        return null;
    }
}
