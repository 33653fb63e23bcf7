/*
 * Controls a floating jellyfish that bobs in place until it starts seeking, drifts along its path
 * in speed pulses, and charges the player once close. Update reacts to health changes, switches on
 * seeking and the charge state, and steers by path velocity. FixedUpdate applies the bob and the
 * pulsed forward motion each step. die spawns a corpse, damages whatever is within 3 units, and
 * deactivates the jelly; a collision during the charge triggers it.
 */
using UnityEngine;
using System.Collections.Generic;

public class JellyFishAi : basicAi
{
	
	
	public bool PURSUE;
	private float startHeight;
	private int tick;
	private bool up = false; 
	public float JellyAggro = 5; 
	/// <summary>
	/// Once the target comes within this distance, superMad is set and never cleared.
	/// </summary>
	public float PissedAggro = 5;
	public float SeekSpeed;
	public float WalkSpeed;
	private float mySpeed;
	private float prevSpeed;
	/// <summary>
	/// Pulsed forward step per fixed update, kept between 0 and mySpeed.
	/// </summary>
	private float currentSpeed;
	public float accel;
	public float decel;
	private Animator m;
	HealthHandler myHealth;
	private bool dead = false;
	public GameObject deadBody;
	private bool superMad = false;


	public bool startseek; //if we spawn by a hive.

	public List<AudioClip> hurtSounds;
	public List<AudioClip> aggro;
	private bool aggroSound;
	private float prevHealth;

	protected override void Start ()
	{
		base.Start();
		mySpeed = WalkSpeed;
		myHealth = gameObject.GetComponent<HealthHandler>();
		setTargetToPlayer();
		// The random tick and the random pulse start keep neighbouring jellies out of sync.
		tick = Random.Range(0, 100);
		startHeight = transform.position.y;
		m = GetComponentInChildren<Animator>();
		m.Play("Pulse", 0, Random.value);
		prevHealth = myHealth.health;

		// The jelly stays put until StartSeek enables searching and movement.
		canSearch = false;
		canMove = false;
	}

	public void StartSeek () {
		canSearch = true;
		canMove = true;
		mySpeed = SeekSpeed;
	}
	

	public override void Update ()
	{
		// Any change in health, including a rise, plays a hurt sound.
		if (myHealth.health != prevHealth) {
			Strafe_Utils.PlayAudioAt(vp_Utility.RandomObject<AudioClip>(hurtSounds), transform.position, 1f,
			                         4f, 0f, null, true, 1f, 1.01f, 0ul);
			prevHealth = myHealth.health;
		}
		
		if (startseek) {
			StartSeek();
			startseek = false;
		}

		if (dead == true) { return; } // this seems abit pathetic, there has to be a better way of doing this but for the life of me I can't think of one.

		// mySpeed differing from SeekSpeed means the jelly is not seeking yet.
		if (PURSUE == true && mySpeed != SeekSpeed) { //this really does need to be some sort of master switch based toggle thing but again only one enemy type uses this.
			
			float dist = Vector3.Distance(transform.position, target.position);
			
			if (dist <= JellyAggro)
			{
				canSearch = true;
				canMove = true;
				mySpeed = SeekSpeed;
			}
		}


		float dist2 = Vector3.Distance(transform.position, target.position);
		

		if (dist2 <= PissedAggro) {
			superMad = true;
		}

		// Health below 1 counts as dead, so fractional health under 1 also kills.
		if (myHealth.health < 1) {

			die();
		}
		//above is about spawning, attacking, pursuit etc, below is about movement.

		if (superMad == false) {

			if (canMove == false) { 
				return;
			}


			if (jump == true) {
				dy = jumpHeight; 
				jump = false;
				speed = originalSpeed * jumpSpeedModifier;
			}
			

			// dy keeps gathering gravity each frame and is added to the path velocity.
			dy += Physics.gravity.y * gravScale  * Time.deltaTime;


			Vector3 velocity;


			 
			//this is just a sanity check
			if (controller != null && controller.isGrounded && requireGround) {
				
				velocity = CalculateVelocity(GetFeetPosition());
			} else {
				if (requireGround) {
					
					velocity = CalculateVelocity(GetFeetPosition());
					


				} else {
					velocity = CalculateVelocity(GetFeetPosition());
				}
			}
			

			velocity.y += dy;


			RotateTowards(targetDirection);
			
			// Movement goes through the first component present: RVO controller, then character
			// controller, then rigidbody, then the transform.
			if (rvoController != null) {
				rvoController.Move(velocity);
			} else if (controller != null) {
				controller.Move(velocity * Time.deltaTime);

			} else if (rigid != null) {
				rigid.AddForce(velocity);
			} else {
				transform.Translate(velocity * Time.deltaTime, Space.World);
			}
		}

		if (superMad == true) {
			// During the charge it turns at 250 degrees per second toward a point 2 units above
			// the target.
			Vector3 blah = target.position + new Vector3(0, 2, 0);
			
			Quaternion TRot = Quaternion.LookRotation((blah - transform.position).normalized);
			transform.rotation = Quaternion.RotateTowards(transform.rotation, TRot, 250 * Time.deltaTime);
		}



	}




	
	//DEAD BODY
	public void die () {
		// The guard makes death happen once. Damage of 1 goes to the root of each collider within
		// 3 units that is not tagged Jelly, so a target with several colliders is hit more than
		// once.
		if (dead != true) {
			Instantiate(deadBody, transform.position, transform.rotation);
			
			Collider[] hit = Physics.OverlapSphere(transform.position, 3f);
			
			foreach (Collider col in hit) {
				if (col.gameObject.tag == "Jelly") {
					continue;
				}
				
				HealthHandler h_h = HealthHandler.getHandler(col.gameObject.transform.root.gameObject);
				
				if (h_h != null) {
					h_h.sendDamage(gameObject, h_h, "Jelly", 1f);
				}
			}

			// Deactivation also makes the hive drop this jelly from its tracked spawns.
			gameObject.SetActive(false);
			dead = true;
		}
	}


