/*
 * Plays an acid wretch's wake-up as a behavior-tree action, reporting Running until the controller
 * calls back and Success after that.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("Basic Enemy/Acid Wretch")]
public class AcidWretchWakeUp : Action
{
	public SharedEnemyController Controller;
    protected AcidWretch_Controller acidWretchController;

    TaskStatus returnStatus = TaskStatus.Running;

    public override void OnStart()
    {
        OnReset();

        // The controller's Update invokes OnWakeUpComplete once the rig has dropped, which flips
        // the result OnUpdate returns.
        acidWretchController.StartWakeUp(OnWakeUpComplete);
    }

    public override void OnReset()
    {
        acidWretchController = null;
        var enemyCon = Controller.Value;
        if (enemyCon is AcidWretch_Controller)
        {
            acidWretchController = enemyCon as AcidWretch_Controller;
        }

        returnStatus = TaskStatus.Running;
    }

    public override TaskStatus OnUpdate()
    {

        return returnStatus;

    }

    void OnWakeUpComplete()
    {
        returnStatus = TaskStatus.Success;
    }

}
