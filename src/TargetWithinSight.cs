/*
 * Line-of-sight condition for any Target, aiming at half the target's CharacterController height
 * above its position. The distance must lie strictly between the min and max vision distances and
 * the angle from Head's forward must be below FieldOfView. A ray is then cast against the world
 * and the target's layer, and the check succeeds only if the first hit's root is the target.
 * OnUpdate reruns the fixed-update check and returns its result.
 */
using UnityEngine;

using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("Basic Enemy")]
public class TargetWithinSight : Conditional
{
	public SharedTransform Head;
	public SharedTransform Target;

	public SharedEnemyController Controller;
	public SharedFloat MinVisionDistance = 0f;
	public SharedFloat MaxVisionDistance = 10;
	public SharedFloat FieldOfView = 180f;

	protected int raycastLayers;

	protected TaskStatus currentTaskStatus = TaskStatus.Running;
	private bool consumedResult = false;

	public override void OnStart(){
		if(Controller.Value == null){
			Controller.Value = gameObject.GetComponent<Enemy_Controller>();
			if (Controller.Value == null) {
				Debug.LogError (gameObject + " has no enemy controller component!", gameObject);
			}
		}

		if(Head.Value == null){
			if(Controller.Value != null && Controller.Value.fovReferenceTransform != null){
				Head.Value = Controller.Value.fovReferenceTransform;
			}else{
				Head.Value = gameObject.transform;
			}
		}

		// The mask uses the target's layer as it is at start, so Target must be set before the
		// task starts and a later layer change is not seen.
		int LayerMask = Target.Value.gameObject.layer;

		raycastLayers = Strafe_Utils.OnlyTheseLayers(new int[]{LayerNumber.World, LayerMask});

		OnReset();
	}

	public override void OnReset(){
		currentTaskStatus = TaskStatus.Running;
		consumedResult = false;
	}

	public override void OnFixedUpdate (){
		currentTaskStatus = TaskStatus.Running;

		// Targets without a CharacterController set the status to Failure before the early return.
		CharacterController cc = null;

		float maxSqr = MaxVisionDistance.Value * MaxVisionDistance.Value;
		float minSqr = MinVisionDistance.Value * MinVisionDistance.Value;

		// The player's controller comes from its player component; any other target must carry a
		// CharacterController on the same transform.
		if(Target.Value == StrafeMan_Controller.playerGameObject.transform){
			cc = StrafeMan_Controller.playerComponent.CharacterController;
		}else{
			cc = Target.Value.GetComponent<CharacterController>();
		}
		if(cc == null){
			currentTaskStatus = TaskStatus.Failure;
			return;
		}

		Vector3 origin = Head.Value.position;
		Vector3 targetPosition = Target.Value.position + (Vector3.up * cc.height * 0.5f);

		Vector3 toTarget = targetPosition - origin;
		if(toTarget.sqrMagnitude < maxSqr && toTarget.sqrMagnitude > minSqr){
			if(Vector3.Angle(toTarget.normalized, Head.Value.forward) < FieldOfView.Value){
				Ray r = new Ray(origin, toTarget.normalized);
				RaycastHit hit = new RaycastHit();
				bool didHit = Physics.Raycast(r, out hit, MaxVisionDistance.Value, raycastLayers);
				if(didHit){
					// The hit's root is compared with Target, so a hit only counts when Target is
					// a root transform.
					if(hit.collider.transform.root == Target.Value){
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
