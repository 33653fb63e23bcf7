/*
 * Drives an older stalker enemy through Enemy_EventHandler states (Seek, Wander, Attack, Attack2)
 * instead of a behavior tree. Start picks the initial state. Update starts Seek when a trigger
 * trips or the player comes close, plays hurt sounds on health changes and sets motor acceleration
 * from the active state. LateUpdate points the neck and head at the path target and caches the
 * HeadTrack pose that Shoot uses as its bullet origin. The attack callbacks halt movement while
 * attacking and deal melee damage when the attack ends near the target.
 */
using UnityEngine;
using System.Collections.Generic;

public class Stalker_Controller : Enemy_Controller
{

	private Vector3 pos;
	private Vector3 prevPos;

	private float prevHealth;

	private Enemy_EventHandler EHandler;
	private float myBaseSpeed;
	private bool shotOnFrame;
	private Animator myAnimator;
	public GameObject HeadTrack;
	public GameObject actualyHeadTrack;
	public Vector3 holderForward;
	public GameObject Neck;
	public GameObject head;
	public float yNeckOffset;
	public GameObject[] deathPrefab;
	public TriggerActivated myTrigger;
	/// <summary>
	/// Euler offset applied to the neck after it looks at the target.
	/// </summary>
	public Vector3 lifesNotFairSon = new Vector3(163.5f, 100.4f, -16f);
	public GameObject MyBullet;
	private int fail;
	/// <summary>
	/// Stays zero until LateUpdate records a HeadTrack position; Shoot does nothing while it is
	/// zero.
	/// </summary>
	private Vector3 holder = Vector3.zero;



	protected override void Start()
	{
		children = gameObject.GetComponentsInChildren<Transform>();

		base.Start();
		myAnimator = gameObject.GetComponent<Animator>();
		myHealth = gameObject.GetComponent<HealthHandler>();
		prevHealth = myHealth.health;
		EHandler = GetComponentInChildren<Enemy_EventHandler>();

		// Patrol starts with path searching off; Seeking and Wandering start their event states
		// right away.
		if (startState == StartState.Patrol)
		{
			m_EnemyPath.canSearch = false;
		}
		else if (startState == StartState.Seeking)
		{
			EHandler.Seek.TryStart();
		}
		else if (startState == StartState.Wandering)
		{
			EHandler.Wander.TryStart();
		}
	}

