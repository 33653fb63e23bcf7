/*
 * Runs an acid wretch enemy: placement against a wall or ceiling, a wake-up drop, strafing roll,
 * two attack kinds, hit and death handling, and spawn rules for level generation. An attack starts
 * with StartLobAttack or StartDirectAttack, launches projectiles through the FireOff methods and
 * is cleared by EndAttack, with IsAttacking guarding each step. Update finishes a pending wake-up,
 * sinks the body away from ceilings, spawns gibs on the frame of death and eases the strafe roll.
 * For spawning, BakedPlacementTest and RuntimeSpawnTest filter spots, then PlacedByGeneration
 * snaps BaseRig onto nearby geometry or destroys the object.
 */
using UnityEngine;
using DG.Tweening;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

public class AcidWretch_Controller : Enemy_Controller, IHandlesHealth, ISpawnable
{
	#region Public Inspector Set Fields
	public GameObject gibs;

    [Tooltip("transform we want to modify for our strafe roll")]
    public Transform Roll;
    [Tooltip("the extreme roll angle for which the acid wretches body will roll when strafing")]
    public float MaxRollAngle = 30f;
    [Tooltip("the amount of time it takes to get to its roll target")]
    public float SmoothRollTime = 0.7f;
	[Tooltip("transform for the Head where we fire off our lob attacks")]
	public Transform Head;
	[Tooltip("transform for the BUTTZ where we fire off poop bullets")]
	public Transform Butt;
	[Tooltip("prefab for our big lob splashy attack")]
	public GameObject SplashBullet;
	[Tooltip("prefab for our poop bullets")]
	public GameObject TriBullet;
    [Tooltip("angle for the sibling bullets in the tri shot")]
    public float TriSiblingBulletAngle;
    [Tooltip("butt muzzle flash")]
    public GameObject ButtPuff;

    [SerializeField]
    private LayerMask LevelGeoLayers = (LayerMask)1;
    [SerializeField]
    private Transform BaseRig;
    [SerializeField]
    private float SpawnCastCheckingDistance = 3.0f;
    #endregion

    #region Public Audio Fields
    public AudioClip FlyingSound;
    public AudioClip ShootingSound;
    public AudioClip GotHitSound;
    public AudioClip DieSound;
    protected AudioSource WingSource;
    public UnityEngine.Audio.AudioMixerGroup Mixer;
    #endregion

    #region Protected Fields

    private Animator animator;

    protected bool isAttacking;
    public bool IsAttacking
    {
        // True while the flag is set or while layer 0 plays a state tagged "Attacking", so an
        // attack counts as active until both have cleared.
        get { return isAttacking || animator.GetCurrentAnimatorStateInfo(0).IsTag("Attacking"); }
    }

    protected float currentRollAngle;
    protected float currentRollAngleVelocity;
    private BehaviorTree behavior;

    private Tweener moveTween;
    private Tweener rotateTween;

    /// <summary>
    /// Multicast callbacks added by StartWakeUp; a non-null value means a wake-up is still pending.
    /// </summary>
    private EndWakeUpCallback endWakeUpCallbacks;
    public delegate void EndWakeUpCallback();

    /// <summary>
    /// The length of the upward ray Update casts from the body; a hit makes the body sink.
    /// </summary>
    public float distanceFromDirectCeiling = 2.0f;

    /// <summary>
    /// The length of the upward ray Update casts from 4 units ahead of the body.
    /// </summary>
    public float distanceFromFrontCeiling = 2.0f;

    #endregion

    #region Unity Methods
    protected override void Start()
	{
		base.Start();
		m_CharacterController.radius = 1.1f;
		Rigidbody[] bodyparts = GetComponentsInChildren<Rigidbody>();
		// The child rigidbodies are made kinematic, so physics does not move them.
		foreach (Rigidbody r in bodyparts)
		{
			r.isKinematic = true;
		}

		myHealth = HealthHandler.getHandler(gameObject);
		myHealth.declareInterest(this);
		animator = GetComponent<Animator>();
		behavior = GetComponent<BehaviorTree>();

        gameObject.AddComponent<AudioSource>();
        WingSource = gameObject.GetComponent<AudioSource>();
        // Looping 3D wing sound, at full level within 8 units and fading linearly to silence at
        // 26.
        WingSource.clip = FlyingSound;
        WingSource.panStereo = 1.0f;
        WingSource.spatialBlend = 1.0f;
        WingSource.loop = true;
        WingSource.volume = 0.5f;
        WingSource.rolloffMode = AudioRolloffMode.Linear;
        WingSource.minDistance = 8f;
        WingSource.maxDistance = 26f;
        WingSource.spread = 0f;
        WingSource.outputAudioMixerGroup = Mixer;
        WingSource.Play();
    }

