/*
 * Condition that succeeds when no other enemy collider lies within Range of this enemy. When
 * sameType is set, it only counts enemies whose root carries a component named like the
 * controller's type.
 */
using UnityEngine;

using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("Basic Enemy")]
public class HasPersonalSpace : Conditional
{
	public SharedFloat Range = 6f;
	public SharedBool sameType = false;

	public SharedEnemyController Controller;

	protected Transform controllerTransform;
	protected System.Type type;

	public override void OnStart(){
		if(sameType.Value)
			type = Controller.Value.GetType();
		
		if(Controller.Value != null){
			controllerTransform = Controller.Value.Transform;
		}else{
			controllerTransform = gameObject.transform;
		}
	}

	public override TaskStatus OnUpdate(){
		// The collider buffer is static and shared, so found never exceeds its length and its
		// contents hold only until the next query.
		int found = Physics.OverlapSphereNonAlloc(controllerTransform.position, Range.Value, Strafe_Utils._EnemyBuffer, Strafe_Utils.OnlyTheseLayers(new int[]{(int)Layers.Enemy}));
		for(int i=0; i<found; ++i){
			Collider c = Strafe_Utils._EnemyBuffer[i];
			// Skips colliders that belong to this enemy's own hierarchy.
			if(c.transform.root == controllerTransform.root)
				continue;
			
			if(sameType.Value){
				// Looks the type up by name on the other collider's root object.
				Component component = c.transform.root.GetComponent(type.Name);
				if(component){
					return TaskStatus.Failure;
				}
			}else{
				return TaskStatus.Failure;
			}
		}
		return TaskStatus.Success;
	}
}
