/*
 * Runs a breakable glass tube prop holding a creature. Initialize spawns the creature, subscribes
 * to damage and death callbacks, and on background props swaps the animation for a static baked
 * mesh shared by name. Damage moves Fine to Cracked and death moves to VeryCracked. Broken comes
 * only from Initialize or a serialized value. Once Broken, Update spawns one harvester after
 * generation ends. Count tracks enabled tubes so the shared mesh cache empties with the last one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;

public class TestTube : MonoBehaviour
{
    /// <summary>
    /// The ambience loop starts in Initialize for foreground tubes and the spilling loop in
    /// VeryCracked; Broken destroys both.
    /// </summary>
    AudioSource ambience, spilling;
    public float RotationVariationMax;
    public GameObject[] Primitives;

    protected enum DamageState
    {
        Fine,
        Cracked,
        VeryCracked,
        Broken
    }

    protected Animator CurrentAnimator;
    [SerializeField]
    protected DamageState CurrentDamageState;

    public GameObject[] GlassCracks;
    public GameObject[] TubeGlass;
    public bool AllowBroken;
    public bool SendDebugDamage;
    public bool IsBackgroundProp;
    [HideInInspector]
    public bool SpawnedHarvester;
    /// <summary>
    /// Loaded from Resources on first access through PrimitiveHarvester and reused afterwards.
    /// </summary>
    protected GameObject _PrimitiveHarvester;
    public int ForcedCreature = -1;
    public bool AutoStart = true;

    public GameObject PrimitiveHarvester
    {
        get
        {
            if (_PrimitiveHarvester == null)
            {
                _PrimitiveHarvester = Resources.Load("primitive_harvester2") as GameObject;
            }
            return _PrimitiveHarvester;
        }
    }

    /// <summary>
    /// Raised in OnEnable and lowered in OnDisable; reaching 0 clears BakedMeshes.
    /// </summary>
    public static int Count = 0;
    /// <summary>
    /// Keyed by the skinned renderer's object name, so background tubes with same-named creatures
    /// share one baked mesh.
    /// </summary>
    public static Dictionary<string, Mesh> BakedMeshes = new Dictionary<string, Mesh>();

    private void Start()
    {
        if (AutoStart)
        {
            Initialize();
        }
    }

    private void OnEnable()
    {
        Count++;
    }

    private void OnDisable()
    {
        Count--;

        if (Count == 0)
        {
            BakedMeshes.Clear();
        }
    }

    /// <summary>
    /// Called from Start when AutoStart is set; TestTubeSet calls it after setting ForcedCreature
    /// and AllowBroken. Each call subscribes the damage and death handlers again.
    /// </summary>
    public void Initialize()
    {
        if (!IsBackgroundProp)
        {
            ambience = Strafe_Utils.PlayAudioAt(ambientSFX, (transform.position), 1, 1, 0, StrafeMan_Controller.playerComponent.sounds.EnvironmentReactions, false);
            ambience.loop = true;
        }

        // Nulls are dropped only when breaking is not allowed. An out-of-range ForcedCreature then
        // falls back to random: 5 entries with 2 nulls leave 3, so ForcedCreature 4 becomes -1.
        if (!AllowBroken)
        {
            Primitives = (from p in Primitives
                          where p != null
                          select p).ToArray();

            if (ForcedCreature > Primitives.Length - 1)
            {
                ForcedCreature = -1;
            }
        }

        GameObject Prop;

        if (ForcedCreature == -1)
        {
            // Tilt about forward is uniform in [-RotationVariationMax, RotationVariationMax]: with
            // max 10 and a random value of 0.25, it is 0.25*20-10 = -5 degrees, followed by 90
            // degrees about right.
            Prop = Instantiate(Primitives.GetSeededRandom(UnityEngine.Random.value),
                                            transform.position,
                                            transform.rotation * Quaternion.AngleAxis(UnityEngine.Random.value * RotationVariationMax * 2f - RotationVariationMax, Vector3.forward) *
                                                              Quaternion.AngleAxis(90f, Vector3.right)) as GameObject;
        }

        else if (Primitives[ForcedCreature] != null)
        {
            Prop = Instantiate(Primitives[ForcedCreature],
                                            transform.position,
                                            transform.rotation * Quaternion.AngleAxis(UnityEngine.Random.value * RotationVariationMax * 2f - RotationVariationMax, Vector3.forward) *
                                                              Quaternion.AngleAxis(90f, Vector3.right)) as GameObject;
        }

        else
        {
            Prop = null;
        }

        HealthHandler newHandler = HealthHandler.getHandler(gameObject);

        newHandler.DiedCallbacks += Died;
        newHandler.DamageCallbacks += Damage;

        if (Prop != null)
        {
            CurrentAnimator = Prop.GetComponent<Animator>();
            // Each creature gets its own random Offset in [0, 1].
            CurrentAnimator.SetFloat("Offset", UnityEngine.Random.value);
            Prop.transform.SetParent(transform, true);

            if (IsBackgroundProp)
            {
                SkinnedMeshRenderer renderer = CurrentAnimator.GetComponentInChildren<SkinnedMeshRenderer>();

                Mesh targetMesh = null;

                // Bakes the current pose only for the first creature with this name; later tubes
                // reuse that mesh.
                if (!BakedMeshes.ContainsKey(renderer.gameObject.name))
                {
                    targetMesh = new Mesh();
                    renderer.BakeMesh(targetMesh);
                    BakedMeshes.Add(renderer.gameObject.name, targetMesh);
                }

                else
                {
                    targetMesh = BakedMeshes[renderer.gameObject.name];
                }

                // The skinned renderer and animator are turned off, and a MeshFilter and
                // MeshRenderer show the baked mesh with the same material. Scale is reset to one
                // and height shifted by up to 0.25 either way.
                renderer.enabled = false;
                renderer.transform.localScale = Vector3.one;
                renderer.transform.position += (Vector3.up * (UnityEngine.Random.value * 0.5f - 0.25f));
                MeshFilter m = renderer.gameObject.AddComponent<MeshFilter>();
                MeshRenderer mr = renderer.gameObject.AddComponent<MeshRenderer>();
                mr.sharedMaterial = renderer.sharedMaterial;
                m.sharedMesh = targetMesh;
                CurrentAnimator.enabled = false;
            }
        }

        if (AllowBroken && Prop == null)
        {
            CurrentDamageState = DamageState.Broken;
        }

        // Applies the visuals for the current state, including a serialized one.
        SetDamageState(CurrentDamageState);
    }

    void Update()
    {
        // Inspector toggle: sends 10 debug damage once, then clears itself.
        if (SendDebugDamage)
        {
            SendDebugDamage = false;
            HealthHandler newHandler = HealthHandler.getHandler(gameObject);
            newHandler.sendDamage(gameObject, newHandler, "Debug", 10f, false);
        }

        // The harvester spawns 2 units forward and 3 down. It waits while the level is generating,
        // and SpawnedHarvester keeps it to a single spawn.
        if (!SpawnedHarvester && CurrentDamageState == DamageState.Broken)
        {
            if (LevelGenManager.TheLevelGenManager != null)
            {
                if (!LevelGenManager.TheLevelGenManager.isGenerating)
                {
                    SpawnedHarvester = true;
                    Instantiate(PrimitiveHarvester, transform.position + transform.forward * 2f - transform.up * 3f, Quaternion.identity);
                }
            }

            else
            {
                SpawnedHarvester = true;
                Instantiate(PrimitiveHarvester, transform.position + transform.forward * 2f - transform.up * 3f, Quaternion.identity);
            }
        }

        // Background props turn off Update once no harvester is still waiting to spawn.
        if (IsBackgroundProp && (SpawnedHarvester || CurrentDamageState != DamageState.Broken))
        {
            enabled = false;
        }
    }

    /// <summary>
    /// Only the first hit on a Fine tube changes anything.
    /// </summary>
    private void Damage(ref HealthHandler.DamageInfo damageInfo)
    {
        if (CurrentDamageState == DamageState.Fine)
        {
            SetDamageState(DamageState.Cracked);
        }
    }

    /// <summary>
    /// Moves the tube to VeryCracked from any state but Broken.
    /// </summary>
    private void Died()
    {
        if (CurrentDamageState != DamageState.Broken)
        {
            SetDamageState(DamageState.VeryCracked);
        }
    }

    private void SetAnimDied()
    {
        if (CurrentAnimator != null)
        {
            CurrentAnimator.SetTrigger("Died");
        }


    }
    /// <summary>
    /// GlassCracks[0] shows in Cracked and GlassCracks[1] in VeryCracked. TubeGlass[0] stays on
    /// until Broken swaps it for TubeGlass[1].
    /// </summary>
    private void SetDamageState(DamageState state)
    {
        CurrentDamageState = state;

        if (state == DamageState.Fine)
        {
            for (int i = 0; i < GlassCracks.Length; i++)
            {
                GlassCracks[i].SetActive(false);
            }

            TubeGlass[0].SetActive(true);
            TubeGlass[1].SetActive(false);
        }

        if (state == DamageState.Cracked)
        {
            // Random.Range with ints excludes the upper bound, so any clip in the array can be
            // chosen.
            Strafe_Utils.PlayAudioAt(SmallCrackSFX[UnityEngine.Random.Range(0, SmallCrackSFX.Length)], (transform.position), 1, 1, 0, StrafeMan_Controller.playerComponent.sounds.EnvironmentReactions, true);

            GlassCracks[0].SetActive(true);
            // Rotation is multiplied, so each entry into Cracked adds another random yaw.
            GlassCracks[0].transform.rotation *= Quaternion.AngleAxis(UnityEngine.Random.value * 360f, Vector3.up);
            GlassCracks[1].SetActive(false);
            TubeGlass[0].SetActive(true);
            TubeGlass[1].SetActive(false);
        }

        if (state == DamageState.VeryCracked)
        {
            Strafe_Utils.PlayAudioAt(BigCrackSFX[UnityEngine.Random.Range(0, BigCrackSFX.Length)], (transform.position), 1, 1, 0, StrafeMan_Controller.playerComponent.sounds.EnvironmentReactions, true);
            spilling = Strafe_Utils.PlayAudioAt(SpillingSFX[UnityEngine.Random.Range(0, SpillingSFX.Length)], (transform.position), 1, 1, 0, StrafeMan_Controller.playerComponent.sounds.EnvironmentReactions, false);
            spilling.loop = true;

            GlassCracks[0].SetActive(false);
            GlassCracks[1].SetActive(true);
            GlassCracks[1].transform.rotation *= Quaternion.AngleAxis(UnityEngine.Random.value * 360f, Vector3.up);
            TubeGlass[0].SetActive(true);
            TubeGlass[1].SetActive(false);
            SetAnimDied();
        }

        if (state == DamageState.Broken)
        {
            if (spilling != null)
            {
                // Destroying the AudioSource components stops both loops.
                Destroy(spilling);
            }

            if (ambience != null)
            {
                Destroy(ambience);
            }

            GlassCracks[0].SetActive(false);
            GlassCracks[1].SetActive(false);
            TubeGlass[0].SetActive(false);
            TubeGlass[1].SetActive(true);
        }
    }
    /// <summary>
    /// Clip names passed to PlayAudioAt.
    /// </summary>
    private string ambientSFX = "Complex_TestTube_Ambience";
    private string[] BigCrackSFX = new string[] { "Complex_TestTube_BigCrack_01", "Complex_TestTube_BigCrack_02" };
    private string[] SmallCrackSFX = new string[] { "Complex_TestTube_SmallCrack_01", "Complex_TestTube_SmallCrack_02", "Complex_TestTube_SmallCrack_03" };
    private string[] SpillingSFX = new string[] { "Complex_TestTube_Spilling_01", "Complex_TestTube_Spilling_02", "Complex_TestTube_Spilling_03" };
}