    /// <summary>
    /// Snaps BaseRig onto geometry within SpawnCastCheckingDistance and returns false when nothing
    /// is near. It casts backward and upward first; if both miss it tries forward, then right, then
    /// left, and each of these runs only while every earlier cast missed.
    /// </summary>
    private bool SpawnPlacement ()
    {
        Vector3 forward = this.m_Transform.forward;
        Vector3 up = this.m_Transform.up;
        Ray ray = new Ray(this.m_Transform.position, -forward);
        RaycastHit wallHit = new RaycastHit();
        bool wallFound = Physics.Raycast(ray, out wallHit, this.SpawnCastCheckingDistance, this.LevelGeoLayers);
        ray.direction = up;
        RaycastHit ceilingHit = new RaycastHit();
        bool ceilingFound = Physics.Raycast(ray, out ceilingHit, this.SpawnCastCheckingDistance, this.LevelGeoLayers);
        RaycastHit hitInfo = new RaycastHit();
        if (!wallFound && !ceilingFound)
        {
            ray.direction = forward;
            wallFound = Physics.Raycast(ray, out wallHit, this.SpawnCastCheckingDistance, this.LevelGeoLayers);
        }
        if (!wallFound && !ceilingFound)
        {
            ray.direction = this.m_Transform.right;
            wallFound = Physics.Raycast(ray, out wallHit, this.SpawnCastCheckingDistance, this.LevelGeoLayers);
        }
        if (!wallFound && !ceilingFound)
        {
            ray.direction = -this.m_Transform.right;
            wallFound = Physics.Raycast(ray, out wallHit, this.SpawnCastCheckingDistance, this.LevelGeoLayers);
        }
        // When both a wall and a ceiling are in reach, a coin flip keeps one of them.
        if (wallFound && ceilingFound)
        {
            int coinFlip = UnityEngine.Random.Range(0, 2);
            if (coinFlip == 0)
            {
                wallFound = false;
            }
            else
            {
                ceilingFound = false;
            }
        }
        else if (!wallFound && !ceilingFound)
        {
            return false;
        }
        if (wallFound)
        {
            hitInfo = wallHit;
        }
        else if (ceilingFound)
        {
            hitInfo = ceilingHit;
        }

        // The rig sits on the hit point with its forward along the surface normal, then turns by a
        // random 0–360 degrees around that normal.
        BaseRig.position = hitInfo.point;
        BaseRig.forward = hitInfo.normal;
        Quaternion rotation = Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 360f), hitInfo.normal) * BaseRig.rotation;
        BaseRig.rotation = rotation;

        return true;
    }

    public void StartWakeUp(EndWakeUpCallback callback)
    {
        // Tweens BaseRig over one second to local position (0, -1, 0) and local rotation (270, 0,
        // 0); callbacks are added with +=, so repeated calls stack until Update fires them.
        moveTween = BaseRig.DOLocalMove(Vector3.down, 1.0f);
        rotateTween = BaseRig.DOLocalRotate(new Vector3(270, 0, 0), 1.0f);
		CharacterController.center = Vector3.zero;

        endWakeUpCallbacks += callback;
    }

    protected override void Update()
	{
        if (endWakeUpCallbacks != null)
        {
            // Pending callbacks fire once the rig's local y drops below 0.1; they are then cleared
            // so they fire only once, and the rotation is snapped to the final pose.
            Vector3 localPosition = BaseRig.localPosition;
            if (localPosition.y < 0.1f)
            {
                endWakeUpCallbacks();
                endWakeUpCallbacks = null;
                BaseRig.localEulerAngles = new Vector3(270, 0, 0);
            }
        }

        // Captured before base.Update so the death branch below runs only on the frame when dead
        // turns true.
        bool wasDead = dead;
		base.Update();

		// Ceiling checks apply only once the rig is within 5 degrees of the woken pose. Each ray
		// that hits anything other than enemy layers sinks the body by 1 unit per second, so it
		// sinks 2 units per second when both rays hit.
		bool rotated = Quaternion.Angle(BaseRig.localRotation, Quaternion.Euler(270, 0, 0)) < 5f;
		if (rotated && Physics.Raycast(transform.position, Vector3.up, distanceFromDirectCeiling, Strafe_Utils.AllLayersExcept(LayerNumber.Enemies, LayerNumber.EnemiesFlying)))
		{
			m_CharacterController.Move(Vector3.down * Time.deltaTime);
		}

		if (rotated && Physics.Raycast(transform.position +  transform.forward*4, Vector3.up, distanceFromFrontCeiling, Strafe_Utils.AllLayersExcept(LayerNumber.Enemies, LayerNumber.EnemiesFlying)))
		{
			m_CharacterController.Move(Vector3.down * Time.deltaTime);
		}


        if (!wasDead && dead)
        {
			GameObject gibbs = Instantiate(gibs, transform.position, transform.rotation) as GameObject;
            AudioSource A = Strafe_Utils.PlayAudioAt(DieSound, transform.position, 1.3f, 10, 360, Mixer, true, 1, 1.01f);
            A.spatialBlend = 10f;
            A.maxDistance = 60f;
            // Each direct child of the gibs with a Rigidbody is pushed away from the player with a
            // force of 400.
            foreach (Transform t in gibbs.transform)
            {
                Rigidbody r = t.GetComponent<Rigidbody>();
                if (r != null)
                {
                    r.AddForce((r.transform.position - StrafeMan_Controller.playerGameObject.transform.position).normalized * 400);
                }
            }
            Destroy(gameObject);
        }

		UpdateRoll();
    }

	/// <summary>
	/// Rolls toward +MaxRollAngle while MoveVector.x is positive, toward -MaxRollAngle while it is
	/// negative, and back to 0 otherwise. SmoothDamp eases the change over SmoothRollTime; with a
	/// MaxRollAngle of 30 and a rightward strafe, the target is 30. The early return skips work
	/// once the angle has settled exactly, and the result is written to Roll's local y angle.
	/// </summary>
	protected void UpdateRoll()
	{
		float targetRollAngle = 0.0f;
		if (m_MoveVector.x != 0.0f)
		{
			targetRollAngle = (m_MoveVector.x > 0.0f ? 1.0f : -1.0f) * MaxRollAngle;
		}

		if (currentRollAngle == targetRollAngle)
		{
			return;
		}

		currentRollAngle = Mathf.SmoothDamp(currentRollAngle, targetRollAngle, ref currentRollAngleVelocity, SmoothRollTime);

		Vector3 roll = Roll.localEulerAngles;
		roll.y = currentRollAngle;
		Roll.localEulerAngles = roll;
	}
	#endregion

	#region Public Methods
	public void StartLobAttack()
	{
		// Refuses to start while IsAttacking; otherwise it plays the shot sound, switches the
		// animator from flying to the butt attack and sets the flag that EndAttack clears.
		if (IsAttacking)
		{
			Debug.LogError("Trying to attack while already attacking! This should not happen!!");
			return;
		}

        AudioSource A = Strafe_Utils.PlayAudioAt(ShootingSound, transform.position, 0.70f, 3f, 0, Mixer, true, 0.85f, 1.15f, 17000);
        A.spatialBlend = 10f;
        A.rolloffMode = AudioRolloffMode.Linear;
        A.maxDistance = 60f;

        animator.SetBool("Fly", false);
        animator.SetBool("ButtAttack", true);
        isAttacking = true;
	}

	public void StartDirectAttack()
	{
		if (IsAttacking)
		{
			Debug.LogError("Trying to attack while already attacking! This should not happen!!");
			return;
		}
		// Picks one of the two head-attack animations with even odds.
		bool onesie = UnityEngine.Random.value > 0.5f;
		animator.SetBool("Fly", false);
		animator.SetBool("HeadAttack1", onesie);
		animator.SetBool("HeadAttack2", !onesie);
		isAttacking = true;
	}

	public void FireOffLobAttack()
	{
		// Proceeds only while an attack is active, then spawns one splash bullet at the Butt aimed
		// at the player's mid-height.
		if (!IsAttacking)
		{
			Debug.LogError("Trying to attack while already attacking! This should not happen!!");
			return;
		}
		Vector3 targetPosition = StrafeMan_Controller.playerComponent.Transform.position + Vector3.up * (StrafeMan_Controller.playerComponent.CharacterController.height * 0.5f);
		Vector3 heading = targetPosition - Butt.position;
		Instantiate(SplashBullet, Butt.position, Quaternion.LookRotation(heading));
	}

	public void FireOffDirectAttack()
	{
		if (!IsAttacking)
		{
			Debug.LogError("Trying to attack while already attacking! This should not happen!!");
			return;
		}
		// Aims at a point 1.5 times the player's height above their position.
		Vector3 targetPosition = StrafeMan_Controller.playerComponent.Transform.position + Vector3.up * (StrafeMan_Controller.playerComponent.CharacterController.height * 1.5f);
		Vector3 heading = targetPosition - Head.position;
        heading.Normalize();
        Quaternion coolRot = Quaternion.LookRotation(heading);
        // coolVec is the heading flattened to the horizontal, and b is the horizontal axis at
        // right angles to it.
        Vector3 coolVec = heading;
        coolVec.y = 0f;
        coolVec.Normalize();
        Vector3 b = Vector3.Cross(coolVec, Vector3.up);
        b.Normalize();
        // Bullets start 1.5 units ahead of the Butt along the flat heading. The two sibling
        // bullets sit 0.37 units to each side and are yawed by +TriSiblingBulletAngle and
        // -TriSiblingBulletAngle from the aim.
        Vector3 v = Butt.position + coolVec * 1.5f;

        GameObject middle = Instantiate(TriBullet, v, coolRot) as GameObject;
        GameObject side1 = Instantiate(TriBullet, v - b * 0.37f, (coolRot * Quaternion.Euler(0, TriSiblingBulletAngle, 0)) ) as GameObject;
        GameObject side2 = Instantiate(TriBullet, v + b * 0.37f, (coolRot * Quaternion.Euler(0, -TriSiblingBulletAngle, 0))) as GameObject;

        // Each bullet that has an IBulletOwner records this object as its owner.
        IBulletOwner owner = middle.GetComponent<IBulletOwner>();
        if (owner != null)
            owner.owner = gameObject;
        owner = side1.GetComponent<IBulletOwner>();
        if (owner != null)
            owner.owner = gameObject;
        owner = side2.GetComponent<IBulletOwner>();
        if (owner != null)
            owner.owner = gameObject;

        Instantiate(ButtPuff, Butt.position, coolRot);

        // Collisions are ignored among the three bullets and between each bullet and the Butt
        // collider, so each of these objects needs a Collider.
        Physics.IgnoreCollision(middle.GetComponent<Collider>(), side1.GetComponent<Collider>());
        Physics.IgnoreCollision(middle.GetComponent<Collider>(), side2.GetComponent<Collider>());
        Physics.IgnoreCollision(side1.GetComponent<Collider>(), side2.GetComponent<Collider>());
        Physics.IgnoreCollision(middle.GetComponent<Collider>(), Butt.GetComponent<Collider>());
        Physics.IgnoreCollision(side1.GetComponent<Collider>(), Butt.GetComponent<Collider>());
        Physics.IgnoreCollision(side2.GetComponent<Collider>(), Butt.GetComponent<Collider>());
    }

    public void EndAttack()
	{
		// Returns the animator to flying and clears every attack bool and the flag; IsAttacking
		// stays true while a state tagged "Attacking" is still playing.
		animator.SetBool("Fly", true);
		animator.SetBool("ButtAttack", false);
		animator.SetBool("HeadAttack1", false);
		animator.SetBool("HeadAttack2", false);
		isAttacking = false;
	}

    public override void OnControllerColliderHit(ControllerColliderHit hit)
    {
        // Forwards the collision to each active behavior-tree task that is an
        // OnControllerColliderHitHackFix.
        if (behavior != null)
        {
            var tasks = behavior.GetActiveTasks();
            for (int i = 0; i < tasks.Count; i++)
            {
                OnControllerColliderHitHackFix hitFix = tasks[i] as OnControllerColliderHitHackFix;
                if (hitFix != null)
                {
                    hitFix.OnControllerColliderHitHACKFIX(hit);
                }
            }
        }

    }

	public void handleDamage (ref HealthHandler.DamageInfo info)
	{
		// Damage from the source "Orange" is zeroed through the ref parameter, and the hit sound
		// plays for every hit, zeroed or not.
		if (info.Source == "Orange")
        {
            info.Damage = 0f;
		}
        
        AudioSource A = Strafe_Utils.PlayAudioAt(GotHitSound, transform.position, 0.9f, 7, 0, Mixer, true, 0.9f, 1.1f);
        A.spatialBlend = 1f;
        A.minDistance = 10f;
        A.maxDistance = 60f;
        A.rolloffMode = AudioRolloffMode.Linear;
	}

	public GameObject SpawnableType
	{
		get { return this.gameObject; }
	}

    public string SpawnID
    {
        get { return gameObject.name; }
    }

    public bool AcceptableSpawntype(SpawnType type)
    {
        // Only wall or all-purpose spawn points accept this enemy.
        return type == SpawnType.Wall || type == SpawnType.All;
    }

    public bool RuntimeSpawnTest(ValidSpawn Spawn, GameObject G)
    {
        
		// Rejects the level's end node and one fixed node in the first Canyon zone level.
		if (LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.EndNode == Spawn.Owner)
        {
			return false;
        }

        if(LevelGenManager.CurrentZone == LevelGenManager.eCurrentZone.Canyon && LevelGenManager.zoneLevel == 1 && Spawn.Owner == LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.PlacedNodes[0][1])
        {
            return false;
        }

        // Rejects rooms under 23 units tall, and rooms whose size vector has a squared magnitude
        // below that of (25, 25, 25), which is 1875.
        if (Spawn.Owner.myBasicBounds.bounds.size.y < 23f || Spawn.Owner.myBasicBounds.bounds.size.sqrMagnitude < (Vector3.one*25f).sqrMagnitude)
        {
            return false;
        }

        Vector3 v = Spawn.GetPositionInRoom();
        Quaternion q = Spawn.GetRotationInRoom();

        // Rejects any point with a collider within 12 units below it.
        if (Physics.Raycast(v, Vector3.down, 12f))
        {
            return false;
        }

        PointOctree<GameObject> tree = Spawn.Owner.myOctree;

        if (tree != null)
        {
            // When the room has an octree, the point must pass the room's HasSufficientSpace check
            // for acid wretches at a distance of 50.
            if (!Spawn.Owner.HasSufficientSpace(v, new System.Type[] { typeof(AcidWretch_Controller) }, new float[] { 50f }))
            {
                return false;
            }
        }

		return true;
    }

    public ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 Node, Spawner1 Spawner)
    {
		Vector3 NormalizedFacing = (Hit.point - Position).normalized;
		SpawnType type = Spawner1.ConvertToSpawnType(NormalizedFacing);

        // A sphere of radius 1.5 centred 1.51 off the surface just clears it, so any overlap means
        // other geometry is too close.
        bool LevelGeo = Physics.CheckSphere(Hit.point + Hit.normal * 1.51f, 1.5f);
        if (LevelGeo)
            return null;
        if (Spawner1.DoesSurfaceBreakHeightVariance(Hit, Position, 2f, 0.2f))
            return null;
        RaycastHit HitInfo;
        Ray ray = new Ray(Hit.point + Hit.normal * 0.2f, Vector3.down);
        // From just off the surface, the ground below must be 6 to 25 units away; a ray that hits
        // nothing passes.
        if (Physics.Raycast(ray, out HitInfo))
        {
            if (HitInfo.distance < 6f || HitInfo.distance > 25f)
                return null;
        }
        // Anything within 8 units of Position along the normal rejects the spot.
        if(Physics.Raycast(new Ray(Position, Hit.normal), 8f))
        {
            return null;
        }

        // Two umbrella tests are cast from 8 units off the surface against the World layer; more
        // than 4 hits in either one rejects the spot.
        RaycastHit[] hitz = Spawner1.UmbrellaCollisionTest(Position + Hit.normal * 8, new Vector3(2, -1, 0), Vector3.up, 8f, 60, Strafe_Utils.OnlyTheseLayers(LayerNumber.World));
        int j = 0;
        for (int i = 0; i < hitz.Length; i++)
        {
            if (hitz[i].collider != null)
                j++;
        }
        if (j > 4)
            return null;

        hitz = Spawner1.UmbrellaCollisionTest(Position + Hit.normal * 8, new Vector3(2, 1, 0), Vector3.up, 8f, 60, Strafe_Utils.OnlyTheseLayers(LayerNumber.World));
        j = 0;
        for (int i = 0; i < hitz.Length; i++)
        {
            if (hitz[i].collider != null)
                j++;
        }
        if (j > 4)
            return null;

        // All-purpose spots spawn 2 units off the surface and wall spots 1.5 units; any other type
        // yields null.
        if (type == SpawnType.All)
        {
            return new ValidSpawn(this.gameObject, Quaternion.identity, Hit.point + Hit.normal * 2f, Node, Spawner);
        }
        else if(type == SpawnType.Wall)
        {
            return new ValidSpawn(this.gameObject, Quaternion.identity, Hit.point + Hit.normal * 1.5f, Node, Spawner);
        }

        return null;
    }

    public void StoreBakedData(System.Collections.Generic.List<ValidSpawn> Spawns)
    {
        return;
    }

    public void PlacedByGeneration(ValidSpawn VS)
    {
        // The spawned object is destroyed when SpawnPlacement finds no wall or ceiling nearby.
        if (!SpawnPlacement())
        {
            Destroy(this.gameObject);
            return;
        }
    }

    public ValidSpawn SuggestSpawn(System.Collections.Generic.List<RoomWithRelevantSpawner> RoomsAndSpawners)
    {
        return null;
    }

    #endregion
}
