/*
 * A merchant variant of Turret_Controller that stays idle until Activated is set. While inactive,
 * Update holds the walk animation at zero and returns, and FixedUpdate stops seeking, clears the
 * target and adds HeadTrack to the neck. LateUpdate is skipped. Once activated, it removes
 * HeadTrack and targets the player. Each frame it then picks seek, wander or standing still and
 * matches the movement animation and leg audio to that choice. It unparents itself when level
 * generation finishes.
 */
using UnityEngine;

public class Turret_Controller_Merchant : Turret_Controller, IHandlesHealth
{
    public bool Activated;

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void Start()
    {
        base.Start();
        // The object holding the first Light found among the children serves as the muzzle flash
        // and starts hidden.
        myHealth.declareInterest(this, 0);
       myMuzzleFlash = GetComponentInChildren<Light>().gameObject;
        myMuzzleFlash.SetActive(false);

        LevelGenManager.TheLevelGenManager.DoneGenerating += GenerationComplete;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        LevelGenManager.TheLevelGenManager.DoneGenerating -= GenerationComplete;
    }

    /// <summary>
    /// Moves the turret to the scene root once generation finishes.
    /// </summary>
    protected void GenerationComplete()
    {
        transform.parent = null;
    }

     protected override void Update()
    {
        if (Activated)
        {
            myAnimator.SetFloat("WalkSpeed", 1f);
        }
        else
        {
            myAnimator.SetFloat("WalkSpeed", 0f);
            return;

        }



        // When DisableByDistance(70f) returns true, the rest of the frame is skipped.
        if (DisableByDistance(70f)) return;
       
       

        CurrentFriendlyCooldown -= Time.deltaTime;
        // Muzzle renderers are hidden once the friendly cooldown has dropped below 95% of its full
        // value, e.g. below 1.9 for a cooldown of 2.
        if (this.myMuzzleFlash != null && CurrentFriendlyCooldown < FriendlyCooldown * 0.95f)
        {
            Renderer[] muzzleRenderers = this.muzzleRenderers;
            for (int i = 0; i < muzzleRenderers.Length; i++)
            {
                Renderer renderer = muzzleRenderers[i];
                renderer.enabled = false;
            }
        }
        findEnemyTarget();
        // A friendly turret drops a target whose health is exactly zero.
        if (this.isFriendly && this.m_EnemyPath.target != null && this.m_EnemyPath.target.GetComponent<HealthHandler>().health == 0f)
        {
            this.m_EnemyPath.target = null;
        }
        // base.FixedUpdate runs here once per frame, in addition to the physics-step call made
        // through this class's FixedUpdate.
        base.Update();
        base.FixedUpdate();
        // While dead, any health change since the last frame plays a random large hurt sound and
        // ends the frame early.
        if (this.dead && this.prevHealth != this.myHealth.health)
        {
            this.prevHealth = this.myHealth.health;
            base.GetComponent<AudioSource>().clip = vp_Utility.RandomObject<AudioClip>(Hurt_Large);
            base.GetComponent<AudioSource>().volume = this.ForcedVolume;
            base.GetComponent<AudioSource>().spatialBlend = this.ForcedBlend;
            base.GetComponent<AudioSource>().outputAudioMixerGroup = this.group;
            base.GetComponent<AudioSource>().Play();
            return;
        }
        // A MaxHealth of -99 skips the animation and movement logic below.
        if (this.myHealth.MaxHealth == -99f)
        {
            return;
        }
        updateAnimStates();
        // MotorAcceleration is rebuilt each frame. It is zero unless seeking or wandering, and
        // RunSpeed when seeking. It drops to zero during a friendly cooldown. WalkSpeed when
        // wandering is checked last, so it overrides all of these.
        if (!EHandler.Seek.Active && !EHandler.Wander.Active)
        {
            this.MotorAcceleration = 0f;
        }
        if (!EHandler.Seek.Active && !EHandler.Attack.Active && !EHandler.Attack2.Active)
        {
            // Seek starts when the target is within visionDistance + 1 and passes simpleFOVCheck,
            // or whenever AggroFromAudio is set, as long as no attack is running.
            if (this.m_EnemyPath.target != null && Vector3.Distance(this.m_EnemyPath.target.position, base.gameObject.transform.position) < visionDistance + 1
                && simpleFOVCheck())
            {
                this.EHandler.Seek.TryStart(true);
                Debug.Log("seeking");
                
            }
            if (AggroFromAudio && !EHandler.Attack.Active && !EHandler.Attack2.Active)
            {
                this.EHandler.Seek.TryStart(true);
            }
        }
        if (EHandler.Seek.Active)
        {
            this.MotorAcceleration = this.RunSpeed;
        }
       
        if (isFriendly && CurrentFriendlyCooldown > 0f)
        {
            this.MotorAcceleration = 0f;
            this.m_EnemyPath.turningSpeed = 0f;
        }
        else
        {
            this.m_EnemyPath.turningSpeed = this.baseTurningspeed;
        }
    
        if (this.EHandler.Wander.Active)
        {
            this.MotorAcceleration = this.WalkSpeed;
        }
        // Acceleration at or below 0.001 counts as standing; leg audio starts only if not already
        // playing, so it is not restarted every frame.
        if (this.MotorAcceleration > 0.001)
        {
            myAnimator.SetBool("Moving", true);
            if (!legsAudiosource.isPlaying)
                legsAudiosource.Play();

        }
        else
        {
            myAnimator.SetBool("Moving", false);
            legsAudiosource.Stop();
        }
        this.prevHealth = this.myHealth.health;
    }


    /// <summary>
    /// Attack is refused while inactive, while locked in the STAND start state, or while dead;
    /// otherwise it waits for the attack's NextAllowedStartTime.
    /// </summary>
    public override bool CanStart_Attack()
    {
        if (!Activated) { return false; }
        if (this.startState == Turret_Controller.StartState.STAND && this.lockState)
        {
            return false;
        }
        if (this.dead)
        {
            return false;
        }
        if (Time.time > this.EHandler.Attack.NextAllowedStartTime)
        {
            return true;
        }
        return false;
    }


    protected override void FixedUpdate()
    {


        // Runs every physics step, so the seek and target calls repeat each step; the HeadTrack
        // checks keep it from being added or destroyed more than once.
        if (!Activated)
        {
            EHandler.Seek.Stop(0);
            m_EnemyPath.target = null;
            if (Neck.GetComponent<HeadTrack>() == null)
            {
                Neck.AddComponent<HeadTrack>();
            }
        }
        else
        {
            EHandler.Seek.Start(0);
            m_EnemyPath.setTargetToPlayer(null);
            if (Neck.GetComponent<HeadTrack>() != null)
            {
                Destroy(Neck.GetComponent<HeadTrack>());
                // On the step that removes HeadTrack, lastFireTime is set to now plus a random 0–1
                // s.
                lastFireTime = Time.time + UnityEngine.Random.value;
            }
        }

       base.FixedUpdate();
    }

    protected override void LateUpdate()
    {
        if (!Activated) { return; }
        base.LateUpdate();

    }

    public new void handleDamage(ref HealthHandler.DamageInfo damageInfo)
    {
        // Damage whose Source is "Plasma - TurretMerchant" is zeroed; other damage is left
        // unchanged.
        if (damageInfo.Source == "Plasma - TurretMerchant")
        {
            damageInfo.Damage = 0;
        }
    }
}
