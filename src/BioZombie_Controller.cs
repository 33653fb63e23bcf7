/*
 * A zombie enemy that can fake its death up to twice. On lethal non-explosive damage it refills
 * its health and raises the transient "performFakeDeath" bool instead of dying. While that flag is
 * set, Update moves the object to the Static layer, aligns it to the ground and skips the base
 * Update and LateUpdate. Animation-event methods play a random clip from each sound array and keep
 * the returned source so die can destroy it. The spawn-interface members accept ground spawns
 * only, test baked clearance, and check runtime spacing against other enemy types.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Audio;

public class BioZombie_Controller : Enemy_Controller, ISpawnable {

    /// <summary>
    /// Mirrors the transient "performFakeDeath" bool; it is re-read every Update and also set by
    /// the registered listener, and it gates LateUpdate, Update and the hurt sound.
    /// </summary>
    private bool performingFakeDeath;

    private bool SetLayer;

    public bool DoesFakeDeath = true;

    //GameObjects
    public GameObject Gibs;

    /// <summary>
    /// Counts fake deaths; DamageTaken fakes only while this is below 2, so the third lethal
    /// non-explosive hit kills.
    /// </summary>
    private int TimesDead;

    public AudioClip[] Wakeup;
    public AudioClip[] Spit;
    public AudioClip[] Death;
    public AudioClip[] Roar;

    public AudioMixerGroup Mixer;

    /// <summary>
    /// Source returned by the most recent AE_ sound call; die destroys it if it is still set.
    /// </summary>
    private AudioSource CurrentSound;

    protected override void Start()
    {
        // After base setup, PerformFakeDeathSetBool is registered so changes to the transient
        // "performFakeDeath" value update the local flag.
        base.Start();

        //Register callbacks
        SetListenerForTransientBool("performFakeDeath", PerformFakeDeathSetBool);

    }

    protected override void LateUpdate()
    {

        // While the fake death runs, the base LateUpdate is skipped entirely.
        if (performingFakeDeath)
        {
            return;
        }

        base.LateUpdate();
    }

    public void AE_Roar()
    {
        // Each AE_ method does nothing when its array is null or empty; Random.Range with int
        // bounds excludes Length, so for 3 clips the index is 0, 1 or 2.
        if (Roar != null && Roar.Length > 0)
        {
            CurrentSound = Strafe_Utils.PlayAudioAt(
            Roar[Random.Range(0, Roar.Length)],
            transform.position,
            1f,
            4f,
            0f,
            StrafeMan_Controller.playerComponent.sounds.EnvironmentReactions,
            true,
            1f,
            1.01f,
            0ul
            );
        }
    }

    /// <summary>
    /// Same pattern as AE_Roar, drawing from the Wakeup clips.
    /// </summary>
    public void AE_Wakeup()
    {
        if (Wakeup != null && Wakeup.Length > 0)
        {
            CurrentSound = Strafe_Utils.PlayAudioAt(
            Wakeup[Random.Range(0, Wakeup.Length)],
            transform.position,
            1f,
            4f,
            0f,
            StrafeMan_Controller.playerComponent.sounds.EnvironmentReactions,
            true,
            1f,
            1.01f,
            0ul
            );
        }
    }

    /// <summary>
    /// Same pattern as AE_Roar, drawing from the Spit clips.
    /// </summary>
    public void AE_Spit()
    {
        if (Spit != null && Spit.Length > 0)
        {
            CurrentSound = Strafe_Utils.PlayAudioAt(
            Spit[Random.Range(0, Spit.Length)],
            transform.position,
            1f,
            4f,
            0f,
            StrafeMan_Controller.playerComponent.sounds.EnvironmentReactions,
            true,
            1f,
            1.01f,
            0ul
            );
        }
    }

    /// <summary>
    /// Only plays a Death clip; the fake-death state itself is raised in DamageTaken through
    /// AE_SetBool.
    /// </summary>
    public void AE_FakeDeath()
    {
        if (Death != null && Death.Length > 0)
        {
            CurrentSound = Strafe_Utils.PlayAudioAt(
            Death[Random.Range(0, Death.Length)],
            transform.position,
            1f,
            4f,
            0f,
            StrafeMan_Controller.playerComponent.sounds.EnvironmentReactions,
            true,
            1f,
            1.01f,
            0ul
            );
        }
    }

    protected override void Update()
    {
        // Re-read every frame, so this value overrides whatever the listener last wrote.
        performingFakeDeath = GetTransientBool("performFakeDeath");

        if (performingFakeDeath)
        {
            // Static while down, Enemies otherwise; the layer is reassigned every frame.
            gameObject.layer = LayerNumber.Static;
        }
        else
        {
            gameObject.layer = LayerNumber.Enemies;
        }

        if (performingFakeDeath)
        {
            if (Grounded)
            {
                // Keeps the current facing while tilting the up axis toward the ground normal; the
                // base Update is then skipped.
                transform.rotation = Quaternion.LookRotation(transform.forward, m_GroundHit.normal);
            }

            return;
        }

        base.Update();
    }

    protected override void DamageTaken(ref HealthHandler.DamageInfo info)
    {
        // With fake death disabled, "GrenadeHazmat" damage is zeroed before the lethal check, so
        // it takes the hurt-sound path unless health is already at or below zero.
        if (!DoesFakeDeath)
        {
            if (info.Source == "GrenadeHazmat")
            {
                info.Damage = 0f;
            }
        }

        // The check uses health before damage is applied; health 20 and damage 25 gives -5, so
        // this branch runs.
        if (myHealth.health - info.Damage <= 0f)
        {
            // Explosive damage always kills, as does any lethal hit once two fake deaths have
            // happened or when DoesFakeDeath is off.
            if (!info.Explosive && TimesDead < 2 && DoesFakeDeath)
            {
                // Health is refilled and the damage is zeroed, so the hit leaves the zombie at
                // full health.
                myHealth.health = myHealth.MaxHealth;
                info.Damage = 0f;
                AE_SetBool("performFakeDeath");

                TimesDead++;
            }
            else
            {
                die();
            }
        }
        else
        {
            //Try and play the hurt sound, but don't if performign fake death

            if (performingFakeDeath == false)
            {
                // Prefers OneShotSoundsSource and falls back to an AudioSource on this object; no
                // sound plays if neither exists.
                AudioSource aud = OneShotSoundsSource == null ? GetComponent<AudioSource>() : OneShotSoundsSource;

                if (aud != null)
                {
                    aud.clip = vp_Utility.RandomObject<AudioClip>(Hurt_Small);
                    aud.volume = ForcedVolume;
                    aud.spatialBlend = ForcedBlend;

                    aud.Play();
                }
            }
        }
    }

    /// <summary>
    /// Listener registered in Start for the "performFakeDeath" transient bool.
    /// </summary>
    private void PerformFakeDeathSetBool(bool val)
    {
        performingFakeDeath = val;
    }

    #region ISpawnable
    public GameObject SpawnableType
    {
        get
        {
            return gameObject;
        }
    }

    public string SpawnID
    {
        get
        {
            return "Standard-Biped";
        }
    }

    public bool AcceptableSpawntype(SpawnType type)
    {
        // Only SpawnType.Ground is accepted.
        if (type == SpawnType.Ground) { return true; }
        return false;
    }

    /// <summary>
    /// A candidate is rejected if the surface breaks the height-variance test, or if a 1.5-radius
    /// sphere centred 1.7 above the hit touches any collider. Otherwise the result sits 0.3 above
    /// the hit point with a random yaw from 0 to 360 degrees.
    /// </summary>
    public ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 owner, Spawner1 Spawner)
    {
        //Height variance test (simple)

        //Test the instance doesn't have major height differences 
        if (Spawner1.DoesSurfaceBreakHeightVariance(Hit, Position, 1, 0.5f))
        {
            return null;
        }

        //Take the position of the hit, and aim up from there

        bool blocked = Physics.CheckSphere(Hit.point + new Vector3(0, 1.7f, 0), 1.5f);

        if (blocked)
        {
            return null;
        }

        return new ValidSpawn(gameObject, Quaternion.Euler(0, Random.value * 360f, 0), Hit.point + new Vector3(0, 0.3f, 0), owner, Spawner);

    }

    /// <summary>
    /// Passes whenever the owner's octree is null. Otherwise HasSufficientSpace is checked at the
    /// room position, with each type paired by index to a minimum distance.
    /// </summary>
    public bool RuntimeSpawnTest(ValidSpawn Spawn, GameObject G)
    {
        //We want to query the octree of valid spawn, see if something intersects, and then ultimately validate 

        PointOctree<GameObject> currentTrees = Spawn.Owner.myOctree;
        Vector3 spawnableTransform = G.transform.position;

        Vector3 tryPos = Spawn.GetPositionInRoom(G);

        if (currentTrees != null)
        {

            // The two lists differ only in the last entry, the spacing from other BioZombies: 7
            // with fake death on and 30 with it off.
            if (DoesFakeDeath)
            {
                if (!Spawn.Owner.HasSufficientSpace(tryPos, new System.Type[] {
                typeof(Glutton_Controller),
                typeof(Turret_Controller),typeof(Hive1),typeof(BigFire),typeof(Stalker2_Controller),typeof(SurvivorAcid_Controller),typeof(SurvivorRanged_Controller), typeof(SoldierRifle_Controller), typeof(Mitch_Controller), typeof(BioZombie_Controller) },

                new float[] { 3f, 3f, 3f, 4f, 5f, 7f, 10f, 7f, 7f, 7f }))
                {
                    return false;
                }
            }
            else
            {
                if (!Spawn.Owner.HasSufficientSpace(tryPos, new System.Type[] {
                typeof(Glutton_Controller),
                typeof(Turret_Controller),typeof(Hive1),typeof(BigFire),typeof(Stalker2_Controller),typeof(SurvivorAcid_Controller),typeof(SurvivorRanged_Controller), typeof(SoldierRifle_Controller), typeof(Mitch_Controller), typeof(BioZombie_Controller) },

                new float[] { 3f, 3f, 3f, 4f, 5f, 7f, 10f, 7f, 7f, 30f }))
                {
                    return false;
                }
            }
        }

        return true;
    }

    public void StoreBakedData(List<ValidSpawn> spawns)
    {
        //Nothing, we can use the baseline options for this, we do not require baked data
    }

    /// <summary>
    /// Restarts this object's behavior tree once generation has placed it.
    /// </summary>
    public void PlacedByGeneration(ValidSpawn VS)
    {
        BehaviorDesigner.Runtime.BehaviorTree tree = GetComponent<BehaviorDesigner.Runtime.BehaviorTree>();
        BehaviorDesigner.Runtime.BehaviorManager.instance.RestartBehavior(tree);
    }

    public ValidSpawn SuggestSpawn(List<RoomWithRelevantSpawner> RoomsAndSpawners)
    {
        // No spawn is suggested; null is returned.
        return null;
    }
    #endregion

    #region DEBUG
    /// <summary>
    /// Calls die directly, bypassing DamageTaken and so any fake death.
    /// </summary>
    public void ForceDeath()
    {
        die();
    }
    #endregion

    /// <summary>
    /// Runs the base death, destroys the current sound source and spawns rocketBodyHit at this
    /// position. It then activates and detaches the gibs and destroys the zombie.
    /// </summary>
    protected override void die()
    {
        //Spawn gibs, destroy self

        base.die();

        if (CurrentSound != null)
        {
            Destroy(CurrentSound);
        }

        
        Instantiate(rocketBodyHit, transform.position, Quaternion.identity);

        Gibs.SetActive(true);

        if (LevelGenManager.lowPerf)
        {
            // The int overload of Random.Range gives 5 to 9 seconds before the gibs are removed.
            Destroy(Gibs, Random.Range(5, 10));
        }

        // Detaching is needed because Destroy(gameObject) also destroys every child object.
        Gibs.transform.parent = null;

        Destroy(gameObject);
    }

}
