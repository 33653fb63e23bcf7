/*
 * Drives one biped enemy that comes in Normal, Scientist, Armor, Infected and Royal variants, and
 * handles both its movement and how level generation places it. Start applies the variant's skin,
 * arms it or grows Royal arms, and sets up a looping footstep source before base.Start runs.
 * Update either advances a three-phase ladder climb, which replaces the base update entirely, or
 * runs the base update followed by proximity grunts and jump landing checks. A jump runs through
 * TryJumpOff, then AE_LiftOff, then a landing detected in Update, then EndJump. Jumps and ladder
 * climbs save and restore the same oldMoveVector and oldRotateValue fields.
 */
using UnityEngine;
using UnityEngine.Audio;
using System;
using System.Collections.Generic;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;

/// <summary>
/// Also serves as its own spawnable: the ISpawnable members test candidate positions, and
/// generation may promote the variant after placement.
/// </summary>
public class Glutton2_Controller : Enemy_Controller, IClimbableActor, ISpawnable
{

    /// <summary>
    /// Start picks one clip from NormalFootsteps, then replaces it with an ArmoredFootsteps clip
    /// for Armor or Infected, or a PaleFootsteps clip for Scientist.
    /// </summary>
    public AudioClip[] NormalFootsteps;
    public AudioClip[] ArmoredFootsteps;
    public AudioClip[] PaleFootsteps;
    /// <summary>
    /// FootstepSource exists only if Start found a non-null clip; Update starts and stops it, and
    /// it loops by itself in between.
    /// </summary>
    private AudioClip FootstepSFX;
    private AudioSource FootstepSource;

    /// <summary>
    /// When true, Awake, Start, Update, FixedUpdate, OnEnable, OnDisable and pickRandomWeapon
    /// return at once. LateUpdate still runs base.LateUpdate.
    /// </summary>
    public bool IgnoreAll = false;
    /// <summary>
    /// pickRandomWeapon deactivates every entry and then activates one. A Royal variant deactivates
    /// all of them.
    /// </summary>
    public GameObject[] gluttonWeapons;

    /// <summary>
    /// SetSkin copies this into MurderzoneValue for Infected only inside its GibSpawner loop, so
    /// with no GibSpawner children the value is not applied.
    /// </summary>
    public int InfectedMurderzoneValue = 0;

    /// <summary>
    /// Played once when the player comes within 4 units, and armed again only after the player
    /// moves past 20 units, so hovering near 4 units does not repeat the grunt.
    /// </summary>
    public AudioClip[] ProximityGrunts;

    public AudioMixerGroup ProximityMixer;

    /// <summary>
    /// Countdown in seconds. The proximity test runs when it reaches zero and then waits another
    /// 0.2 s.
    /// </summary>
    private float ProximityCheck = 0;
    private bool PlayedProximity = false;


    /// <summary>
    /// Uses Glutton_Controller.GluttonType. SetSkin indexes altTextures by this value's number
    /// minus one and skips Normal.
    /// </summary>
    public Glutton_Controller.GluttonType myGluttonType = Glutton_Controller.GluttonType.Normal;
    /// <summary>
    /// SetSkin activates these for Armor. PlayBulletHit treats index 2 as the head plate and index
    /// 1 as the core plate, so at least three entries are expected.
    /// </summary>
    public GameObject[] ArmorPieces;
    public GameObject sparksForArmor;
    public AudioClip[] ArmorHitSFX;
    public AudioMixerGroup group;
    public Texture InfectedMeat;

    /// <summary>
    /// Royal uses RoyalArms and RoyalArmGibs at indices 0 and 1 in die. RoyalItems is indexed by
    /// RoyalItemToSpawn, which SetRoyale sets.
    /// </summary>
    public GameObject[] RoyalArms;
    public GameObject[] RoyalArmGibs;
    public GameObject[] RoyalItems;
    public int RoyalItemToSpawn;

    /// <summary>
    /// Saved by TryJumpOff. Update rotates toward it every frame until EndJump runs.
    /// </summary>
    private Vector3 jumpOffFacingDirection;
    [SerializeField]
    private float JumpOffForceMultiplier = 0.2f;
    private bool jumping = false;
    private bool liftOff = false;
    private bool landed = false;
    /// <summary>
    /// Both times start at float.MaxValue, so the "Time.time &gt; time + offset" checks in Update
    /// cannot pass until AE_LiftOff or the landing sets them.
    /// </summary>
    private float liftOffTime = float.MaxValue;
    private float landedTime = float.MaxValue;
    /// <summary>
    /// Shared by jump and ladder climb: holds Pathing.Rotate from before the action so EndJump or
    /// EndLadderClimb can restore it.
    /// </summary>
    bool oldRotateValue;
    /// <summary>
    /// Sliding is set and cleared by the "Slide" spline ride. SlideLand is true for 0.4 s after a
    /// slide ends.
    /// </summary>
    protected bool Sliding = false;
    protected bool SlideLand = false;
    public ParticleSystem[] SlideFX;
    /// <summary>
    /// While Sliding, LateUpdate tilts this transform to follow the slope.
    /// </summary>
    public Transform RigRoot;
    /// <summary>
    /// Shared by jump and ladder climb: holds MoveVector from before the action so it can be
    /// restored afterward.
    /// </summary>
    private Vector2 oldMoveVector = Vector2.zero;

