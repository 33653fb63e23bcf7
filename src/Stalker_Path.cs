/*
 * Path callbacks for the stalker: on reaching its target it starts a new wander if wandering, or
 * if seeking stops Seek, retargets the player and faces them turned 40 degrees.
 */
using UnityEngine;

using Pathfinding;
using BehaviorDesigner.Runtime;

public class Stalker_Path : Enemy_Path
{
	public override void OnTargetReached()
	{
		if (m_EventHandler.Wander.Active)
			m_Controller.NewWander();
		if (m_EventHandler.Seek.Active)
		{
			pointTowards();
			m_Controller.MotorAcceleration = 0f;
		}
	}
	public void pointTowards()
	{
		setTargetToPlayer();
		m_EventHandler.Seek.Stop();
		transform.LookAt(target);
		transform.Rotate(new Vector3(0f, 40f, 0f));
	}
	public void startShooting()
	{
	}
}
