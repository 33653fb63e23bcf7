/*
 * Turns a body part into gore once spawned: Spawn or SpawnSilent, which work only when Prune is
 * set, raise a flag that LateUpdate acts on in play mode. On the first such frame the loud path
 * creates one randomly chosen gib prefab at this position. It also scatters random chunks, sticky
 * meat chunks, blood and an optional plug, pushes the pieces with impulses, recurses into a child
 * spawner, and strips this object's joints, rigidbodies and colliders. After that, and on the
 * silent path where only the stripping happens, each LateUpdate pins the local position and scale
 * to the prune values, and under a root whose name ends in "Ragdoll" it disables the component
 * after more than ten frames. Outside low-performance mode, alternate textures are applied once
 * each to the main and random gibs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode]
public class GibSpawner : MonoBehaviour
{
    /// <summary>
    /// Prefab placed at a fixed local position and Euler rotation under this object's parent when
    /// the loud spawn first runs.
    /// </summary>
    [System.Serializable]
    public class PlugPos
    {
        public GameObject GO;
        public Vector3 Pos;
        public Vector3 Rot;
    }
    /// <summary>
    /// Pool of main gib prefabs; one is chosen uniformly per spawn, and an empty array makes the
    /// spawn only strip this object's physics.
    /// </summary>
    public GameObject[] Gibs;
    /// <summary>
    /// Set on the first spawn, to the new gib or to this object when Gibs is empty, so null means
    /// the one-time spawn work has not run yet.
    /// </summary>
    private GameObject pickedGib;
    public bool Prune;
    /// <summary>
    /// When set, the spawn also runs initializeGib on the first GibSpawner found under the first
    /// child transform.
    /// </summary>
    public bool GibChildren;
    /// <summary>
    /// Impulse size along LocalSpawnForceAxis for the picked gib's direct children; initializeGib
    /// may replace it with a random roll before that impulse is applied, as traced there.
    /// </summary>
    public float SpawnForce;
    public bool saveCurrentPosAsFinal;
    public GameObject[] blood;
    public GameObject[] randomGibs;
    public SpawnForceAxis LocalSpawnForceAxis = SpawnForceAxis.Z;
    private bool Spawned;
    public GameObject activateDebug;
    public PlugPos Plug;
    /// <summary>
    /// This and pruneFinalScale are forced onto the local transform every LateUpdate once spawned.
    /// </summary>
    public Vector3 pruneFinalPosition;
    public Vector3 pruneFinalScale;
    /// <summary>
    /// Exclusive upper bound of the random chunk count before scaling, so the default of 1 always
    /// yields zero chunks.
    /// </summary>
    public int randomMaxGibs = 1;
    /// <summary>
    /// Scales both the random chunk count and NumChunksToSpawn, truncating toward zero; for example
    /// 3 chunks at 0.5 gives 1.
    /// </summary>
    public float GibLimiterPercentage = 0.5f;
    ParticleSystem[] myBloodSprays;
    /// <summary>
    /// These arrays are filled once in Start, and RemoveStuff destroys what they hold, so Start
    /// must have run before any spawn.
    /// </summary>
    CharacterJoint[] joints;
    Rigidbody[] rigids;
    Collider[] cols;
    Rigidbody[] parentRigid;
    /// <summary>
    /// Set to true on every LateUpdate that sees Spawned.
    /// </summary>
    public bool Gibed;


    #region Sticky Gib Meat Chunk Spawn
    /// <summary>
    /// Origin and rotation for the sticky meat chunks; without it none are spawned.
    /// </summary>
    public Transform StickyGibSpawnRef;
    public MeatChunk[] StickyGibPrefabs;

    private List<GameObject> preload = new List<GameObject>();
    /// <summary>
    /// Scaled in place by GibLimiterPercentage when the chunks spawn.
    /// </summary>
    public int NumChunksToSpawn = 3;

    /// <summary>
    /// These bounds go into the chunk spawn parameters, with the min value in x and the max in y
    /// for speed and scale, and the angle as the spread.
    /// </summary>
    public float MinStickyGibVelocity = 10f;
    public float MaxStickyGibVelocity = 25f;
    public float MaxStickyGibAngle = 30f;
    public float MinStickyGibScale = 0.5f;
    public float MaxStickyGibScale = 1f;
    #endregion

    public bool isSpawned
    {
        get { return Spawned; }
    }

    #region Altered Textures on Gibs

    /// <summary>
    /// Replaces the main texture of the first MeshRenderer found in each main gib; the supplemental
    /// texture goes on that renderer's further materials and on the random chunks.
    /// </summary>
    public Texture altTextureToUse;
    public Texture altSupplementalTextureToUse;
    public bool ApplySupplementalTextureToRandomGibs = false;
    /// <summary>
    /// When set, the plug's first child MeshRenderer gets the supplemental texture.
    /// </summary>
    public bool ApplySupplmentalTextureToPlugs = false;

    /// <summary>
    /// Gibs created by this spawner, kept so TextureSwap and the low-performance cleanup can reach
    /// them.
    /// </summary>
    protected List<GameObject> spawnedMainGibs = new List<GameObject>();
    protected List<GameObject> spawnedRandomGibs = new List<GameObject>();

    /// <summary>
    /// Each flag makes its half of TextureSwap run at most once.
    /// </summary>
    protected bool performedTextureSwap = false;
    protected bool performedSupplmentalTextureSwap = false;


    #endregion

    // Use this for initialization
    void Start()
    {
        // Loaded from Resources on the first Start and shared through the static field by all
        // spawners.
        if (_GibBloodSplurt == null)
        {
            _GibBloodSplurt = Resources.Load("GibSpurt") as GameObject;
        }
        myBloodSprays = gameObject.GetComponentsInChildren<ParticleSystem>();
        parentRigid = gameObject.GetComponentsInParent<Rigidbody>();
        joints = gameObject.GetComponentsInChildren<CharacterJoint>();
        rigids = gameObject.GetComponentsInChildren<Rigidbody>();
        cols = gameObject.GetComponentsInChildren<Collider>();
    }

    /// <summary>
    /// Set by SpawnSilent, so the spawn strips physics each frame without creating any gibs.
    /// </summary>
    protected bool Silent = false;

    protected static GameObject _GibBloodSplurt;
    
    /// <summary>
    /// Gibs are created after the swap call in LateUpdate, so the swap normally lands on the next
    /// frame; this call covers a disable that comes first, including the one LateUpdate triggers
    /// under a Ragdoll root.
    /// </summary>
    public void OnDisable()
    {
        if (!LevelGenManager.lowPerf)
        {
            TextureSwap();
        }
    }

    public void LateUpdate()
    {
        
        // ExecuteInEditMode also runs LateUpdate in the editor; this guard keeps all spawning to
        // play mode.
        if (Application.isPlaying)
        {

            if (!LevelGenManager.lowPerf)
            {
                TextureSwap();
            }
            if (Spawned == true)
            {
                Gibed = true;
                if (!Silent)
                {
                    if (pickedGib == null) //if this is the first spawn.
                    {
                        initializeGib();
                        SpawnMeatChunks();
                        if (Plug != null)
                            if (Plug.GO != null)
                            {
                                GameObject plug = Instantiate(Plug.GO);
                                if (ApplySupplmentalTextureToPlugs)
                                {
                                    MeshRenderer rend = plug.GetComponentInChildren<MeshRenderer>();
                                    rend.material.mainTexture = altSupplementalTextureToUse;
                                }
                                // Parented first so that Plug.Pos and Plug.Rot are read in the
                                // local space of this object's parent.
                                plug.transform.parent = transform.parent;
                                plug.transform.localPosition = Plug.Pos;
                                plug.transform.localRotation = Quaternion.Euler(Plug.Rot);
                            }

                    }
                    // Returns while any cached Rigidbody still exists; RemoveStuff uses
                    // DestroyImmediate, so after it runs Unity's null comparison lets the frame go
                    // on to the prune pose.
                    for (int i = 0; i < rigids.Length; i++)
                    {
                        if (rigids[i] != null)
                        {
                            return;
                        }
                    }
                }
                else
                {
                    // A silent spawn creates nothing and only strips physics, repeated each frame.
                    RemoveStuff();
                }
                Vector3 RenderPos = transform.localPosition;
                Vector3 RenderScale = transform.localScale;
                if (RenderPos != pruneFinalPosition)
                {
                    transform.localPosition = pruneFinalPosition;
                }
                if (RenderScale != pruneFinalScale)
                {
                    transform.localScale = pruneFinalScale;
                }
                // Counts frames spent under a root named with the Ragdoll suffix; on the eleventh
                // such frame the component disables itself and stops pinning the pose.
                if (transform.root.name.EndsWith("Ragdoll"))
                {
                    disableCount++;
                    if (disableCount > 10)
                    {
                        this.enabled = false;
                    }
                }
            }
        }
    }
    protected int disableCount = 0;
    /// <summary>
    /// Runs every LateUpdate and from OnDisable, and each branch waits until its list has entries
    /// and then runs once. In a main gib the first material gets altTextureToUse and every material
    /// from index 1 up gets the supplemental one; for example, a renderer with three materials gets
    /// one main and two supplemental textures.
    /// </summary>
    protected virtual void TextureSwap()
    {
        if (altTextureToUse != null && !performedTextureSwap && spawnedMainGibs.Count > 0)
        {
            for (int i = 0; i < spawnedMainGibs.Count; i++)
            {
                // Destroyed gibs compare equal to null and are skipped.
                if (spawnedMainGibs[i] == null) { continue; }
                MeshRenderer r = spawnedMainGibs[i].GetComponentInChildren<MeshRenderer>();
                if (r == null)
                {
                    continue;
                }

                r.material.mainTexture = altTextureToUse;
                if (altSupplementalTextureToUse != null)
                {
                    Material[] Mats = r.materials;
                    if (Mats.Length > 1)
                    {
                        for (int MatIdx = 1; MatIdx < Mats.Length; MatIdx++)
                        {
                            Mats[MatIdx].mainTexture = altSupplementalTextureToUse;
                        }
                    }
                }
            }
            performedTextureSwap = true;
        }
        if (altSupplementalTextureToUse != null && !performedSupplmentalTextureSwap && spawnedRandomGibs.Count > 0)
        {
            for (int i = 0; i < spawnedRandomGibs.Count; i++)
            {
                MeshRenderer r = spawnedRandomGibs[i].GetComponentInChildren<MeshRenderer>();
                r.material.mainTexture = altSupplementalTextureToUse;
            }
            performedSupplmentalTextureSwap = true;
        }
    }

    /// <summary>
    /// Builds the loud spawn in this order: pick and place a main gib, give it a splatter and a
    /// delayed push if it lacks one, add random chunks and blood, pass on velocity and impulses to
    /// its children, recurse into a child spawner, schedule cleanup in low-performance mode, and
    /// last strip this object's own physics.
    /// </summary>
    void initializeGib()
    {
        // Pointing pickedGib at this object keeps LateUpdate from calling this again.
        if (Gibs.Length < 1) { pickedGib = gameObject; RemoveStuff(); return; } //no gibs, don't do it.
        // Integer Random.Range excludes the upper bound, so any index from 0 to Length-1 can come
        // up.
        int randIndex = Mathf.RoundToInt(Random.Range(0, Gibs.Length));
        // Spawned at this position but with the parent's rotation.
        pickedGib = vp_Utility.Instantiate(Gibs[randIndex], gameObject.transform.position, gameObject.transform.parent.transform.rotation) as GameObject;
        GibStampSplatter splat = pickedGib.GetComponentInChildren<GibStampSplatter>();
        // A gib without its own splatter gets one on its first Rigidbody, plus a delayed random
        // push and spin.
        if (splat == null)
        {
            Rigidbody rb = pickedGib.GetComponentInChildren<Rigidbody>();
            if (rb != null)
            {
            splat = rb.gameObject.AddComponent<GibStampSplatter>();
            // Adding up keeps the y component at zero or above; for example (1,0,0) becomes
            // (1,1,0), then about (0.71,0.71,0) after normalizing.
            Vector3 ExplosionDir = Random.onUnitSphere;
            ExplosionDir = ExplosionDir + Vector3.up;
            ExplosionDir.Normalize();
            // This roll from 0 to 14 also replaces SpawnForce for the child impulses further down.
            SpawnForce = Random.value * 14;
            StartCoroutine(LateForceAdd(rb, ExplosionDir * SpawnForce));
            StartCoroutine(LateRotationAdd(rb, Random.onUnitSphere * Random.value * 15f));
            }
        }
        spawnedMainGibs.Add(pickedGib);
        Strafe_Utils.RecursiveSetLayer(pickedGib, LayerNumber.Gibs);
        // For example, randomMaxGibs 5 rolls 0 to 4, and at 0.5 these truncate to 0, 0, 1, 1 or 2
        // chunks.
        randIndex = Random.Range(0, randomMaxGibs);
        randIndex = (int)((float)randIndex * GibLimiterPercentage);

        // Spawned is false when a parent spawner calls this on a child that was not spawned, and
        // then the gib's particle systems are left untouched.
        if (Spawned)
        {
            foreach (ParticleSystem ps in pickedGib.GetComponentsInChildren<ParticleSystem>())
            {
                // Each system is moved under this object's parent before it plays.
                ps.gameObject.transform.parent = gameObject.transform.parent;
                ps.Play();
            }
        }

        if (!LevelGenManager.lowPerf)
        {
            if (randomGibs.Length > 0)
            {
                for (int RandIter = 0; RandIter < randIndex; RandIter++)
                {
                    int NextIndex = Random.Range(0, randomGibs.Length);
                    // Each chunk starts within a quarter-unit sphere around this object.
                    GameObject RandomChunk = vp_Utility.Instantiate(randomGibs[NextIndex], gameObject.transform.position + Random.insideUnitSphere / 4, Quaternion.identity) as GameObject;
                    spawnedRandomGibs.Add(RandomChunk);
                    Strafe_Utils.RecursiveSetLayer(RandomChunk, LayerNumber.Gibs);
                    // First Rigidbody in this object's hierarchy; every chunk gives it a recoil
                    // impulse along the chosen local axis.
                    Rigidbody parentrb = gameObject.GetComponentInChildren<Rigidbody>();
                    Rigidbody nodeRB = gameObject.GetComponent<Rigidbody>();
                    Rigidbody gibrb = RandomChunk.GetComponentInChildren<Rigidbody>();

                    // Each chunk rolls a new force from 0 to 12 into SpawnForce, so the last roll
                    // is what the main gib's children receive.
                    SpawnForce = Random.value * 12;
                    if (SpawnForce != 0 && gibrb != null)
                    {
                        Vector3 ForceDirection = Vector3.up;
                        switch (LocalSpawnForceAxis)
                        {
                            case SpawnForceAxis.X:
                                ForceDirection = transform.right;
                                break;
                            case SpawnForceAxis.Y:
                                ForceDirection = transform.up;
                                break;
                            case SpawnForceAxis.Z:
                                ForceDirection = transform.forward;
                                break;
                            default:
                                ForceDirection = transform.forward;
                                break;
                        }

                        Vector3 ExplosionDir = Random.onUnitSphere;
                        // The chunk flies in a fully random direction; ForceDirection is used only
                        // for the recoil on parentrb.
                        StartCoroutine(LateForceAdd(gibrb, ExplosionDir * SpawnForce));

                        // Half of the chunks on average get a blood spray attached at their center
                        // of mass.
                        if (Random.value > 0.5f)
                        {
                            GameObject NextSpray = vp_Utility.Instantiate(_GibBloodSplurt) as GameObject;
                            NextSpray.transform.parent = gibrb.transform;
                            NextSpray.transform.position = gibrb.worldCenterOfMass;
                            NextSpray.transform.localRotation = Quaternion.identity;
                        }

                        if (parentrb != null)
                        {
                            // Recoil is 0.5 to 1 times this chunk's force.
                            parentrb.AddForce(ForceDirection * (Random.Range(.5f, 1f) * SpawnForce), ForceMode.Impulse);
                        }

                        if (parentrb != null)
                        {
                            // A chunk gets a splatter only when this object has a Rigidbody in its
                            // hierarchy.
                            splat = RandomChunk.GetComponentInChildren<GibStampSplatter>();
                            if (splat == null)
                            {
                                splat = gibrb.gameObject.AddComponent<GibStampSplatter>();
                            }
                        }
                    }
                }
            }
        }
        if (blood.Length > 0)
        {
            // One blood prefab is picked at random and parented to this object's parent; null
            // entries are skipped.
            randIndex = Mathf.RoundToInt(Random.Range(0, blood.Length));
            if(blood[randIndex] != null)  {
                GameObject bloodRef = Instantiate(blood[randIndex], gameObject.transform.position, gameObject.transform.rotation) as GameObject;
                bloodRef.transform.parent = gameObject.transform.parent;
            }
        }
        Rigidbody RG = gameObject.GetComponent<Rigidbody>();
        // Only the picked gib's direct children are visited: each takes on this object's velocity
        // and angular velocity, then gets SpawnForce along the local axis.
        foreach (Transform node in pickedGib.transform)
        {
            Rigidbody rb = node.gameObject.GetComponent<Rigidbody>();
            if (rb != null && RG != null)
            {
                rb.velocity = RG.velocity;
                rb.angularVelocity = RG.angularVelocity;
            }
            if (SpawnForce != 0 && rb != null)
            {
                Vector3 ForceDirection = Vector3.up;
                switch (LocalSpawnForceAxis)
                {
                    case SpawnForceAxis.X:
                        ForceDirection = transform.right;
                        break;
                    case SpawnForceAxis.Y:
                        ForceDirection = transform.up;
                        break;
                    case SpawnForceAxis.Z:
                        ForceDirection = transform.forward;
                        break;
                    default:
                        ForceDirection = transform.forward;
                        break;
                }
                rb.AddForce(ForceDirection * SpawnForce, ForceMode.Impulse);
            }
        }
        if (GibChildren && transform.childCount > 0)
        {
            GibSpawner GS = transform.GetChild(0).GetComponentInChildren<GibSpawner>();
            if (GS != null)
            {
                Rigidbody rb = GS.GetComponent<Rigidbody>();
                if (rb != null && !rb.isKinematic) rb.angularVelocity = gameObject.GetComponent<Rigidbody>().angularVelocity;
                // A child that was not spawned itself takes this spawner's force, while the axis
                // is always passed down.
                if (!GS.Spawned)
                {
                    GS.SpawnForce = this.SpawnForce;
                }

                GS.LocalSpawnForceAxis = this.LocalSpawnForceAxis;
                // This also ends with the child stripping its own cached physics, which needs its
                // Start to have run.
                GS.initializeGib();
            }
        }

        // In low-performance mode every gib is destroyed after 5 to 14 seconds, since integer
        // Random.Range excludes 15.
        if (LevelGenManager.lowPerf)
        {
            for (int i = 0; i < spawnedRandomGibs.Count; i++)
            {
                GameObject go = spawnedRandomGibs[i];
                if (go != null)
                {
                    go.gameObject.name = "Why am I alive";
                    vp_Utility.Destroy(go, Random.Range(5, 15));
                }
            }

            for (int i = 0; i < spawnedMainGibs.Count; i++)
            {
                GameObject go = spawnedMainGibs[i];
                if (go != null)
                {
                    go.gameObject.name = "Why am I alive";
                    vp_Utility.Destroy(go, Random.Range(5, 15));
                }
            }
        }

        StartCoroutine(addBloodForce());
        // Stripping comes last so that the velocity read from this object's Rigidbody above is
        // still there.
        RemoveStuff();
    }

    /// <summary>
    /// Waits two physics steps before the impulse, so it lands on a body that the physics step has
    /// already handled since it was created.
    /// </summary>
    protected IEnumerator LateForceAdd(Rigidbody rb, Vector3 Force)
    {
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        rb.AddForce(Force, ForceMode.Impulse);
    }

    protected IEnumerator LateRotationAdd(Rigidbody rb, Vector3 Force)
    {
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        rb.AddTorque(Force, ForceMode.Impulse);
    }

    void SpawnMeatChunks()
    {
        if (LevelGenManager.lowPerf)
        {
            return;
        }
        // Scaled in place; with the defaults 3 times 0.5 truncates to 1 chunk.
        NumChunksToSpawn = (int)((float)NumChunksToSpawn * GibLimiterPercentage);
        if (NumChunksToSpawn <= 0 || StickyGibSpawnRef == null)
        {
            return;
        }

        // The parameters are filled in and handed by ref to UberGoreUtil.SpawnChunks.
        MeatChunkSpawnParams prms = new MeatChunkSpawnParams(StickyGibSpawnRef.position, StickyGibSpawnRef.rotation, NumChunksToSpawn, false);
        prms.ScaleRange.x = MinStickyGibScale;
        prms.ScaleRange.y = MaxStickyGibScale;
        prms.AngleSpread = MaxStickyGibAngle;
        prms.SpawnVelocityRange.x = MinStickyGibVelocity;
        prms.SpawnVelocityRange.y = MaxStickyGibVelocity;
        prms.Prefabs = StickyGibPrefabs;
        UberGoreUtil.SpawnChunks(ref prms);
    }

    public IEnumerator addBloodForce()
    {
        float t = 0;
        while (t < 0f)
        {
            if (parentRigid[1] != null)
            {
                parentRigid[1].AddForce(Random.onUnitSphere * Time.deltaTime * 20000);
            }
            yield return new WaitForEndOfFrame();
            t += Time.deltaTime;
        }
    }

    /// <summary>
    /// DestroyImmediate removes the components at once, so checks against these arrays later in the
    /// same frame already see them as null.
    /// </summary>
    void RemoveStuff()
    {
        for (int i = 0; i < joints.Length; i++)
        {
            DestroyImmediate(joints[i]);
        }
        for (int i = 0; i < rigids.Length; i++)
        {
            DestroyImmediate(rigids[i]);
        }
        for (int i = 0; i < cols.Length; i++)
        {
            DestroyImmediate(cols[i]);
        }
    }

    /// <summary>
    /// Only raises the flag; LateUpdate does the work on its next play-mode frame.
    /// </summary>
    public void Spawn()
    {
        if (Prune)
        {
            Spawned = true;
        }
    }
    /// <summary>
    /// Same as Spawn but with no gibs, only repeated stripping of physics.
    /// </summary>
    public void SpawnSilent()
    {
        if (Prune)
        {
            Silent = true;
            Spawned = true;
        }
    }
}