    /// <summary>
    /// One armor chance per level, read through ArmorSpawnRate by PlacedByGeneration.
    /// </summary>
    public float[] ArmorSpawnRatesByLevel;

    /// <summary>
    /// True from TryJumpOff until EndJump.
    /// </summary>
    public bool IsJumping
    {
        get { return jumping; }
    }

    public float ArmorSpawnRate {
        get {
            // A level reads the entry one below its number, so with three rates levels 1 to 3
            // read entries 0 to 2. Any level past the array length gets a rate of 0 and
            // spawns no armor.
            if (ArmorSpawnRatesByLevel.Length < LevelGenManager.CurrentLevel)
            {
                return 0;
            } else
            {
                return ArmorSpawnRatesByLevel[LevelGenManager.CurrentLevel - 1];
            }
        }
    }
    
    /// <summary>
    /// When set, SimpleMove adds the full Physics.gravity vector, unscaled by time, to the
    /// displacement it is given.
    /// </summary>
    public bool SimpleEffectedByGrav = false;

    /// <summary>
    /// Move builds its capsule cast from this collider, so it stays null when IgnoreAll skipped
    /// Awake.
    /// </summary>
    private CapsuleCollider _collider;
    /// <summary>
    /// Reused by every Move call: cleared at the start and copied into the returned array.
    /// </summary>
    private List<CollisionFlags> _collFlags = new List<CollisionFlags>();
    private Vector3 _lastPos;
    private Vector3 _velocity;
    /// <summary>
    /// Set by Move when any hit it kept has a normal with a positive component along the given up
    /// direction. _surfaceNorm then holds the normalized sum of those normals.
    /// </summary>
    private bool _isOnSurface = false;
    private Vector3 _surfaceNorm;

    /// <summary>
    /// While true, Update runs LadderClimbUpdate instead of base.Update, and FixedUpdate returns
    /// early, so base movement does not fight the scripted transform.
    /// </summary>
    private bool climbingLadder = false;

    [SerializeField]
    private float LadderOffset = 0.3f;
    private LadderClimbState currentLadderClimbState;

    /// <summary>
    /// Interpolation state reused by every ladder phase. LadderClimbUpdate reloads the start and
    /// end values at each phase change.
    /// </summary>
    private float lerpVal;
    private Vector3 beginningPosition;
    private Quaternion beginningRotation;
    private Vector3 endingPosition;
    private Quaternion endingRotation;
    private Vector3 climbVector;
    private ClimbPoint endingClimbPoint;
    public bool IsClimbing
    {
        get { return climbingLadder; }
    }

    public GameObject SpawnableType
    {
        get { return this.gameObject; }
    }

    public string SpawnID
    {
        get { return "Standard-Biped"; }
    }

    /// <summary>
    /// When this part's health is exactly 0, Update sets the whole enemy's health to 0.
    /// </summary>
    public BodyPartHealth Head;

    public int ArmoredMurderzoneValue = 8;

    public int PaleMurderzoneValue = 8;

    public float ItemSpawnForce = 100;

    /// <summary>
    /// Makes Start call SetSkin for variants other than Infected, which always gets SetSkin in
    /// Start.
    /// </summary>
    public bool setSkinOnStart = false;

    /// <summary>
    /// Clears walk, run and stumble triggers that are still pending after base handling, so a
    /// queued trigger cannot pull the animator out of the attack.
    /// </summary>
    public override void OnStartMeleeAttack(int attackType, Transform target)
    {
        base.OnStartMeleeAttack(attackType, target);

        Animator anim = GetComponent<Animator>();
        anim.ResetTrigger(WalkAnimatorTriggerName);
        anim.ResetTrigger(RunAnimatorTriggerName);
        anim.ResetTrigger("Stumble");
    }

    /// <summary>
    /// With IgnoreAll set, base.Awake is skipped and _collider stays unassigned.
    /// </summary>
    protected override void Awake()
    {
        if (IgnoreAll)
        {
            return;
        }
        base.Awake();
        _collider = GetComponent<CapsuleCollider>();
    }

    public void AE_StopMelee()
    {
        currentMeleeAttackType = -1;
    }

    /// <summary>
    /// Uses the direction opposite gravity as "up" when sorting hits. With gravity (0, -9.81, 0)
    /// that is (0, 1, 0). Returns whether this move touched a surface facing up.
    /// </summary>
    public bool SimpleMove(Vector3 speed) {
        if (SimpleEffectedByGrav)
        {
            speed += Physics.gravity;
        }
        Move(speed, -Physics.gravity.normalized);
        return _isOnSurface;
    }

    /// <summary>
    /// Same as the two-argument overload with world up fixed to Vector3.up.
    /// </summary>
    public CollisionFlags[] Move(Vector3 motion)
    {
        return Move(motion, Vector3.up);
    }