	/// <summary>
	/// Speed falls by decel during the 0.25 to 0.81 part of each pulse loop and rises by accel
	/// otherwise. For example, with accel 0.01 and mySpeed 0.05 it reaches full speed after 5
	/// rising steps.
	/// </summary>
	public void patheticCode () {
		prevSpeed = mySpeed;
		AnimatorStateInfo stateInfo = m.GetCurrentAnimatorStateInfo(0);
		float time = stateInfo.normalizedTime % 1; 
		
		if (time > 0.25f && time < 0.81f) {
			currentSpeed -= decel;
		} else {
			currentSpeed += accel;
		}
		
		if (currentSpeed > mySpeed) {
			currentSpeed = mySpeed;
		}
		
		if (currentSpeed < 0) {
			currentSpeed = 0;
		}
	}
	

	public override void FixedUpdate ()
	{
		if (dead == true) { return; }
		
		patheticCode();
		
		// tick runs from 0 to 109 and flips direction at 0. Lerp clamps tick/100, so the last 10
		// ticks hold the end height. For example, tick 50 while rising gives startHeight.
		tick++;
		tick %= 110;
		if (tick == 0) {
			up = !up;
		}
		float targetHeight;
		if (up) {
			targetHeight = Mathf.Lerp(startHeight-1, startHeight+1, tick/100f);
		} else {
			targetHeight = Mathf.Lerp(startHeight+1, startHeight-1, tick/100f);
		}
		
		if (superMad == false) {
			// Height is set outright. The forward step is per fixed update and is not scaled by
			// time.
			transform.position = new Vector3(transform.position.x, targetHeight, transform.position.z);
			transform.position += transform.forward * currentSpeed;
		} else {
			// The charge moves twice SeekSpeed per step and ignores the bob.
			transform.position += transform.forward * SeekSpeed * 2;
		}
	}
	
	//basicAi STUFF I AM NUKING
	protected Vector3 CalculateVelocity (Vector3 currentPosition) {
		if (path == null || path.vectorPath == null || path.vectorPath.Count == 0) { 
			return Vector3.zero;
		}
		
		List<Vector3> vPath = path.vectorPath;
		
		if (vPath.Count == 1) {
			// A path with a single point gets the current position inserted in front, so there is
			// always a segment to follow.
			vPath.Insert(0, currentPosition);
		}
		
		// The index is clamped to the range 1 to Count-1, so index-1 is always valid.
		if (currentWaypointIndex >= vPath.Count) { currentWaypointIndex = vPath.Count-1; }
		
		if (currentWaypointIndex <= 1) currentWaypointIndex = 1;
		
		// Moves past every waypoint within pickNextWaypointDist on the XZ plane, stopping at the
		// last one.
		while (true) {
			if (currentWaypointIndex < vPath.Count-1) {
				//There is a "next path segment"
				float dist = XZSqrMagnitude(vPath[currentWaypointIndex], currentPosition);
				if (dist < pickNextWaypointDist*pickNextWaypointDist) {
					lastFoundWaypointPosition = currentPosition;
					lastFoundWaypointTime = Time.time;
					currentWaypointIndex++;
				} else {
					break;
				}
			} else {
				break;
			}
		}
		
		Vector3 dir = vPath[currentWaypointIndex] - vPath[currentWaypointIndex-1];
		Vector3 targetPoint = CalculateTargetPoint(currentPosition, vPath[currentWaypointIndex-1], vPath[currentWaypointIndex]);
		
		float targetDist = dir.magnitude;
		
		float slowdown = Mathf.Clamp01(targetDist / slowdownDistance);
		
		targetDirection = dir;
		this.targetPoint = targetPoint;
		
		// Reaching the final segment within endReachedDistance fires OnTargetReached once and
		// returns zero velocity.
		if (currentWaypointIndex == vPath.Count-1 && targetDist <= endReachedDistance) {
			if (!targetReached) {
				targetReached = true; 
				OnTargetReached();
			}
			
			//Send a move request with zero speed to stop the RVO controller
			return Vector3.zero;
		}
		
		Vector3 forward = tr.forward;
		
		float dot = Vector3.Dot(dir.normalized, forward);
		// Speed scales with how closely the jelly faces the segment, never below minMoveScale.
		float speed = this.speed * Mathf.Max(dot, minMoveScale) * slowdown;
		
		if (Time.deltaTime > 0) {
			// The cap keeps one frame's movement to at most half the segment length.
			speed = Mathf.Clamp(speed, 0, targetDist/(Time.deltaTime*2));
		}
		
		return forward * speed;
		
	} 
	
	
	
	/// <summary>
	/// Slerps toward the direction by turningSpeed times deltaTime; a zero direction leaves the
	/// rotation unchanged.
	/// </summary>
	protected override void RotateTowards (Vector3 dir) {
		if (dir == Vector3.zero)  {
			return;
		}
		
		Quaternion rot = tr.rotation;
	
		Quaternion toTarget = Quaternion.LookRotation(dir);
		rot = Quaternion.Slerp(rot, toTarget, turningSpeed * Time.deltaTime);
		Vector3 euler = rot.eulerAngles;
		rot = Quaternion.Euler(euler);
		tr.rotation = rot;
	}
	
		void OnCollisionEnter(Collision collision) {
			// Only while charging does touching anything not tagged Jelly kill it.
			if (superMad == false) { return; }
			if (collision.collider.gameObject.tag != "Jelly") {
			die();
			}
		}
}
