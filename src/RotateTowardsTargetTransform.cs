using OTPhysics;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("Basic Enemy")]
public class RotateTowardsTargetTransform : BaseEnemyAction
{
    public SharedTransform TargetTransform;
	public SharedBool OnlyMinTime;
    public SharedBool MinTimeRotation;
    public SharedFloat TimeForRotation;

    protected float stopTime;

    /// <summary>
    /// The timer starts on entry, so TimeForRotation counts from when this task begins.
    /// </summary>
    public override void OnStart ()
    {
        base.OnStart ();

        stopTime = Time.time + TimeForRotation.Value;

        // Path-driven rotation is turned off so it does not fight this task; OnEnd turns it back
        // on.
        m_enemyPath.Rotate = false;
    }
    
	public override TaskStatus OnUpdate()
	{
		//call base action to setup reference, this should be done before anything!
		//Rationale: always call the base action before performing local behaviour
		base.OnUpdate();

        // With MinTimeRotation off, TimeForRotation is a time limit: success once it runs out,
        // whether or not the enemy faces the target.
        if (MinTimeRotation.Value == false && TimeForRotation.Value > 0f)
        {
            if (Time.time > stopTime)
            {
                stopTime = 0f;
                return TaskStatus.Success;
            }
        }

        //rotate towards the target first
		Vector3 toTarget = TargetTransform.Value.position - m_transform.position;
		Vector3 enemyFacingDir = m_enemyController.RotateTowards(toTarget);

        // Alignment is checked when there is no time setting, or when a minimum time is set and
        // has passed.
        if (TimeForRotation.Value <= 0f || (MinTimeRotation.Value == true && Time.time > stopTime))
        {
			// With OnlyMinTime as well, the minimum time alone is enough and facing is not
			// checked.
			if (MinTimeRotation.Value == true && OnlyMinTime.Value == true)
			{
                stopTime = 0f;
				return TaskStatus.Success;
			}

			//if angle is small enough, then we are doing a move tick this time around
			toTarget.y = 0;
			toTarget.Normalize();
			float dotFactor = Vector3.Dot(toTarget, enemyFacingDir);
            
            // A dot of 0.98 is about 11.5 degrees off target.
            if (dotFactor > 0.98f) //rotate most probably is not going to be accurate well, let's say 98% is enough...
            {
                stopTime = 0f;
				return TaskStatus.Success;
            }
        }

		return TaskStatus.Running;
	}

    public override void OnEnd()
    {
        m_enemyPath.Rotate = true;
    }
}