    /// <summary>
    /// Sweeps the collider's capsule along the motion, cuts the motion back at each hit, moves the
    /// transform at once and returns one flag per hit that is not part of this object. The list can
    /// contain duplicates, and an empty array means nothing was hit.
    /// </summary>
    public CollisionFlags[] Move(Vector3 motion, Vector3 worldup)
        // used to do a collision-aware move.
    {
        _lastPos = transform.position;
        _collFlags.Clear();
        _isOnSurface = false;

        // do the swepts
        // use a capsulecast to find how far we can go without hitting anything
        float cdHeight = _collider.height - _collider.radius * 2;
        // cdHeight is the distance between the capsule's two sphere centres. captop sits half that
        // distance below the collider centre along transform.up, and capbot sits that distance
        // above captop.
        Vector3 captop = this.transform.position + _collider.center + this.transform.up * (-cdHeight * 0.5f);
        Vector3 capbot = captop + this.transform.up * cdHeight;
        Vector3 dir = motion.normalized;
        float dist = motion.magnitude;
        RaycastHit[] hits = Physics.CapsuleCastAll(captop, capbot, _collider.radius, dir, dist);
        bool hitSomething = false;
        Vector3 totalHitNormal = Vector3.zero;
        foreach (RaycastHit hit in hits)
        {
            // Skips colliders whose root is this object, so the enemy's own body parts do not
            // block it.
            if (hit.collider.transform.root == this.transform)
            {
                continue;
            }
            // Removes the part of the motion past the contact along the hit normal. For example,
            // moving (0,-1,0) onto a floor 0.4 away with normal (0,1,0): dec = 0.6 and motion
            // becomes (0,-0.4,0), stopping at the surface.
            float dec = Vector3.Dot(hit.normal, (dir * -(dist - hit.distance)));
            Debug.Log(motion + " before");
            motion += hit.normal*dec;
            Debug.Log(hit.normal * dec + "What?");
            Debug.Log(motion + "after  hit:" + hit.normal + "  dot:" + dec);
            // Hit points above capbot count as Above, points below captop count as Below, and
            // anything between counts as Sides, all measured along worldup.
            float d = Vector3.Dot(hit.point, worldup);
            if (d > Vector3.Dot(capbot, worldup))
            {
                _collFlags.Add(CollisionFlags.Above);
            }
            else if (d < Vector3.Dot(captop, worldup))
            {
                _collFlags.Add(CollisionFlags.Below);
            }
            else {
                _collFlags.Add(CollisionFlags.Sides);
            }
          
            if (Vector3.Dot(hit.normal, worldup) > 0)
            {
                hitSomething = true;
                totalHitNormal += hit.normal;
            }
        }
        if (hitSomething) // if the move hit a collider then update grounded immediately.
        {
            // m_Grounded is only ever set to true here; this method never clears it.
            m_Grounded = true;
            _isOnSurface = true;
            _surfaceNorm = totalHitNormal.normalized;
        }

        // we move immediately, because otherwise it doesn't look good. 
        transform.position += motion;
        // Velocity is actual displacement over the frame time. For example, 0.1 units in 0.02 s
        // gives 5 units per second.
        _velocity = (transform.position - _lastPos) / Time.deltaTime;
        return _collFlags.ToArray();

    }

    public override bool sendAudioAggro(float volume, GameObject target = null, string source = "Default")
    {

        return base.sendAudioAggro(volume, target, source);
    }

    /// <summary>
    /// SetSkin runs before the weapon and footstep choices, and base.Start runs last. Royal enables
    /// its arms and hides the weapons; every other variant gets a random weapon.
    /// </summary>
    protected override void Start()
    {
        if (IgnoreAll)
        {
            return;
        }
        if (myGluttonType == Glutton_Controller.GluttonType.Infected || setSkinOnStart)
        {
            SetSkin();
        }
        if (myGluttonType == Glutton_Controller.GluttonType.Royal)
        {
            for (int i = 0; i < RoyalArms.Length; i++)
            {
                RoyalArms[i].SetActive(true);
            }
            for (int i = 0; i < gluttonWeapons.Length; i++)
            {
                gluttonWeapons[i].SetActive(false);
            }
        }
        else
        {
            pickRandomWeapon();
        }

        // NormalFootsteps needs at least one entry, because the clip is read from it before the
        // variant override.
        FootstepSFX = NormalFootsteps[UnityEngine.Random.Range(0,NormalFootsteps.Length)];
        if (myGluttonType == Glutton_Controller.GluttonType.Armor || myGluttonType == Glutton_Controller.GluttonType.Infected)
        {
            FootstepSFX = ArmoredFootsteps[UnityEngine.Random.Range(0, ArmoredFootsteps.Length)];
        }
        if (myGluttonType == Glutton_Controller.GluttonType.Scientist)
        {
            FootstepSFX = PaleFootsteps[UnityEngine.Random.Range(0, PaleFootsteps.Length)];
        }
        if (FootstepSFX != null)
        {
            // A 3D looping source with linear falloff from 5 to 20 units and a random pitch of
            // ±7.5%. It is routed to the player's enemy mixer, so
            // StrafeMan_Controller.playerComponent must exist at Start.
            FootstepSource = gameObject.AddComponent<AudioSource>();
            FootstepSource.clip = FootstepSFX;
            FootstepSource.outputAudioMixerGroup = StrafeMan_Controller.playerComponent.sounds.EnemiesMixer;
            FootstepSource.playOnAwake = false;
            FootstepSource.pitch = UnityEngine.Random.Range(0.925f, 1.075f);
            FootstepSource.spatialBlend = 1;
            FootstepSource.rolloffMode = AudioRolloffMode.Linear;
            FootstepSource.minDistance = 5;
            FootstepSource.maxDistance = 20;
            FootstepSource.loop = true;
        }

        base.Start();
    }

