/*
 * Line-of-sight condition that aims at the point half the player's CharacterController height
 * above the player's position. The player counts as seen when that point lies strictly between the
 * min and max vision distances from Head and within FieldOfView degrees of Head's forward. A
 * raycast against the world and player layers must also first hit a collider tagged Player. The
 * check runs in OnFixedUpdate and again from OnUpdate, which returns its result.
 */
using UnityEngine;

using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("Basic Enemy")]
public class PlayerWithinSight : Conditional
{
	public SharedTransform Head;

	public SharedEnemyController Controller;
	public SharedFloat MinVisionDistance = 0f;
	public SharedFloat MaxVisionDistance = 10;
	public SharedFloat FieldOfView = 180f;

	protected int raycastLayers;

	protected static int playerLayer = LayerNumber.Player;
	protected static string playerTag = "Player";

	protected TaskStatus currentTaskStatus = TaskStatus.Running;
	private bool consumedResult = false;

	public override void OnStart(){
		if(Controller.Value == null){
			Controller.Value = gameObject.GetComponent<Enemy_Controller>();
			if (Controller.Value == null) {
				Debug.LogError (gameObject + " has no enemy controller component!", gameObject);
			}
		}

		// Head falls back to the controller's fovReferenceTransform, then to this GameObject's
		// transform.
		if(Head.Value == null){
			if(Controller.Value != null && Controller.Value.fovReferenceTransform != null){
				Head.Value = Controller.Value.fovReferenceTransform;
			}else{
				Head.Value = gameObject.transform;
			}
		}

		// The ray is cast only against the world and player layers, so colliders on other layers
		// never block it.
		raycastLayers = Strafe_Utils.OnlyTheseLayers(new int[]{LayerNumber.World, playerLayer});

		OnReset();
	}

	public override void OnReset(){
		currentTaskStatus = TaskStatus.Running;
		consumedResult = false;
	}

	public override void OnFixedUpdate (){
		currentTaskStatus = TaskStatus.Running;

		if(StrafeMan_Controller.playerGameObject == null)
			return;

		Transform playerTransform = StrafeMan_Controller.playerGameObject.transform;
		CharacterController cc = StrafeMan_Controller.playerComponent.CharacterController;

		float maxSqr = MaxVisionDistance.Value * MaxVisionDistance.Value;
		float minSqr = MinVisionDistance.Value * MinVisionDistance.Value;

		Vector3 origin = Head.Value.position;
		Vector3 targetPosition = playerTransform.position + (Vector3.up * cc.height * 0.5f);

		Vector3 toTarget = targetPosition - origin;
		if(toTarget.sqrMagnitude < maxSqr && toTarget.sqrMagnitude > minSqr){
			// Vector3.Angle yields 0 to 180, so FieldOfView acts as a half-angle; the default of
			// 180 accepts every direction except straight behind.
			if(Vector3.Angle(toTarget.normalized, Head.Value.forward) < FieldOfView.Value){
				Ray r = new Ray(origin, toTarget.normalized);
				RaycastHit hit = new RaycastHit();
				bool didHit = Physics.Raycast(r, out hit, MaxVisionDistance.Value, raycastLayers);
				if(didHit){
					// Only the first hit decides, so world geometry in front of the player blocks
					// sight.
					if(hit.collider.CompareTag(playerTag)){
						currentTaskStatus = TaskStatus.Success;
					}
				}
			}
		}

		if(currentTaskStatus != TaskStatus.Success){
			currentTaskStatus = TaskStatus.Failure;
		}
	}

	public override TaskStatus OnUpdate (){
		OnFixedUpdate ();
		return currentTaskStatus;
	}
}
