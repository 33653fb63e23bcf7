/*
 * Places a weapon corpse during level generation against a wall or on the ground, and sets it up
 * once placed. The baked test picks wall or ground from the probe direction and stores the type in
 * savedParams[0], 0 for wall and 1 for ground. StoreBakedData then appends the indices of nearby
 * ground spawns. At runtime RuntimeSpawnTest checks spacing and surfaces and parents the object,
 * and PlacedByGeneration shows the matching body parts, plays child particles and sets up the gun
 * pickup.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeaponCorpseSpawnable : MonoBehaviour, ISpawnable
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
        if (type == SpawnType.Wall || type == SpawnType.Ground) { return true; }
        return false;
    }
    #endregion

    public StrafeMan_Controller.Zone currentZone;

    /// <summary>
    /// WallGuy is shown for wall spawns and GroundTop for ground ones, and GroundLegs is moved to a
    /// neighbouring ground spawn; a non-empty FullBodies replaces that split for wall spawns.
    /// </summary>
    public GameObject WallGuy, GroundTop, GroundLegs;
	public GameObject[] FullBodies;
    #region METHODS

    public ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 Node, Spawner1 Spawner)
    {
        ValidSpawn returnSpawn = null;

        Vector3 direction = (Hit.point - Position).normalized;
        // The probe direction runs from Position to the hit.
        SpawnType outType = Spawner1.ConvertToSpawnType(direction);

        if (outType == SpawnType.Wall)
        {
            returnSpawn = CheckWallType(Position, Hit, Node, Spawner);

            if (returnSpawn != null)
            {
                // A failed wall check falls through to the final null, because the ground branch
                // needs a Ground type.
                return returnSpawn;
            }
        }

        if (outType == SpawnType.Ground)
        {
            // Returns true if the difference in height between two points is greater than the allowable variance
            if (Spawner1.DoesSurfaceBreakHeightVariance(Hit, Position, 1f, .05f)) { return null; }

            // Needs a clear 0.5-radius sphere 1.2 above the hit.
            if (Physics.CheckSphere(Hit.point + Vector3.up * 1.2f, .5f))
            {
                return null;
            }

            Ray TallerPlayerRay = new Ray(Hit.point + Vector3.up * 4f, Vector3.down);
            RaycastHit TallerPlayerResult;
            // Triggers are included so that a PainTouch volume anywhere in the 10-unit drop from 4
            // units up rejects the spot.
            if (Physics.Raycast(TallerPlayerRay, out TallerPlayerResult, 10f, Strafe_Utils.AllLayersExcept(), QueryTriggerInteraction.Collide))
            {
                if (TallerPlayerResult.collider.isTrigger && TallerPlayerResult.collider.GetComponent<PainTouch>() != null)
                {
                    return null;
                }
            }
            // The stored 1 marks this as a ground spawn.
            return new ValidSpawn(this.gameObject, Quaternion.identity, Hit.point, Node, Spawner)
            {
                savedParams = new float[] { 1f }
            };
        }

        return null;
    }

    void Start() {
        // Caches the current zone when the object starts.
        currentZone = StrafeMan_Controller.CurrentZone;
    }

    //Called when a spawn is placed by the generation process (after it has been validated). 
    //Should be used to set the object up; parenting or activating subobjects
    public void PlacedByGeneration(ValidSpawn VS)
    {
        if (VS.ObjectType == null) { return; }
        // A ground spawn with FullBodies returns here, so no part is toggled, no particles play
        // and no pickup is set up.
        if (VS.savedParams[0] == 1f && FullBodies != null && FullBodies.Length > 0) { return; }
        if (VS.savedParams[0] == 0f) {
            WallGuy.SetActive(true);
            GroundTop.SetActive(false);
        }
        else {
            WallGuy.SetActive(false);
            GroundTop.SetActive(true);
            // Adds a random yaw before aligning to the floor.
            GroundTop.transform.rotation *= Quaternion.Euler(0f, LevelGenManager.Random.Next(0, 360), 0f);
            Ray toGround = new Ray(GroundTop.transform.position + Vector3.up * .3f, Vector3.down);
            RaycastHit hit;
            if (Physics.Raycast(toGround, out hit, 1.5f, Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
            {
                // Keeps the forward and tilts up to the floor normal found within 1.5 below a
                // start point 0.3 above the top.
                GroundTop.transform.rotation = Quaternion.LookRotation(GroundTop.transform.forward, hit.normal);
            }
            else
            {
                // With no World floor under it, the whole corpse is removed.
                Destroy(this.gameObject);
                return;
            }
        }

		if (FullBodies.Length == 0)
		{
			// Picks one stored entry; after StoreBakedData entries past index 0 are indices into
			// the spawner's AllSpawns list of nearby ground corpses, used to place the legs there.
			// With no stored neighbour the legs stay at the corpse.
			if (VS.savedParams.Length == 0) { return; }
			int index = LevelGenManager.Random.Next (1, VS.savedParams.Length);
			// The stored index is a float cast to int: with savedParams [1, 4, 7], an index of 2
			// reads AllSpawns[7].
			Vector3 Position = index < VS.savedParams.Length ? VS.MySpawner.AllSpawns [(int)VS.savedParams [index]].GetPositionInRoom () : GroundLegs.transform.position;
			GroundLegs.transform.position = Position;

            Ray toGround = new Ray(Position + Vector3.up * .5f, Vector3.down);
            RaycastHit hit;
            if (Physics.Raycast(toGround, out hit, 1f, Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
            {
                // Parents to the floor collider, keeping the world pose.
                GroundLegs.transform.SetParent(hit.collider.transform, true);
                GroundLegs.transform.rotation = Quaternion.LookRotation(GroundLegs.transform.forward, hit.normal);
            }
            else
            {
                // Only the legs are removed when no World floor lies within 1 below; the rest
                // stays.
                Destroy(GroundLegs);
            }
			GroundLegs.transform.rotation *= Quaternion.Euler (0f, LevelGenManager.Random.Next (0, 360), 0f);
		}
		else
		{
			// Reached only by wall spawns here, because ground spawns with FullBodies returned
			// earlier; one random body is shown.
			FullBodies [LevelGenManager.Random.Next (0, FullBodies.Length)].SetActive (true);
		}

		ParticleSystem[] childParticles = GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < childParticles.Length; i++)
        {
            childParticles[i].Play();
        }

        RandomGunPickUp pickup = GetComponentInChildren<RandomGunPickUp>();
        // The owner node is set before PickPossibilities runs.
        pickup.myNode = VS.Owner;
        pickup.PickPossibilities();
    }

    public bool RuntimeSpawnTest(ValidSpawn Spawn, GameObject G)
    {
        Vector3 pos = Spawn.GetPositionInRoom(G);

        PointOctree<GameObject> myOctree = Spawn.Owner.myOctree;
        if (myOctree != null)
        {
            // The distance list has one entry per type in the same order: 10 for other corpses, 5
            // for upgrades, 4 for benches and crates, and 8 for server spawners. The check runs
            // only when the owner has an octree.
            if (!Spawn.Owner.HasSufficientSpace(pos, new System.Type[] { typeof(WeaponCorpseSpawnable), typeof(UpgradeSpawnable), typeof(Bench), typeof(ScrapCrate), typeof(ServerSpawner) }
            , new float[] { 10f, 5, 4f, 4f, 8f }))
            {
                return false;
            }
        }

        Ray underCheck = new Ray(pos, Vector3.down);
        RaycastHit hit;
        // Something must lie within 2 units below, for wall spawns too.
        if (!Physics.Raycast(underCheck, out hit, 2f))
        {
            return false;
        }

        Vector3 forward = Spawn.GetRotationInRoom() * Vector3.forward;
        Vector3 position = Spawn.GetPositionInRoom(G);
        if (Spawn.savedParams[0] == 0f)
        {
			Ray toWall = new Ray (position + forward * .1f, -forward);

			// Casts 0.5 back into the wall from 0.1 in front of it.
			if (Physics.Raycast (toWall, out hit, .5f, Strafe_Utils.AllLayersExcept (LayerNumber.IgnorePlayerWeapons, LayerNumber.Items))) {                
				G.transform.SetParent (hit.collider.transform, true);
				// The object is parented before this test, so a ScriptedMovement collider still
				// becomes the parent even though the spawn is rejected.
				if (hit.collider.gameObject.GetComponent<ScriptedMovement> () == null) {
					return true;
				}
			}
			return false;
        }
        else
        {
            Ray toGround = new Ray(position + Vector3.up * .5f, Vector3.down);
            if (Physics.Raycast(toGround, out hit, 1f, Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
            {
                // Ground spawns pass even if no World floor is found; the parent then stays
                // unchanged.
                G.transform.SetParent(hit.collider.transform, true);
            }
        }
        return true;

    }

    //Takes the full list of baked spawns in an ILevelNodeComponent and reduces the list down to just what should be saved on the IComponent
    public void StoreBakedData(List<ValidSpawn> spawns)
    {
        for (int i = 0; i < spawns.Count; i++)
        {
            ValidSpawn toSave = spawns[i];

            List<float> newValues = new List<float>();
            if (toSave.savedParams.Length > 0)
            {
                // Index 0 keeps the type flag; neighbour indices follow it.
                newValues.Add(toSave.savedParams[0]);
            }

			for (int j = 0; j < spawns.Count; j++) { //Add any full corpses in the same section that are within 10 meters
				ValidSpawn potentialCorpse = spawns [j];
				if (potentialCorpse.mySection != toSave.mySection) { continue; }
				// Only ground spawns count. Entries already rewritten keep their flag at index 0,
				// so the rewrite order does not change this test.
				if (potentialCorpse.savedParams [0] != 1f) { continue; }

				if (Vector3.Distance (potentialCorpse.Position, toSave.Position) < 10f) {
					if (i != j) {
						newValues.Add ((float)j);
					}
				}

			}

            // For a wall spawn at index 1 with a ground spawn at index 2 in the same section 6
            // units away, the result is [0, 2].
            toSave.savedParams = newValues.ToArray();
        }
    }
    #endregion

    protected ValidSpawn CheckWallType(Vector3 Position, RaycastHit Hit, LevelNode1 Node, Spawner1 Spawner)
    {
        
        Vector3 direction = (Hit.point - Position).normalized;
        SpawnType outType = Spawner1.ConvertToSpawnType(direction);

        if (outType == SpawnType.Wall)
        {

            // A wall surface needs a tighter height variance than a ground one.
            if (Spawner1.DoesSurfaceBreakHeightVariance(Hit,Position,.5f, .05f) ) { return null; }

            // The space 1.1 out from the probe origin along the wall normal must be clear.
            if(Physics.CheckSphere(Position + Hit.normal * 1.1f, .5f)) { return null; }
            // This spot is 2 units back from the wall, along the probe toward Position.
            Vector3 aboveSpot = Hit.point - direction * 2f;
            Ray PlayerRay = new Ray(aboveSpot, Vector3.down);
            RaycastHit PlayerResult;
            if (Physics.Raycast(PlayerRay, out PlayerResult, 3f))
            {
                // A floor within 1 unit below that spot rejects the wall.
                if (PlayerResult.distance <= 1f)
                {
                    return null;
                }

                // The floor there must be flat, with a clear capsule of radius 0.5 from 0.51 to 5
                // above it.
                if (!Spawner1.DoesSurfaceBreakHeightVariance(PlayerResult, aboveSpot, 1.8f, .1f) && !Physics.CheckCapsule(PlayerResult.point + Vector3.up * .51f, PlayerResult.point + Vector3.up * 5f, .5f))
                {

                    // Looks for a PainTouch trigger from 1 unit out from the wall and 4 up.
                    Ray TallerPlayerRay = new Ray(Hit.point + Hit.normal + Vector3.up * 4f, Vector3.down);
                    RaycastHit TallerPlayerResult;
                    if (Physics.Raycast(TallerPlayerRay, out TallerPlayerResult, 10f, Strafe_Utils.AllLayersExcept(), QueryTriggerInteraction.Collide))
                    {
                        if (TallerPlayerResult.collider.isTrigger && TallerPlayerResult.collider.GetComponent<PainTouch>() != null)
                        {
                            return null;
                        }
                    }

                    // A new float[1] holds 0, the wall flag, and the rotation faces along the wall
                    // normal.
                    return new ValidSpawn(this.gameObject, Quaternion.LookRotation(Hit.normal), Hit.point, Node, Spawner)
                    {
                        savedParams = new float[1]
                    };
                }
            }
        }
        return null;
    }


    public ValidSpawn SuggestSpawn(List<RoomWithRelevantSpawner> RoomsAndSpawners)
    {
        // This spawnable never suggests spawns.
        return null;
    }
}