    protected override void Update()
    {
        if (IgnoreAll) {
            return;
        }
        // Nothing runs while the level is being generated, including footsteps and ladder motion.
        if (LevelGenManager.TheLevelGenManager != null && LevelGenManager.TheLevelGenManager.isGenerating)
        {
            return;
        }

        if (FootstepSource != null)
        {
            // Footsteps play only while there is move input and the enemy is grounded, and stop as
            // soon as either condition ends.
            if (!FootstepSource.isPlaying && m_MoveVector != Vector2.zero && Grounded)
            {
                FootstepSource.Play();
            }
            if (FootstepSource.isPlaying)
            {
                if (m_MoveVector == Vector2.zero || !Grounded)
                {
                    FootstepSource.Stop();
                }
            }
        }

        // A ladder climb also skips the head check, proximity grunts and jump handling, because
        // all of those sit in the else branch.
        if (climbingLadder)
        {
            LadderClimbUpdate();
        }
        else
        {

            if (Head.health == 0)
            {
                HealthHandler.getHandler(gameObject).health = 0;
            }

            base.Update();


            if (ProximityGrunts != null)
            {
                if (ProximityGrunts.Length > 0)
                {
                    ProximityCheck -= Time.deltaTime;
                    if (ProximityCheck <= 0)
                    {
                        ProximityCheck = 0.2f;
                        if (!PlayedProximity)
                        {
                            if (Vector3.Distance(StrafeMan_Controller.playerComponent.transform.position, transform.position) < 4)
                            {
                                PlayedProximity = true;
                                Strafe_Utils.PlayAudioAt(ProximityGrunts[UnityEngine.Random.Range(0, ProximityGrunts.Length)], transform.position, 0.9f, 5, 0, ProximityMixer, true, 0.75f, 1.25f);
                            }
                        }
                        else
                        {
                            if (Vector3.Distance(StrafeMan_Controller.playerComponent.transform.position, transform.position) > 20)
                            {
                                PlayedProximity = false;
                            }
                        }
                    }
                }
            }

            // Landing counts only 0.3 s after lift-off, so the ground under the enemy at take-off
            // is not taken for a landing. EndJump follows 0.5 s after the Land trigger.
            if (jumping)
            {
                RotateTowards(jumpOffFacingDirection);
                if (landed && Time.time > landedTime + 0.5f)
                {
                    EndJump();
                }
                else if (!landed && liftOff && Time.time > liftOffTime + 0.3f && m_Grounded)
                {
                    GetComponent<Animator>().SetTrigger("Land");
                    landed = true;
                    landedTime = Time.time;
                }
            }
        }
    }

    /// <summary>
    /// Runs after base.LateUpdate. While sliding, it casts 3 units along -forward against the World
    /// layer and tilts RigRoot about its right axis by the angle between down and the reversed
    /// surface normal. Flat ground gives 0°, and a 30° slope gives 30°. Vector3.Angle is unsigned,
    /// so the tilt always goes the same way.
    /// </summary>
    protected override void LateUpdate()
    {
        base.LateUpdate();
        if (Sliding)
        {
            Ray scanDownRay = new Ray(transform.position, -transform.forward);
            RaycastHit scanDown;
            if (Physics.Raycast(scanDownRay, out scanDown, 3, Strafe_Utils.OnlyTheseLayers(new int[] { LayerNumber.World }))) {
                RigRoot.transform.rotation *= Quaternion.AngleAxis(Vector3.Angle(Vector3.down, -scanDown.normal),Vector3.right);
            }
        }

    }

    protected override void OnEnable()
    {
        if (IgnoreAll)
        {
            return;
        }
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        if (IgnoreAll)
        {
            return;
        }
        base.OnDisable();
    }

    protected override void FixedUpdate()
    {
        if (IgnoreAll)
        {
            return;
        }
        if (LevelGenManager.TheLevelGenManager != null && LevelGenManager.TheLevelGenManager.isGenerating)
        {
            return;
        }

        // Base physics is paused during a ladder climb because LadderClimbUpdate positions the
        // transform directly.
        if (climbingLadder)
        {
            return;
        }

        base.FixedUpdate();
        
    }

    /// <summary>
    /// Does nothing if already jumping. It resets the landing state, saves the rotate flag and move
    /// input, freezes movement, disables the behavior tree (passing true) and starts the Jumping
    /// animation. The launch itself happens later, in AE_LiftOff.
    /// </summary>
    public void TryJumpOff(Vector3 facingDirection)
    {
        if (jumping)
            return;

        jumpOffFacingDirection = facingDirection;
        jumping = true;
        liftOff = false;
        liftOffTime = float.MaxValue;
        landed = false;
        landedTime = float.MaxValue;

        oldRotateValue = Pathing.Rotate;
        Pathing.Rotate = false;
        oldMoveVector = MoveVector;
        MoveVector = Vector2.zero;
        GetComponent<BehaviorTree>().DisableBehavior(true);
        GetComponent<Animator>().SetBool("Jumping", true);
    }

    /// <summary>
    /// AE_LiftOff sets MoveVector.y to this value divided by MotorAcceleration. For example, with
    /// MotorAcceleration 0.3 that gives 0.5.
    /// </summary>
    private float JumpMovingForwardSpeed = 0.15f;

