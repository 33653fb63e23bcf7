/*
 * Runs a companion drone that follows the player, shoots nearby enemies and can tuck itself away.
 * Update plans movement into the movements waypoint queue, picks a target and fires on a reload
 * timer. FixedUpdate consumes the queue, turns toward the target or player, bobs and scans when
 * idle, and tilts the model while moving. The static Hide flag, cleared in OnEnable, makes
 * FixedUpdate pull the drone into the player and hide its renderers until the flag is cleared.
 */
using UnityEngine;
using System.Collections.Generic;

public class EmpathyDroneControl : MonoBehaviour
{
	private float sineTimer;
	private float sineTimer2;
	private float yPos;
	private GameObject player;
	private Vector3 prevPlayerPos;
	public float xSpeed;
	public float ySpeed;
	public float zSpeed;
	private bool moving;
	private Rigidbody rb;
	private int movementState;
	private GameObject model;
	private Enemy_Controller targetedEnemy;
	private float lookingForEnemyTimer;
	private float reloadTimer;
	public GameObject bullet;
	public GameObject muzzleFlash;
	private Vector3 lookPos;
	private MeshRenderer[] MyRends;
	public static bool Hide = false;
	private bool Hidden;
	public float floatingVariance = 1;
	public float floatingSpeed = 1;
	public float scanSpeed = 1;
	public float scanVariance = 1;
	public float pathingFrequency = 0.4f;
	public float maxSpeed = 10;
	public float minSpeed = 0.1f;
	private List<Vector3> movements = new List<Vector3>();
	private float timer = 1;
	public float leftOffset = 0.5f;
	public float forwardOffset = 0.5f;
	public float startYDist = 3.2f;
	public float collisionRadius = 0.4f;
	private List<Vector3> lastPos = new List<Vector3>(); 
	public float xTilt = 5;
	public float rotationSpeed = 5;
	public float tiltSpeed = 3;
	public float enemyDetectionRadius = 15;
	public float reloadTime = 2;
	string[] ShootSFX = { "Pistol_Fire_01", "Pistol_Fire_02", "Pistol_Fire_03", "Pistol_Fire_04" };

	// Use this for initialization
	void Start () 
	{
		MyRends = GetComponentsInChildren<MeshRenderer>();
		player = StrafeMan_Controller.playerGameObject;
		// Detached so it moves in world space independently of whatever spawned it.
		transform.parent = null;
		model = transform.GetChild(0).gameObject;
		yPos = player.transform.position.y + startYDist;
		rb = GetComponent<Rigidbody>();
		prevPlayerPos = player.transform.position;
		LevelGenManager.AddToWhiteList(gameObject);
	}

	void OnEnable()
	{
		Hide = false;
		HealthHandler.RemoveHandlerLink(gameObject);
	}