	/// <summary>
	/// Advances to the next waypoint when the current one is in the list and is not the last one.
	/// When there is no current waypoint, it assigns the first. It returns true only in that second
	/// case. With waypoints [A, B, C], a current B moves to C and returns false, while a current C
	/// stays put.
	/// </summary>
	protected bool setWayPoint()
	{
		if (currentWayPoint != null)
		{
			int currentIndex = (WayPoints.IndexOf(currentWayPoint.gameObject));
			if (currentIndex != -1)
			{
				if (currentIndex < WayPoints.Count - 1)
				{
					Debug.Log("This shouldn't repeat");
					m_EnemyPath.target = WayPoints[currentIndex + 1].transform;
					currentWayPoint = m_EnemyPath.target;
				}
			}
		}
		if (WayPoints.Count > 0 && currentWayPoint == null)
		{
			m_EnemyPath.target = WayPoints[0].transform;
			currentWayPoint = m_EnemyPath.target;
			return true;
		}
		return false;
	}
	protected override void Update()
	{
		if (DisableByDistance(70))
			return;
		if (myTrigger != null && !triggerTripped && myTrigger.triggered)
		{
			triggerTripped = true;
			setWayPoint();
			EHandler.Seek.Start();
		}
		// The player coming within fleeDistance (3 by default) starts Seek if it is not already
		// active.
		if (Vector3.Distance(StrafeMan_Controller.playerGameObject.transform.position, gameObject.transform.position) < fleeDistance && !EHandler.Seek.Active)
		{
			Debug.Log("So what dad");
			setWayPoint();
			EHandler.Seek.Start();
		}
		if (prevHealth != myHealth.health)
		{
			GetComponent<AudioSource>().clip = vp_Utility.RandomObject<AudioClip>(Hurt_Small);
			GetComponent<AudioSource>().volume = ForcedVolume;
			GetComponent<AudioSource>().spatialBlend = ForcedBlend;
			GetComponent<AudioSource>().Play();
		}
		base.Update();
		base.FixedUpdate();

		// Once dead, any health change plays a large hurt clip and skips the rest of the frame's
		// AI.
		if (dead && prevHealth != myHealth.health)
		{
			prevHealth = myHealth.health;
			GetComponent<AudioSource>().clip = vp_Utility.RandomObject<AudioClip>(Hurt_Large);
			GetComponent<AudioSource>().volume = ForcedVolume;
			GetComponent<AudioSource>().spatialBlend = ForcedBlend;
			GetComponent<AudioSource>().Play();
			return;
		}
		// A MaxHealth of exactly -99 skips the AI after resyncing prevHealth.
		if (myHealth.MaxHealth == -99f)
		{
			prevHealth = myHealth.health;
			return;
		}
		updateAnimStates();
		if (!EHandler.Seek.Active && !EHandler.Wander.Active)
		{
			MotorAcceleration = 0f;
			MotorThrottle = Vector3.zero;
		}
		if (!neverPursue && !EHandler.Seek.Active && !EHandler.Attack.Active && !EHandler.Attack2.Active)//This is in Update() because acceleration only sets to 0 when not following path in the pathing script
		{
			if (m_EnemyPath.target == null)
			{
				prevHealth = myHealth.health;
				return;
			}
			// Starts Seek when the path target is within visionDistance + 1 and passes the
			// field-of-view check.
			if (Vector3.Distance(m_EnemyPath.target.position, gameObject.transform.position) < (visionDistance + 1) && (simpleFOVCheck() == true))
			{
				EHandler.Seek.TryStart();
			}
		}

		if (EHandler.Seek.Active)
		{
			MotorAcceleration = RunSpeed;
		}
		if (EHandler.Wander.Active)
		{
			MotorAcceleration = WalkSpeed;
		}

		prevHealth = myHealth.health;
	}
	protected override void LateUpdate()
	{
		if (dead)
			return;
		if (EHandler.Seek.Active)
			return;
		if (m_EnemyPath.target == null)
			return;
		// Reference pose taken before LookAt: the neck's current rotation yawed by -35 degrees,
		// used to measure how far the neck twists.
		Quaternion lockRotation = Quaternion.Euler(new Vector3(0, -35f, 0))*Neck.transform.rotation;
		Vector3 targetPos = m_EnemyPath.target.position;
		targetPos.y += 0.6f;
		Neck.transform.LookAt(targetPos);
		Neck.transform.Rotate(lifesNotFairSon);
		head.transform.LookAt(targetPos);
		head.transform.Rotate(test);
		holderForward = HeadTrack.transform.forward;
		holder = HeadTrack.transform.position;
		// A twist over 70 degrees is tolerated for 50 late updates; the next one forces a waypoint
		// step and Seek, then resets the count.
		if (Quaternion.Angle(lockRotation, Neck.transform.rotation) > 70f)
		{
			if (fail < 50)
			{
				fail += 1;
				return;
			}
			setWayPoint();
			EHandler.Seek.Start();
			fail = 0;
		}
	}
	public void PointAtTarget()
	{
	}
	public void updateAnimStates()
	{
		if (dead)
			return;
		myAnimator.SetBool("Attack", EHandler.Attack.Active);
		myAnimator.SetBool("Seek", EHandler.Seek.Active);
	}
	protected override void FixedUpdate()
	{
		if (DisableByDistance(70))
			return;

		if (dead)
			return;

		Quaternion preQuat = HeadTrack.transform.rotation;
		// Computes the look rotation toward the target, stores it and restores the original, so
		// HeadTrack's visible rotation does not change.
		HeadTrack.transform.LookAt(m_EnemyPath.target);
		headTrackDataHolder = HeadTrack.transform.rotation;
		HeadTrack.transform.rotation = preQuat;
	}
	protected Quaternion headTrackDataHolder;
	protected Vector3 prevHeadPos;
	public Vector3 test = new Vector3(0f, 0f, 0f);
	public void Shoot()
	{
		Vector3 temp = holder;
		if (temp == Vector3.zero)
			return;
		Instantiate(MyBullet, temp, Quaternion.LookRotation(holderForward));
	}

	public bool CanStart_Attack()
	{
		// A locked patroller never attacks; otherwise the attack waits for the state's next
		// allowed start time.
		if (startState == StartState.Patrol && lockState)
			return false;

		if (dead)
			return false;

		if (Time.time > EHandler.Attack.NextAllowedStartTime)
			return true;

		return false;
	}

	protected override void OnStart_Seek()
	{
		if (EHandler.Wander.Active)
			EHandler.Wander.Stop();
		m_EnemyPath.canMove = true;
		m_EnemyPath.canSearch = true;
		Debug.Log("whaaa?");
	}

	public void OnStart_Attack()
	{
		// Attacks last 0.5 seconds with at least 1 second between them, and movement stops while
		// they run.
		EHandler.Attack.AutoDuration = 0.5f;
		EHandler.Attack.MinPause = 1f;
		EHandler.Seek.Stop();
		EHandler.Wander.Stop();
		MotorAcceleration = 0f;
	}

	public void OnStop_Attack()
	{
		EHandler.Seek.TryStart();
		MotorAcceleration = RunSpeed;
		// When an attack ends within 1.5 units of the target, it deals 20 damage through the
		// target's health handler.
		if (Vector3.Distance(transform.position, m_EnemyPath.target.position) < 1.5 && !EHandler.Attack.Active)
		{
			HealthHandler HH = HealthHandler.getHandler(m_EnemyPath.target.gameObject);

			if (HH != null)
				HH.sendDamage(gameObject, HH, "Glutton", 20, false);
		}
	}

	public GameObject deathPart;
	protected Quaternion HeadDifference;
	protected Quaternion ArmDifference;
	protected Transform currentWayPoint;
	public List<GameObject> WayPoints = new List<GameObject>();
	bool triggerTripped;
	public bool neverPursue = false;
	public float preferredDistance = 5f;
	public float fleeDistance = 3f;
}