    /// <summary>
    /// Launches along forward pitched 30° upward and scaled by JumpOffForceMultiplier. Facing +Z
    /// with 0.2, the throttle is about (0, 0.1, 0.173). Fall speed is zeroed and the lift-off time
    /// is stamped so Update can begin checking for a landing.
    /// </summary>
    public void AE_LiftOff()
    {
        Vector3 jumpoffVector = Quaternion.AngleAxis(-30, m_Transform.right) * m_Transform.forward;
        Debug.DrawRay(m_Transform.position, jumpoffVector, Color.red, 30);
        Vector3 throttle = jumpoffVector * JumpOffForceMultiplier;
        m_FallSpeed = 0f;
        m_MotorThrottle = throttle;
        liftOff = true;
        liftOffTime = Time.time;
        MoveVector = new Vector2(0, JumpMovingForwardSpeed / MotorAcceleration);
        GetComponent<Animator>().SetBool("Falling", true);
    }

    /// <summary>
    /// Undoes TryJumpOff: restores the saved rotate flag and move input, and re-enables the
    /// behavior tree.
    /// </summary>
    private void EndJump()
    {
        GetComponent<Animator>().SetBool("Jumping", false);
        GetComponent<Animator>().SetBool("Falling", false);
        jumping = false;
        Pathing.Rotate = oldRotateValue;
        MoveVector = oldMoveVector;
        GetComponent<BehaviorTree>().EnableBehavior();
    }

    /// <summary>
    /// Ignored while already climbing. Direction comes from the two points' heights at 2 units per
    /// second. For example, start y 10 and end y 0 gives -2 and sets "Climbing Down". Equal heights
    /// climb upward. Movement, rotation and the behavior tree are suspended until EndLadderClimb.
    /// </summary>
    public void ClimbLadder(ClimbPoint start, ClimbPoint end)
    {
        if (climbingLadder)
            return;

        climbingLadder = true;
        currentLadderClimbState = LadderClimbState.LERP_TO_LADDER;
        Transform ladderFaceOrientation = start.BeginningOrientation != null ? start.BeginningOrientation : start.transform;
        lerpVal = 0;
        endingPosition = ladderFaceOrientation.position - ladderFaceOrientation.forward * LadderOffset;
        endingRotation = ladderFaceOrientation.rotation;
        beginningPosition = Transform.position;
        beginningRotation = Transform.rotation;
        float LadderClimbingSpeed = 2;
        climbVector = new Vector3(0, LadderClimbingSpeed, 0);
        climbVector.y *= start.transform.position.y > end.transform.position.y ? -1 : 1;
        endingClimbPoint = end;
        oldMoveVector = MoveVector;
        MoveVector = Vector2.zero;
        oldRotateValue = Pathing.Rotate;
        Pathing.Rotate = false;
        GetComponent<BehaviorTree>().DisableBehavior(true);
        GetComponent<Animator>().SetBool("Climbing", true);
        GetComponent<Animator>().SetBool("Climbing Down", climbVector.y < 0);
    }

    public void AE_MeleeSound()
    {
        if (SwingSounds == null || SwingSounds.Length <= 0) { return; }
        // The int overload of Random.Range excludes its maximum, so the index is always valid for
        // the non-empty array.
        Strafe_Utils.PlayAudioAt(SwingSounds[Mathf.RoundToInt(UnityEngine.Random.Range(0, SwingSounds.Length))], transform.position, 1, 2, 0,
                            SwingMixer, true);
    }

    /// <summary>
    /// Phase one blends into the ladder at speed 3, which takes about a third of a second. Phase
    /// two moves along climbVector until it would pass the target height. Phase three blends to the
    /// end point and then calls EndLadderClimb. Lerp and Slerp clamp their factor, so a lerpVal
    /// above 1 lands exactly on the end.
    /// </summary>
    private void LadderClimbUpdate()
    {

        float LadderLerpingSpeed = 3;

        if (currentLadderClimbState == LadderClimbState.LERP_TO_LADDER)
        {
            lerpVal += Time.deltaTime * LadderLerpingSpeed;
            Transform.position = Vector3.Lerp(beginningPosition, endingPosition, lerpVal);
            Transform.rotation = Quaternion.Slerp(beginningRotation, endingRotation, lerpVal);
            if (lerpVal >= 1)
            {
                Transform.position = endingPosition;
                Transform.rotation = endingRotation;
                currentLadderClimbState = LadderClimbState.CLIMB;
                // The climb target keeps the current x and z and takes only the height of the end
                // point's orientation transform.
                Transform climbVectorToEndingPoint = endingClimbPoint.BeginningOrientation != null ? endingClimbPoint.BeginningOrientation : endingClimbPoint.transform;
                endingPosition = Transform.position;
                endingPosition.y = climbVectorToEndingPoint.position.y;
            }
        }
        else if (currentLadderClimbState == LadderClimbState.CLIMB)
        {
            Vector3 projectedPosition = Transform.position + climbVector * Time.deltaTime;
            // Remaining distance after this frame's step, positive while short of the target.
            // Climbing up at 2 u/s with dt 0.0167 from y 4.98 toward 5 gives about -0.013, so the
            // climber snaps to the target and switches phase.
            float combinedDistance = climbVector.y > 0 ? endingPosition.y - projectedPosition.y : projectedPosition.y - endingPosition.y;
            if (combinedDistance < 0)
            {
                Transform.position = endingPosition;
                beginningPosition = endingPosition;
                beginningRotation = Transform.rotation;
                lerpVal = 0;
                currentLadderClimbState = LadderClimbState.LERP_OUT_LADDER;
                // The exit blend aims at the end point's own transform, not its
                // BeginningOrientation.
                endingPosition = endingClimbPoint.transform.position;
                endingRotation = endingClimbPoint.transform.rotation;
                GetComponent<Animator>().SetBool("Climbing", false);
                GetComponent<Animator>().SetBool("Climbing Down", false); ;
            }
            else
            {
                Transform.position = projectedPosition;
            }
        }
        else if (currentLadderClimbState == LadderClimbState.LERP_OUT_LADDER)
        {
            lerpVal += Time.deltaTime * LadderLerpingSpeed;
            Transform.position = Vector3.Lerp(beginningPosition, endingPosition, lerpVal);
            Transform.rotation = Quaternion.Slerp(beginningRotation, endingRotation, lerpVal);
            if (lerpVal >= 1)
            {
                EndLadderClimb();
            }
        }
    }


