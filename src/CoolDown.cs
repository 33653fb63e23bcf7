/*
 * Condition that succeeds at most once per CD seconds and fails in between; each success stamps
 * the current time.
 */
using UnityEngine;

using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

[TaskCategory("Basic Enemy")]
public class CoolDown : Conditional 
{
	public SharedFloat CD = 1f;
	protected float LastActivationTime = 0;
	protected TaskStatus currentTaskStatus;

	public override void OnStart ()
	{
	}

	public override TaskStatus OnUpdate (){
		// The comparison is strict and the stamp starts at 0, so the first success needs Time.time
		// above CD.
		if(Time.time - LastActivationTime > CD.Value){
			LastActivationTime = Time.time;
			return TaskStatus.Success;
		}
		return TaskStatus.Failure;
	}
}
