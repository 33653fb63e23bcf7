/*
 * Adds random stumbles while seeking and sidestepping of enemies ahead to Enemy_Path. Update
 * steers every frame and fires the Stumble trigger on a timer that OnStartSeek arms and OnEndSeek
 * clears. The steering raycasts forward for an enemy and, on a hit, picks a ±45-degree yaw offset
 * for strafeDuration seconds. It flips that offset when a capsule cast finds something close, then
 * turns toward the offset path direction.
 */
using UnityEngine;

public class Glutton_Path : Enemy_Path {
	private const int CharacterControllerLayer = LayerNumber.Enemies;
	private const int CharacterRigidsLayer = LayerNumber.EnemiesFlying;

	
	[SerializeField]
	private float MinStumbleRate = 0.6f;

	[SerializeField]
	private float MaxStumbleRate = 1.5f;

	private float nextStumbleTime;
	
	private Quaternion currentRotationModifier = Quaternion.identity;
	private float rotationModifier;
	public float rayLength = 1.5f;
	public float rayForwardOffset = 1f;
	public float capsuleBottomOffset = 0.2f;
	public float totalCapsuleOffset = 5.0f;
	
	public bool useStumble = true;

	public float strafeDuration = 1.5f;
	private float updateStrafeDirection;

	protected RaycastHit outInfo;

	private int layerMask;

	private Animator animator;
	
	override protected void Start() {
		base.Start();

		// The mask holds only the enemies layer, so the forward ray detects other enemies and not
		// walls.
		layerMask = Strafe_Utils.AddLayersToMask(0, CharacterControllerLayer);

		animator = GetComponent<Animator>();
	}
	
	public override void Update() {
		
		pointTowardsNextPointOnPath();
		// A nextStumbleTime of 0 means no stumble is scheduled; each next one comes 0.6 to 1.5 s
		// later by default, and it is rescheduled even when Stumble is already playing.
		if (useStumble && currentlySeeking && nextStumbleTime > 0 && Time.time > nextStumbleTime) {
			if(!animator.GetCurrentAnimatorStateInfo(0).IsName("Stumble")) {
			animator.SetTrigger("Stumble");
			}
			nextStumbleTime = Time.time + UnityEngine.Random.Range (MinStumbleRate, MaxStumbleRate);
		}
	}
	
	override public void OnStartSeek(float speedMultiplier = 1) {
		if (useStumble) {
			animator.ResetTrigger ("Stumble");
		}
		base.OnStartSeek(speedMultiplier);
		nextStumbleTime = Time.time + Random.Range (MinStumbleRate, MaxStumbleRate);
	}
	
	override public void OnEndSeek(bool success) {
		base.OnEndSeek(success);
		nextStumbleTime = 0;
	}
	
	
	override public void pointTowardsNextPointOnPath() {
		if (!Rotate) {
			return;
		}
		// While a strafe runs, its offset is kept; after it expires the ray is cast again every
		// frame.
		if (Time.time > updateStrafeDirection) {
			Vector3 normal = tr.forward;
			// The ray starts 1 unit ahead at half the controller's height and reaches 1.5 units by
			// default.
			Ray rightRay = new Ray (tr.position + normal * rayForwardOffset + Vector3.up * controller.height * 0.5f, normal);
			if (Physics.Raycast (rightRay, out outInfo, rayLength, layerMask)) {
				// Assigned, so repeated hits stay at 45 degrees either way.
				if (Random.Range (0, 2) == 0) {
					currentRotationModifier = Quaternion.Euler (0, 45, 0);
				} else
					currentRotationModifier = Quaternion.Euler (0, -45, 0);
				
				updateStrafeDirection = Time.time + strafeDuration;
			} else
				currentRotationModifier = Quaternion.identity;
		}
		if (currentRotationModifier != Quaternion.identity) {
			Vector3 position = tr.position + Vector3.up * capsuleBottomOffset;
			Vector3 end = position + Vector3.up * (controller.height - capsuleBottomOffset);
			// The capsule spans from 0.2 units to full height and is lifted by totalCapsuleOffset
			// (5 by default); it is cast 0.5 units forward against layer mask 1.
			position += Vector3.up * totalCapsuleOffset;
			end += Vector3.up * totalCapsuleOffset;
			
			bool capsuleCast = Physics.CapsuleCast (position, end, controller.radius, tr.forward, out outInfo, 0.5f, 1);
			if (capsuleCast) { //Strafe the opposite direction -- stops the getting stuck problem.
				if (currentRotationModifier == Quaternion.Euler (0, 45, 0)) {
					currentRotationModifier = Quaternion.Euler (0, -45, 0);
				} else {
					currentRotationModifier = Quaternion.Euler (0, 45, 0);
				}
			}
		}
		CalculateVelocity (GetFeetPosition());
		RotateTowards(currentRotationModifier * targetDirection);
		
	}
}
