/*
 * Behaviour-tree condition that succeeds when the player shares the Acid Wretch's sector or is
 * within MaxDistanceFromPortals of that sector's portals.
 */
using UnityEngine;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("Basic Enemy/Acid Wretch")]
public class AcidWretchIsPlayerMostlyLocal : Conditional
{
	public SharedEnemyController Controller;
	protected AcidWretch_Controller acidWretchController;
	protected List<SECTR_Sector> tempSectorsList = new List<SECTR_Sector>();
	public SharedFloat MaxDistanceFromPortals = 10f;
	private TaskStatus immediateReturn = TaskStatus.Failure;

	public override void OnStart()
	{
		// Caches the controller and clears the last result at the start of each run.
		OnReset();
	}

	public override void OnReset()
	{
		acidWretchController = null;
		if (Controller.Value is AcidWretch_Controller)
		{
			acidWretchController = Controller.Value as AcidWretch_Controller;
		}
		immediateReturn = TaskStatus.Failure;
	}

	public override TaskStatus OnUpdate()
	{
		// Relies on Controller holding an AcidWretch_Controller, and uses only the first sector
		// that contains the Wretch.
		SECTR_Sector.GetContaining(ref tempSectorsList, acidWretchController.Transform.position);
		SECTR_Sector sector = tempSectorsList.Count > 0 ? tempSectorsList[0] : null;
		if (sector != null)
		{
			if (!StrafeManager.IsPlayerWithinSector(sector))
			{
				immediateReturn = StrafeManager.IsPlayerWithinDistanceSectorPortals(sector, MaxDistanceFromPortals.Value) ? TaskStatus.Success : TaskStatus.Failure;
			}
			else
			{
				immediateReturn = TaskStatus.Success;
			}
		}
		// With no containing sector the previous result is repeated, which is Failure right after
		// a reset.
		return immediateReturn;
	}
}