    /// <summary>
    /// Restores what ClimbLadder saved and clears both climbing animator flags.
    /// </summary>
    private void EndLadderClimb()
    {
        climbingLadder = false;
        Pathing.Rotate = oldRotateValue;
        MoveVector = oldMoveVector;
        GetComponent<BehaviorTree>().EnableBehavior();
        GetComponent<Animator>().SetBool("Climbing", false);
        GetComponent<Animator>().SetBool("Climbing Down", false); ;
    }


    /// <summary>
    /// Needs a SkinnedMeshRenderer child; .material gives that renderer its own material copy.
    /// Scientist and Armor scale the current acceleration and health each call, so calling it twice
    /// for a Scientist leaves a quarter of the original health.
    /// </summary>
    public override void SetSkin()
    {
        if (myGluttonType == Glutton_Controller.GluttonType.Normal)
        {
            return;
        }
        else
        {
            if (GetComponentInChildren<SkinnedMeshRenderer>() == null)
            {
                return;
            }
            GetComponentInChildren<SkinnedMeshRenderer>().material.mainTexture = altTextures[(int)myGluttonType - 1];
            GibSpawner[] spawners = GetComponentsInChildren<GibSpawner>(true);
            if (myGluttonType == Glutton_Controller.GluttonType.Scientist)
            {
                MurderzoneValue = PaleMurderzoneValue;
                MotorAcceleration *= 1.23f;
                myHealth.health *= 0.5f;
                // Also switches the behavior tree's "Aggressive Run" variable on.
                GetComponent<BehaviorTree>().SetVariable("Aggressive Run", (SharedBool)true);


            }
            for (int i = 0; i < spawners.Length; i++)
            {
                spawners[i].altTextureToUse = altTextures[(int)myGluttonType - 1];
                if (myGluttonType == Glutton_Controller.GluttonType.Infected)
                {
                    MurderzoneValue = InfectedMurderzoneValue;
                    spawners[i].altSupplementalTextureToUse = InfectedMeat;
                    spawners[i].ApplySupplementalTextureToRandomGibs = true;
                    spawners[i].ApplySupplmentalTextureToPlugs = true;
                }
            }
            if (myGluttonType == Glutton_Controller.GluttonType.Armor)
            {
                MurderzoneValue = ArmoredMurderzoneValue;
                MotorAcceleration *= 0.9f;
                for (int i = 0; i < ArmorPieces.Length; i++)
                {
                    ArmorPieces[i].SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Returns early if the first slot is empty. Otherwise it hides every weapon and activates the
    /// one SeededRandom picks from the array using a fresh UnityEngine.Random.value.
    /// </summary>
    protected void pickRandomWeapon()
    {
        if (IgnoreAll)
        {
            return;
        }
        if (gluttonWeapons[0] == null)
        {
            return;
        }
        for (int i = 0; i < gluttonWeapons.Length; i++)
        {
            GameObject weapon = gluttonWeapons[i];
            weapon.SetActive(false);
        }
        SeededRandom.GetSeededRandom(gluttonWeapons, UnityEngine.Random.value).SetActive(true);
    }

    /// <summary>
    /// Only Normal or Scientist can be converted; the method returns false for the other variants.
    /// Conversion shows the Royal arms, hides the weapons, stores the item index used by die,
    /// multiplies the current scale by 1.5 and removes MoveWithFallback immediately rather than at
    /// frame end.
    /// </summary>
    public bool SetRoyale(int Item)
    {
        if (myGluttonType == Glutton_Controller.GluttonType.Royal || myGluttonType == Glutton_Controller.GluttonType.Infected || myGluttonType == Glutton_Controller.GluttonType.Armor)
        {
            return false;
        }
        myGluttonType = Glutton_Controller.GluttonType.Royal;

        for (int i = 0; i < RoyalArms.Length; i++)
        {
            RoyalArms[i].SetActive(true);
        }
        for (int i = 0; i < gluttonWeapons.Length; i++)
        {
            gluttonWeapons[i].SetActive(false);
        }
        RoyalItemToSpawn = Item;
        transform.localScale *= 1.5f;
        MoveWithFallback mvf = GetComponent<MoveWithFallback>();
        if (mvf != null)
        {
            DestroyImmediate(mvf);
        }
        return true;
    }

    protected override void PlayBulletHit(RaycastHit hit, GameObject prefab, Transform tobeParent = null)
    {
        // For Armor, a hit makes sparks and a clank only on the head, if plate 2 still exists, or
        // on the core's side opposite its right axis, if plate 1 still exists. Any other hit on an
        // Armor variant produces no impact effect here. A destroyed plate compares equal to null
        // in Unity.
        if (myGluttonType == Glutton_Controller.GluttonType.Armor)
        {
            HealthHandler check = HealthHandler.getHandler(hit.collider.gameObject);
            if (check != null)
            {
                BodyPartHealth bph = check as BodyPartHealth;
                if (bph != null)
                {
                    if (bph.bodyPartID == "Head" && ArmorPieces[2] != null)
                    {
                        base.PlayBulletHit(hit, sparksForArmor);
                        if (ArmorHitSFX.Length > 0)
                        {
                            Strafe_Utils.PlayAudioAt(ArmorHitSFX[UnityEngine.Random.Range(0, ArmorHitSFX.Length)], transform.position, 1, 1, 0, group, true, 0.95f, 1.05f);
                        }
                    }
                    if (bph.bodyPartID == "Core" && ArmorPieces[1] != null)
                    {
                        if (!new Plane(bph.transform.right, bph.transform.position).GetSide(hit.point))
                        {
                            base.PlayBulletHit(hit, sparksForArmor);
                            if (ArmorHitSFX.Length > 0)
                            {
                                Strafe_Utils.PlayAudioAt(ArmorHitSFX[UnityEngine.Random.Range(0, ArmorHitSFX.Length)], transform.position, 1, 1, 0, group, true, 0.95f, 1.05f);
                            }
                        }
                    }
                }
            }
        }
        else
        {
            base.PlayBulletHit(hit, prefab, tobeParent);
        }
    }

    /// <summary>
    /// A Royal drops two arm gibs on the Static layer, the first raised 0.5 and pushed upward, then
    /// hides its arms. It throws its stored item up at 6 units per second; VelocityChange ignores
    /// the 1000 mass. An active slide is stopped before base.die.
    /// </summary>
    protected override void die()
    {
        if (myGluttonType == Glutton_Controller.GluttonType.Royal)
        {
            GameObject myLeftLeg = Instantiate(RoyalArmGibs[0], RoyalArms[0].transform.position + Vector3.up * 0.5f, RoyalArms[0].transform.rotation) as GameObject;
            myLeftLeg.transform.localScale = RoyalArms[0].transform.localScale;
            myLeftLeg.layer = LayerNumber.Static;
            myLeftLeg.GetComponentInChildren<Rigidbody>().AddForce(Vector3.up * 200);
            GameObject myRightLeg = Instantiate(RoyalArmGibs[1], RoyalArms[1].transform.position, RoyalArms[1].transform.rotation) as GameObject;
            myRightLeg.transform.localScale = RoyalArms[1].transform.localScale;
            myRightLeg.layer = LayerNumber.Static;
            RoyalArms[0].SetActive(false);
            RoyalArms[1].SetActive(false);

            GameObject _itemToSpawn = Instantiate(RoyalItems[RoyalItemToSpawn], transform.position + Vector3.up * 2, UnityEngine.Random.rotation) as GameObject;
            _itemToSpawn.layer = LayerNumber.Static;
            _itemToSpawn.transform.localScale = Vector3.one * 0.75f;
            Collider _c = _itemToSpawn.GetComponentInChildren<Collider>();
            // Only the Rigidbody on the first child collider's own object is checked. If none is
            // there, a heavy continuous-collision body is added.
            Rigidbody _rb = _c.GetComponent<Rigidbody>();
            if (_rb == null)
            {
                _rb = _c.gameObject.AddComponent<Rigidbody>();
                _rb.mass = 1000;
                _rb.gameObject.layer = LayerNumber.Static;
                _rb.collisionDetectionMode = CollisionDetectionMode.Continuous;
            }

            _rb.AddForce(Vector3.up * 6, ForceMode.VelocityChange);

        }
        if (Sliding)
        {
            StopSplineRide("Slide");
        }

        base.die();
    }

    public enum GluttonType {
        Normal,
        Scientist,
        Armor,
        Infected,
        Royal
    }

    /// <summary>
    /// Only ground spawn slots are accepted.
    /// </summary>
    public bool AcceptableSpawntype(SpawnType type)
    {
        if (type == SpawnType.Ground)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Candidate spot is 0.3 above the hit with a random yaw. A downward ray from 4 units up
    /// rejects the spot only if its first hit is a trigger carrying PainTouch or DynamicWater.
    /// Clearance spheres end 0.1 above the floor point in monster closets and 0.2 above it
    /// elsewhere, so higher obstacles reject the spot.
    /// </summary>
    public ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 owner, Spawner1 Spawner)
    {

        ValidSpawn _newspawn = new ValidSpawn(gameObject, Quaternion.Euler(0, 360 * UnityEngine.Random.value, 0), Hit.point + new Vector3(0, 0.3f, 0), owner, Spawner);
        Ray checkForTriggers = new Ray(Hit.point + Vector3.up * 4, Vector3.down);
        RaycastHit hitTrigger;
        if (Physics.Raycast(checkForTriggers, out hitTrigger, 10, Strafe_Utils.AllLayersExcept(),QueryTriggerInteraction.Collide) && hitTrigger.collider.isTrigger)
        {
            PainTouch checkForPain = hitTrigger.collider.GetComponent<PainTouch>();
            if (checkForPain != null)
            {
                return null;
            }

            IxdaRen.DynamicWaterSystem.DynamicWater checkForLiquid = hitTrigger.collider.GetComponent<IxdaRen.DynamicWaterSystem.DynamicWater>();
            if (checkForLiquid != null)
            {
                return null;
            }



        }

        if (Spawner1.GetSectionType(owner, _newspawn) == LevelSection.SectionType.MonsterCloset)
        {
            if (Spawner1.DoesSurfaceBreakHeightVariance(Hit, Position, 0.4f, 0.3f))
            {
                return null;
            }
            bool _tooClose = Physics.CheckSphere(Hit.point + new Vector3(0, .5f, 0), 0.4f);
            if (_tooClose)
            {
                return null;
            }
            else
            {
                return _newspawn;
            }
        } else
        {

            if (Spawner1.DoesSurfaceBreakHeightVariance(Hit, Position, 1f, 0.5f))
            {
                return null;
            }
            bool _tooClose = Physics.CheckSphere(Hit.point + new Vector3(0, 1.7f, 0), 1.5f);
            if (_tooClose)
            {
                return null;
            }
            else
            {
                return _newspawn;
            }
        }
       

    }

    /// <summary>
    /// Infected variants are kept out of PlacedNodes[0][1] on the first Canyon level. Minimum
    /// distances pair by index with the type list: 10 from gluttons and turrets, 6 from hives, 4
    /// from fires. With no octree the check passes.
    /// </summary>
    public bool RuntimeSpawnTest(ValidSpawn Spawn, GameObject G)
    {
        if (myGluttonType == Glutton_Controller.GluttonType.Infected && LevelGenManager.CurrentZone == LevelGenManager.eCurrentZone.Canyon && LevelGenManager.zoneLevel == 1)
        {
            if (Spawn.Owner == LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.PlacedNodes[0][1])
            {
                return false;
            }
        }
        PointOctree<GameObject> _octree = Spawn.Owner.myOctree;
        
        Vector3 _pos = Spawn.GetPositionInRoom(G);
        if (_octree != null)
        {
            bool _isSufficient = Spawn.Owner.HasSufficientSpace(_pos, (new Type[] { typeof(Glutton2_Controller),typeof(Turret_Controller), typeof(Hive1), typeof(BigFire) }), new float[] { 10, 10, 6, 4 });

            if (!_isSufficient)
            {
                return false;
            }
        }
        return true;

        
    }

    public void StoreBakedData(List<ValidSpawn> spawns)
    {
    }

    /// <summary>
    /// Non-Infected variants may be promoted after placement, using two separate random draws. For
    /// example, with an armor rate of 0.25: Scientist about 20%, Armor 0.8 × 0.25 = 20%, and the
    /// rest unchanged. Nothing changes if LevelGenManager.Random is null.
    /// </summary>
    public void PlacedByGeneration(ValidSpawn VS)
    {
        if (myGluttonType != Glutton_Controller.GluttonType.Infected)
        {
            if (LevelGenManager.Random != null)
            {
                if (LevelGenManager.Random.NextDouble() > 0.8)
                {
                    myGluttonType = Glutton_Controller.GluttonType.Scientist;
                    SetSkin();
                }
                else if (LevelGenManager.Random.NextDouble() > (1f - ArmorSpawnRate))
                {
                    myGluttonType = Glutton_Controller.GluttonType.Armor;
                    SetSkin();
                }
            }
        }
    }

    public ValidSpawn SuggestSpawn(List<RoomWithRelevantSpawner> RoomsAndSpawners)
    {
        return null;
    }

    /// <summary>
    /// Reacts only to the "Slide" message, and only when an animator is present.
    /// </summary>
    public override void StartSplineRide(string message)
    {
        if (message == "Slide" && m_animator != null)
        {
            m_animator.SetBool("Sliding", true);
            Sliding = true;
            SetSlideParticlesActive(true);
        }
    }

    /// <summary>
    /// Sets SlideLand for 0.4 s. The timer callback checks this != null because the enemy may be
    /// destroyed before it fires.
    /// </summary>
    public override void StopSplineRide(string message)
    {
        if (message == "Slide" && m_animator != null)
        {
            m_animator.SetBool("Sliding", false);
            Sliding = false;
            m_animator.SetBool("SlideLand", true);
            SlideLand = true;
            SetSlideParticlesActive(false);
            vp_Timer.In(0.4f, delegate ()
            {
                Animator anim = this != null ? GetComponent<Animator>() : null;
                if (this != null && anim != null)
                {
                    GetComponent<Animator>().SetBool("SlideLand", false);
                    SlideLand = false;
                }
            });

        }
    }

    /// <summary>
    /// Toggles emission rather than play state, so particles already emitted finish their lifetime.
    /// EmissionModule writes through to its system, so setting it on a local copy takes effect.
    /// </summary>
    protected void SetSlideParticlesActive(bool active)
    {
        if (SlideFX == null)
        {
            return;
        }
        for (int i = 0; i < SlideFX.Length; i++)
        {
            ParticleSystem.EmissionModule em = SlideFX[i].emission;
            em.enabled = active;
        }
    }

    /// <summary>
    /// Phases run in declared order: blend onto the ladder, climb, blend off.
    /// </summary>
    private enum LadderClimbState
    {
        LERP_TO_LADDER, CLIMB, LERP_OUT_LADDER
    }



}
