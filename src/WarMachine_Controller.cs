/*
 * Aims a ground enemy at its target through animator parameters and turns its body when the target
 * leaves the aim range. Each LateUpdate reads the behavior tree's Target and calls RotateTowards.
 * That method converts the direction to the ranged target, or to the player, into yaw and pitch
 * values within about ±1. The class also supplies the level generator's spawn placement tests and
 * spawns a spark when damaged.
 */
using UnityEngine;

using System.Collections.Generic;

public class WarMachine_Controller : Enemy_Controller, IHandlesHealth, ISpawnable {

	protected bool reorientTowardsTarget = false;
	public GameObject Spark;

	protected override void Start() {
		// The hashes are static, so only the first instance computes them.
		if (pitchAimFloatHash == -1)
		{
			pitchAimFloatHash = Animator.StringToHash("Aim Y");
			yawAimFloatHash = Animator.StringToHash("Aim X");
		}

		myHealth = GetComponent<HealthHandler> ();
		myHealth.declareInterest (this);

		myBehaviorTree = GetComponent<BehaviorDesigner.Runtime.BehaviorTree> ();
	}

	protected bool addedListener = false;
	protected Vector3 targetReorientation = Vector3.zero;
	protected float prevPitch = -1f;

	private static int pitchAimFloatHash = -1;
	private static int yawAimFloatHash = -1;

	protected override void LateUpdate () {

		// The death listener is attached once, on the first LateUpdate after DeathCallback is set.
		// It invokes only the first delegate in DeathCallback, passing this controller.
		if(DeathCallback != null && !addedListener){
			addedListener = true;
			myHealth.OnDeath.AddListener(() => 
				DeathCallback.GetInvocationList()[0].DynamicInvoke(new object[] {this}));
		}

		Transform target = ((BehaviorDesigner.Runtime.SharedTransform)myBehaviorTree.GetVariable ("Target")).Value;
		if (target != null) {
			this.RotateTowards (target.position - transform.position);
		}

		base.LateUpdate ();
	}

	public override Vector3 RotateTowards (Vector3 dir)
	{
		Vector3 headForward = this.Transform.forward;
		Vector3 headRight = this.Transform.right;

		// The aim point comes from currentRangedAttackTarget, falling back to the player when that
		// is null.
		Transform targetTransform = currentRangedAttackTarget == null ? StrafeMan_Controller.playerGameObject.transform : currentRangedAttackTarget;

		if(reorientTowardsTarget){
			base.RotateTowards(targetReorientation);
			// Body turning continues until the facing is within roughly 11 degrees of the stored
			// direction, which is a dot product above 0.98.
			if(Vector3.Dot(targetReorientation, headForward) > .98f){
				reorientTowardsTarget = false;
			}
		}

		Vector3 targetPosition = (targetTransform.position + Vector3.up * .3f);
		// Aim runs from half the controller's height above its base to a point 0.3 above the
		// target.
		Vector3 turretPosition = this.Transform.position + Vector3.up * this.CharacterController.height * .5f;
		Vector3 directionToTarget = (targetPosition - turretPosition).normalized;

		/* Yaw adjust */
		Vector3 targetDirYZero = directionToTarget;
		targetDirYZero.y = 0;
		targetDirYZero.Normalize();
		// Rotating by the yaw difference moves the direction into the head's vertical forward
		// plane, so its angle to headForward is pure pitch.
		Vector3 adjustedForward = Quaternion.FromToRotation(targetDirYZero, headForward) * directionToTarget;

		float yaw = Vector3.Angle (headForward, targetDirYZero);
		float pitch = Vector3.Angle (headForward, adjustedForward);


		float sign = 0;
		bool flipFlopped = false;
		bool pitchSign = false;
		{
			// A target to the right gives positive yaw. Pitch is positive when the target is level
			// or above.
			sign = Mathf.Sign(Vector3.Dot(targetDirYZero, headRight));
			
			if(sign > 0f) {
				flipFlopped = true;
			} else {
				flipFlopped = false;
			}

			if(directionToTarget.y >= 0){
				pitchSign = true;
			}
		}


		yaw *= flipFlopped ? 1f : -1f;
		pitch *= pitchSign ? 1f : -1f;

		// Angles are clamped to ±44.5 and divided by 45, so a yaw of 30 gives 0.667. Pitch eases
		// toward its value at 1.1 × deltaTime per frame, starting from prevPitch of -1. The
		// forceAimHigh target equals 44.5/45.
		float animYaw = Mathf.Clamp (yaw, -44.5f, 44.5f) / 45f;
		float animPitch = Mathf.Lerp(prevPitch, Mathf.Clamp (pitch, -44.5f, 44.5f) / 45f, 1.1f * Time.deltaTime);
		if ( GetTransientBool("forceAimHigh") ) {
			animPitch = Mathf.Lerp(prevPitch, 0.98888886f, 1.1f * Time.deltaTime);
		}

		m_animator.SetFloat (pitchAimFloatHash, animPitch);
		m_animator.SetFloat (yawAimFloatHash, animYaw);
		prevPitch = animPitch;

		if (!reorientTowardsTarget) {

			// Beyond ±45 degrees the aim pose is saturated, so the body turns instead, toward a
			// direction kept fixed until the check at the top clears it.
			if(yaw < -45f || yaw > 45f){
				reorientTowardsTarget = true;
				targetReorientation = targetDirYZero;
			}
		}
		
		return targetDirYZero;
	}

