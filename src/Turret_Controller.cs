/*
 * Controls a walking turret enemy that is either hostile or friendly to the player. Update plays
 * hurt sounds when health changes, runs both base updates, and chooses Seek, Wander or Attack on
 * the Enemy_EventHandler from distance, field of view and audio aggro. It then sets motor
 * acceleration, the Moving animator flag and the leg audio. FixedUpdate turns the head toward the
 * target a capped step at a time and stores its yaw, which is applied to the neck. Each attack
 * start fires one bullet through Shoot2. Friendly turrets target the closest living enemy within
 * 50 units. Death throws debris prefabs and destroys the object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;

public class Turret_Controller : Enemy_Controller, ISpawnable
{
    #region variable
    /// <summary>
    /// The player transform found in Start; friendly turrets wander around it.
    /// </summary>
    protected Transform player_forFriendly;
    protected Vector3 pos;
    protected Vector3 prevPos;
    /// <summary>
    /// Compared with current health each Update to detect hits.
    /// </summary>
    protected float prevHealth;
    protected Enemy_EventHandler EHandler;
    protected float myBaseSpeed;
    protected bool shotOnFrame;
    protected Animator myAnimator;
    public GameObject HeadTrack;
    public GameObject Neck;
    public float yNeckOffset;
    public float HeadSpinScaler = 1;
    /// <summary>
    /// Distance under which FixedUpdate starts Seek.
    /// </summary>
    public float Turret_Aggro = 15;
    /// <summary>
    /// Upper bound for the random patrol path size in OnStart_Wander.
    /// </summary>
    public float PatrolSize = 10000;
    /// <summary>
    /// Reset by every Shoot2 and counted down in Update; it can go below zero.
    /// </summary>
    public float FriendlyCooldown = 2;
    public GameObject[] deathPrefab;
    public GameObject myBullet;
    public GameObject myFriendlyBullet;
    /// <summary>
    /// Centre of hostile wander paths, captured before base.Start.
    /// </summary>
    protected Vector3 startPos;
    /// <summary>
    /// Yaw-only local rotation of HeadTrack from FixedUpdate, applied to the neck.
    /// </summary>
    protected Quaternion headTrackDataHolder;
    /// <summary>
    /// Head world rotation from the last aiming step; the rate-limited turn starts from it, and
    /// Shoot2 takes its yaw for bullets.
    /// </summary>
    protected Quaternion truePrev;
    public bool isFriendly;
    protected float CurrentFriendlyCooldown;
    protected float baseTurningspeed;
    public GameObject myMuzzleFlash;
    protected Renderer[] muzzleRenderers;
    public Light myFireLight;
    public float preferredDistance = 10;
    public float fleeDistance = 3;
    protected AudioSource legsAudiosource;
    public AudioMixerGroup group;
    protected Collider[] myCols;
    /// <summary>
    /// Hostile shots within 0.5 seconds of the last one are dropped.
    /// </summary>
    protected float lastFireTime;
    #endregion
    protected override void Start()
    {
        // Scans only direct children; a child named "turret_body" with an AudioSource must exist,
        // because Update uses legsAudiosource without a check.
        foreach (Transform t in transform)
        {
            if (t.gameObject.name == "turret_body")
            {
                legsAudiosource = t.gameObject.GetComponent<AudioSource>();
                legsAudiosource.outputAudioMixerGroup = group;
            }
        }
        myCols = GetComponentsInChildren<Collider>();
        myMuzzleFlash.SetActive(false);
        gameObject.layer = LayerNumber.Enemies;
        // Requires a vp_FPPlayerEventHandler in the scene.
        player_forFriendly = FindObjectOfType<vp_FPPlayerEventHandler>().transform;
        startPos = transform.position;
        base.Start();
        // Saved so Update can restore turning speed after the friendly cooldown sets it to zero.
        baseTurningspeed = m_EnemyPath.turningSpeed;
        myAnimator = gameObject.GetComponent<Animator>();
        myHealth = gameObject.GetComponent<HealthHandler>();
        prevHealth = myHealth.health;
        muzzleRenderers = myMuzzleFlash.GetComponentsInChildren<Renderer>();
        EHandler = GetComponentInChildren<Enemy_EventHandler>();
        m_EnemyPath.setTargetToPlayer(null);
        // NoAI disables path searching and starts no behavior; Seeking and Wandering start their
        // matching behavior.
        if (startState == StartState.NoAI)
        {
            m_EnemyPath.canSearch = false;
            return;
        }
        else
        {
            if (startState == StartState.Seeking)
            {
                EHandler.Seek.TryStart(true);
            }
            else if (startState == StartState.Wandering)
            {
                EHandler.Wander.TryStart(true);
            }
        }
    }

    public void Shoot2()
    {
        // The cooldown reset and firing sound happen before the hostile rate check below.
        CurrentFriendlyCooldown = FriendlyCooldown;
        GetComponent<AudioSource>().Play();
        // Only the yaw of truePrev is kept, so bullets travel level even when the head is tilted.
        Quaternion rotation = Quaternion.Euler(new Vector3(0f, truePrev.eulerAngles.y, 0f));
        if (!isFriendly)
        {
            if (Time.time - lastFireTime < 0.5f)
                return;
            GameObject bullet = Instantiate(myBullet, HeadTrack.transform.position, rotation) as GameObject;
            if (bullet.GetComponent<IBulletOwner>() != null)
            {
                bullet.GetComponent<IBulletOwner>().owner = gameObject;
            }
            myMuzzleFlash.SetActive(true);
            // turnOffLight hides the flash after 0.1 seconds.
            Invoke("turnOffLight", 0.1f);
            lastFireTime = Time.time;   //Hotfix for double shots
        }
        else
        {
            // A friendly shot raises audio aggro within 20 units and shows the muzzle renderers.
            // Update hides them once the cooldown drops below 95% of FriendlyCooldown; with 2,
            // that is after 0.1 seconds.
            GameObject bullet = Instantiate(myFriendlyBullet, HeadTrack.transform.position, rotation) as GameObject;
            Strafe_Utils.applyAudioAggro(transform.position, 20, 1, gameObject, "Default");
            foreach (Renderer R in muzzleRenderers)
            {
                R.enabled = true;
            }
        }

    }

    private void turnOffLight()
    {
        myMuzzleFlash.SetActive(false);
    }

    protected void findEnemyTarget()
    {
        // Hostile turrets keep whatever target they have.
        if (!isFriendly)
        {
            return;
        }
        if ((bool)(m_EnemyPath.target = transform))
        {
            m_EnemyPath.target = null;
        }
        List<GameObject> enemies = new List<GameObject>();
        // Collects every other Enemy_Controller with positive health within 50 units; if none are
        // found, Wander starts.
        Collider[] found = Physics.OverlapSphere(transform.position, 50f);
        foreach (Collider coll in found)
        {
            var d = coll.GetComponent<Enemy_Controller>();
            if (d != null && d != this)
            {
                var health = d.GetComponent<HealthHandler>();
                if (health != null)
                {
                    if (health.health > 0)
                    {
                        enemies.Add(d.gameObject);
                    }
                }
            }
        }
        if (enemies.Count > 0)
        {
            m_EnemyPath.target = findClosest(enemies).transform;
            return;
        }
        Debug.Log("Why no wander");
        EHandler.Wander.Start();
    }

    /// <summary>
    /// Linear scan for the nearest object; the list must not be empty, and ties keep the earlier
    /// entry.
    /// </summary>
    protected GameObject findClosest(List<GameObject> gos)
    {
        GameObject closest = gos[0];
        foreach (var go in gos)
        {
            if (Vector3.Distance(go.transform.position, transform.position) < Vector3.Distance(closest.transform.position, transform.position))
            {
                closest = go;
            }
        }
        return closest;
    }

    protected override void Update()
    {
        if(DisableByDistance(70))
        {
            return;
        }
        // Keeps counting past zero; the friendly attack check in FixedUpdate relies on a negative
        // value.
        CurrentFriendlyCooldown -= Time.deltaTime;
        if ((myMuzzleFlash != null)&&(CurrentFriendlyCooldown < (FriendlyCooldown*0.95f)))
        {
            foreach (Renderer R in muzzleRenderers)
            {
                    R.enabled = false;
            }
        }
        findEnemyTarget();
        // A friendly target whose health is exactly 0 is dropped.
        if ((isFriendly) && (m_EnemyPath.target != null))
        {
            if (m_EnemyPath.target.GetComponent<HealthHandler>().health == 0)
                m_EnemyPath.target = null;
        }


        // Any health change since the last frame plays a small hurt clip audible up to 45 units.
        bool healthChanged = prevHealth != myHealth.health;
        if (healthChanged)
        {
            if (Hurt_Small.Count > 0)
            {
                AudioSource S = Strafe_Utils.PlayAudioAt(vp_Utility.RandomObject(Hurt_Small), transform.position, ForcedVolume, 5, 0, group, true,1,1.01f);
                S.maxDistance = 45;
                S.spatialBlend = ForcedBlend;
            }
            prevHealth = myHealth.health;
        }
        base.Update();
        // The base fixed-step logic also runs here once per frame.
        base.FixedUpdate();

        // healthChanged was computed before prevHealth was reset, so a killing hit still plays a
        // large hurt clip here before returning.
        if ((dead) && (healthChanged))
        {
            prevHealth = myHealth.health;
            GetComponent<AudioSource>().clip = vp_Utility.RandomObject(Hurt_Large);
            GetComponent<AudioSource>().volume = ForcedVolume;
            GetComponent<AudioSource>().spatialBlend = ForcedBlend;
            GetComponent<AudioSource>().outputAudioMixerGroup = group;
            GetComponent<AudioSource>().Play();
            return;
        }
        // A MaxHealth of -99 skips animation and all behavior selection.
        if (myHealth.MaxHealth == -99)
        {
            return;
        }
        updateAnimStates();

        if ((!EHandler.Seek.Active) && (!EHandler.Wander.Active))
        {
            MotorAcceleration = 0;
        }

        // Seek is considered only while idle, either when a target within visionDistance + 1
        // passes the FOV check or when audio aggro is raised.
        if ((!EHandler.Seek.Active) && (!EHandler.Attack.Active) && (!EHandler.Attack2.Active))
        {
            if (m_EnemyPath.target != null)
            {
                if (Vector3.Distance(m_EnemyPath.target.position, gameObject.transform.position) < (visionDistance + 1))
                {

                    if (simpleFOVCheck())
                    {
                        EHandler.Seek.TryStart(true);
                        Debug.Log("seeking");
                    }
                }
            }

            if ((AggroFromAudio) && (!EHandler.Attack.Active) && (!EHandler.Attack2.Active))
            {
                EHandler.Seek.TryStart(true);
            }

        }
        // Later assignments win: Wander's WalkSpeed overrides the zero set during a friendly
        // cooldown, while turning stays at zero.
        if (EHandler.Seek.Active)
        {
            MotorAcceleration = RunSpeed;
        }
        if ((isFriendly) && (CurrentFriendlyCooldown > 0))
        {
            MotorAcceleration = 0;
            m_EnemyPath.turningSpeed = 0;
        }
        else
        {
            m_EnemyPath.turningSpeed = baseTurningspeed;
        }
        if (EHandler.Wander.Active)
        {
            MotorAcceleration = WalkSpeed;
        }
        // Any acceleration above 0.001 counts as moving for the animator and the leg audio.
        if (MotorAcceleration > 0.001f)
        {
            myAnimator.SetBool("Moving", true);
            if (!legsAudiosource.isPlaying)
            {
                legsAudiosource.Play();
            }
        }
        else
        {
            myAnimator.SetBool("Moving", false);
            legsAudiosource.Stop();
        }

        prevHealth = myHealth.health;

    }

    protected override void LateUpdate()
    {
        // Applies the stored yaw in world space after animation; base.LateUpdate is not called.
        if (EHandler.Seek.Active)
        {
            Neck.transform.rotation = (headTrackDataHolder * Neck.transform.rotation);
        }
    }

    public void updateAnimStates()
    {
        if (dead)
            return;
        // Mirrors the Attack behavior's active state into the animator.
        myAnimator.SetBool("Attack", EHandler.Attack.Active);
    }

    protected override void FixedUpdate()
    {
        if (DisableByDistance(70))
        {
            return;
        }
        if (EHandler.Seek.Active)
        {
            Neck.transform.rotation = (headTrackDataHolder * Neck.transform.rotation);
        }
        if (m_EnemyPath.target != null)
        {

            // Starts Seek directly once the target is within Turret_Aggro.
            if (Vector3.Distance(transform.position, m_EnemyPath.target.position) < Turret_Aggro)
            {
                EHandler.Seek.Start();
            }

            if (EHandler.Seek.Active)
            {
                if (!isFriendly)
                {
                    EHandler.Attack.TryStart(true);
                }
                else
                {
                    // A friendly turret attacks within 10 units once its cooldown is negative, or
                    // within 20 while the cooldown is still positive.
                    float D = Vector3.Distance(m_EnemyPath.target.position, transform.position);
                    if ((D < 10) && (CurrentFriendlyCooldown < 0))
                    {
                        EHandler.Attack.TryStart(true);
                    }
                    if ((D < 20) && (CurrentFriendlyCooldown > 0))
                    {
                        EHandler.Attack.TryStart(true);
                    }
                }
            }

        }
        if (EHandler.Seek.Active)
        {
            // The head is aimed 0.2 above the target, turned at most HeadSpinScaler degrees from
            // truePrev per call, and then restored. Only the yaw of the result is kept for the
            // neck.
            Quaternion oldRot = HeadTrack.transform.rotation;
            HeadTrack.transform.LookAt(m_EnemyPath.target.position - (Vector3.down * 0.2f));
            HeadTrack.transform.rotation = Quaternion.RotateTowards(truePrev, HeadTrack.transform.rotation, (1 * HeadSpinScaler));
            truePrev = HeadTrack.transform.rotation;
            headTrackDataHolder = HeadTrack.transform.localRotation;
            HeadTrack.transform.rotation = oldRot;
            headTrackDataHolder.eulerAngles = new Vector3(0, headTrackDataHolder.eulerAngles.y, 0);
        }

    }

    protected override void OnStart_Wander()
    {
        Debug.Log("I AM WANDERING");
        Mob.Seek.Stop();
        m_EnemyPath.canSearch = false;
        // The size is a random truncated fraction of PatrolSize. Hostile paths centre on startPos,
        // friendly ones on the player.
        int PathSize = (int)(UnityEngine.Random.value * PatrolSize);
        if (!isFriendly)
        {
            m_EnemyPath.FixedZoneRandomPath(PathSize, m_EnemyPath.OnPathComplete, startPos);
        }
        else
        {
            m_EnemyPath.FixedZoneRandomPath(PathSize, m_EnemyPath.OnPathComplete, player_forFriendly.transform.position);
        }
    }

    public virtual bool CanStart_Attack()
    {
        // Blocks the attack for locked NoAI turrets and dead ones; otherwise it waits for
        // NextAllowedStartTime.
        if ((startState == StartState.NoAI) && (lockState == true))
        {
            return false;
        }
        if (dead) { return false; }
        if (Time.time > EHandler.Attack.NextAllowedStartTime)
        {
            return true;
        }
        return false;
    }

    public void OnStart_Attack()
    {
        // Each attack activation is set up to fire exactly one Shoot2 call.
        EHandler.Attack.AutoDuration = 0.00001f;
        EHandler.Attack.MinPause = 1;
        Shoot2();
    }

    public void OnStop_Attack()
    {
        EHandler.Seek.TryStart(true);
        MotorAcceleration = RunSpeed;
        // If the target is within 1.5 units and no attack is active, it takes 20 "Turret-CloseUp"
        // damage after Seek restarts.
        if (Vector3.Distance(transform.position, m_EnemyPath.target.position) < 1.5)
        {
            if (!EHandler.Attack.Active)
            {
                HealthHandler playerHealthHandler = HealthHandler.getHandler(m_EnemyPath.target.gameObject);
                if (playerHealthHandler != null)
                {
                    playerHealthHandler.GetComponent<HealthHandler>().sendDamage(gameObject, playerHealthHandler, "Turret-CloseUp", 20);
                }
            }

        }
    }

    protected override void die()
    {
        for (int i = 0; i < deathPrefab.Length; i++)
        {
            // Each debris rigidbody is detached and thrown with up to 2 units of random velocity
            // plus 0 to 12 upward, and spin of magnitude 5.
            GameObject deathPart = Instantiate(deathPrefab[i], transform.position, transform.rotation) as GameObject;
            Rigidbody[] rigidBodies = deathPart.GetComponentsInChildren<Rigidbody>();
            for (int r = 0; r < rigidBodies.Length; r++)
            {
                rigidBodies[r].transform.parent = null;
                rigidBodies[r].velocity = UnityEngine.Random.onUnitSphere * 2 + Vector3.up * UnityEngine.Random.value * 12;
                rigidBodies[r].angularVelocity = UnityEngine.Random.onUnitSphere * 5;
            }
        }
        if (EnemiesInLevel.Contains(this))
        {
            EnemiesInLevel.Remove(this);
        }
        // The callback fires only if dead was not already set; base.die is never called before
        // Destroy.
        if ((!dead) && (DeathCallback != null))
        {
            DeathCallback(this);
        }

        Destroy(gameObject);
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
        if (type == SpawnType.Ground)
        {
            return true;
        }
        return false;
    }

    public ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 Node, Spawner1 Spawner)
    {
        if (Spawner1.DoesSurfaceBreakHeightVariance(Hit, Position, 1, 0.5f))
        {
            return null;
        }
        bool coll = Physics.CheckSphere(Hit.point + new Vector3(0, 1.7f, 0), 1.5f); //We could use the CC, too - we don't really need to, though
        if (coll)
        {
            return null;
        }
        else
        {
            return new ValidSpawn(gameObject, Quaternion.Euler(0, 360 * UnityEngine.Random.value, 0), Hit.point + new Vector3(0, 0.3f, 0), Node, Spawner);
        }
    }

    public bool RuntimeSpawnTest(ValidSpawn Spawn, GameObject G)
    {
        PointOctree<GameObject> Checker = Spawn.Owner.myOctree;
        Vector3 myPos = Spawn.GetPositionInRoom(G);
        // A Glutton2 within 3 units or another Turret within 8 blocks the spawn; without an octree
        // the test passes.
        if ((Checker != null) && (!Spawn.Owner.HasSufficientSpace(myPos, new Type[] { typeof(Glutton2_Controller), typeof(Turret_Controller) }, new float[] { 3, 8 })))
        {
            return false;
        }
        return true;
    }


    public void StoreBakedData(List<ValidSpawn> spawns)
    {
        //Nothing to do here;
    }

    public void PlacedByGeneration(ValidSpawn VS)
    {
    }

    public ValidSpawn SuggestSpawn(List<RoomWithRelevantSpawner> RoomsAndSpawners)
    {
        return null;
    }
    #endregion
}
