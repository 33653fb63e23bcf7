/*
 * Condition that sums damage reported through the health's DamageCallbacks. It succeeds when the
 * sum exceeds DamageThresholdMax before DamageThresholdTime passes without new damage; either
 * outcome clears the sum.
 */
using UnityEngine;

using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("Basic Enemy")]
public class ReachedDamageThreshold : Conditional 
{
	public SharedEnemyController Controller;
	public SharedFloat DamageThresholdMax;
	public SharedFloat DamageThresholdTime;

	protected float totalDamage = 0;
	protected float lastTotalDamge = 0;

	protected float damageThresholdExpiration = 0;

	private bool callbackInit = false;

	public override void OnStart ()
	{
		// The guard keeps repeated OnStart calls from subscribing the handler more than once.
		if(!callbackInit){
			Enemy_Controller ec = Controller.Value;
			ec.myHealth.DamageCallbacks += DamageTaken;
			callbackInit = true;
		}
	}

	public override TaskStatus OnUpdate ()
	{
		if(totalDamage != lastTotalDamge){
			if(totalDamage > DamageThresholdMax.Value){
				totalDamage = lastTotalDamge = 0;
				damageThresholdExpiration = float.MaxValue;
				return TaskStatus.Success;
			}else{
				// Each change restarts the window: with max 20 and time 2, hits of 10 at t=0 and
				// 15 at t=1 give 25 and succeed, while a single hit of 10 resets after t=2.
				damageThresholdExpiration = Time.time + DamageThresholdTime.Value;
				lastTotalDamge = totalDamage;
			}
		}

		if(Time.time > damageThresholdExpiration){
			totalDamage = lastTotalDamge = 0;
			damageThresholdExpiration = float.MaxValue;
		}

		return TaskStatus.Failure;
	}

	protected void DamageTaken(ref HealthHandler.DamageInfo info){
		totalDamage += info.Damage;
	}
}