	public GameObject SpawnableType {
		get {
			return gameObject;
		}
	}

	public string SpawnID {
		get {
			return "Standard-Biped";
		}
	}

	public bool AcceptableSpawntype (SpawnType type){
		if (type == SpawnType.Ground) {
			return true;
		}
		return false;
	}

	public ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 owner, Spawner1 Spawner){


		// Rejects uneven ground and any collider within 1.5 of a point 1.7 above the hit. Accepted
		// spawns get a random yaw and a 0.3 lift.
		if (Spawner1.DoesSurfaceBreakHeightVariance(Hit, Position, 1f, .5f)){
			return null;
		}

		bool ObjectsAroundPoint = Physics.CheckSphere(Hit.point + new Vector3(0f, 1.7f,0f), 1.5f);

		if (ObjectsAroundPoint) {
			return null;
		}

		return new ValidSpawn (gameObject, Quaternion.Euler(0,360f * Random.value,0), Hit.point + new Vector3(0f, .3f, 0f), owner, Spawner);
	}
	
	
	
	public bool RuntimeSpawnTest(ValidSpawn Spawn, GameObject G){
		PointOctree<GameObject> worldTree = Spawn.Owner.myOctree;
		Vector3 SpawnActualPosition = G.transform.position;
		Vector3 EnemyPosition = Spawn.GetPositionInRoom (G);
		if (worldTree != null) {
			// When the room has an octree, the spawn needs clearance from each listed enemy type,
			// using the radius at the same index: Glutton 3 through BioZombie 7. Without an octree
			// the spawn is always allowed.
			bool spaceAvailable = Spawn.Owner.HasSufficientSpace(EnemyPosition, new System.Type[]{ typeof(Glutton_Controller), typeof(Turret_Controller), typeof(Hive1), typeof(BigFire), typeof(Stalker2_Controller),
				typeof(SurvivorAcid_Controller), typeof(SurvivorRanged_Controller), typeof(SoldierRifle_Controller), typeof(Mitch_Controller), typeof(BioZombie_Controller)}, new float[]{ 3, 3, 3, 4, 5,
				7, 10, 7, 7, 7});
			if(!spaceAvailable)
				return false;
		}
		return true;
	}

	public void handleDamage(ref HealthHandler.DamageInfo damageInfo){
		// The spark appears at the damage sender, facing back along the sender's forward.
		Instantiate(Spark, damageInfo.Sender.transform.position, Quaternion.LookRotation(-damageInfo.Sender.transform.forward));
	}

	public void StoreBakedData (List<ValidSpawn> spawns){
		
	}

	
	public void PlacedByGeneration (ValidSpawn VS){
		BehaviorDesigner.Runtime.BehaviorTree BT = GetComponent<BehaviorDesigner.Runtime.BehaviorTree>();
		// Restarts the behavior tree after the generator places this enemy.
		BehaviorDesigner.Runtime.BehaviorManager.instance.RestartBehavior (BT);
	}


	public ValidSpawn SuggestSpawn (List<RoomWithRelevantSpawner> RoomsAndSpawners){
		return null;
	}
}