	private bool CheckForWalls(Vector3 pos)
	{
		// Counts as blocked if either a sphere cast twice collisionRadius wide or a thin ray
		// toward pos hits the World layer.
		RaycastHit[] hits = Physics.SphereCastAll(transform.position, collisionRadius*2, (pos - transform.position).normalized, Vector3.Distance(pos, transform.position), Strafe_Utils.OnlyTheseLayers(LayerNumber.World));
		Ray myRay23 = new Ray(transform.position, (pos - transform.position).normalized);
		if (hits.Length > 0 || Physics.Raycast(myRay23, Vector3.Distance(pos, transform.position), Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	private void FindShortcuts()
	{
		// Drops the front waypoint while the second can be reached directly, so the drone cuts
		// corners along the queued trail.
		while (movements.Count > 1)
		{
			if (!CheckForWalls(movements[1]))
			{
				movements.RemoveAt(0);
			}
			else
			{
				return;
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		rb.angularVelocity = Vector3.zero;
		if (Vector3.Distance(StrafeMan_Controller.playerGameObject.transform.position, transform.position) > 20)
		{
			// A negative screen-space z means the drone is behind the camera; when it is also more
			// than 20 units away it is teleported 3 units behind the camera and its path is
			// discarded.
			if (StrafeMan_Controller.playerComponent.myCameraComponent.WorldToScreenPoint(transform.position).z < 0)
			{
				movements.Clear();
				transform.position = StrafeMan_Controller.playerComponent.myCameraComponent.transform.position - StrafeMan_Controller.playerComponent.myCameraComponent.transform.forward * 3;
				rb.MovePosition(transform.position);
			}
		}
		if (timer >= pathingFrequency || movements.Count <= 0)
		{
			Vector3 targetPos = player.transform.position + player.transform.up * startYDist;

			// movementState: 0 follows above the player after a move of more than 1 unit since the
			// last queued target, 1 heads above the player, 2 moves to the side offset once within
			// 1.5 of that point, and 3 has queued the side point and waits for the player to move.
			if (Vector3.Distance(prevPlayerPos, player.transform.position) > 1) //If the player just jumped:
			{
				movementState = 0; //Stay close to the player.
			}
			else //If the player did not just jump:
			{
				if (movementState == 0) //But the player was jumping recently:
				{
					movementState = 1; //Go to the head-side.
				}
				if (movementState == 1 && Vector3.Distance(transform.position, targetPos) < 1.5f) //If the drone has reached the headside.
				{
					targetPos = player.transform.position - player.transform.right * leftOffset + player.transform.forward * forwardOffset + player.transform.up * startYDist;
					movementState = 2;
				}
			}
			// Only states 0 and 2 queue a target, and only when the target point itself is clear
			// of walls; a blocked side point falls back to state 1.
			if (movementState == 0 || movementState == 2)
			{
				bool tryingToGoInWall = Physics.CheckSphere(targetPos, collisionRadius, Strafe_Utils.OnlyTheseLayers(LayerNumber.World));
				if (!tryingToGoInWall)
				{
					// A clear straight line discards the old trail; otherwise the target is
					// appended so the drone follows earlier positions around the obstacle.
					if (!CheckForWalls(targetPos))
					{
						movements.Clear();
					}

					movements.Add(targetPos);
					prevPlayerPos = player.transform.position;
					timer = 0;
					if (movementState == 2)
					{
						movementState = 3;
					}
				}
				else
				{
					if (movementState == 2)
					{
						movementState = 1;
					}
				}
				FindShortcuts();
			}
		}
		else
		{
			timer += Time.deltaTime;
		}

		// Scans at most every half second while there is no target; it takes the first enemy in
		// line of sight whose root has a living Enemy_Controller that is not a Joby_Controller.
		if (targetedEnemy == null && lookingForEnemyTimer > 0.5f) //Find target.
		{
			foreach (Collider collider in Physics.OverlapSphere(transform.position, enemyDetectionRadius, Strafe_Utils.OnlyTheseLayers(LayerNumber.Enemies)))
			{
				if (collider == null)
				{
					continue;
				}

				if (!Physics.Linecast(transform.position, collider.gameObject.transform.position, Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
				{
					targetedEnemy = collider.transform.root.GetComponent<Enemy_Controller>();
					if (targetedEnemy == null)
					{
						continue;
					}
					if (targetedEnemy.GetComponent<Joby_Controller>() != null)
					{
						targetedEnemy = null;
						continue;
					}
					if (targetedEnemy.myHealth == null)
					{
						targetedEnemy = null;
						continue;
					}
					if (targetedEnemy.myHealth.health <= 0)
					{
						targetedEnemy = null;
						continue;
					}
					// Returning skips the timer reset, shooting and reloadTimer increment for this
					// frame and leaves lookingForEnemyTimer above 0.5, so the next scan after
					// losing a target happens at once.
					return;
				}
			}

			lookingForEnemyTimer = 0; //If the drone isn't currently targeting anyone
		}
		else
		{
			lookingForEnemyTimer += Time.deltaTime; //If the drone _is_ targeting someone
		}

		if (targetedEnemy != null && reloadTimer > reloadTime) //Shoot the enemy when the gun is reloaded and there is an enemy to shoot.
		{
			// A dead or occluded target is dropped so the next scan can pick another.
			if (targetedEnemy.myHealth != null && targetedEnemy.myHealth.health > 0 && !Physics.Linecast(transform.position, targetedEnemy.gameObject.transform.position, Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
			{
				ShootEnemy();

				reloadTimer = 0;
			}
			else
			{
				targetedEnemy = null; //Attempt to find another enemy.
			}
		}

		reloadTimer += Time.deltaTime;
	}

	void ShootEnemy()
	{
		GameObject myBullet = Instantiate(bullet, transform.position, Quaternion.identity) as GameObject;
		Strafe_Utils.PlayAudioAt(ShootSFX[Random.Range(0, ShootSFX.Length)], transform.position, 0.4f, 1, 0, StrafeMan_Controller.playerComponent.sounds.EnvironmentReactions);
		myBullet.GetComponent<ReliableBullet>().ForcedMuzzle = gameObject;
		CharacterController cont = targetedEnemy.GetComponent<CharacterController>();
		Vector3 target = targetedEnemy.transform.position;
		if (cont != null)
		{
			// Aims three quarters up the CharacterController, so a height of 2 raises the aim
			// point by 1.5.
			target += Vector3.up * (cont.height - (cont.height / 4));
		}

		myBullet.transform.rotation = Quaternion.LookRotation((target - transform.position).normalized);

		GameObject myNewFlash = Instantiate(muzzleFlash, transform.position, Quaternion.LookRotation(transform.GetChild(0).forward)) as GameObject;
		myNewFlash.transform.parent = transform;

		reloadTimer = 0;
	}
	
	void FixedUpdate ()
	{
		// Velocity is zeroed every step, so all motion comes from MovePosition.
		rb.velocity = Vector3.zero;
		Vector3 pos = transform.position;
		Vector3 newPos = pos;
		if (Hide)
		{
			// Moves at most maxSpeed/30 per step toward a point 0.2 above the player; within 0.2
			// the renderers are switched off.
			rb.MovePosition(Vector3.MoveTowards(rb.position, StrafeMan_Controller.playerComponent.transform.position + Vector3.up*0.2f, maxSpeed/30)); 
			if (Vector3.Distance(rb.position, StrafeMan_Controller.playerComponent.transform.position + Vector3.up * 0.2f) < 0.2f)
			{
				for (int i = 0; i < MyRends.Length;i++)
				{
					MyRends[i].enabled = false;
				}
				Hidden = true;
			}
			movements.Clear();
			return;
		}
		else if(Hidden)
		{
			movements.Clear();
			for (int i = 0; i < MyRends.Length; i++)
			{
				MyRends[i].enabled = true;
			}
			Hidden = false;
			movements.Add(player.transform.position - player.transform.right * leftOffset + player.transform.forward * forwardOffset + player.transform.up * startYDist);
		}
		if (movements.Count > 0)
		{
			// Per-axis speed is the gap to the player's offset point divided by 30 and by the step
			// length, then clamped. With a 3-unit gap and a 0.02 s step the speed is 5, covering
			// one thirtieth of the gap per step. Speed follows the player offset, not the
			// waypoint.
			xSpeed = Mathf.Clamp(Mathf.Abs((player.transform.position.x - leftOffset - transform.position.x) / 30 / Time.fixedDeltaTime), minSpeed, maxSpeed);
			zSpeed = Mathf.Clamp(Mathf.Abs((player.transform.position.z + forwardOffset - transform.position.z) / 30 / Time.fixedDeltaTime), minSpeed, maxSpeed);
			ySpeed = Mathf.Clamp(Mathf.Abs((player.transform.position.y + startYDist - transform.position.y) / 30 / Time.fixedDeltaTime), minSpeed, maxSpeed);
			newPos.x = Mathf.MoveTowards(transform.position.x, movements[0].x, xSpeed * Time.fixedDeltaTime);
			newPos.y = Mathf.MoveTowards(transform.position.y, movements[0].y, ySpeed * Time.fixedDeltaTime);
			newPos.z = Mathf.MoveTowards(transform.position.z, movements[0].z, zSpeed * Time.fixedDeltaTime);
			// Inside FixedUpdate, Time.deltaTime equals the fixed step, so a waypoint is consumed
			// once it is within one step of the fastest axis.
			if (Vector3.Distance(rb.position, movements[0]) <= Mathf.Max(xSpeed, ySpeed, zSpeed) * Time.deltaTime)
			{
				movements.RemoveAt(0);
			}
			rb.MovePosition(newPos);
			// yPos and sineTimer are reset while moving so the idle bob starts from the current
			// height without a jump.
			yPos = transform.position.y;
			sineTimer = 0;
			if (targetedEnemy != null)
			{
				lookPos = targetedEnemy.transform.position - transform.position;
			}
			else
			{
				lookPos = player.transform.position - transform.position;
			}
			// Flattened so the drone only yaws toward its target; model pitch is handled
			// separately below.
			lookPos.y = 0;
			Quaternion lookRot = Quaternion.LookRotation(lookPos);
			rb.MoveRotation(Quaternion.RotateTowards(transform.rotation, lookRot, rotationSpeed));
			moving = true;
		}
		else
		{
			sineTimer += Time.fixedDeltaTime;
			rb.MovePosition(new Vector3(transform.position.x, yPos + Mathf.Sin(sineTimer * floatingSpeed) * floatingVariance, transform.position.z));
			sineTimer2 += Time.fixedDeltaTime;
			if (targetedEnemy != null)
			{
				lookPos = targetedEnemy.transform.position - transform.position;
			}
			else
			{
				// Idle scan looks 5 units along the player's forward, swept sideways by a sine
				// scaled by scanVariance.
				lookPos = player.transform.forward * 5 + player.transform.right * (Mathf.Sin(sineTimer2 * scanSpeed)  * scanVariance);
			}
			lookPos.y = 0;
			Quaternion lookRot = Quaternion.LookRotation(lookPos);
			rb.MoveRotation(Quaternion.RotateTowards(transform.rotation, lookRot, rotationSpeed));
			moving = false;
		}

		float rot = model.transform.localRotation.eulerAngles.x;
		if (moving)
		{
			// Pitches the model toward xTilt while moving and back to level when idle, at
			// tiltSpeed per second.
			rot = Mathf.LerpAngle(rot, xTilt, tiltSpeed * Time.fixedDeltaTime);
		}
		else
		{
			rot = Mathf.LerpAngle(rot, 0, tiltSpeed * Time.fixedDeltaTime);
		}

		model.transform.localRotation = Quaternion.Euler(rot, 0, 0);
		Vector3 lastPos = transform.position;
		for (int i = 0; i < movements.Count; i++)
		{
			lastPos = movements[i];
		}
	}
}
